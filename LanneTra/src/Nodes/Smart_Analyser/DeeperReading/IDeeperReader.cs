using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
    public interface IDeeperReader
    {
        /// <summary>
        /// Reads extra child nodes for owner from storageNode.
        /// </summary>
        INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode);
    }
}
