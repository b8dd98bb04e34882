/*
 * Models a Yahoo chat message as a storage node. Yahoo_Names holds the stream names, and the
 * message node matches incoming streams against them. ProcessStream captures the time, text and
 * sender nick into fields and hands every other stream to the base class. The constructor marks a
 * message as system when its storage type ends with "system", and that flag picks the icon. The
 * node is a non-container, non-indexed leaf that can be cleaned.
 */
using System;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    /// <summary>
    /// Stream names matched in ProcessStream; the received-flag and counter names have no case
    /// there and go to the base handler.
    /// </summary>
    public class Yahoo_Names
    {
        public const string
            yahoo_message_messagetext = "message text",
            yahoo_message_nick = "sender nick",
            message_time_stamp = "message time",
            message_received_flag = "message_received_flag",
            yahoo_MessageCounter = "yahoo_MessageCounter";
    }
    [LanneTra.NodesLogic.NodeType("CHAT")]
    [LanneTra.NodesLogic.NodeType("ContainsNoBinaryData")]
    public class Yahoo_MessageNode :
        StorageNode,
        IChatMessageNode
    {
        public class Yahoo_MessageNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Yahoo_MessageNode(parent, storage);
            }
            #endregion
        }

        public Yahoo_MessageNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            // storageType comes from the base constructor, which runs before this check. A type
            // such as "...system" sets the flag, and any other suffix leaves it false.
            if (storageType.EndsWith("system"))
            {
                isSystem = true;
            }
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        protected override bool CanBeCleaned
        {
            get
            {
                return true;
            }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case Yahoo_Names.message_time_stamp:
                    // The stream value is cast to DateTimeCaster and converted to DateTime; if no
                    // time stream arrives, timeStamp keeps the default DateTime.
                    timeStamp = (DateTimeCaster)stream.Value;
                    break;
                case Yahoo_Names.yahoo_message_messagetext:
                    messageText = (string)stream.Value;
                    // Keeps MessageText non-null, so a stream with a null value reads as an empty
                    // string.
                    if (messageText == null)
                    {
                        messageText = "";
                    }
                    break;
                case Yahoo_Names.yahoo_message_nick:
                    nickName = (string)stream.Value;
                    break;
                default:
                    // Unmatched stream names, including those for the received flag and the
                    // message counter, are left to the base implementation.
                    base.ProcessStream(stream);
                    break;
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Yahoo.";
            }
        }

        public override string IconName
        {
            get
            {
                // System messages get their own icon, and all others share "chat_message".
                if (isSystem)
                {
                    return "chat_message_system";
                }
                return "chat_message";
            }
        }

        DateTime timeStamp;
        string messageText = "";
        string nickName = "";
        bool isSystem = false;

        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
        }

        public string MessageText
        {
            get
            {
                return messageText;
            }
        }

        public string NickName
        {
            get
            {
                return nickName;
            }
        }

        public bool IsSystem
        {
            get
            {
                return isSystem;
            }
        }
    }
}
