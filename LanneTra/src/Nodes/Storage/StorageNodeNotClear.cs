/*
 * Storage node built without a connection, because null is passed to the base, and it reports that
 * it cannot be cleaned.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
namespace LanneTra.Nodes.Storage
{
    public class StorageNodeNotClear : StorageNode
    {
        public StorageNodeNotClear(INode parent, StorageWrapper storage)
            : base(parent, storage, (Connection)null)
        { }

        protected override bool CanBeCleaned
        {
            get
            {
                return false;
            }
        }
    }
}
