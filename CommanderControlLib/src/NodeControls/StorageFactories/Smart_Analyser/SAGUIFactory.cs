using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls.StorageFactories.Smart_Analyser
{
    /// <summary>
    /// The smart analyser and its users, with the smart analysis menu.
    /// </summary>
    public class SAGUIFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new AdvancedSaContextMenu(node);
        }
    }
}
