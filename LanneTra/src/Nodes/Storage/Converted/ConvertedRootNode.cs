/*
 * Defines a storage root node for converted storage that always shows the "plugin" icon. It adds
 * nothing else to StorageNode apart from a generator that builds the node.
 */
using UtilsLib;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Converted
{
    public class ConvertedRootNode : StorageNode
    {
        public ConvertedRootNode(INode parent, StorageWrapper storage)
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

        /// <summary>
        /// Generator that the storage node factory can call with a parent node and a storage
        /// wrapper to get a ConvertedRootNode wrapping that storage.
        /// </summary>
        public class ConvertedRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ConvertedRootNode(parent, storage);
            }
        }
    }
}
