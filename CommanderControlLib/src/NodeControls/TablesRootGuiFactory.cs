using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Hashes;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// An attached hash database, with the menu that edits its tables.
    /// </summary>
    public class TablesRootGuiFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new TablesRootContextMenu(node);
        }
    }
}
