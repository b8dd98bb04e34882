using LanneTra.NodesLogic;
using CommanderControlLib.Views;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// The factory of every node without one of its own: containers show in the tree and open as
    /// a list of their children; the other nodes are only listed.
    /// </summary>
    public class DefaultGuiFactory : IGuiFactory
    {
        private static StorageSelectProcessor selectProcessor = new StorageSelectProcessor();

        public virtual BaseTreeNode CreateTreeNode(INode node)
        {
            if (!node.IsContainer)
                return null;
            if (node is BaseContainerNode)
                return new ContainerTreeNode(node, this);
            return new BaseTreeNode(node, this);
        }

        public virtual BaseListNode CreateListNode(INode node)
        {
            return new BaseListNode(node, this);
        }

        public virtual IContextMenu CreateContextMenu(INode node)
        {
            return new DefaultContextMenu(node);
        }

        public virtual BaseView CreateView(INode node)
        {
            return new ExplorerView(node);
        }

        public virtual ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }

        public virtual IColumnsGenerator GetColumnsGenerator()
        {
            return new BaseListNode.ColumnsGenerator();
        }

        /// <summary>
        /// The columns generator of the grid decides the kind of its items.
        /// </summary>
        public virtual BaseGridItem CreateGridItem(INode node, IGridColumnsGenerator columnsGenerator)
        {
            return columnsGenerator.CreateGridItem(node);
        }

        public virtual IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new BaseGridColumnsGenerator(node);
        }

        /// <summary>
        /// Null leaves the status bar to the item count.
        /// </summary>
        public virtual IStatusBarTextProvider GetStatusBarTextProvider(INode node)
        {
            return node as IStatusBarTextProvider;
        }
    }
}
