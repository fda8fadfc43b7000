/*
 * A modal dialog that collects a server folder path and a version year; callers read
 * SelectedFolder and SelectedVersion once the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace Dalrafen.ProjectUtility
{
    /// <summary>
    /// Asks for a Revit Server folder (RSN://host/path) and the Revit Server version it runs.
    /// </summary>
    internal class RSFolderSelection : Form
    {
        public string SelectedFolder { get { return txtFolder.Text.Trim(); } }

        public string SelectedVersion { get { return cbVersion.Text; } }

        public RSFolderSelection()
        {
            InitializeComponent();
            // Offers the years 2015 to 2025 and selects the last, so the default is 2025; because
            // the list is drop-down only, SelectedVersion is always one of these strings.
            for (int v = 2015; v <= 2025; v++) cbVersion.Items.Add(v.ToString());
            cbVersion.SelectedIndex = cbVersion.Items.Count - 1;
            // Prefills a folder on this machine as a starting point the user can edit.
            txtFolder.Text = "RSN://" + Environment.MachineName + "/Projects";
        }

        private void onOk(object sender, EventArgs e)
        {
            if (!SelectedFolder.ToUpper().StartsWith("RSN://"))
            {
                MessageBox.Show(this, "The folder must start with RSN://");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private Label label1;
        private TextBox txtFolder;
        private Label label2;
        private ComboBox cbVersion;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtFolder = new TextBox();
            this.label2 = new Label();
            this.cbVersion = new ComboBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Text = "Revit Server folder (RSN://server/folder):";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(12, 28);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(396, 20);
            this.txtFolder.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 61);
            this.label2.Text = "Version:";
            // 
            // cbVersion
            // 
            this.cbVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVersion.Location = new System.Drawing.Point(70, 58);
            this.cbVersion.Name = "cbVersion";
            this.cbVersion.Size = new System.Drawing.Size(80, 21);
            this.cbVersion.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(252, 90);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.onOk);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(333, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // RSFolderSelection
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 125);
            this.Controls.AddRange(new Control[] { this.label1, this.txtFolder, this.label2, this.cbVersion, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RSFolderSelection";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Revit Server Folder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
