/*
 * A folder node in the bookmark tree that, after the base class fills or refills its children,
 * adds a BookmarkTreeNode for each BookmarkNode among the underlying model node's children and
 * registers it in the tree map of its TreeView. Both paths add bookmarks only once the model
 * reports its children as read, and both hold a lock on the model's child list while iterating it.
 * NodeRefill also refreshes the icon, batches the list changes and reports errors, while
 * NodeFirstFill lets exceptions propagate.
 */
using System;
using LanneTra.NodesLogic;
using GlacialComponents.Controls.GlacialTreeList;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.Nodes;
using CommanderControlLib.Controls;

namespace CommanderControlLib.NodeControls.TreeControls
{
    public class BookmarkFolderTreeNode : BookmarkFolderFormTreeNode
    {
        public BookmarkFolderTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        { 
        }

        protected override void NodeFirstFill(INode node)
        {

            base.NodeFirstFill(node);
            // Nothing is added until the model has read its children.
            if (node.NodesReaded)
            {

                BookmarkTreeNode btn;

                // Holding the list's lock keeps other code that locks the same list from changing
                // it during the iteration.
                lock (this.node.Nodes)
                {
                    foreach (INode n in this.node.Nodes)
                    {
                        if (n is BookmarkNode)
                        {
                            // Each bookmark gets a GUI factory chosen for its own model node.
                            btn = new BookmarkTreeNode(n, MainFactory.GetGuiFactory(n));
                            btn.AddToTreeMap(TreeView);
                            this.Nodes.Add(btn);
                        }
                    }
                }
            }
        }

        public override void NodeRefill(INode node)
        {
            base.NodeRefill(node);
            try
            {
                // The refill is skipped when the node is not attached to a view.
                if (TreeView != null)
                {
                    BookmarkTreeNode btn;

                    lock (TreeView)
                    {
                        // The icon is refreshed from the model's current icon name.
                        ImageIndex = SelectedImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);
                        try
                        {
                            // List changes are batched; the finally ensures EndNodeListChange runs
                            // even if adding a bookmark fails.
                            TreeView.BeginNodeListChange();

                            // The base refill has cleared the children and put back the folders.
                            if (node.NodesReaded)
                            {
                                lock (this.node.Nodes)
                                {
                                    foreach (INode n in this.node.Nodes)
                                    {
                                        if (n is BookmarkNode)
                                        {
                                            btn = new BookmarkTreeNode(n, MainFactory.GetGuiFactory(n));
                                            btn.AddToTreeMap(TreeView);
                                            this.Nodes.Add(btn);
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
            catch (Exception ex)
            {
                // Errors are reported rather than propagated to the caller.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

    }
}
