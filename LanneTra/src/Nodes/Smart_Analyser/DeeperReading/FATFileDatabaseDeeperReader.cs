using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;
using UtilsLib;
using LanneTra.Model;

namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
    /// <summary>
    /// Builds fresh nodes under the owner from the children of a FAT file database node.
    /// </summary>
    public class FATFileDatabaseDeeperReader : IDeeperReader
    {
        public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
        {
            return ReadFATFileDatabaseNodes(owner, storageNode);
        }

        internal static INodeCollection ReadFATFileDatabaseNodes(INode owner, StorageNode storageNode)
        {
            #region Read All nodes
            // The storage node's children are read first so that Nodes is filled before the loop.
            storageNode.Read();
            INodeCollection ret = new INodeCollection();
            foreach (INode node in storageNode.Nodes)
            {
                if (node is StorageNode)
                {
                    StorageNode snode = node as StorageNode;
                    // The guard disposes the clone if the node cannot be created; Release hands
                    // ownership to the new node once it exists.
                    using (DisposeGuard<StorageWrapper> runFileStorage = new DisposeGuard<StorageWrapper>(snode.Storage.Clone()))
                    {
                        StorageNode newNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(runFileStorage.Target.StorageType, owner, runFileStorage.Target);
                        runFileStorage.Release();
                        // Each new node reads its content from the "binary_file" stream.
                        newNode.SetAsStreamResult("binary_file");
                        newNode.EndInit();
                        ret.Add(newNode);
                    }
                }
            }
            #endregion

            // Returns null, not an empty collection, when nothing was made, so callers must check
            // for null.
            return ret.Count > 0 ? ret : null;
        }
    }
}
