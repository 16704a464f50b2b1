// Stand-in for Telerik.WinControls.UI.RadTreeView and RadTreeNode: a WinForms TreeView whose
// nodes are RadTreeNodes. Setting SelectedNode raises SelectedNodeChanging (cancellable) and
// SelectedNodeChanged, as a click does. Each really new selection raises them once: Mono's
// replay, when the handle is made, of a selection set before raises nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Bridges the WinForms select events to the Rad ones. The reported field holds the node last
    /// announced, so OnBeforeSelect and OnAfterSelect stay silent for it. A node with Enabled set
    /// to false is refused before any handler sees it.
    /// </summary>
    public class RadTreeViewEventArgs : EventArgs
    {
        public RadTreeViewEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    public class RadTreeViewCancelEventArgs : CancelEventArgs
    {
        public RadTreeViewCancelEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    public delegate void RadTreeViewEventHandler(object sender, RadTreeViewEventArgs e);

    public delegate void RadTreeViewCancelEventHandler(object sender, RadTreeViewCancelEventArgs e);

    public class RadTreeNodeCollection : IEnumerable<RadTreeNode>
    {
        private readonly TreeNodeCollection nodes;

        internal RadTreeNodeCollection(TreeNodeCollection nodes)
        {
            this.nodes = nodes;
        }

        public int Count { get { return nodes.Count; } }

        public RadTreeNode this[int index] { get { return (RadTreeNode)nodes[index]; } }

        public void Add(RadTreeNode node)
        {
            nodes.Add(node);
        }

        public void AddRange(IEnumerable<RadTreeNode> items)
        {
            foreach (RadTreeNode node in items)
                nodes.Add(node);
        }

        public void Insert(int index, RadTreeNode node)
        {
            nodes.Insert(index, node);
        }

        public void Remove(RadTreeNode node)
        {
            nodes.Remove(node);
        }

        public void Clear()
        {
            nodes.Clear();
        }

        public IEnumerator<RadTreeNode> GetEnumerator()
        {
            foreach (TreeNode node in nodes)
                yield return (RadTreeNode)node;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RadTreeNode : TreeNode
    {
        public RadTreeNode()
        {
            Enabled = true;
            Visible = true;
        }

        public RadTreeNode(string text) : this()
        {
            Text = text;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Visible is only stored here, so a node set to false still shows. In Telerik's tree a
        /// hidden node is not drawn.
        /// </summary>
        public bool Visible { get; set; }

        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes); } }
    }

    public class RadTreeViewElement
    {
        public Color BorderColor { get; set; }
        public BorderBoxStyle BorderBoxStyle { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public Color BorderTopColor { get; set; }
        public ContentAlignment ImageAlignment { get; set; }
        public bool ShowExpandCollapse { get; set; }
    }

    public class RadTreeView : TreeView
    {
        private readonly RadTreeViewElement element = new RadTreeViewElement();
        private RadTreeNode reported;

        public RadTreeView()
        {
            HideSelection = false;
        }

        public event RadTreeViewCancelEventHandler SelectedNodeChanging;

        public event RadTreeViewEventHandler SelectedNodeChanged;

        public RadTreeViewElement TreeViewElement { get { return element; } }

        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes); } }

        public new RadTreeNode SelectedNode
        {
            get { return (RadTreeNode)base.SelectedNode; }
            set
            {
                if (value == SelectedNode)
                    return;
                RadTreeViewCancelEventArgs changing = new RadTreeViewCancelEventArgs(value);
                if (SelectedNodeChanging != null)
                    SelectedNodeChanging(this, changing);
                if (changing.Cancel)
                    return;
                // Set first, so the native select events of this assignment are not raised again.
                reported = value;
                base.SelectedNode = value;
                if (SelectedNodeChanged != null)
                    SelectedNodeChanged(this, new RadTreeViewEventArgs(value));
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (e.Cancel || e.Node == reported)
                return;
            RadTreeNode node = e.Node as RadTreeNode;
            RadTreeViewCancelEventArgs changing = new RadTreeViewCancelEventArgs(node);
            if (node != null && !node.Enabled)
                changing.Cancel = true;
            else if (SelectedNodeChanging != null)
                SelectedNodeChanging(this, changing);
            e.Cancel = changing.Cancel;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Node == reported)
                return;
            reported = e.Node as RadTreeNode;
            if (SelectedNodeChanged != null)
                SelectedNodeChanged(this, new RadTreeViewEventArgs(reported));
        }
    }
}
