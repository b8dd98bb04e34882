using System;
using System.Collections.Generic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Keeps the counter tree items by the URL of their node, so counter updates reach them.
    /// </summary>
    public interface ICounterTreeMap
    {
        bool AddCounterTreeNodeToMap(CounterTreeNode treeNode);

        void RemoveCounterTreeNodeFromMap(CounterTreeNode treeNode);

        bool GetCounterTreeNodes(String url, out List<CounterTreeNode> treeNodes);
    }
}
