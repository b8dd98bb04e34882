using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.CounterLogic;

namespace CommanderControlLib.NodeControls.StorageFactories
{
    /// <summary>
    /// File system folders show the counts of their content in the tree.
    /// </summary>
    public class FolderCounterGuiFactory : StorageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            if (node is ICounterContainer && node is BaseContainerNode)
                return new CounterTreeNode(node, this);
            return base.CreateTreeNode(node);
        }
    }
}
