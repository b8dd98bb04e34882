using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Keeps, for each model node, the tree items that show it, so model events reach every copy.
    /// </summary>
    public interface ITreeMap
    {
        bool AddTreeNodeToMap(BaseTreeNode treeNode);

        void RemoveTreeNodeFromMap(BaseTreeNode treeNode);

        bool GetTreeNodes(INode node, out List<BaseTreeNode> treeNodes);
    }
}
