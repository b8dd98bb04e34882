using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Container item that shows how many of its node's entries exist, and how many were found in
    /// all, in the count and total columns.
    /// </summary>
    public class ExistenceCounterTreeNode : ContainerTreeNode
    {
        public ExistenceCounterTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        {
            UpdateCount();
        }

        public override void NodeRefill(INode node)
        {
            base.NodeRefill(node);
            UpdateCount();
        }

        private void UpdateCount()
        {
            IExistenceDataCounter counter = node as IExistenceDataCounter;
            if (counter != null)
            {
                int exist = counter.ExistenceDataCount(ExistStatus.Exist);
                SubItems[1].Text = exist.ToString();
                SubItems[2].Text = (exist + counter.ExistenceDataCount(ExistStatus.NotExist)).ToString();
            }
        }
    }
}
