/*
 * Modal dialog that asks for the database server. The text box starts with the local machine name.
 * OK and Cancel close the dialog with the matching DialogResult.
 */
using System;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.UI
{
    /// <summary>
    /// Asks for the database server that holds SelvaTia. OK returns it through Server.
    /// </summary>
    public class LoginForm : Form
    {
        public string Server
        {
            // Trims surrounding spaces, so "  srv " is returned as "srv"; an empty box gives an
            // empty string.
            get { return txtServer.Text.Trim(); }
            set { txtServer.Text = value; }
        }

        public LoginForm()
        {
            InitializeComponent();
        }

        private Label label1;
        private TextBox txtServer;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtServer = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Database Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(110, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(220, 20);
            this.txtServer.TabIndex = 0;
            this.txtServer.Text = Environment.MachineName;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(174, 45);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(255, 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(345, 80);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
