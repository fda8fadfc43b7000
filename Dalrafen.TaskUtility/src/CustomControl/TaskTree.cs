/*
 * A WinForms user control that lists tasks as a tree, grouped by project, status or office as
 * chosen in a drop-down. Initialize stores the task and project lists, builds the tree and sorts
 * it. Changing the drop-down parses the chosen name back into an enum value and rebuilds the tree.
 * Each group node's Tag holds the matching project, status text or office. Selecting a node raises
 * NodeClick with that Tag, the current option and whether it is the root.
 */
using Dalrafen.TaskUtility.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.CustomControl
{
    public class TaskTreeSelectEventArgs : EventArgs
    {
        public TreeNode Node { get; set; }

        public TaskTree.GroupOptionEnum Option { get; set; }

        public Object Selected { get; set; }

        public Boolean IsRoot { get; set; }
    }

    public class TaskTree : UserControl
    {
        public event EventHandler<TaskTreeSelectEventArgs> NodeClick;

        public enum GroupOptionEnum
        {
            ByProject,
            ByStatus,

            ByOffice
        }

        public GroupOptionEnum Option { get; set; }

        public TaskTree()
        {
            InitializeComponent();
            // The drop-down holds the enum names as text, so onIndexChanged can parse the selected
            // item back into GroupOptionEnum. Setting index 0 runs that handler once, and with no
            // tasks yet the tree shows the "(null)" placeholder.
            foreach (var s in Enum.GetNames(typeof(GroupOptionEnum)))
            {
                cbOption.Items.Add(s);
            }
            cbOption.SelectedIndex = 0;
        }

        private TreeNode _root;

        public void Initialize(IList<Task> tasks, IList<Project> projects)
        {
            _tasks = tasks;
            _projects = projects;
            renderTree();
            treeView1.Sort();
        }

        private void renderTree()
        {
            treeView1.Nodes.Clear();

            // When there is no task list, only a placeholder node is shown and _root is not
            // reassigned.
            if (_tasks == null)
            {
                treeView1.Nodes.Add("Current Tasks: (null)");
                return;
            }

            _root = treeView1.Nodes.Add("Current Tasks: " + _tasks.Count);


            switch (Option)
            {
                case GroupOptionEnum.ByProject:
                    // Each distinct ProjectId gets one node. If no project matches the id, the
                    // node reads "(none)" and its Tag is null.
                    foreach (var pair in _tasks.GroupBy(t => t.ProjectId))
                    {
                        var prj = _projects.FirstOrDefault(p => p.Id == pair.Key);
                        var name = prj == null ? "(none)" : prj.Name;

                        var node = _root.Nodes.Add(name);
                        node.Tag = prj;
                    }
                    break;
                case GroupOptionEnum.ByStatus:
                    foreach (var pair in _tasks.GroupBy(t => t.Status))
                    {
                        // The status value serves as both the node text and its Tag.
                        var node = _root.Nodes.Add(pair.Key);
                        node.Tag = pair.Key;
                    }
                    break;

                case GroupOptionEnum.ByOffice:

                    // Maps an office name to its node so that projects sharing an office sit under
                    // one parent. For example, two projects in office "North" give a single
                    // "North" node with two project children.
                    var officeNodes = new Dictionary<string, TreeNode>();
                    foreach (var pair in _tasks.GroupBy(t => t.ProjectId))
                    {
                        var prj = _projects.FirstOrDefault(p => p.Id == pair.Key);
                        if(prj != null)
                        {
                            var key = prj.Office == null ? "(None)" : prj.Office.Name;
                            if (!officeNodes.ContainsKey(key))
                            {
                                var officeNode = _root.Nodes.Add(key);
                                officeNode.Tag = prj.Office;
                                officeNodes.Add(key, officeNode);
                            }
                            var prjNode = officeNodes[key].Nodes.Add(prj.Name);
                            prjNode.Tag = prj;
                        }
                        else
                        {
                            // A task whose project is not found adds an empty "(None)" node with
                            // no Tag. It shares the key used for projects without an office, so
                            // both end up under the same node.
                            if (!officeNodes.ContainsKey("(None)"))
                                officeNodes.Add("(None)", _root.Nodes.Add("(None)"));
                        }

                        
                    }
                    break;




                default:
                    break;
            }

            _root.Expand();
        }

        private void onIndexChanged(object sender, EventArgs e)
        {
            // This value is only a placeholder: if parsing fails, Option and the tree are left
            // unchanged.
            GroupOptionEnum option = GroupOptionEnum.ByOffice;
            if(Enum.TryParse<GroupOptionEnum>(cbOption.SelectedItem.ToString(), true, out option))
            {
                Option = option;
                renderTree();
            }
        }

        private IList<Task> _tasks;
        private IList<Project> _projects;

        private void onAfterTreeSelect(object sender, TreeViewEventArgs e)
        {
            if(NodeClick != null)
            {
                NodeClick(this, new TaskTreeSelectEventArgs() 
                {
                    Node = e.Node,
                    Option =Option,
                    Selected = e.Node.Tag,
                    IsRoot = e.Node == _root
                });
            }
        }

        private System.ComponentModel.IContainer components = null;
        private ComboBox cbOption;
        private TreeView treeView1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cbOption = new ComboBox();
            this.treeView1 = new TreeView();
            this.SuspendLayout();
            // 
            // cbOption
            // 
            this.cbOption.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.cbOption.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOption.FormattingEnabled = true;
            this.cbOption.Location = new System.Drawing.Point(15, 13);
            this.cbOption.Name = "cbOption";
            this.cbOption.Size = new System.Drawing.Size(178, 21);
            this.cbOption.TabIndex = 0;
            this.cbOption.SelectedIndexChanged += new EventHandler(this.onIndexChanged);
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.treeView1.Location = new System.Drawing.Point(15, 51);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(178, 313);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.onAfterTreeSelect);
            // 
            // TaskTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.cbOption);
            this.Name = "TaskTree";
            this.Size = new System.Drawing.Size(213, 386);
            this.ResumeLayout(false);
        }
    }
}
