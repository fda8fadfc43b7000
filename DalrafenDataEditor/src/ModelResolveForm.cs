/*
 * Dialog that lists the models a loaded table refers to and moves one model's rows onto another
 * through Controller.ChangeElementRefIds. The constructor fills the list, sorted by name. It
 * offers as targets only models that exist in the database and have a non-negative ref id. onMove
 * takes the list selection as the source and the combo selection as the target. OK starts disabled
 * and is enabled after a successful move, so a DialogResult of OK tells the caller the data
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalrafenDataEditor.Models;

namespace DalrafenDataEditor
{
    /// <summary>
    /// Shows the models the table's rows refer to. The rows of one model ("From") can be moved to
    /// another ("To"), which rewrites their UniqueId prefixes in the database. OK after a move lets
    /// the editor reload the table.
    /// </summary>
    public class ModelResolveForm : Form
    {
        private Controller _controller;
        private DalrafenDataTable _data;

        public ModelResolveForm(Controller controller, IList<ElementModel> models, DalrafenDataTable data)
        {
            _controller = controller;
            _data = data;
            InitializeComponent();
            foreach (var m in models.OrderBy(m => m.ModelName))
            {
                var item = new ListViewItem(new string[] { m.ModelName, m.ModelRefId.ToString(), m.ElementCount.ToString(),
                    m.ExistsInDatabase ? "Yes" : "No", m.ExistsInProject ? "Yes" : "No" });
                item.Tag = m;
                listView1.Items.Add(item);
                // A model with a negative ModelRefId, or one missing from the database, can be
                // moved from but never chosen as a target.
                if (m.ModelRefId >= 0 && m.ExistsInDatabase) cbTo.Items.Add(m);
            }
        }

        private void onMove(object sender, EventArgs e)
        {
            var from = listView1.SelectedItems.Count > 0 ? listView1.SelectedItems[0].Tag as ElementModel : null;
            var to = cbTo.SelectedItem as ElementModel;
            // from == to compares references. Both sides come from the same ElementModel objects
            // placed in Tag and in the combo, so picking the same model is caught here.
            if (from == null || to == null || from == to)
            {
                MessageBox.Show(this, "Please select the model to move from and a different model to move to.");
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                var count = _controller.ChangeElementRefIds(_data, from, to);
                MessageBox.Show(this, "Moved " + count + " row(s) from " + from.ModelName + " to " + to.ModelName + ".");
                // The element counts shown in the list are not refreshed after a move.
                btnOk.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private ListView listView1;
        private Label lblTo;
        private ComboBox cbTo;
        private Button btnMove;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.lblTo = new Label();
            this.cbTo = new ComboBox();
            this.btnMove = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listView1.Columns.Add("Model", 200);
            this.listView1.Columns.Add("Ref Id", 60);
            this.listView1.Columns.Add("Elements", 70);
            this.listView1.Columns.Add("In Database", 80);
            this.listView1.Columns.Add("In Project", 80);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(12, 12);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(520, 250);
            this.listView1.View = View.Details;
            // 
            // lblTo
            // 
            this.lblTo.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(12, 277);
            this.lblTo.Text = "Move selected model's rows to:";
            // 
            // cbTo
            // 
            this.cbTo.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cbTo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTo.Location = new System.Drawing.Point(180, 274);
            this.cbTo.Name = "cbTo";
            this.cbTo.Size = new System.Drawing.Size(250, 21);
            // 
            // btnMove
            // 
            this.btnMove.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnMove.Location = new System.Drawing.Point(436, 272);
            this.btnMove.Name = "btnMove";
            this.btnMove.Size = new System.Drawing.Size(96, 23);
            this.btnMove.Text = "Move";
            this.btnMove.Click += new EventHandler(this.onMove);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(376, 310);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(457, 310);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // ModelResolveForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(544, 345);
            this.Controls.AddRange(new Control[] { this.listView1, this.lblTo, this.cbTo, this.btnMove, this.btnOk, this.btnCancel });
            this.Name = "ModelResolveForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Resolve Models";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
