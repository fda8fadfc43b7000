/*
 * A dialog that gathers the options for adding cloud projects: a stored token picked from those
 * the business layer returns, a version year, and four flags, of which hide-shared starts checked.
 * Callers read all of these through the public properties after OK.
 */
using System;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.UI
{
    /// <summary>
    /// Options for adding BIM360 projects: the stored token (credentials) to browse with, the Revit
    /// version of the projects, and which models to show.
    /// </summary>
    internal class BIM360OptionsForm : Form
    {
        public OAuthToken Token { get { return cbToken.SelectedItem as OAuthToken; } }
        public string RevitVersion { get { return cbVersion.Text; } }
        public bool UseLive { get { return chkLive.Checked; } }
        public bool HideShared { get { return chkHideShared.Checked; } }
        public bool IncludeUploaded { get { return chkUploaded.Checked; } }
        public bool AdjustModels { get { return chkAdjust.Checked; } }

        public BIM360OptionsForm(Business.Dalrafen dalrafen)
        {
            InitializeComponent();
            // The items are the token objects themselves, shown by their names, so Token can cast
            // SelectedItem back; with no tokens nothing is selected and Token is null.
            foreach (var t in dalrafen.GetBIM360Tokens()) cbToken.Items.Add(t);
            if (cbToken.Items.Count > 0) cbToken.SelectedIndex = 0;
            // Years run from 2019 to 2025, and the last one is the default.
            for (int v = 2019; v <= 2025; v++) cbVersion.Items.Add(v.ToString());
            cbVersion.SelectedIndex = cbVersion.Items.Count - 1;
        }

        private void onOk(object sender, EventArgs e)
        {
            // OK is refused only when no token is selected, which happens when the list is empty;
            // the dialog then stays open.
            if (Token == null)
            {
                MessageBox.Show(this, "There is no BIM360 token to browse with.");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private Label label1;
        private ComboBox cbToken;
        private Label label2;
        private ComboBox cbVersion;
        private CheckBox chkLive;
        private CheckBox chkHideShared;
        private CheckBox chkUploaded;
        private CheckBox chkAdjust;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.cbToken = new ComboBox();
            this.label2 = new Label();
            this.cbVersion = new ComboBox();
            this.chkLive = new CheckBox();
            this.chkHideShared = new CheckBox();
            this.chkUploaded = new CheckBox();
            this.chkAdjust = new CheckBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Text = "Credentials:";
            // 
            // cbToken
            // 
            this.cbToken.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbToken.Location = new System.Drawing.Point(100, 12);
            this.cbToken.Name = "cbToken";
            this.cbToken.Size = new System.Drawing.Size(230, 21);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Text = "Revit Version:";
            // 
            // cbVersion
            // 
            this.cbVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVersion.Location = new System.Drawing.Point(100, 39);
            this.cbVersion.Name = "cbVersion";
            this.cbVersion.Size = new System.Drawing.Size(80, 21);
            // 
            // chkLive
            // 
            this.chkLive.AutoSize = true;
            this.chkLive.Location = new System.Drawing.Point(100, 68);
            this.chkLive.Name = "chkLive";
            this.chkLive.Text = "Use live data";
            // 
            // chkHideShared
            // 
            this.chkHideShared.AutoSize = true;
            this.chkHideShared.Checked = true;
            this.chkHideShared.Location = new System.Drawing.Point(100, 91);
            this.chkHideShared.Name = "chkHideShared";
            this.chkHideShared.Text = "Hide Shared/Consumed folders";
            // 
            // chkUploaded
            // 
            this.chkUploaded.AutoSize = true;
            this.chkUploaded.Location = new System.Drawing.Point(100, 114);
            this.chkUploaded.Name = "chkUploaded";
            this.chkUploaded.Text = "Include uploaded (non-cloud) models";
            // 
            // chkAdjust
            // 
            this.chkAdjust.AutoSize = true;
            this.chkAdjust.Location = new System.Drawing.Point(100, 137);
            this.chkAdjust.Name = "chkAdjust";
            this.chkAdjust.Text = "Choose models per project";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(174, 170);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.onOk);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(255, 170);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // BIM360OptionsForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(345, 205);
            this.Controls.AddRange(new Control[] { this.label1, this.cbToken, this.label2, this.cbVersion, this.chkLive,
                this.chkHideShared, this.chkUploaded, this.chkAdjust, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BIM360OptionsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "BIM360 Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
