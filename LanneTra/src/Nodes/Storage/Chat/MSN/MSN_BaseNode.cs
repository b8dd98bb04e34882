using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.MSN
{
    /// <summary>
    /// Root node of an MSN message history; its children are the contacts. It is not indexed.
    /// </summary>
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class MSN_BaseNode : StorageNode
    {
        public MSN_BaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public override string IconName
        {
            get { return "chat_msn"; }
        }

        public override bool CanBeIndexed
        {
            get { return false; }
        }

        public class MSN_BaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new MSN_BaseNode(parent, storage);
            }
        }
    }
}
