using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// A message shown in the tree because it holds attachments or other messages; its children
    /// are read when it is expanded.
    /// </summary>
    public class NEMX_MessageTreeNode : ContainerTreeNode
    {
        public NEMX_MessageTreeNode(NEMX_MessageNode node, IGuiFactory factory)
            : base(node, factory)
        {
        }
    }
}
