using LanneTra.NodesLogic;
using CommanderControlLib.Views;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls.StorageFactories
{
    /// <summary>
    /// Storage folders show in the tree, filling as their children arrive, and open as a grid;
    /// storage nodes get the storage menu and show their properties and streams.
    /// </summary>
    public class StorageGuiFactory : DefaultGuiFactory
    {
        private static StorageSelectProcessor selectProcessor = new StorageSelectProcessor();

        public override BaseTreeNode CreateTreeNode(INode node)
        {
            if (node.IsContainer && node is BaseContainerNode)
                return new AppendTreeNode(node, this);
            return null;
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new StorageContextMenu(node);
        }

        public override BaseView CreateView(INode node)
        {
            return new GridView(node);
        }

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
