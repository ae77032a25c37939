/*
 * Drives MainForm, ErrorDisplayForm and XslTransformForm through their private fields and methods,
 * found by reflection, over .sft files written by SftBuilder. Some checks call the form's work
 * method and list fill directly on the test thread. Others run the real BackgroundWorker while the
 * test pumps messages with Application.DoEvents. The tests write and reload
 * Properties.Settings.Default, so the window place and stylesheet paths carry over from one test
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	/// <summary>
	/// Opens the program's windows; needs a display (Xvfb where there is none).
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// Reads a private instance field by name; with no such field GetField returns null, and
		/// the call throws.
		/// </summary>
		internal static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		/// <summary>
		/// Invokes a private instance method; an exception the method throws reaches the caller
		/// wrapped in TargetInvocationException.
		/// </summary>
		internal static object Call(object form, string name, params object[] arguments)
		{
			return form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, arguments);
		}

		/// <summary>
		/// Runs a check as the Check button's background worker does, and fills the list as its completion does.
		/// </summary>
		private static void Check(MainForm form, string path)
		{
			// This runs on the test thread, so the database is filled before PrepareListViewItems
			// reads it, and the assertions that follow see the result.
			Call(form, "DoBackgroundWork", Field<BackgroundWorker>(form, "bgw"), new DoWorkEventArgs(path));
			Call(form, "PrepareListViewItems");
		}

		private static void AssertStatusBar(MainForm form, string files, string rootFolders, string packageIds)
		{
			// The order matches the expected texts: status, file count, root folder count, package
			// ID count.
			string[] labels = { "statusLabel", "fileCountLabel", "rootFolderCountLabel", "packageIdCountLabel" };
			Assert.Equal(new string[] { "Ready.", files, rootFolders, packageIds }, Array.ConvertAll(labels, name => Field<ToolStripStatusLabel>(form, name).Text));
		}

		[Fact]
		public void MainWindowOpensReadyWithZeroCounts()
		{
			// Set before the form is made, since it takes its place and size from these settings.
			Properties.Settings.Default.mainFormLocation = new Point(30, 40);
			Properties.Settings.Default.mainFormSize = new Size(700, 500);

			using (MainForm form = new MainForm())
			{
				form.Show();
				Application.DoEvents();

				Assert.Equal(new Point(30, 40), form.Location);
				Assert.Equal(new Size(700, 500), form.Size);
				Assert.Equal("Duplicate Root Folder Detector for App-V", form.Text);
				AssertStatusBar(form, "0 SFT files.", "0 duplicated root folders.", "0 duplicated package IDs.");
			}
		}

		[Fact]
		public void CheckListsDuplicatedRootFoldersAndPackageIds()
		{
			using (TestFolder folder = new TestFolder())
			using (MainForm form = new MainForm())
			{
				Guid shared = Guid.NewGuid();
				// VIEWER and Viewer share a package ID, so the same two files make one root folder
				// group and one package ID group; SOLO is in neither.
				new SftBuilder { RootFolder = "VIEWER", PackageId = shared }.Write(folder["one/viewer.sft"]);
				new SftBuilder { RootFolder = "Viewer", PackageId = shared }.Write(folder["two/viewer.sft"]);
				new SftBuilder { RootFolder = "SOLO" }.Write(folder["two/solo.sft"]);
				form.Show();

				Check(form, folder.Path);

				ListView list = Field<ListView>(form, "duplicateListView");
				// The root folder group header shows the name in lower case, and the package ID
				// uses the hyphenated "D" format.
				Assert.Equal(new string[] { "root folder: viewer", "package ID: " + shared.ToString("D") }, new string[] { list.Groups[0].Header, list.Groups[1].Header });
				// Two items in each group: a file appears once for each duplicate it belongs to.
				Assert.Equal(4, list.Items.Count);
				ListViewItem item = list.Groups[0].Items[0];
				Assert.EndsWith("viewer.sft", item.Text);
				// The columns are the path, the size as FileSize.AutoFormat gives it, then the
				// created and modified times in local time.
				Assert.Equal(FileSize.AutoFormat(new FileInfo(item.Text).Length), item.SubItems[1].Text);
				Assert.Equal(SftBuilder.Created.ToLocalTime().ToString(), item.SubItems[2].Text);
				Assert.Equal(SftBuilder.Modified.ToLocalTime().ToString(), item.SubItems[3].Text);
				// One duplicate gives the singular "folder." and "ID.", where zero gave "folders."
				// and "IDs.".
				AssertStatusBar(form, "4 SFT files.", "1 duplicated root folder.", "1 duplicated package ID.");
			}
		}

		[Fact]
		public void ACheckThatStopsOnAnErrorSaysSo()
		{
			using (TestFolder folder = new TestFolder())
			using (MainForm form = new MainForm())
			using (Timer closer = new Timer { Interval = 50 })
			{
				// A zero-byte .sft file makes the check stop with a message box.
				File.WriteAllBytes(folder["empty.sft"], new byte[0]);
				form.Show();
				List<string> messages = new List<string>();
				// The box is modal and would block the loop below. Every 50 ms the timer records
				// and closes each open window titled "Duplicate Root Detector", reading its text
				// from the msgbox_text field.
				closer.Tick += (sender, e) =>
				{
					foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Duplicate Root Detector").ToArray())
					{
						messages.Add(Field<string>(box, "msgbox_text"));
						box.Close();
					}
				};
				closer.Start();

				BackgroundWorker bgw = Field<BackgroundWorker>(form, "bgw");
				bgw.RunWorkerAsync(folder.Path);
				// DoEvents lets the worker's completion and the timer's ticks run on this thread.
				while (bgw.IsBusy)
				{
					Application.DoEvents();
				}

				// Exactly one box is expected, showing the text of a null-reference exception.
				Assert.StartsWith("Object reference not set", messages.Single());
			}
		}

		[Fact]
		public void ErrorWindowListsTheFilesThatCouldNotBeRead()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				File.WriteAllText(folder["broken.sft"], "plain text");
				db.SurveyDirectory(folder.Path);

				using (ErrorDisplayForm form = new ErrorDisplayForm(db.ErrorTable))
				{
					form.Show();
					DataGridView view = Field<DataGridView>(form, "errorView");
					Assert.Equal(folder["broken.sft"], view.Rows[0].Cells["filePath"].Value);
					// The message quotes the file's opening characters in upper case.
					Assert.Contains("PLAI", (string)view.Rows[0].Cells["message"].Value);
				}
			}
		}

		[Fact]
		public void ExportItemsFollowTheCheckAndExitSavesTheWindowPlace()
		{
			using (TestFolder folder = new TestFolder())
			{
				// Not in a using block, because Exit disposes the form, which the test checks.
				MainForm form = new MainForm();
				form.Show();
				ToolStripMenuItem export = Field<ToolStripMenuItem>(form, "exportToolStripMenuItem");
				// The menu's items get their enabled state when it opens; before any check there
				// is nothing to export.
				export.PerformClick();
				Assert.False(Field<ToolStripMenuItem>(form, "allDataToXMLToolStripMenuItem").Enabled);
				Assert.False(Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").Enabled);

				Check(form, folder.Path);
				export.PerformClick();
				Assert.True(Field<ToolStripMenuItem>(form, "allDataToXMLToolStripMenuItem").Enabled);
				Assert.True(Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").Enabled);

				// While a second check runs, the data can't be exported.
				BackgroundWorker bgw = Field<BackgroundWorker>(form, "bgw");
				// A delegate with the same target and method equals the one subscribed, so this
				// removes the completion handler. The items still come back enabled once the
				// worker stops, so their state follows IsBusy and not that handler.
				bgw.RunWorkerCompleted -= (RunWorkerCompletedEventHandler)Delegate.CreateDelegate(typeof(RunWorkerCompletedEventHandler), form, "BackgroundWorkCompleted");
				bgw.RunWorkerAsync(folder.Path);
				export.PerformClick();
				Assert.False(Field<ToolStripMenuItem>(form, "allDataToXMLToolStripMenuItem").Enabled);
				Assert.False(Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").Enabled);
				while (bgw.IsBusy)
				{
					Application.DoEvents();
				}
				export.PerformClick();
				Assert.True(Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").Enabled);

				// The report window is closed and disposed; where the data can't be written, no temp file stays.
				XslTransformForm shown = null;
				// Queued before the click: the report window runs its own message loop, in which
				// this action finds the single XslTransformForm and closes it. PerformClick then
				// returns, and the window is expected to be disposed.
				form.BeginInvoke((Action)(() => { shown = Application.OpenForms.OfType<XslTransformForm>().Single(); shown.Close(); }));
				Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").PerformClick();
				Assert.True(shown.IsDisposed);
				// With the database disposed, writing the data for the report fails; the tmp*
				// listing must be the same before and after, so no tmp file is left behind.
				string[] tempFiles = Directory.GetFiles(Path.GetTempPath(), "tmp*");
				Field<Database>(form, "db").Dispose();
				Assert.ThrowsAny<Exception>(() => Field<ToolStripMenuItem>(form, "rootFolderListToHTMLToolStripMenuItem").PerformClick());
				Assert.Equal(tempFiles, Directory.GetFiles(Path.GetTempPath(), "tmp*"));

				form.Location = new Point(50, 60);
				form.Size = new Size(640, 420);
				// Exit saves the window's place; Reload rereads the stored settings, so the next
				// form can't pick them up from memory alone.
				Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick();
				Assert.True(form.IsDisposed);
				Properties.Settings.Default.Reload();
				using (MainForm next = new MainForm())
				{
					Assert.Equal(new Point(50, 60), next.Location);
					Assert.Equal(new Size(640, 420), next.Size);
				}
			}
		}

		[Fact]
		public void RootFolderReportIsMadeWithTheDefaultStylesheet()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				new SftBuilder { RootFolder = "ALPHA" }.Write(folder["x/alpha.sft"]);
				new SftBuilder { RootFolder = "BETA" }.Write(folder["x/beta.sft"]);
				new SftBuilder { RootFolder = "ALPHA" }.Write(folder["y/alpha.sft"]);
				db.SurveyDirectory(folder.Path);
				db.WriteXmlFile(folder["data.xml"]);
				// Empty paths make XslTransformForm fall back to Shared.DefaultStyleSheetPath,
				// which must exist as a file.
				Properties.Settings.Default.lastStylesheetPath = string.Empty;
				Properties.Settings.Default.lastHtmlOutputPath = string.Empty;

				using (XslTransformForm form = new XslTransformForm(folder["data.xml"]))
				{
					Assert.Equal(Shared.DefaultStyleSheetPath, Field<TextBox>(form, "textXslFilePath").Text);
					Assert.True(File.Exists(Shared.DefaultStyleSheetPath));
					// Create stays disabled until an output path is entered.
					Assert.False(Field<Button>(form, "createFileButton").Enabled);
					Field<TextBox>(form, "textOutputFilePath").Text = folder["report.html"];
					Assert.True(Field<Button>(form, "createFileButton").Enabled);
					Call(form, "TransformXML", folder["report.html"]);
				}

				// An unclosed root element: transforming it fails, and Call wraps the error in
				// TargetInvocationException.
				File.WriteAllText(folder["broken.xml"], "<sftFiles>");
				using (XslTransformForm form = new XslTransformForm(folder["broken.xml"]))
				{
					Assert.Throws<TargetInvocationException>(() => Call(form, "TransformXML", folder["broken.html"]));
					// The output file must exist after the failure and must not be held open.
					File.Open(folder["broken.html"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
				}

				XmlDocument report = new XmlDocument();
				// The report is loaded as XML, so it must be well-formed.
				report.Load(folder["report.html"]);
				Assert.Equal("Root Folder List", report.SelectSingleNode("/html/head/title").InnerText);
				XmlNodeList folders = report.SelectNodes("//h2");
				// One h2 per root folder, in this order; ALPHA's table holds its two files in
				// either order.
				Assert.Equal(new string[] { "ALPHA", "BETA" }, new string[] { folders[0].InnerText, folders[1].InnerText });
				XmlNodeList alphaPaths = report.SelectNodes("(//table)[1]/tr/td[1]");
				Assert.Equal(2, alphaPaths.Count);
				Assert.Contains(folder["x/alpha.sft"], new string[] { alphaPaths[0].InnerText, alphaPaths[1].InnerText });
				Assert.Contains(folder["y/alpha.sft"], new string[] { alphaPaths[0].InnerText, alphaPaths[1].InnerText });
				Assert.Equal(folder["x/beta.sft"], report.SelectSingleNode("(//table)[2]/tr/td[1]").InnerText);
			}
		}
	}
}
