/*
 * Shows a chat contact using all of the profile node's property handling, adding only a deleted
 * flag that switches the icon.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
    [NodeType("CHAT"), NodeType("ContainsNoBinaryData")]
    public class Skype_ContactNode : Skype_ProfileNode
    {
        public Skype_ContactNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class Skype_ContactNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Skype_ContactNode(parent, storage);
            }
        }

        public override bool CanBeIndexed { get { return false; } }

        public override string IconName
        {
            get { return deleted ? "chat_contact_deleted" : "chat_contact"; }
        }


        /// <summary>
        /// Stays false unless a deleted stream arrives, so the icon is chat_contact by default.
        /// </summary>
        private bool deleted = false;

        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "deleted")
            {
                // The value must be a boxed bool, otherwise the cast throws.
                deleted = (bool)stream.Value;
                // Нет смысла показывать это свойство, оно влияет только на иконку.
                return;
            }
            // Every other stream, including messagesCounter, goes to the profile node's handling.
            base.ProcessStream(stream);
        }
    }
}
