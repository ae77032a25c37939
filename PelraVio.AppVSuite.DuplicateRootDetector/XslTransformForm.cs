using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
    /// <summary>
    /// Dialog for creating a file by using an XSL template and report XML file.
    /// </summary>
    internal partial class XslTransformForm : Form
    {
        #region Class Fields
        private string xmlFilePath;
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize a new <see cref="XslTransformForm"/>.
        /// </summary>
        /// <param name="xmlFilePath">A path to the report XML file.</param>
        public XslTransformForm(string xmlFilePath)
        {
            InitializeComponent();
            this.xmlFilePath = xmlFilePath;
            // Runs before the stylesheet box is filled, because that box can fall back to
            // Shared.DefaultStyleSheetPath.
            Shared.PrepareStylesheetRepository();
            textOutputFilePath.Text = Properties.Settings.Default.lastHtmlOutputPath;
            // An empty saved setting falls back to the default stylesheet path.
            textXslFilePath.Text = string.IsNullOrEmpty(Properties.Settings.Default.lastStylesheetPath) ? Shared.DefaultStyleSheetPath : Properties.Settings.Default.lastStylesheetPath;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// If the transform throws, the message and Close are never reached, so the dialog stays
        /// open.
        /// </summary>
        private void ClickCreateFileButton(object sender, EventArgs e)
        {
            TransformXML(textOutputFilePath.Text);
            MessageBox.Show(this, "File creation complete.", "Duplicate Root Detector", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            Close();
        }

        /// <summary>
        /// Apply the active stylesheet and transform our
        /// report XML into an output file.
        /// </summary>
        /// <param name="outputFilePath">The file path where we should save our output.</param>
        private void TransformXML(string outputFilePath)
        {
            // False turns off XSLT debug information. The stylesheet is read from the text box,
            // not from the saved setting.
            XslCompiledTransform transform = new XslCompiledTransform(false);            
            transform.Load(textXslFilePath.Text);
            
            // The writer creates or truncates the output file and encodes it as UTF-16
            // little-endian.
            XmlTextWriter writer = new XmlTextWriter(outputFilePath, System.Text.Encoding.Unicode);

            //Read in the report XML as an XML reader since it may be very large.
            XmlTextReader reader = new XmlTextReader(xmlFilePath);
            try
            {
                // With no resolver, DTDs and entities that the report refers to are not fetched
                // from outside.
                reader.XmlResolver = null;
                transform.Transform(reader, writer);
            }
            finally
            {
                // Both are closed here so the file handles are released even when the transform
                // throws; closing the writer also flushes it.
                reader.Close();
                writer.Close();
            }
        }

        /// <summary>
        /// Event handling for browsing for an XSL  stylesheet.
        /// </summary>
        /// <param name="sender">The object instance which sent this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void ClickBrowseForXslFileButton(object sender, EventArgs e)
        {
            // Only a file picked in the dialog is saved to settings, and it must already exist.
            // Typing a path into the box is not persisted.
            if (BrowseForFile("xsl", textXslFilePath, true, Shared.StylesheetRepositoryFolderPath))
            {
                Properties.Settings.Default.lastStylesheetPath = textXslFilePath.Text;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Event handling for browsing for an output file path.
        /// </summary>
        /// <param name="sender">The object instance which sent this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void ClickBrowseForOutputFileButton(object sender, EventArgs e)
        {
            List<string> filterExtensions = new List<string> { "html", "xsl", "xml", "htm" };

            // The output file does not need to exist yet, so the existence check is off.
            if (BrowseForFile(filterExtensions, textOutputFilePath, false))
            {
                Properties.Settings.Default.lastHtmlOutputPath = textOutputFilePath.Text;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Enable the create button if we have a stylesheet.
        /// </summary>
        /// <param name="sender">The object instance which sent this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void StylesheetPathChanged(object sender, EventArgs e)
        {
            ToggleCreateButton();
        }

        /// <summary>
        /// Enable the create button if we have a valid stylesheet.
        /// </summary>
        /// <param name="sender">The object instance which sent this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OutputPathChanged(object sender, EventArgs e) 
        {
            ToggleCreateButton();
        }

        /// <summary>
        /// Create is enabled only when the trimmed stylesheet path names an existing file and the
        /// trimmed output path is not blank. Both path-change handlers call this, so an edit to
        /// either box re-evaluates it.
        /// </summary>
        private void ToggleCreateButton()
        {
            // We always need an output path.
            string outputFilePath = textOutputFilePath.Text.Trim();

            //Our current stylesheet should always be set by default.
            string stylesheetPath = textXslFilePath.Text.Trim();

            // The stylesheet path HAS to exist and the output path can't be empty,
            // so we set the Enabled property based on both.
            createFileButton.Enabled = File.Exists(stylesheetPath) && outputFilePath.Length > 0;
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Launch a file dialog and start browing to a file.
        /// </summary>
        /// <param name="extensionList">A list of extensions to filter.</param>
        /// <param name="targetTextBox">Text box to update with our new path value.</param>
        /// <param name="checkFileExists">If true, forces our file selection to be an existing file.</param>
        /// <returns>True if we selected a file, false otherwise.</returns>
        private bool BrowseForFile(List<string> extensionList, TextBox targetTextBox, bool checkFileExists)
        {
            // Null keeps the dialog's own default starting folder.
            return BrowseForFile(extensionList, targetTextBox, checkFileExists, null);
        }

        /// <summary>
        /// Launch a file dialog and start browing to a file.
        /// </summary>
        /// <param name="extensionList">A list of extensions to filter.</param>
        /// <param name="targetTextBox">Text box to update with our new path value.</param>
        /// <param name="checkFileExists">If true, forces our file selection to be an existing file.</param>
        /// <param name="initialDirectory">Initial starting directory.  Null to use default.</param>
        /// <returns>True if we selected a file, false otherwise.</returns>
        private bool BrowseForFile(List<string> extensionList, TextBox targetTextBox, bool checkFileExists, string initialDirectory)
        {
            // The using block disposes the dialog on both return paths.
            using (OpenFileDialog browser = new OpenFileDialog())
            {
                browser.CheckFileExists = checkFileExists;

                // A "*" entry in the list becomes an All Files filter instead of an extension.
                SyraFen.FileDialogFilterBuilder FilterBuilder = new SyraFen.FileDialogFilterBuilder();

                //Add our file extension filters.
                foreach (string extension in extensionList)
                {
                    FilterBuilder.AddExtension(extension);
                }

                //Show the extensions in our filter, since this is the usual behavior.
                FilterBuilder.ShowExtensions = true;

                //Update the browser filter.
                browser.Filter = FilterBuilder.FilterString;

                // Null leaves the dialog's initial folder unchanged.
                if (initialDirectory != null)
                    browser.InitialDirectory = initialDirectory;

                //Run our browser. 
                if (browser.ShowDialog(this) == DialogResult.OK)
                {
                    //Update the text in the associated text box.
                    targetTextBox.Text = browser.FileName;
                
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Wraps a single extension in a list so the main overload can handle it.
        /// </summary>
        private bool BrowseForFile(string extension, TextBox targetTextBox, bool checkFileExists, string initialDirectory)
        {
            return BrowseForFile(new List<string>(new string[] { extension }), targetTextBox, checkFileExists, initialDirectory);
        }
        #endregion
    }
}
