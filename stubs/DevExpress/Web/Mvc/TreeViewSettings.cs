// Stands in for DevExpress.Web.Mvc's TreeViewSettings and MVCxTreeViewNode (not served): a
// checkable tree of named nodes and its client-side event names.
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace DevExpress.Web.Mvc
{
    /// <summary>
    /// Nodes and settings only hold values here; nothing renders the tree or raises its client-side
    /// events.
    /// </summary>
    public class MVCxTreeViewNode
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public bool Checked { get; set; }
        public MVCxTreeViewNodeCollection Nodes { get; } = new MVCxTreeViewNodeCollection();
    }

    public class MVCxTreeViewNodeCollection : List<MVCxTreeViewNode>
    {
        public MVCxTreeViewNode Add(Action<MVCxTreeViewNode> method)
        {
            var node = new MVCxTreeViewNode();
            method(node);
            Add(node);
            return node;
        }
    }

    public class TreeViewClientSideEvents
    {
        public string CheckedChanged { get; set; }
    }

    public class TreeViewSettings
    {
        public string Name { get; set; }
        public bool ShowExpandButtons { get; set; }
        public bool AllowCheckNodes { get; set; }
        public bool CheckNodesRecursive { get; set; }
        public Unit Width { get; set; }
        public TreeViewClientSideEvents ClientSideEvents { get; } = new TreeViewClientSideEvents();
        public MVCxTreeViewNodeCollection Nodes { get; } = new MVCxTreeViewNodeCollection();
    }
}
