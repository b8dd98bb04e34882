// Stand-in for GlacialTreeList's node collections (GTLTreeNodeCollection, SelectedGTLTreeNodeCollection).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GlacialComponents.Controls.GlacialTreeList
{
    /// <summary>
    /// Child nodes of a node, or the root nodes of a tree. Changes are shown at once; ChangedEvent tells of each
    /// node taken out.
    /// </summary>
    public class GTLTreeNodeCollection : Collection<GTLTreeNode>
    {
        private readonly GTLTreeNode ownerNode;
        private readonly GlacialTreeList ownerList;
        private bool adding;

        internal GTLTreeNodeCollection(GTLTreeNode ownerNode, GlacialTreeList ownerList)
        {
            this.ownerNode = ownerNode;
            this.ownerList = ownerList;
        }

        public event GTChangedEventHandler ChangedEvent;

        internal GTLTreeNode OwnerNode
        {
            get { return ownerNode; }
        }

        internal GlacialTreeList TreeList
        {
            get { return ownerList ?? (ownerNode == null ? null : ownerNode.TreeList); }
        }

        public void AddRange(GTLTreeNode[] nodes)
        {
            adding = true;
            try
            {
                foreach (GTLTreeNode node in nodes)
                    Add(node);
            }
            finally
            {
                adding = false;
            }
            Changed();
        }

        protected override void InsertItem(int index, GTLTreeNode item)
        {
            item.owner = this;
            base.InsertItem(index, item);
            if (!adding)
                Changed();
        }

        protected override void SetItem(int index, GTLTreeNode item)
        {
            GTLTreeNode old = this[index];
            item.owner = this;
            base.SetItem(index, item);
            Removed(old);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            GTLTreeNode node = this[index];
            base.RemoveItem(index);
            Removed(node);
            Changed();
        }

        protected override void ClearItems()
        {
            List<GTLTreeNode> nodes = new List<GTLTreeNode>(this);
            base.ClearItems();
            foreach (GTLTreeNode node in nodes)
                Removed(node);
            Changed();
        }

        private void Removed(GTLTreeNode node)
        {
            node.owner = null;
            node.selected = false;
            if (ChangedEvent != null)
                ChangedEvent(this, new GTChangedEventArgs(GTChangedTypes.Remove, node));
        }

        /// <summary>
        /// Shows the new rows when they are in view; otherwise only the owner's expand box may change.
        /// </summary>
        private void Changed()
        {
            GlacialTreeList treeList = TreeList;
            if (treeList == null)
                return;
            if (ownerNode == null || (ownerNode.IsExpanded && ownerNode.IsShown))
                treeList.NodesChanged();
            else
                ownerNode.Changed();
        }
    }

    /// <summary>
    /// The selected nodes of a tree, in row order.
    /// </summary>
    public class SelectedGTLTreeNodeCollection : ReadOnlyCollection<GTLTreeNode>
    {
        internal SelectedGTLTreeNodeCollection(IList<GTLTreeNode> nodes)
            : base(nodes)
        {
        }
    }
}
