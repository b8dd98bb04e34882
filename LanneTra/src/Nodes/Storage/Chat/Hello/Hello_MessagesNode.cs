/*
 * Node for a chat message store. It is never indexed, and its node types mark it as holding no
 * binary data and as leaving its properties out of reports. It takes its message total from the
 * "Messages" stream.
 */
using System;

using LanneTra.CounterLogic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.Hello
{
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    [NodeType("Reports_NotIncludeProperties")]
    public class Hello_MessagesNode : CounterStorageNode
    {
        public Hello_MessagesNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        { }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        #region IGridNode Members
        public override String IconName
        {
            get { return "chat_messages"; }
        }
        #endregion

        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "Messages")
            {
                // This unboxing cast needs Value to be a boxed int; any other boxed type throws
                // InvalidCastException. Every other stream is handled by the counter base class.
                this.messageCount = (int)stream.Value;
            }
            else base.ProcessStream(stream);
        }
        public class Hello_MessagesNodeGenerator : IStorageNodeGenerator
        {
            // IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Hello_MessagesNode(parent, storage);
            }
        }
    }
}
