/*
 * Shows a caller-supplied DataTable of errors in a grid that fills the whole window. The
 * constructor builds the controls first and then binds the table as the grid's data source.
 */
namespace PelraVio.AppVSuite.DuplicateRootDetector
{
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    /// <summary>
    /// Form displaying a table of errors.
    /// </summary>
    internal class ErrorDisplayForm : System.Windows.Forms.Form
    {
        #region Class Members
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView errorView;
        private DataTable errorTable;
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize a new instance of the ErrorDisplayForm class.
        /// </summary>
        /// <param name="errorTable">Table containing our error data.</param>
        public ErrorDisplayForm(DataTable errorTable)
        {
            InitializeComponent();
            this.errorTable = errorTable;
            // Binding has to come after InitializeComponent, because errorView is null until then.
            // The grid takes its columns from whatever the table holds, so a table with no rows
            // shows only headers.
            errorView.DataSource = this.errorTable;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.errorView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.errorView)).BeginInit();
            this.SuspendLayout();
            // 
            // errorView
            // 
            this.errorView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.errorView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorView.Location = new System.Drawing.Point(0, 0);
            this.errorView.Name = "errorView";
            this.errorView.Size = new System.Drawing.Size(753, 392);
            this.errorView.TabIndex = 0;
            // 
            // ErrorDisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(753, 392);
            this.Controls.Add(this.errorView);
            this.Name = "ErrorDisplayForm";
            this.Text = "ErrorDisplayForm";
            ((System.ComponentModel.ISupportInitialize)(this.errorView)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
