/*
 * Builds a fresh node collection from the storage children of a storage node. It reads the node,
 * clones each child's StorageWrapper and asks the main model's factory for a new node of the
 * clone's type under the given owner. Children that are not storage nodes are skipped, and null is
 * returned when no node was made.
 */
using LanneTra.NodesLogic;
using UtilsLib.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Model;

namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
	public class SimpleDeeperReader : IDeeperReader
	{
        #region IDeeperReader Members

        public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
        {
            return SimpleReadNodes(owner, storageNode);
        }
        #endregion


        internal static INodeCollection SimpleReadNodes(INode owner, StorageNode storageNode)
        {
            storageNode.Read();
            INodeCollection nodes = new INodeCollection();
            foreach (INode node in storageNode.Nodes)
            {
                if (node is StorageNode)
                {
                    StorageNode childStorageNode = node as StorageNode;
                    using (DisposeGuard<StorageWrapper> newWrap = new DisposeGuard<StorageWrapper>(childStorageNode.Storage.Clone()))
                    {
                        StorageNode newNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(newWrap.Target.StorageType, owner, newWrap.Target);
                        // Release runs only after CreateNode has returned the node that now holds
                        // the clone; if CreateNode throws, the guard still holds the clone when
                        // the using block ends.
                        newWrap.Release();
                        nodes.Add(newNode);
                    }
                }
            }
            if (nodes.Count > 0)
            {
                return nodes;
            }
            return null;
        }
    }
}
