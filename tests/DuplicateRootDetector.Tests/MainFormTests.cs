using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	/// <summary>
	/// Opens the program's windows; needs a display (Xvfb where there is none).
	/// </summary>
	public class MainFormTests
	{
		internal static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		[Fact]
		public void MainWindowOpensReadyWithZeroCounts()
		{
			Properties.Settings.Default.mainFormLocation = new Point(30, 40);
			Properties.Settings.Default.mainFormSize = new Size(700, 500);

			using (MainForm form = new MainForm())
			{
				form.Show();
				Application.DoEvents();

				Assert.Equal(new Point(30, 40), form.Location);
				Assert.Equal(new Size(700, 500), form.Size);
				Assert.Equal("Duplicate Root Folder Detector for App-V", form.Text);
				Assert.Equal("Ready.", Field<ToolStripStatusLabel>(form, "statusLabel").Text);
				Assert.Equal("0 SFT files.", Field<ToolStripStatusLabel>(form, "fileCountLabel").Text);
				Assert.Equal("0 duplicated root folders.", Field<ToolStripStatusLabel>(form, "rootFolderCountLabel").Text);
				Assert.Equal("0 duplicated package IDs.", Field<ToolStripStatusLabel>(form, "packageIdCountLabel").Text);
			}
		}
	}
}
