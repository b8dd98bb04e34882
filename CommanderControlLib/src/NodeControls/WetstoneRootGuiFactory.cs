using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Hashes;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// The Wetstone databases of the case, with their menu.
    /// </summary>
    public class WetstoneRootGuiFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new WetstoneRootContextMenu(node);
        }
    }
}
