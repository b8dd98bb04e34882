using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// Bookmark folders show in the tree with the menu that adds and deletes folders.
    /// </summary>
    public class BookmarkFolderGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new BookmarkFolderTreeNode(node, this);
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new BookmarkFolderContextMenu(node);
        }
    }
}
