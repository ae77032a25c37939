namespace PelraVio.AppVSuite.DuplicateRootDetector
{
    partial class XslTransformForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.createFileButton = new System.Windows.Forms.Button();
            this.lblXslFilePath = new System.Windows.Forms.Label();
            this.textXslFilePath = new System.Windows.Forms.TextBox();
            this.textOutputFilePath = new System.Windows.Forms.TextBox();
            this.lblOutputFilePath = new System.Windows.Forms.Label();
            this.browseForXslFileButton = new System.Windows.Forms.Button();
            this.browseForOutputFileButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // createFileButton
            // 
            this.createFileButton.Location = new System.Drawing.Point(336, 130);
            this.createFileButton.Margin = new System.Windows.Forms.Padding(4);
            this.createFileButton.Name = "createFileButton";
            this.createFileButton.Size = new System.Drawing.Size(119, 37);
            this.createFileButton.TabIndex = 6;
            this.createFileButton.Text = "&Create File";
            this.createFileButton.UseVisualStyleBackColor = true;
            this.createFileButton.Click += new System.EventHandler(this.ClickCreateFileButton);
            // 
            // lblXslFilePath
            // 
            this.lblXslFilePath.AutoSize = true;
            this.lblXslFilePath.Location = new System.Drawing.Point(8, 11);
            this.lblXslFilePath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblXslFilePath.Name = "lblXslFilePath";
            this.lblXslFilePath.Size = new System.Drawing.Size(137, 17);
            this.lblXslFilePath.TabIndex = 0;
            this.lblXslFilePath.Text = "X&SL Stylesheet Path";
            // 
            // textXslFilePath
            // 
            this.textXslFilePath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textXslFilePath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.textXslFilePath.Location = new System.Drawing.Point(8, 31);
            this.textXslFilePath.Margin = new System.Windows.Forms.Padding(4);
            this.textXslFilePath.Name = "textXslFilePath";
            this.textXslFilePath.Size = new System.Drawing.Size(645, 22);
            this.textXslFilePath.TabIndex = 1;
            this.textXslFilePath.TextChanged += new System.EventHandler(this.StylesheetPathChanged);
            // 
            // textOutputFilePath
            // 
            this.textOutputFilePath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textOutputFilePath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.textOutputFilePath.Location = new System.Drawing.Point(8, 89);
            this.textOutputFilePath.Margin = new System.Windows.Forms.Padding(4);
            this.textOutputFilePath.Name = "textOutputFilePath";
            this.textOutputFilePath.Size = new System.Drawing.Size(645, 22);
            this.textOutputFilePath.TabIndex = 4;
            this.textOutputFilePath.TextChanged += new System.EventHandler(this.OutputPathChanged);
            // 
            // lblOutputFilePath
            // 
            this.lblOutputFilePath.AutoSize = true;
            this.lblOutputFilePath.Location = new System.Drawing.Point(8, 69);
            this.lblOutputFilePath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOutputFilePath.Name = "lblOutputFilePath";
            this.lblOutputFilePath.Size = new System.Drawing.Size(110, 17);
            this.lblOutputFilePath.TabIndex = 3;
            this.lblOutputFilePath.Text = "&Output File Path";
            // 
            // browseForXslFileButton
            // 
            this.browseForXslFileButton.Location = new System.Drawing.Point(663, 25);
            this.browseForXslFileButton.Margin = new System.Windows.Forms.Padding(4);
            this.browseForXslFileButton.Name = "btnBrowseXsl";
            this.browseForXslFileButton.Size = new System.Drawing.Size(119, 37);
            this.browseForXslFileButton.TabIndex = 2;
            this.browseForXslFileButton.Text = "&Browse...";
            this.browseForXslFileButton.UseVisualStyleBackColor = true;
            this.browseForXslFileButton.Click += new System.EventHandler(this.ClickBrowseForXslFileButton);
            // 
            // browseForOutputFileButton
            // 
            this.browseForOutputFileButton.Location = new System.Drawing.Point(663, 82);
            this.browseForOutputFileButton.Margin = new System.Windows.Forms.Padding(4);
            this.browseForOutputFileButton.Name = "browseForOutputFileButton";
            this.browseForOutputFileButton.Size = new System.Drawing.Size(119, 37);
            this.browseForOutputFileButton.TabIndex = 5;
            this.browseForOutputFileButton.Text = "B&rowse...";
            this.browseForOutputFileButton.UseVisualStyleBackColor = true;
            this.browseForOutputFileButton.Click += new System.EventHandler(this.ClickBrowseForOutputFileButton);
            // 
            // XslTransformForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(789, 178);
            this.Controls.Add(this.browseForOutputFileButton);
            this.Controls.Add(this.browseForXslFileButton);
            this.Controls.Add(this.lblOutputFilePath);
            this.Controls.Add(this.textOutputFilePath);
            this.Controls.Add(this.textXslFilePath);
            this.Controls.Add(this.lblXslFilePath);
            this.Controls.Add(this.createFileButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "XslTransformForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create HTML Root Folder Report";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button createFileButton;
        private System.Windows.Forms.Label lblXslFilePath;
        private System.Windows.Forms.TextBox textXslFilePath;
        private System.Windows.Forms.TextBox textOutputFilePath;
        private System.Windows.Forms.Label lblOutputFilePath;
        private System.Windows.Forms.Button browseForXslFileButton;
        private System.Windows.Forms.Button browseForOutputFileButton;
    }
}
