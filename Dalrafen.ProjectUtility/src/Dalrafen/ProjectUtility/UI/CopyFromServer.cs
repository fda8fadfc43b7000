/*
 * A dialog that lists another server's projects when the user presses List, then returns the
 * checked ones through SelectedProjects together with the convert flag. The Copy button closes the
 * dialog with OK directly. A caller can therefore receive an empty selection if List was never
 * pressed or nothing was checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.UI
{
    /// <summary>
    /// Lists the projects of another Dalrafen server (read from its database) and lets the user
    /// check the ones to copy here, optionally turning Revit Server projects into remote ones.
    /// </summary>
    internal class CopyFromServer : Form
    {
        public string CopyFromServerName { get { return txtServer.Text.Trim(); } }

        public bool ConvertRevitServer { get { return chkConvert.Checked; } }

        public IList<DalrafenProject> SelectedProjects
        {
            // Builds a new list from the items checked at the moment it is read; every item is a
            // project object added by onList.
            get { return clbProjects.CheckedItems.Cast<DalrafenProject>().ToList(); }
        }

        public CopyFromServer()
        {
            InitializeComponent();
        }

        private void onList(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Clearing first means a failed listing leaves the box empty instead of showing
                // the previous server's projects.
                clbProjects.Items.Clear();
                // A separate business-layer instance is built for the typed server name, which is
                // passed on unvalidated.
                var source = new Business.Dalrafen(CopyFromServerName);
                if (!source.TestDbConnection())
                    throw new ApplicationException("Unable to reach the database of " + CopyFromServerName);
                foreach (var p in source.GetAllProjects().OrderBy(p => p.Name)) clbProjects.Items.Add(p);
            }
            catch (Exception ex)
            {
                // Every failure, including an unreachable database, is shown with its exception
                // type name; the finally block restores the cursor in all cases.
                MessageBox.Show(this, ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private Label label1;
        private TextBox txtServer;
        private Button btnList;
        private CheckedListBox clbProjects;
        private CheckBox chkConvert;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtServer = new TextBox();
            this.btnList = new Button();
            this.clbProjects = new CheckedListBox();
            this.chkConvert = new CheckBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Text = "Copy from server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(110, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(200, 20);
            // 
            // btnList
            // 
            this.btnList.Location = new System.Drawing.Point(316, 10);
            this.btnList.Name = "btnList";
            this.btnList.Text = "List";
            this.btnList.Click += new EventHandler(this.onList);
            // 
            // clbProjects
            // 
            this.clbProjects.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.clbProjects.CheckOnClick = true;
            this.clbProjects.DisplayMember = "Name";
            this.clbProjects.Location = new System.Drawing.Point(12, 40);
            this.clbProjects.Name = "clbProjects";
            this.clbProjects.Size = new System.Drawing.Size(380, 260);
            // 
            // chkConvert
            // 
            this.chkConvert.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.chkConvert.AutoSize = true;
            this.chkConvert.Location = new System.Drawing.Point(12, 310);
            this.chkConvert.Name = "chkConvert";
            this.chkConvert.Text = "Convert Revit Server projects to remote";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(236, 335);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "Copy";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(317, 335);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // CopyFromServer
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(404, 370);
            this.Controls.AddRange(new Control[] { this.label1, this.txtServer, this.btnList, this.clbProjects, this.chkConvert, this.btnOk, this.btnCancel });
            this.Name = "CopyFromServer";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Copy Projects From Another Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
