/*
 * Represents a single Trillian chat message. ProcessStream picks the text, time and system flag
 * out of the storage streams, and the IChatMessageNode properties expose them, with the nickname
 * taken from the node's own name. The nested generator builds the node for a given storage. The
 * node is a leaf and is never indexed itself.
 */
using System;
using LanneTra.Nodes.Storage.Chat.MSN;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.Chat.Trillian
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Trillian_MessageNode : StorageNode, IChatMessageNode
    {
        public class Trillian_MessageNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Trillian_MessageNode(parent, storage);
            }
        }

        private DateTime time;
        /// <summary>
        /// Starts empty and is reset to empty when the stream value is null, so MessageText never
        /// returns null.
        /// </summary>
        private string text = "";
        private bool isSystem;

        public Trillian_MessageNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {

        }

        public override bool CanBeIndexed
        {
            get
            {
                // false - prevents INDEXING of this node, while allowing INDEXING of its children.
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

        public override string IconName
        {
            get
            {
                // System messages get their own icon; the flag is set only by the "system_message"
                // stream.
                if (isSystem)
                    return "chat_message_system";
                else
                    return "chat_message";
            }
        }
        internal override string PropertyResourcePrefics
        {
            get { return "Properties.Trillian."; }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case "message text":
                    // A non-string value throws InvalidCastException here.
                    text = (string)stream.Value;

                    if (text == null)
                        text = "";
                    break;
                case "message time":
                    // The value is cast to DateTimeCaster, and that type's conversion produces the
                    // DateTime.
                    time = ((DateTimeCaster)stream.Value);
                    break;
                case "system_message":
                    // The presence of the stream alone marks the message as system; its value is
                    // ignored.
                    IsSystem = true;
                    break;
                default:
                    // Streams not handled here go to the base class, which adds them as ordinary
                    // properties.
                    base.ProcessStream(stream);
                    break;
            }
        }

        #region IChatMessageNode implementation
        public DateTime TimeStamp
        {
            get
            {
                return time;
            }
        }

        public string MessageText
        {
            get
            {
                return text;
            }
        }

        public string NickName
        {
            get
            {
                // Returns the inherited name field, so the nickname is the node's own display
                // name.
                return name;
            }
        }

        public bool IsSystem
        {
            get { return isSystem; }
            set { isSystem = value; }
        }
        #endregion

    }

}
