#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using SyraFen;

#endregion

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
	/// <summary>
	/// Provides the logic for the SFT File Duplicate Root Detector program's main form.
	/// </summary>
	class MainForm : Form
	{
		#region Fields (23)

		/// <summary>
		/// Provides storage for and query capabilities for the data gathered by the program.
		/// </summary>
		Database db;

		/// <summary>
		/// Stores the form's components.
		/// </summary>
		IContainer components;

		Label folderLabel;
		TextBox textFolderPath;
		Button btnBrowseForFolder;
		Button btnCheck;
		ListView duplicateListView;
		ColumnHeader clmPath;
		ColumnHeader clmSize;
		ColumnHeader clmCreationTime;
		ColumnHeader clmWriteTime;
		StatusStrip statusStrip;
		ToolStripStatusLabel statusLabel;
		BackgroundWorker bgw;
		ToolStripStatusLabel fileCountLabel;
		ToolStripStatusLabel rootFolderCountLabel;
		MenuStrip menuStrip1;
		ToolStripMenuItem exportToolStripMenuItem;
		ToolStripMenuItem exitToolStripMenuItem;
		ToolStripMenuItem allDataToXMLToolStripMenuItem;
		ToolStripSeparator menuSeparator1;
		ToolStripMenuItem rootFolderListToHTMLToolStripMenuItem;
		ToolStripStatusLabel packageIdCountLabel;

		#endregion Fields

		#region Constructors (1)

		/// <summary>
		/// Creates and initializes a new <see cref="MainForm" /> object.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

            // These settings take effect because StartPosition is Manual. FormClosingEventHandler
            // writes them back when the form closes.
            Location = Properties.Settings.Default.mainFormLocation;

            Size = Properties.Settings.Default.mainFormSize;
		}

		#endregion Constructors

		#region Methods (18)

		// Private Methods (17) 

		/// <summary>
		/// Called when the <see cref="btnBrowseForFolder"/> button is clicked.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void ClickBrowseForFolderButton(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = "Select a folder to examine for duplicate root folders and package IDs.";
			dlg.RootFolder = Environment.SpecialFolder.DesktopDirectory;
            // The dialog opens on the current path only when one has been typed. Otherwise it
            // starts at the desktop root.
            if (textFolderPath.Text.Trim().Length > 0)
            {
                dlg.SelectedPath = textFolderPath.Text.Trim();
            }
			dlg.ShowNewFolderButton = true;

			DialogResult result = dlg.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				textFolderPath.Text = dlg.SelectedPath;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Called when the <see cref="btnCheck"/> button is clicked.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void ClickCheckButton(object sender, EventArgs e)
		{
			string path = textFolderPath.Text.Trim();

			// An empty or whitespace-only entry trims to "", which Directory.Exists reports as
			// false, so it gets the warning too.
			if (!Directory.Exists(path))
			{
				MessageBox.Show(this, string.Format("Folder \"{0}\" does not exist.", path), "Folder Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else if (!bgw.IsBusy)
			{
			    // RunWorkerAsync throws if the worker is already running. Clicks made during a
			    // survey are ignored without a message.
			    bgw.RunWorkerAsync(path);
			}
		}

		/// <summary>
		/// Creates the items that will go in the form's <see cref="duplicateListView" />
		/// list view.
		/// </summary>
		void CreateListViewItems()
		{
			// Redraw is suspended while groups and rows are cleared and refilled, then resumed at
			// EndUpdate.
			duplicateListView.BeginUpdate();
			duplicateListView.Groups.Clear();
			duplicateListView.Items.Clear();

		    string[] duplicated = db.DuplicatedRootFolderNames;
		    foreach (string root in duplicated)
		    {
		        // The name is lowercased only for the group caption. The lookup below still uses
		        // the name as db returned it.
		        ListViewGroup group = new ListViewGroup(string.Format("root folder: {0}", root.ToLower(CultureInfo.CurrentCulture)));
		        duplicateListView.Groups.Add(group);

		        DataTable sftInfo = db.GetSftInfoForRootFolder(root);
		        foreach (DataRow row in sftInfo.Rows)
		        {
		            ListViewItem item = new ListViewItem(row["SftPath"].ToString());
					// These casts expect Size to hold a long and Created/LastModified to hold
					// DateTime values. A DBNull or other type throws InvalidCastException and
					// aborts the rebuild.
					string value = FileSize.AutoFormat((long)row["Size"]);
					item.SubItems.Add(value);
		            // Dates use the current culture's default format.
		            value = ((DateTime)row["Created"]).ToString();
		            item.SubItems.Add(value);
                    value = ((DateTime)row["LastModified"]).ToString();
		            item.SubItems.Add(value);
		            item.Group = group;
		            duplicateListView.Items.Add(item);
		        }
		    }

            foreach (Guid id in db.DuplicatedPackageIds)
            {
                // "D" gives the 32 hex digits split by hyphens (8-4-4-4-12), shown here in
                // lowercase.
                ListViewGroup group = new ListViewGroup(string.Format("package ID: {0}", id.ToString("D").ToLower(CultureInfo.CurrentCulture)));
                duplicateListView.Groups.Add(group);

                DataTable sftInfo = db.GetSftInfoForPackageId(id);
                foreach (DataRow row in sftInfo.Rows)
                {
                    ListViewItem item = new ListViewItem(row["SftPath"].ToString());
					string value = FileSize.AutoFormat((long)row["Size"]);
					item.SubItems.Add(value);
                    value = ((DateTime)row["Created"]).ToString();
                    item.SubItems.Add(value);
                    value = ((DateTime)row["LastModified"]).ToString();
                    item.SubItems.Add(value);
                    item.Group = group;
                    duplicateListView.Items.Add(item);
                }
            }

			duplicateListView.EndUpdate();
		}

		/// <summary>
		/// Gets ready to fill the form's <see cref="duplicateListView" /> list view with
		/// items.
		/// </summary>
		void PrepareListViewItems()
		{
			statusLabel.Text = "Populating list...";
			CreateListViewItems();
			SizeListViewColumns();
			UpdateFileCounts();
			statusLabel.Text = "Ready.";
		}

		/// <summary>
		/// Called when the form's <see cref="bgw" /> background worker reports that it's
		/// completed its task.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void BackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Progress reporting is switched off before the list is rebuilt. Any status event the
			// database raises from now on is then dropped by DatabaseStatusChanged, which keeps it
			// from calling ReportProgress on a finished worker. DoBackgroundWork switches it back
			// on at the start of each run.
			bgw.WorkerReportsProgress = false;

            // The list and counts are rebuilt from whatever db holds before the error check. A
            // failed survey still leaves the view showing the partial results.
            PrepareListViewItems();

            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, "Duplicate Root Detector", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Tell the user some results.
            StringBuilder msg = new StringBuilder();
            // N0 inserts group separators and drops decimals, so 12345 files show as "12,345"
            // under an en-US culture.
            msg.Append(string.Format("Processed {0:N0} .SFT files totalling {1}.", db.SftFileCount, FileSize.AutoFormat(db.TotalSftFileSize)));
            msg.Append(Environment.NewLine);

            int rootFolderCount = db.DuplicatedRootFolderNames.Length;
            int packageIdCount = db.DuplicatedPackageIds.Length;
            if (rootFolderCount == 0)
            {
                msg.Append("No duplicated root folders were found.");
            }
            else
            {
                msg.Append(string.Format("{0:N0}", rootFolderCount));
                // Both the noun and the verb follow the count. 1 gives "1 duplicated root folder
                // was found." and 3 gives "3 duplicated root folders were found."
                msg.Append(string.Format(" duplicated root folder{0} {1} found.", rootFolderCount == 1 ? string.Empty : "s", rootFolderCount == 1 ? "was" : "were"));
            }
            msg.Append(Environment.NewLine);

            if (packageIdCount == 0)
            {
                msg.Append("No duplicated package IDs were found.");
            }
            else
            {
                msg.Append(string.Format("{0:N0}", packageIdCount));
                msg.Append(string.Format(" duplicated package ID{0} {1} found.", packageIdCount == 1 ? string.Empty : "s", packageIdCount == 1 ? "was" : "were"));
            }

            MessageBox.Show(this, msg.ToString(), "Duplicate Root Detector", MessageBoxButtons.OK, MessageBoxIcon.Information);

		    if (db.HasErrors)
		    {
		        DialogResult answer = MessageBox.Show("The operation completed with errors. Would you like to see those errors?", "Duplicate Root Detector", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
		        if (answer == DialogResult.Yes)
		        {
		            ErrorDisplayForm errorForm = new ErrorDisplayForm(db.ErrorTable);
		            errorForm.Show(this);
		        }
		    }
		}

		/// <summary>
		/// Handles the background work when the form's <see cref="bgw" /> background
		/// worker executes.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void DoBackgroundWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			// Progress reporting must be on before the survey starts, or DatabaseStatusChanged
			// drops every status event.
			worker.WorkerReportsProgress = true;

			string path = e.Argument as string;
            // A fresh Database is created for every run, so results from an earlier folder never
            // mix with the new one. The field is replaced on the worker thread, which is why the
            // Export items are disabled while the worker is busy.
            db = new Database();
			db.StatusChanged += DatabaseStatusChanged;
            db.SurveyDirectory(path);

			// The run is marked cancelled only if a cancellation was requested while it ran.
			e.Cancel = worker.CancellationPending;
		}

		/// <summary>
		/// Updates the file counts that appear along the bottom of the form.
		/// </summary>
        void UpdateFileCounts()
		{
            // db stays null until the first survey starts, so the labels show zero counts until
            // then.
            if (db == null)
            {
                fileCountLabel.Text = "0 SFT files.";
                rootFolderCountLabel.Text = "0 duplicated root folders.";
                packageIdCountLabel.Text = "0 duplicated package IDs.";
            }
            else
            {
                int rootFolderCount = db.DuplicatedRootFolderNames.Length;
                int packageIdCount = db.DuplicatedPackageIds.Length;

                // This counts list rows, not db.SftFileCount, so only files inside a duplicate
                // group are counted. A file listed under both a duplicated root folder and a
                // duplicated package ID counts twice.
                fileCountLabel.Text = string.Format("{0:N0} SFT file{1}.", duplicateListView.Items.Count, duplicateListView.Items.Count == 1 ? string.Empty : "s");
                rootFolderCountLabel.Text = string.Format("{0:N0} duplicated root folder{1}.", rootFolderCount, rootFolderCount == 1 ? string.Empty : "s");
                packageIdCountLabel.Text = string.Format("{0:N0} duplicated package ID{1}.", packageIdCount, packageIdCount == 1 ? string.Empty : "s");
            }
		}

		/// <summary>
		/// Handles the form's <see cref="db" /> database's <see
        /// cref="Database.StatusChanged" /> event.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="newStatus">
        /// Provides the new status of the database.
		/// </param>
		void DatabaseStatusChanged(object sender, SearchStatus newStatus)
		{
			// BackgroundWorker.ReportProgress throws InvalidOperationException when
			// WorkerReportsProgress is false. This guard turns late status events into no-ops
			// instead.
			if (bgw.WorkerReportsProgress == true)
			{
				bgw.ReportProgress(0, newStatus);
			}
		}

		/// <summary>
		/// Called when the form's <see cref="bgw" /> background
        /// worker reports that its progress has changed.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void BackgroundWorkProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Only SearchStatus payloads update the label. Any other UserState, including null, is
			// ignored.
			SearchStatus status = e.UserState as SearchStatus;
			if (status != null)
			{
				statusLabel.Text = status.StatusMessage;
			}
		}

		/// <summary>
		/// Sizes the columns that appear in the form's <see cref="duplicateListView"/> list
		/// view.
		/// </summary>
		void SizeListViewColumns()
		{
			duplicateListView.BeginUpdate();

			// With no rows, sizing to content would collapse every column. Sizing to the headers
			// keeps them readable.
			if (duplicateListView.Items.Count == 0)
			{
				foreach (ColumnHeader col in duplicateListView.Columns)
				{
					col.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
				}
			}
			else
			{
				foreach (ColumnHeader col in duplicateListView.Columns)
				{
					col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
				}
			}

			duplicateListView.EndUpdate();
		}

		/// <summary>
		/// Called when the form is loaded.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void MainFormLoad(object sender, EventArgs e)
		{
            UpdateFileCounts();
		}

		/// <summary>
		/// Called when the user clicks the File | Exit menu item.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void ClickExitToolStripMenuItem(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Called when the user clicks the Export | All Data to XML Files... menu item.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// The object that holds information about the event.
		/// </param>
		void ClickExportToXMLToolStripMenuItem(object sender, EventArgs e)
		{
            // Exporting does nothing until a survey has created db.
            if (db != null)
            {
                // Get the user to select a file.
                FileDialogFilterBuilder filterBuilder = new FileDialogFilterBuilder();
                filterBuilder.IncludeAllFiles = true;
                filterBuilder.AddExtension("xml");
                filterBuilder.ShowExtensions = true;

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.CheckPathExists = true;
                dlg.DefaultExt = "xml";
                dlg.Filter = filterBuilder.FilterString;
                dlg.FilterIndex = 0;
                dlg.OverwritePrompt = true;
                dlg.Title = "Export SFT File Information to";

                DialogResult answer = dlg.ShowDialog(this);
                if (answer == DialogResult.OK)
                {
                    // Write/create the XML file.
                    db.WriteXmlFile(dlg.FileName);

                    // Tell the user some results.
                    StringBuilder msg = new StringBuilder("SFT data has been exported to");
                    msg.Append(Environment.NewLine);
                    msg.Append("\"");
                    msg.Append(dlg.FileName);
                    msg.Append(".\"");

                    MessageBox.Show(this, msg.ToString(), "Duplicate Root Detector", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
		}

        /// <summary>
        /// Refreshes the Export menu drop-down before it's displayed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void ClickExportToolStripMenuItem(object sender, EventArgs e)
        {
            // Both exports need a completed survey. They stay disabled before the first run (db is
            // null) and while a run is replacing or filling db.
            allDataToXMLToolStripMenuItem.Enabled = db != null && !bgw.IsBusy;
            rootFolderListToHTMLToolStripMenuItem.Enabled = db != null && !bgw.IsBusy;
        }

        /// <summary>
        /// Handles exporting the database to an HTML file.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void ClickExportToHTMLToolStripMenuItem(object sender, EventArgs e)
        {
            if (db != null)
            {
                // Transform into HTML.
                string tempFileName = Path.GetTempFileName();
                try
                {
                    db.WriteXmlFile(tempFileName);

                    // The temp file has to outlive the transform dialog, so it is deleted only
                    // after ShowDialog returns.
                    using (XslTransformForm xslTransformForm = new XslTransformForm(tempFileName))
                    {
                        xslTransformForm.ShowDialog(this);
                    }
                }
                finally
                {
                    // Clean up the temp file.
                    try
                    {
                        FileInfo info = new FileInfo(tempFileName);
                        // Resetting the attributes first keeps a read-only flag from blocking the
                        // delete.
                        info.Attributes = FileAttributes.Normal;
                        info.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Saves the form's position in the settings.
        /// </summary>
        /// <param name="sender">
        /// The object that raised the event.
        /// </param>
        /// <param name="e">
        /// The object that holds information about the event.
        /// </param>
        void FormClosingEventHandler(object sender, FormClosingEventArgs e)
        {
            // Saving at close means the next start reopens the window where and at the size it was
            // left.
            Properties.Settings.Default.mainFormLocation = Location;
            Properties.Settings.Default.mainFormSize = Size;
            Properties.Settings.Default.Save();
        }

		/// <summary>
		/// Releases the unmanaged resources used by the Form and its components and,
		/// optionally, releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// Whether managed resources should be released.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Initializes the form's components.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.folderLabel = new System.Windows.Forms.Label();
            this.textFolderPath = new System.Windows.Forms.TextBox();
            this.btnBrowseForFolder = new System.Windows.Forms.Button();
            this.btnCheck = new System.Windows.Forms.Button();
            this.duplicateListView = new System.Windows.Forms.ListView();
            this.clmPath = new System.Windows.Forms.ColumnHeader();
            this.clmSize = new System.Windows.Forms.ColumnHeader();
            this.clmCreationTime = new System.Windows.Forms.ColumnHeader();
            this.clmWriteTime = new System.Windows.Forms.ColumnHeader();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rootFolderCountLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.fileCountLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.bgw = new System.ComponentModel.BackgroundWorker();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allDataToXMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rootFolderListToHTMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.packageIdCountLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.Location = new System.Drawing.Point(3, 32);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new System.Drawing.Size(91, 13);
            this.folderLabel.TabIndex = 0;
            this.folderLabel.Text = "Folder to Examine";
            // 
            // textFolderPath
            // 
            this.textFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textFolderPath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textFolderPath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.textFolderPath.Location = new System.Drawing.Point(6, 48);
            this.textFolderPath.Name = "textFolderPath";
            this.textFolderPath.Size = new System.Drawing.Size(396, 20);
            this.textFolderPath.TabIndex = 1;
            // 
            // btnBrowseForFolder
            // 
            this.btnBrowseForFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseForFolder.Location = new System.Drawing.Point(408, 43);
            this.btnBrowseForFolder.Name = "btnBrowseForFolder";
            this.btnBrowseForFolder.Size = new System.Drawing.Size(85, 31);
            this.btnBrowseForFolder.TabIndex = 2;
            this.btnBrowseForFolder.Text = "&Browse...";
            this.btnBrowseForFolder.UseVisualStyleBackColor = true;
            this.btnBrowseForFolder.Click += new System.EventHandler(this.ClickBrowseForFolderButton);
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCheck.Location = new System.Drawing.Point(499, 43);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(85, 31);
            this.btnCheck.TabIndex = 3;
            this.btnCheck.Text = "&Check";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.ClickCheckButton);
            // 
            // duplicateListView
            // 
            this.duplicateListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.duplicateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmPath,
            this.clmSize,
            this.clmCreationTime,
            this.clmWriteTime});
            this.duplicateListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.duplicateListView.Location = new System.Drawing.Point(6, 80);
            this.duplicateListView.Name = "duplicateListView";
            this.duplicateListView.Size = new System.Drawing.Size(578, 268);
            this.duplicateListView.TabIndex = 5;
            this.duplicateListView.UseCompatibleStateImageBehavior = false;
            this.duplicateListView.View = System.Windows.Forms.View.Details;
            // 
            // clmPath
            // 
            this.clmPath.Text = "Path";
            this.clmPath.Width = 218;
            // 
            // clmSize
            // 
            this.clmSize.Text = "Size";
            this.clmSize.Width = 91;
            // 
            // clmCreationTime
            // 
            this.clmCreationTime.Text = "Created";
            this.clmCreationTime.Width = 105;
            // 
            // clmWriteTime
            // 
            this.clmWriteTime.Text = "Write Time";
            this.clmWriteTime.Width = 103;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.rootFolderCountLabel,
            this.packageIdCountLabel,
            this.fileCountLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 351);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(591, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 8;
            this.statusStrip.Text = "Ready.";
            // 
            // statusLabel
            // 
            this.statusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(343, 17);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "Ready.";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rootFolderCountLabel
            // 
            this.rootFolderCountLabel.Name = "rootFolderCountLabel";
            this.rootFolderCountLabel.Size = new System.Drawing.Size(80, 17);
            this.rootFolderCountLabel.Text = "0 root folders.";
            // 
            // fileCountLabel
            // 
            this.fileCountLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.fileCountLabel.Name = "fileCountLabel";
            this.fileCountLabel.Size = new System.Drawing.Size(40, 17);
            this.fileCountLabel.Text = "0 files.";
            // 
            // bgw
            // 
            this.bgw.WorkerReportsProgress = true;
            this.bgw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DoBackgroundWork);
            this.bgw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorkProgressChanged);
            this.bgw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorkCompleted);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(591, 24);
            this.menuStrip1.TabIndex = 9;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allDataToXMLToolStripMenuItem,
            this.rootFolderListToHTMLToolStripMenuItem,
            this.menuSeparator1,
            this.exitToolStripMenuItem});
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.exportToolStripMenuItem.Text = "Export";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.ClickExportToolStripMenuItem);
            // 
            // allDataToXMLToolStripMenuItem
            // 
            this.allDataToXMLToolStripMenuItem.Name = "allDataToXMLToolStripMenuItem";
            this.allDataToXMLToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.allDataToXMLToolStripMenuItem.Text = "All Data to XML";
            this.allDataToXMLToolStripMenuItem.Click += new System.EventHandler(this.ClickExportToXMLToolStripMenuItem);
            // 
            // rootFolderListToHTMLToolStripMenuItem
            // 
            this.rootFolderListToHTMLToolStripMenuItem.Name = "rootFolderListToHTMLToolStripMenuItem";
            this.rootFolderListToHTMLToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.rootFolderListToHTMLToolStripMenuItem.Text = "Root Folder List to HTML";
            this.rootFolderListToHTMLToolStripMenuItem.Click += new System.EventHandler(this.ClickExportToHTMLToolStripMenuItem);
            // 
            // menuSeparator1
            // 
            this.menuSeparator1.Name = "menuSeparator1";
            this.menuSeparator1.Size = new System.Drawing.Size(203, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ClickExitToolStripMenuItem);
            // 
            // packageIdCountLabel
            // 
            this.packageIdCountLabel.Name = "packageIdCountLabel";
            this.packageIdCountLabel.Size = new System.Drawing.Size(82, 17);
            this.packageIdCountLabel.Text = "0 package IDs.";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 373);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.duplicateListView);
            this.Controls.Add(this.btnCheck);
            this.Controls.Add(this.btnBrowseForFolder);
            this.Controls.Add(this.textFolderPath);
            this.Controls.Add(this.folderLabel);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(549, 339);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Duplicate Root Folder Detector for App-V";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosingEventHandler);
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Methods
	}
}
