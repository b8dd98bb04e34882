/*
 * Shows bookmark folders as a tree that lists only child BookmarkFolderNode entries, reading
 * children synchronously on expand through SyncContainerTreeNode. NodeFirstFill builds the
 * children, or adds a processing placeholder when they are not read yet. NodeRefill rebuilds them
 * under the tree view lock. InvisibleNodeAccess keeps one node out of every fill and refill that
 * runs during its callback.
 */
using System;
using System.Windows.Forms;

using GlacialComponents.Controls.GlacialTreeList;

using static CommanderControlLib.Common;

using LanneTra.NodesLogic;
using LanneTra.Nodes;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Simple all in tree expand style container node, with sync reading nodes at expand
    /// </summary>
    /// 
    public class BookmarkFolderFormTreeNode : SyncContainerTreeNode
    {
        public BookmarkFolderFormTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        {
        }
        
        /// <summary>
        /// Static, so the hidden node applies to all instances; it is null except while
        /// InvisibleNodeAccess runs its callback.
        /// </summary>
        static INode invisibleNode;
        public static void InvisibleNodeAccess(INode nodeToHide, System.Threading.ThreadStart callback)
        {
            try
            {
                // The finally resets the field even when the callback throws, so the node does not
                // stay hidden afterwards.
                invisibleNode = nodeToHide;
                callback();
            }
            finally
            {
                invisibleNode = null;
            }
        }

        protected override void NodeFirstFill(INode node)
        {
            if (node.NodesReaded)
            {

                // Locking the model's child collection stops other code that locks the same
                // collection from changing it during this loop.
                lock (this.node.Nodes)
                {
                    foreach (INode nd in this.node.Nodes)
                    {
                        if ((nd is BookmarkFolderNode) && (invisibleNode != nd))
                        {
                            // A child folder gets a tree node of this node's own kind, so the
                            // folders of the bookmarks pane list their bookmarks too.
                            BookmarkFolderFormTreeNode treeNode = (BookmarkFolderFormTreeNode)Activator.CreateInstance(GetType(), nd, MainFactory.GetGuiFactory(nd));
                            this.Nodes.Add(treeNode);
                        }
                    }
                }
            }
            else
            {
                // The placeholder stands in for unread children and the node is collapsed.
                // Expanding reads the children and calls NodeRefill, which clears the placeholder
                // and adds the real folders.
                this.processingTreeNode = new ProcessingTreeNode(node);
                this.Nodes.Add(processingTreeNode);
                this.Collapse();
            }
        }

        public override void NodeRefill(INode node)
        {
            try
            {
                if (TreeView != null)
                {
                    lock (TreeView)
                    {
                        // The icon is taken again from the node's current IconName on every
                        // refill.
                        this.ImageIndex = this.SelectedImageIndex = ImageKeeper.GetIconIndex(node.IconName);

                        try
                        {
                            // EndNodeListChange sits in finally, so it runs even when building a
                            // child throws.
                            TreeView.BeginNodeListChange();

                            this.Nodes.Clear();
                            if (node.NodesReaded)
                            {

                                lock (this.node.Nodes)
                                {
                                    foreach (INode nd in this.node.Nodes)
                                    {
                                        if ((nd is BookmarkFolderNode) && (invisibleNode != nd))
                                        {
                                            // CreateInstance uses this node's runtime type, so
                                            // subclasses stay consistent down the tree. Unlike
                                            // NodeFirstFill, each child is also registered with
                                            // the tree view through AddToTreeMap.
                                            BookmarkFolderFormTreeNode treeNode = (BookmarkFolderFormTreeNode)Activator.CreateInstance(GetType(), nd, MainFactory.GetGuiFactory(nd));
                                            this.Nodes.Add(treeNode);
                                            treeNode.AddToTreeMap(TreeView);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            TreeView.EndNodeListChange();
                        }
                    }
                }
            }
            catch( Exception exc )
            {
                // Refill errors are reported through ExplorerManager instead of escaping to the
                // tree view.
                ExplorerManager.OnProcessException( exc );
            }

        }
    }
}
