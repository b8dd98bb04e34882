/*
 * Contact group record in NEMX storage, tagged SkipItem, treated as a leaf rather than a container
 * and shown with the chat_conferences icon. Its property names use the
 * Properties.ContactBookRecord. resources, and the nested generator builds it from a
 * StorageWrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX.Contacts {
    [NodeType("SkipItem"), NodeType("NEMX")]
    public class NEMX_ContactGroupNode : StorageNode
    {
        public NEMX_ContactGroupNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class NEMX_ContactGroupNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_ContactGroupNode(parent, storage);
            }
        }

        public override bool IsContainer
        {
            get { return false; }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.ContactBookRecord.";
            }
        }

        public override string IconName
        {
            get { return "chat_conferences"; }
        }
    }
}
