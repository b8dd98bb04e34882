/*
 * Defines a leaf storage node for a chat journal record: it has no children, is left out of
 * indexing, shows the chat_historyrecord icon and takes its property resources from the
 * Properties.Hello.journal_ prefix. The nested generator lets storage code create the node from a
 * parent and a storage wrapper.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Hello_JournalRecordNode: StorageNode
    {
        public Hello_JournalRecordNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public class Hello_JournalRecordNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Hello_JournalRecordNode(parent, storage);
            }

            #endregion
        }

        public override string IconName
        {
            get
            {
                return "chat_historyrecord";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Hello.journal_";
            }
        }


        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }
    }
}
