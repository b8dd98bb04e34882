/*
 * Factory that keeps the default GUI parts but builds every tree node as an
 * ExistenceCounterTreeNode for that node.
 */
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories.Advanced_SA
{
    public class AdvancedSaCategoryGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new ExistenceCounterTreeNode(node, this);
        }
    }
}
