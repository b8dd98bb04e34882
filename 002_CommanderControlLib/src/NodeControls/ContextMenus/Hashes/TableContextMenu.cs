using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
    /// <summary>
    /// Menu of a table of a hash database: the items every node has.
    /// </summary>
    public class TableContextMenu : DefaultContextMenu
    {
        public TableContextMenu(INode node)
            : base(node)
        {
        }
    }
}
