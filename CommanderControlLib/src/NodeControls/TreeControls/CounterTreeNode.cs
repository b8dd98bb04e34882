using LanneTra.CounterLogic;
using LanneTra.NodesLogic;
using GTLTreeView = CommanderControlLib.Controls.GTLTreeView;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Container item that shows the counters of its node in the count and total columns. It
    /// joins the counter map of its tree, through which counter updates reach it.
    /// </summary>
    public class CounterTreeNode : ContainerTreeNode
    {
        private ICounterTreeMap counterTreeMap;

        public CounterTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        {
            ICounterContainer counterContainer = node as ICounterContainer;
            if (counterContainer != null)
                UpdateCount(counterContainer);
        }

        /// <summary>
        /// Shows the node's own message count and the count of its sub-folders; a count still
        /// being read is left blank.
        /// </summary>
        public void UpdateCount(ICounterContainer counterContainer)
        {
            SubItems[1].Text = counterContainer.MessagesReaded ? counterContainer.MessageCount.ToString() : "";
            SubItems[2].Text = counterContainer.SubFoldersReaded ? counterContainer.SubFoldersMessageCount.ToString() : "";
        }

        public override bool AddToTreeMap(GTLTreeView treeView)
        {
            if (treeView != null)
            {
                counterTreeMap = treeView.TreeMap as ICounterTreeMap;
                if (counterTreeMap != null)
                    counterTreeMap.AddCounterTreeNodeToMap(this);
            }
            return base.AddToTreeMap(treeView);
        }

        public override void RemoveFromTreeMap()
        {
            if (counterTreeMap != null)
                counterTreeMap.RemoveCounterTreeNodeFromMap(this);
            base.RemoveFromTreeMap();
        }
    }
}
