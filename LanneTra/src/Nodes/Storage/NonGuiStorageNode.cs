/*
 * Wraps storage as a plain tree node that adds nothing to StorageNode, with a nested generator
 * that creates one from a parent node and a storage wrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes;

namespace LanneTra.Nodes.Storage
{
    public class NonGuiStorageNode : StorageNode
    {
        public NonGuiStorageNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class NonGuiStorageNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NonGuiStorageNode(parent, storage);
            }
        }
    }
}
