/*
 * onLoad starts the flow: it validates the root through IFolders, builds the Folder tree and its
 * files, fills the template list and mirrors the tree into TreeView nodes, each tagged with its
 * Folder. After that the check and selection handlers work directly on those shared Folder and
 * File objects. onOk collects the checked folders and validates each with
 * IFolders.ValidateNewFolder. Only when all of them pass does it publish the list in
 * ProjectsToCreate and set DialogResult to OK. The caller reads ProjectsToCreate and
 * TemplateProject after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility
{
    /// <summary>
    /// Shows the folders under a root that hold models (disk, Revit Server or BIM360, through the
    /// given IFolders). The checked folders become new projects; folders that already are projects
    /// can't be checked. The models panel shows the selected folder's models; unchecked ones are
    /// left out of the project. A template project may be chosen to copy settings from.
    /// </summary>
    internal class AddProjectsForm : Form
    {
        private readonly string _rootPath;
        private readonly IFolders _folders;
        private readonly Business.Dalrafen _dalrafen;
        /// <summary>
        /// Set only in onLoad and stays null if reading the root throws; onAfterCheck compares
        /// nodes against it.
        /// </summary>
        private Folder _root;

        public AddProjectsForm(string rootPath, IFolders folders, Business.Dalrafen dalrafen)
        {
            _rootPath = rootPath;
            _folders = folders;
            _dalrafen = dalrafen;
            InitializeComponent();
            // Must follow InitializeComponent, because the setter writes to splitContainer1, which
            // is null until then.
            ShowModelsPanel = true;
        }

        /// <summary>The text of the root node; the root path when not set.</summary>
        public string RootFolderName { get; set; }

        public bool ShowModelsPanel
        {
            get { return !splitContainer1.Panel2Collapsed; }
            set { splitContainer1.Panel2Collapsed = !value; }
        }

        /// <summary>
        /// Starts as an empty list and is replaced only by a successful onOk, so a cancelled dialog
        /// yields an empty list, not null.
        /// </summary>
        public IList<Folder> ProjectsToCreate { get; private set; } = new List<Folder>();

        public DalrafenProject TemplateProject
        {
            // Item 0 is the string "(none)", so the as-cast gives null when no template project is
            // chosen.
            get { return cbTemplate.SelectedItem as DalrafenProject; }
        }

        private void onLoad(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _folders.ValidateRoot(_rootPath);
                _root = _folders.GetFolders(_rootPath);
                // Files must be filled before buildNode runs, because buildNode labels model
                // folders with f.Files.Count.
                _folders.PopulateFiles(_root, true);

                cbTemplate.Items.Add("(none)");
                foreach (var p in _dalrafen.GetAllProjects().OrderBy(p => p.Name)) cbTemplate.Items.Add(p);
                cbTemplate.DisplayMember = "Name";
                cbTemplate.SelectedIndex = 0;

                treeView1.Nodes.Clear();
                var rootNode = buildNode(_root);
                // Only the root node's text is replaced; a folder with a project or models below
                // the root keeps the suffix buildNode gave it.
                rootNode.Text = string.IsNullOrEmpty(RootFolderName) ? _root.FullName : RootFolderName;
                treeView1.Nodes.Add(rootNode);
                rootNode.ExpandAll();
            }
            catch (Exception ex)
            {
                // The error is only shown and the dialog stays open, possibly with an empty tree
                // or a template list that is already filled.
                MessageBox.Show(this, "Unable to read " + _rootPath + ": " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private TreeNode buildNode(Folder f)
        {
            var node = new TreeNode(f.Name) { Tag = f };
            // The existing-project label takes precedence, so a project folder that also holds
            // models shows no model count.
            if (f.Project != null)
            {
                node.Text = f.Name + " (existing project)";
                node.ForeColor = Color.Gray;
            }
            else if (f.Contents == Folder.ContentsEnum.ContainsModels)
            {
                node.Text = f.Name + " (" + f.Files.Count + " model(s))";
            }
            foreach (var child in f.Children) node.Nodes.Add(buildNode(child));
            return node;
        }

        private void onAfterCheck(object sender, TreeViewEventArgs e)
        {
            var f = e.Node.Tag as Folder;
            // && binds tighter than ||, so the root is refused only when its FullName is empty.
            // Unchecking here raises AfterCheck again with Checked false, which this condition
            // ignores, so the handler does not loop.
            if (e.Node.Checked && (f == null || f.Project != null || f == _root && string.IsNullOrEmpty(f.FullName)))
                e.Node.Checked = false;
        }

        private void onAfterSelect(object sender, TreeViewEventArgs e)
        {
            // The model list is rebuilt on every selection and shows all files that GetAllFiles
            // returns for the selected folder, not only that folder's own Files.
            listView1.Items.Clear();
            var f = e.Node.Tag as Folder;
            if (f == null) return;
            foreach (var file in f.GetAllFiles())
            {
                listView1.Items.Add(new ListViewItem(file.FullName) { Checked = file.Include, Tag = file });
            }
        }

        private void onItemChecked(object sender, ItemCheckedEventArgs e)
        {
            var file = e.Item.Tag as File;
            // The Include flag is stored on the File object rather than in the list view, so it
            // stays with the File after the list is cleared for another selection.
            if (file != null) file.Include = e.Item.Checked;
        }

        private void collectChecked(TreeNodeCollection nodes, IList<Folder> result)
        {
            foreach (TreeNode n in nodes)
            {
                // A checked parent does not check its children; each node counts only for itself,
                // and the result is in depth-first tree order.
                if (n.Checked && n.Tag is Folder) result.Add((Folder)n.Tag);
                collectChecked(n.Nodes, result);
            }
        }

        private void onOk(object sender, EventArgs e)
        {
            var chosen = new List<Folder>();
            collectChecked(treeView1.Nodes, chosen);
            if (chosen.Count == 0)
            {
                MessageBox.Show(this, "Please check the folder(s) to create projects from.");
                return;
            }
            try
            {
                // The first folder that fails stops the loop; its message is shown, the dialog
                // stays open and ProjectsToCreate keeps its previous value.
                foreach (var f in chosen) _folders.ValidateNewFolder(f.FullName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                return;
            }
            ProjectsToCreate = chosen;
            // Setting DialogResult on a modal form closes it; the Cancel button needs no handler
            // because its DialogResult and CancelButton (Esc) close the form with Cancel.
            DialogResult = DialogResult.OK;
        }

        private SplitContainer splitContainer1;
        private TreeView treeView1;
        private ListView listView1;
        private Label label1;
        private ComboBox cbTemplate;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.treeView1 = new TreeView();
            this.listView1 = new ListView();
            this.label1 = new Label();
            this.cbTemplate = new ComboBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(12, 12);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new System.Drawing.Size(760, 400);
            this.splitContainer1.SplitterDistance = 360;
            // 
            // treeView1
            // 
            this.treeView1.CheckBoxes = true;
            this.treeView1.Dock = DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.AfterCheck += new TreeViewEventHandler(this.onAfterCheck);
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.onAfterSelect);
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.Add("Model", 380);
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.Name = "listView1";
            this.listView1.View = View.Details;
            this.listView1.ItemChecked += new ItemCheckedEventHandler(this.onItemChecked);
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 427);
            this.label1.Text = "Template project:";
            // 
            // cbTemplate
            // 
            this.cbTemplate.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cbTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTemplate.Location = new System.Drawing.Point(110, 424);
            this.cbTemplate.Name = "cbTemplate";
            this.cbTemplate.Size = new System.Drawing.Size(250, 21);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(616, 422);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "Create";
            this.btnOk.Click += new EventHandler(this.onOk);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(697, 422);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // AddProjectsForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(784, 457);
            this.Controls.AddRange(new Control[] { this.splitContainer1, this.label1, this.cbTemplate, this.btnOk, this.btnCancel });
            this.Name = "AddProjectsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add Projects";
            this.Load += new EventHandler(this.onLoad);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
