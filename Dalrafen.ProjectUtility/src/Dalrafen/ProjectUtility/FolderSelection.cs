/*
 * Dialog for choosing an existing folder. The text box holds the choice, and Browse fills it from
 * the system folder picker. OK closes the dialog only when the trimmed text names an existing
 * directory.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Dalrafen.ProjectUtility
{
    /// <summary>
    /// Asks for a disk folder (typed or browsed). OK only when the folder exists.
    /// </summary>
    internal class FolderSelection : Form
    {
        public string SelectedFolder
        {
            get { return txtFolder.Text.Trim(); }
            set { txtFolder.Text = value; }
        }

        public FolderSelection()
        {
            InitializeComponent();
        }

        private void onBrowse(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                // The picker starts at the current text, and if the user cancels, the text is left
                // unchanged.
                dlg.SelectedPath = SelectedFolder;
                if (dlg.ShowDialog(this) == DialogResult.OK) SelectedFolder = dlg.SelectedPath;
            }
        }

        private void onOk(object sender, EventArgs e)
        {
            // btnOk has no DialogResult and is also the AcceptButton, so both Enter and a click
            // pass through this check. An empty text fails it.
            if (!Directory.Exists(SelectedFolder))
            {
                MessageBox.Show(this, "The folder does not exist: " + SelectedFolder);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private Label label1;
        private TextBox txtFolder;
        private Button btnBrowse;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtFolder = new TextBox();
            this.btnBrowse = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Text = "Root folder of the projects:";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(12, 28);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(360, 20);
            this.txtFolder.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(378, 26);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(30, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new EventHandler(this.onBrowse);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(252, 60);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.onOk);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(333, 60);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // FolderSelection
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 95);
            this.Controls.AddRange(new Control[] { this.label1, this.txtFolder, this.btnBrowse, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FolderSelection";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Folder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
