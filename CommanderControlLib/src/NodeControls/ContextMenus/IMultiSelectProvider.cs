using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// A control with several selected nodes, such as the grid or the thumbnails.
    /// </summary>
    public interface IMultiSelectProvider
    {
        INodeCollection SelectedNodes { get; }
    }
}
