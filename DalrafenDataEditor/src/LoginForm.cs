/*
 * Modal dialog that opens a connection to the settings server and lists its projects. Connect gets
 * the connection string from Controller.InitConnection and then fills the sorted project list from
 * Controller.GetProjects. OK is enabled only when a connection and a selected project both exist,
 * and the caller then reads Connection and SelectedProject.
 */
using System;
using System.Windows.Forms;
using DalrafenDataEditor.Models;

namespace DalrafenDataEditor
{
    /// <summary>
    /// Connects to a SelvaTia server (Windows or SQL authentication) and lets the user pick one of
    /// its projects. OK returns the SelvaTia connection string and the chosen project.
    /// </summary>
    public class LoginForm : Form
    {
        public string Connection { get; private set; }

        public Project SelectedProject
        {
            // The as cast gives null when nothing is selected.
            get { return cbProject.SelectedItem as Project; }
        }

        public LoginForm()
        {
            InitializeComponent();
            // Runs the handler once so the user and password boxes match the checkbox's initial
            // state.
            onAuthChanged(this, EventArgs.Empty);
        }

        private void onAuthChanged(object sender, EventArgs e)
        {
            txtUser.Enabled = !chkWinAuth.Checked;
            txtPass.Enabled = !chkWinAuth.Checked;
        }

        private void onConnect(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Only the server name is trimmed; the user name and password are passed as typed.
                Connection = Controller.InitConnection(txtServer.Text.Trim(), chkWinAuth.Checked, txtUser.Text, txtPass.Text);
                // Cleared only after InitConnection succeeds. If it throws, earlier projects stay
                // listed, but Connection is null, so OK stays disabled.
                cbProject.Items.Clear();
                foreach (var p in Controller.GetProjects(Connection))
                    cbProject.Items.Add(p);
                // The list is sorted by each Project's ToString, which is its Name, so index 0 is
                // the first name alphabetically.
                if (cbProject.Items.Count > 0) cbProject.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Connection = null;
                MessageBox.Show(this, "Unable to connect: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
                btnOk.Enabled = Connection != null && cbProject.SelectedItem != null;
            }
        }

        private Label lblServer;
        private TextBox txtServer;
        private CheckBox chkWinAuth;
        private Label lblUser;
        private TextBox txtUser;
        private Label lblPass;
        private TextBox txtPass;
        private Button btnConnect;
        private Label lblProject;
        private ComboBox cbProject;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblServer = new Label();
            this.txtServer = new TextBox();
            this.chkWinAuth = new CheckBox();
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.lblPass = new Label();
            this.txtPass = new TextBox();
            this.btnConnect = new Button();
            this.lblProject = new Label();
            this.cbProject = new ComboBox();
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
            this.txtServer.Location = new System.Drawing.Point(100, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(230, 20);
            this.txtServer.TabIndex = 0;
            // 
            // chkWinAuth
            // 
            this.chkWinAuth.AutoSize = true;
            this.chkWinAuth.Location = new System.Drawing.Point(100, 38);
            this.chkWinAuth.Name = "chkWinAuth";
            this.chkWinAuth.TabIndex = 1;
            this.chkWinAuth.Text = "Windows Authentication";
            this.chkWinAuth.CheckedChanged += new EventHandler(this.onAuthChanged);
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 67);
            this.lblUser.Text = "User:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(100, 64);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(230, 20);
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
            this.txtPass.Location = new System.Drawing.Point(100, 90);
            this.txtPass.Name = "txtPass";
            this.txtPass.Size = new System.Drawing.Size(230, 20);
            this.txtPass.TabIndex = 3;
            this.txtPass.UseSystemPasswordChar = true;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(255, 116);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new EventHandler(this.onConnect);
            // 
            // lblProject
            // 
            this.lblProject.AutoSize = true;
            this.lblProject.Location = new System.Drawing.Point(12, 152);
            this.lblProject.Text = "Project:";
            // 
            // cbProject
            // 
            this.cbProject.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProject.Location = new System.Drawing.Point(100, 149);
            this.cbProject.Name = "cbProject";
            this.cbProject.Size = new System.Drawing.Size(230, 21);
            this.cbProject.Sorted = true;
            this.cbProject.TabIndex = 5;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(174, 185);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(255, 185);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnConnect;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(345, 222);
            this.Controls.AddRange(new Control[] { this.lblServer, this.txtServer, this.chkWinAuth, this.lblUser, this.txtUser,
                this.lblPass, this.txtPass, this.btnConnect, this.lblProject, this.cbProject, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Login to Dalrafen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
