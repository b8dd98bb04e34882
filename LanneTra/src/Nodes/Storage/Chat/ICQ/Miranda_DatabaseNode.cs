/*
 * Defines the Miranda database node as a storage node tagged CHAT and ContainsNoBinaryData. Its
 * nested generator creates one node per storage. The node is excluded from indexing and shows the
 * "chat_miranda" icon.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
namespace LanneTra.Nodes.Storage.Chat.ICQ
{
    [LanneTra.NodesLogic.NodeType("CHAT")]
    [LanneTra.NodesLogic.NodeType("ContainsNoBinaryData")]
    public class Miranda_DatabaseNode :
        StorageNode
    {
        /// <summary>
        /// Factory that builds this node type from a parent node and a storage wrapper.
        /// </summary>
        public class Miranda_DatabaseNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Miranda_DatabaseNode(parent, storage);
            }
            #endregion
        }

        public Miranda_DatabaseNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        public override string IconName
        {
            get
            {
                return "chat_miranda";
            }
        }
    }
}
