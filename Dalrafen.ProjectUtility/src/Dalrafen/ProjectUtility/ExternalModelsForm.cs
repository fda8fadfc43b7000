/*
 * Modal dialog that collects model paths and a replace flag. OK and Cancel close it through their
 * DialogResult, and the caller then reads Items and Replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility
{
    /// <summary>
    /// Asks for the paths of external models (one a line) to attach to a project, and whether they
    /// replace the project's current external models.
    /// </summary>
    internal class ExternalModelsForm : Form
    {
        public IList<string> Items
        {
            // The list is rebuilt on each read: lines are trimmed and blank ones dropped, so lines
            // "  a", "" and " b " yield "a" and "b".
            get { return txtModels.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList(); }
        }

        public bool Replace { get { return chkReplace.Checked; } }

        public ExternalModelsForm(DalrafenProject.ProjectTypeEnum projectType)
        {
            InitializeComponent();
            Text = "External Models (" + projectType + " project)";
        }

        private Label label1;
        private TextBox txtModels;
        private CheckBox chkReplace;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtModels = new TextBox();
            this.chkReplace = new CheckBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Text = "Model paths, one per line:";
            // 
            // txtModels
            // 
            this.txtModels.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtModels.Location = new System.Drawing.Point(12, 28);
            this.txtModels.Multiline = true;
            this.txtModels.Name = "txtModels";
            this.txtModels.ScrollBars = ScrollBars.Both;
            this.txtModels.Size = new System.Drawing.Size(460, 220);
            this.txtModels.TabIndex = 0;
            this.txtModels.WordWrap = false;
            // 
            // chkReplace
            // 
            this.chkReplace.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.chkReplace.AutoSize = true;
            this.chkReplace.Location = new System.Drawing.Point(12, 259);
            this.chkReplace.Name = "chkReplace";
            this.chkReplace.TabIndex = 1;
            this.chkReplace.Text = "Replace the current external models";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(316, 255);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(397, 255);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // ExternalModelsForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 290);
            this.Controls.AddRange(new Control[] { this.label1, this.txtModels, this.chkReplace, this.btnOk, this.btnCancel });
            this.Name = "ExternalModelsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
