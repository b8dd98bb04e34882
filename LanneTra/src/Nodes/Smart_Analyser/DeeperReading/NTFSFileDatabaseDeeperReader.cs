/*
 * Turns the data streams of an NTFS file-database storage node into new storage nodes under a
 * given owner. ReadDeeperNodes only delegates to the static ReadNTFSFileDatabaseNodes. That method
 * switches the storage node to advanced reading and reads its children. It then looks under each
 * child named "$DATA" and clones the storage of every StorageNode stream there into a fresh node,
 * built by the main model's factory and marked as a "binary_file" stream result.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;
using LanneTra.Nodes.Storage.NTFS;

namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
    public class NTFSFileDatabaseDeeperReader : IDeeperReader
    {
        #region IDeeperReader Members

        public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
        {
            return ReadNTFSFileDatabaseNodes(owner, storageNode);
        }

        #endregion IDeeperReader Members


        #region Internal Methods

        internal static INodeCollection ReadNTFSFileDatabaseNodes(INode owner, StorageNode storageNode)
        {
            INodeCollection nodes = new INodeCollection();

            IAdvancedReading advanced = storageNode as IAdvancedReading;
            // just to! be stright :)
            advanced.SetAdvancedReading();
            storageNode.Read();
            foreach (INode node in storageNode.Nodes)
            {
                if (node.Name == "$DATA")
                {
                    // A "$DATA" child is read only when it has no children yet, so a node that is
                    // already loaded is not read again.
                    if (node.Nodes.Count == 0)
                    {
                        node.Read();
                    }
                    foreach (INode stream in node.Nodes)
                    {
                        if (stream is StorageNode)
                        {
                            StorageNode sn = stream as StorageNode;
                            // The cloned wrapper stays inside the guard while the factory builds
                            // the node; Release is reached only after CreateNode has returned.
                            using (DisposeGuard<StorageWrapper> dgStorage = new DisposeGuard<StorageWrapper>(sn.Storage.Clone()))
                            {
                                StorageNode newNode = LanneTra.Model.Model.MainModel.StorageNodeFactory.CreateNode(dgStorage.Target.StorageType, owner, dgStorage.Target);
                                dgStorage.Release();
                                newNode.SetAsStreamResult("binary_file");
                                newNode.EndInit();
                                nodes.Add(newNode);
                            }
                        }
                    }
                }
            }

            // An empty result gives null rather than an empty collection, so callers must treat
            // null as "nothing deeper found".
            if (nodes.Count > 0)
            {
                return nodes;
            }

            return null;
        }

        #endregion Internal Methods
    }
}
