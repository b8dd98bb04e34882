using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// An attached hash database that cannot be opened: a leaf of the tree.
    /// </summary>
    public class WrongDatabaseGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new BaseTreeNode(node, this);
        }
    }
}
