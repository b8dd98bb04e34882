/*
 * Yahoo chat profile node, tagged as chat data with no binary content, reported as not indexable
 * and shown with the chat_profile icon. The nested generator lets callers build it from a
 * StorageWrapper.
 */
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    [NodeType("CHAT"), NodeType("ContainsNoBinaryData")]
    public class Yahoo_ProfileNode : StorageNode
    {
        public override bool CanBeIndexed
        {
            get { return false; }
        }

        public Yahoo_ProfileNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class Yahoo_ProfileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Yahoo_ProfileNode(parent, storage);
            }
        }

        public override string IconName
        {
            get
            {
                return "chat_profile";
            }
        }
    }
}
