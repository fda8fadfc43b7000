/*
 * Dialog that returns a server name, an https flag and credentials. Login and Cancel close it
 * through their DialogResult without any checks, so empty fields reach the caller as empty
 * strings.
 */
using System.Windows.Forms;

namespace Dalrafen.ProjectUtility
{
    /// <summary>
    /// Asks for the Dalrafen server (its web services, optionally over https) and the user's
    /// credentials.
    /// </summary>
    internal class Login : Form
    {
        /// <summary>
        /// Server and User are trimmed, but Pass is returned as typed, keeping any spaces.
        /// </summary>
        public string Server { get { return txtServer.Text.Trim(); } }
        public bool UseSSL { get { return chkSSL.Checked; } }
        public string User { get { return txtUser.Text.Trim(); } }
        public string Pass { get { return txtPass.Text; } }

        public Login()
        {
            InitializeComponent();
        }

        private Label lblServer;
        private TextBox txtServer;
        private CheckBox chkSSL;
        private Label lblUser;
        private TextBox txtUser;
        private Label lblPass;
        private TextBox txtPass;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblServer = new Label();
            this.txtServer = new TextBox();
            this.chkSSL = new CheckBox();
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.lblPass = new Label();
            this.txtPass = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(12, 15);
            this.lblServer.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(90, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(240, 20);
            this.txtServer.TabIndex = 0;
            this.txtServer.Text = System.Environment.MachineName;
            // 
            // chkSSL
            // 
            this.chkSSL.AutoSize = true;
            this.chkSSL.Location = new System.Drawing.Point(90, 38);
            this.chkSSL.Name = "chkSSL";
            this.chkSSL.TabIndex = 1;
            this.chkSSL.Text = "Use SSL (https)";
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 67);
            this.lblUser.Text = "User Id:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(90, 64);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(240, 20);
            this.txtUser.TabIndex = 2;
            // 
            // lblPass
            // 
            this.lblPass.AutoSize = true;
            this.lblPass.Location = new System.Drawing.Point(12, 93);
            this.lblPass.Text = "Password:";
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(90, 90);
            this.txtPass.Name = "txtPass";
            this.txtPass.Size = new System.Drawing.Size(240, 20);
            this.txtPass.TabIndex = 3;
            this.txtPass.UseSystemPasswordChar = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(174, 125);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "Login";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(255, 125);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // Login
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(345, 160);
            this.Controls.AddRange(new Control[] { this.lblServer, this.txtServer, this.chkSSL, this.lblUser, this.txtUser,
                this.lblPass, this.txtPass, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Login to Dalrafen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
