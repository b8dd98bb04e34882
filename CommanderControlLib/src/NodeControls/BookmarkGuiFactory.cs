/*
 * Gives bookmark nodes their own tree node and context menu, and takes every other GUI part
 * unchanged from DefaultGuiFactory.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls
{
    public class BookmarkGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new TreeControls.BookmarkTreeNode(node, this);
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new ContextMenus.BookmarkContextMenu(node);
        }
    }


}
