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
    /// Builds the GUI pieces of one kind of node: its tree item, list item, grid item and columns,
    /// context menu, view, select processor and status bar text. A null item means the node is not
    /// shown in that control.
    /// </summary>
    public interface IGuiFactory
    {
        BaseTreeNode CreateTreeNode(INode node);

        BaseListNode CreateListNode(INode node);

        IContextMenu CreateContextMenu(INode node);

        BaseView CreateView(INode node);

        ISelectProcessor GetSelectProcessor();

        IColumnsGenerator GetColumnsGenerator();

        BaseGridItem CreateGridItem(INode node, IGridColumnsGenerator columnsGenerator);

        IGridColumnsGenerator CreateGridColumnsGenerator(INode node);

        IStatusBarTextProvider GetStatusBarTextProvider(INode node);
    }
}
