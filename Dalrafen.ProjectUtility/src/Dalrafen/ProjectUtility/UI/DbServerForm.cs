/*
 * A dialog that asks for a database server name. Server returns the trimmed text, and its setter
 * lets a caller prefill the box. Both buttons close the dialog directly with their own result.
 */
using System.Windows.Forms;

namespace Dalrafen.ProjectUtility.UI
{
    /// <summary>
    /// Asks for the database server (e.g. HOST\INSTANCE) to use when the Dalrafen server's own
    /// database can't be reached.
    /// </summary>
    internal class DbServerForm : Form
    {
        public string Server
        {
            get { return txtServer.Text.Trim(); }
            set { txtServer.Text = value; }
        }

        public DbServerForm()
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
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Size = new System.Drawing.Size(320, 30);
            this.label1.Text = "The database could not be reached. Please enter the database server (e.g. SERVER\\INSTANCE):";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(12, 45);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(320, 20);
            this.txtServer.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(176, 75);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(257, 75);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // DbServerForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(345, 110);
            this.Controls.AddRange(new Control[] { this.label1, this.txtServer, this.btnOk, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbServerForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Database Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
