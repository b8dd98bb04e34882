using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX
{
    /// <summary>
    /// A mail database, with the menu of the database.
    /// </summary>
    public class NEMX_DatabaseGuiFactory : NEMX_FolderGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new NEMX_DatabaseContextMenu(node);
        }
    }
}
