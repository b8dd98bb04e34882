/*
 * Creates tree nodes only for IndexDBOnlyNode index folders and returns null for every other node,
 * so those get no tree node.
 */
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls
{
    public class IndexDBOnlyGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            if (((LanneTra.Nodes.Types.IndexDBOnlyNode)node).IsIndexFolder)
                return base.CreateTreeNode(node);
            else
                return null;
        }
    }
}
