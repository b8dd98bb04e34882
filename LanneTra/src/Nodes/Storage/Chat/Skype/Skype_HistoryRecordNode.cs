/*
 * Leaf node for a single chat history record. Its nested generator creates it, it is never
 * indexed, it reports that it has no children, and it resolves its property names under the
 * "Properties.Skype.history_" prefix.
 */
using System;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Skype_HistoryRecordNode : StorageNode
    {
        public class Skype_HistoryRecordNodeGenerator : IStorageNodeGenerator
        {

            // IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Skype_HistoryRecordNode(parent, storage);
            }
        }
        public Skype_HistoryRecordNode(INode parent, StorageWrapper storage)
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

        /// <summary>
        /// Because of the trailing underscore, a property named "x" is looked up as
        /// "Properties.Skype.history_x".
        /// </summary>
        internal override string PropertyResourcePrefics
        {
            get { return "Properties.Skype.history_"; }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }
        public override String IconName
        {
            get { return "chat_historyrecord"; }
        }
    }
}
