using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Hashes;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// The hash databases of the case, with the menu that attaches and imports them.
    /// </summary>
    public class HashesRootGuiFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new HashesRootContextMenu(node);
        }
    }
}
