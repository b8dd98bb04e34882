using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// The case: a container of the tree that reads its children when it is selected.
    /// </summary>
    public class CaseGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new ContainerTreeNode(node, this);
        }
    }
}
