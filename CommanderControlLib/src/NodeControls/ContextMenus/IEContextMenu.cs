using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// Menu of an Internet Explorer cache record: the menu of storage items.
    /// </summary>
    public class IEContextMenu : StorageContextMenu
    {
        public IEContextMenu(INode node)
            : base(node)
        {
        }
    }
}
