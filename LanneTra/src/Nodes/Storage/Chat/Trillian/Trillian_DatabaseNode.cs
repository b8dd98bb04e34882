using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Trillian
{
    /// <summary>
    /// Root node of a Trillian database; its children are the profiles. It is not indexed.
    /// </summary>
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Trillian_DatabaseNode : StorageNode
    {
        public Trillian_DatabaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public override string IconName
        {
            get { return "chat_trillian"; }
        }

        public override bool CanBeIndexed
        {
            get { return false; }
        }

        public class Trillian_DatabaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Trillian_DatabaseNode(parent, storage);
            }
        }
    }
}
