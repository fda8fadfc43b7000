/*
 * Shows a list of projects as a three-level tree: a root node whose text carries the project
 * count, one node per office name, and one node per project under its office. Initialize swaps in
 * a new list, rebuilds the nodes and sorts them. The constructor builds an empty tree first, so
 * the root node always exists. Checking a node pushes its state down to every descendant,
 * GetCheckedProjects walks the tree for checked project nodes, and selecting any node raises
 * NodeClick.
 */
using Dalrafen.TaskUtility.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.CustomControl
{
	public partial class ProjectTree : UserControl
	{
		public event EventHandler<ProjectTreeSelectEventArgs> NodeClick;

		public bool CheckBoxes
		{
			get
			{
				return treeView1.CheckBoxes;
			}
			set
			{
				treeView1.CheckBoxes = value;
			}
		}

		private IList<Project> _allProjects = new List<Project>();

		public ProjectTree()
		{
			InitializeComponent();
			// With the list still empty this builds only the root, "Projects: 0", so code that
			// reads Nodes[0] works before Initialize is called.
			renderTree();
		}

		public void Initialize(IList<Project> allProjects)
		{
			_allProjects = allProjects;
			renderTree();
			treeView1.Sort();
		}

		public IList<Project> GetCheckedProjects()
		{
			List<Project> checkedProjects = new List<Project>();
			if (treeView1.Nodes.Count > 0)
			{
				// Collection starts below the root. Only nodes whose Tag is a Project are added,
				// so checked office nodes are skipped.
				collectCheckedProjects(treeView1.Nodes[0], checkedProjects);
			}
			return checkedProjects;
		}

		private void collectCheckedProjects(TreeNode parent, IList<Project> checkedProjects)
		{
			foreach (TreeNode child in parent.Nodes)
			{
				if (child.Checked && child.Tag is Project)
				{
					checkedProjects.Add(child.Tag as Project);
				}
				if (child.Nodes.Count > 0)
				{
					collectCheckedProjects(child, checkedProjects);
				}
			}
		}

		private void renderTree()
		{
			treeView1.Nodes.Clear();

			TreeNode rootNode = treeView1.Nodes.Add("Projects: " + _allProjects.Count);

			Dictionary<string, TreeNode> officeNodes = new Dictionary<string, TreeNode>();

			// Grouping is by the Office object, so two offices with the same name become separate
			// groups, as do a null office and one with an empty name. These groups share one
			// dictionary key, and the check below puts them under a single node; the last two, for
			// example, both land under "(no office assigned)".
			foreach (var officeGroup in _allProjects.GroupBy(p => p.Office))
			{
				string officeName = officeGroup.Key?.Name;
				if (string.IsNullOrEmpty(officeName))
				{
					officeName = "(no office assigned)";
				}
				if (!officeNodes.ContainsKey(officeName))
				{
					TreeNode officeNode = rootNode.Nodes.Add(officeName);
					officeNode.Tag = officeName;
					officeNodes[officeName] = officeNode;
				}

				foreach (Project p in officeGroup)
				{
					string pOfficeName = p.Office?.Name;
					if (string.IsNullOrEmpty(pOfficeName))
					{
						pOfficeName = "(no office assigned)";
					}
					TreeNode projectNode = officeNodes[pOfficeName].Nodes.Add(p.Name);
					projectNode.Tag = p;
				}
			}

			rootNode.ExpandAll();
		}

		private void afterNodeSelect(object sender, TreeViewEventArgs e)
		{
			if (NodeClick != null)
			{
				// Selected is the Project for a project node, the office name string for an office
				// node, and null for the root.
				NodeClick(this, new ProjectTreeSelectEventArgs()
				{
					Node = e.Node,
					Selected = e.Node.Tag,
					IsRoot = e.Node == treeView1.Nodes[0]
				});
			}
		}

		private void updateTreeNodes(TreeNode parent, bool shouldBeChecked)
		{
			foreach (TreeNode child in parent.Nodes)
			{
				child.Checked = shouldBeChecked;
				if (child.Nodes.Count > 0)
				{
					updateTreeNodes(child, shouldBeChecked);
				}
			}
		}

		bool _isUpdating = false;

		private void afterNodeCheck(object sender, TreeViewEventArgs e)
		{
			try
			{
				_isUpdating = true;
				bool isChecked = e.Node.Checked;
				updateTreeNodes(e.Node, isChecked);
			}
			catch { }
			finally
			{
				_isUpdating = false;
			}
		}
	}

	public class ProjectTreeSelectEventArgs : EventArgs
	{
		public TreeNode Node { get; set; }

		public object Selected { get; set; }

		public bool IsRoot { get; set; }
	}
}
