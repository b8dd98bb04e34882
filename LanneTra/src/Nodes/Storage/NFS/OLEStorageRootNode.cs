/*
 * Defines a root node for OLE compound storage that always shows the "plugin" icon and otherwise
 * relies on StorageNode. It includes a generator that builds the node from a parent and a storage
 * wrapper.
 */
using UtilsLib;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NFS
{
    /// <summary>
    /// The NodeType attribute ties this class to the "OLE" storage type key.
    /// </summary>
    [NodeType("OLE")]
    public class OLEStorageRootNode : StorageNode
    {
        public OLEStorageRootNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override string IconName
        {
            get
            {
                return "plugin";
            }
        }

        public class OLEStorageRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new OLEStorageRootNode(parent, storage);
            }
        }
    }
}
