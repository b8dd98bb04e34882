using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls.StorageFactories.Advanced_SA
{
    /// <summary>
    /// A data entry found by the smart analysis: listed, not shown in the tree.
    /// </summary>
    public class AdvancedSaAvailableGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new AdvancedSaContextMenu(node);
        }
    }
}
