// Stand-in for GlacialTreeList's node (GTLTreeNode): only what the code calls.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace GlacialComponents.Controls.GlacialTreeList
{
    /// <summary>
    /// Node of a GlacialTreeList. SubItems[0] is the node's Text (first column); further sub-items fill the other
    /// columns. Expanding raises the tree's BeforeExpand, a check change its BeforeCheck.
    /// </summary>
    public class GTLTreeNode
    {
        internal GTLTreeNodeCollection owner;
        internal ListViewItem item;
        internal bool selected;
        private readonly GTLTreeNodeCollection nodes;
        private readonly GTLSubItemCollection subItems;
        private bool expanded;
        private CheckState checkState;
        private Color foreColor;
        private Color backColor;
        private Font font;
        private int imageIndex = -1;
        private int selectedImageIndex = -1;

        public GTLTreeNode()
        {
            nodes = new GTLTreeNodeCollection(this, null);
            subItems = new GTLSubItemCollection(this);
            subItems.Add("");
        }

        #region Properties
        public GTLTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public GTLSubItemCollection SubItems
        {
            get { return subItems; }
        }

        public string Text
        {
            get { return subItems[0].Text; }
            set { subItems[0].Text = value; }
        }

        /// <summary>
        /// Empty uses the tree's colour.
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; Changed(); }
        }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; Changed(); }
        }

        /// <summary>
        /// Null uses the tree's font.
        /// </summary>
        public Font Font
        {
            get { return font; }
            set { font = value; Changed(); }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; Changed(); }
        }

        public int SelectedImageIndex
        {
            get { return selectedImageIndex; }
            set { selectedImageIndex = value; Changed(); }
        }

        /// <summary>
        /// Inside a tree, a change is offered to the tree's BeforeCheck first and dropped when a handler cancels it.
        /// </summary>
        public CheckState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value)
                    return;
                GlacialTreeList treeList = TreeList;
                if (treeList != null && !treeList.AllowCheck(this))
                    return;
                checkState = value;
                Changed();
            }
        }

        public bool Checked
        {
            get { return checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>
        /// Selecting a node inside a tree expands its parents so that it can be shown.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                GlacialTreeList treeList = TreeList;
                if (treeList != null)
                {
                    if (value)
                    {
                        EnsureVisible();
                        treeList.MakeCurrent(this);
                    }
                    if (IsShown)
                    {
                        item.Selected = value;
                        if (value)
                            item.Focused = true;
                    }
                }
                selected = value;
            }
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        public GTLTreeNode ParentNode
        {
            get { return owner == null ? null : owner.OwnerNode; }
        }

        /// <summary>
        /// The tree the node is in, or null.
        /// </summary>
        public GlacialTreeList TreeList
        {
            get { return owner == null ? null : owner.TreeList; }
        }

        internal int Level
        {
            get
            {
                int level = 0;
                for (GTLTreeNode parent = ParentNode; parent != null; parent = parent.ParentNode)
                    level++;
                return level;
            }
        }

        /// <summary>
        /// True while the node has a row in its tree.
        /// </summary>
        internal bool IsShown
        {
            get { return item != null && item.ListView != null && item.ListView == TreeList; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises the tree's BeforeExpand, then shows the child nodes.
        /// </summary>
        public void Expand()
        {
            if (expanded)
                return;
            GlacialTreeList treeList = TreeList;
            if (treeList != null)
                treeList.OnBeforeExpand(this);
            expanded = true;
            if (treeList != null && IsShown)
                treeList.NodesChanged();
        }

        public void Collapse()
        {
            if (!expanded)
                return;
            expanded = false;
            if (IsShown)
                TreeList.NodesChanged();
        }

        /// <summary>
        /// Expands the parents and scrolls the node into view.
        /// </summary>
        public void EnsureVisible()
        {
            GlacialTreeList treeList = TreeList;
            if (treeList == null)
                return;
            treeList.BeginNodeListChange();
            try
            {
                for (GTLTreeNode parent = ParentNode; parent != null; parent = parent.ParentNode)
                    parent.Expand();
            }
            finally
            {
                treeList.EndNodeListChange();
            }
            if (IsShown)
                item.EnsureVisible();
        }

        public void Remove()
        {
            if (owner != null)
                owner.Remove(this);
        }

        internal void Changed()
        {
            if (IsShown)
                TreeList.InvalidateNode(this);
        }
        #endregion
    }

    /// <summary>
    /// Text of one column of a node.
    /// </summary>
    public class GTLSubItem
    {
        private readonly GTLTreeNode node;
        private string text;

        internal GTLSubItem(GTLTreeNode node, string text)
        {
            this.node = node;
            this.text = text;
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                node.Changed();
            }
        }
    }

    /// <summary>
    /// Column texts of a node, the first being the node's Text.
    /// </summary>
    public class GTLSubItemCollection : Collection<GTLSubItem>
    {
        private readonly GTLTreeNode node;

        internal GTLSubItemCollection(GTLTreeNode node)
        {
            this.node = node;
        }

        public GTLSubItem Add(string text)
        {
            GTLSubItem subItem = new GTLSubItem(node, text ?? "");
            Add(subItem);
            node.Changed();
            return subItem;
        }
    }
}
