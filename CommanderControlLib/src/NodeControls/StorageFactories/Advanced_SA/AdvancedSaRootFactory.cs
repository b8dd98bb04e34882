using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls.StorageFactories.Advanced_SA
{
    /// <summary>
    /// The root of the smart analysis: its menu runs the analysis.
    /// </summary>
    public class AdvancedSaRootFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new AdvancedSaContextMenu(node);
        }
    }
}
