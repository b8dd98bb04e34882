// Stand-in for GlacialTreeList's event delegates and event arguments: only what the code calls.
using System;

namespace GlacialComponents.Controls.GlacialTreeList
{
    public delegate void GTChangedEventHandler(object source, GTChangedEventArgs e);
    public delegate void GTLEventHandler(object source, GTLEventArgs args);
    public delegate void GTLBeforeSelectDelegate(object source, GTLBeforeSelectEventArgs args);
    public delegate void GTLCheckChangeEventHandler(object source, GTLCheckChangeEventArgs args);
    public delegate void GTSelectionChangedEventHandler(object source, GTSelectionChangedEventArgs e);

    /// <summary>
    /// Kind of change to a node collection.
    /// </summary>
    public enum GTChangedTypes
    {
        Remove
    }

    /// <summary>
    /// Raised by a node collection for each node taken out of it.
    /// </summary>
    public class GTChangedEventArgs : EventArgs
    {
        private readonly GTChangedTypes changedType;
        private readonly GTLTreeNode treeNode;

        public GTChangedEventArgs(GTChangedTypes changedType, GTLTreeNode treeNode)
        {
            this.changedType = changedType;
            this.treeNode = treeNode;
        }

        public GTChangedTypes ChangedType
        {
            get { return changedType; }
        }

        public GTLTreeNode TreeNode
        {
            get { return treeNode; }
        }
    }

    /// <summary>
    /// Names the node an event is about.
    /// </summary>
    public class GTLEventArgs : EventArgs
    {
        private readonly GTLTreeNode treeNode;

        public GTLEventArgs(GTLTreeNode treeNode)
        {
            this.treeNode = treeNode;
        }

        public GTLTreeNode TreeNode
        {
            get { return treeNode; }
        }
    }

    /// <summary>
    /// Raised before a node becomes selected; its Selected is still false.
    /// </summary>
    public class GTLBeforeSelectEventArgs : GTLEventArgs
    {
        public GTLBeforeSelectEventArgs(GTLTreeNode treeNode)
            : base(treeNode)
        {
        }
    }

    /// <summary>
    /// Raised before a node's check state changes; Cancel keeps the old state.
    /// </summary>
    public class GTLCheckChangeEventArgs : GTLEventArgs
    {
        public GTLCheckChangeEventArgs(GTLTreeNode treeNode)
            : base(treeNode)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised after the selection changed.
    /// </summary>
    public class GTSelectionChangedEventArgs : EventArgs
    {
    }
}
