/*
 * Represents a single chat message as a non-container node. It takes the time, text and sender
 * nickname from the streams it is handed and exposes them through IChatMessageNode, passing any
 * other stream to the base class. A storage type ending in "deleted" marks the message deleted and
 * switches its icon.
 */
using System;
using UtilsLib;
using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;
using LanneTra.Nodes;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.ICQold {
	[NodeType("ContainsNoBinaryData")]
	[NodeType("CHAT")]
	public class ICQold_MessageNode : StorageNode, IChatMessageNode {
		public class ICQold_MessageNodeGenerator : IStorageNodeGenerator {
			public StorageNode CreateNode(INode parent, StorageWrapper storage) {
				return new ICQold_MessageNode(parent, storage);
			}
		}

		public ICQold_MessageNode(INode parent, StorageWrapper storage)
            : base(parent, storage) {
			// storageType is set by the base constructor, which runs first.
			if (storageType.EndsWith("deleted")) {
				isDeleted = true;
			}
		}
        public override bool CanBeIndexed {
			get {
				return false;
            } 
        }
        protected override bool CanBeCleaned {
            get { return true; } 
        }
		private DateTime timeStamp = new DateTime();
		private string messageText = "";
		private string nickName = "";
		private bool isDeleted = false;

		public override string IconName {
			get {
				return isDeleted ? "chat_message_deleted" : "chat_message";
			}
		}
		public override bool IsContainer {
			get { return false; }
		}
		protected override void ProcessStream(IStreamValue stream) {
			if (stream.Name == "message time") {
				// The value is converted to DateTimeCaster first, then to DateTime.
				timeStamp = (DateTime)(DateTimeCaster)stream.Value;
			} else if (stream.Name == "message text") {
				messageText = (string)stream.Value;
				// A null text becomes empty; a null nickname below stays null.
				if (messageText == null) messageText = "";
			}
			else if (stream.Name == "sender nick") {
				nickName = (string)stream.Value;

			} else {
				// Streams with any other name fall through to the base handling.
				base.ProcessStream(stream);
			}
		}

		internal override string PropertyResourcePrefics {
			get { return "Properties.ICQ_99_2003a."; }
		}
		



		#region IChatMessageNode Members


		public DateTime TimeStamp {
			get { return timeStamp; }
		}

		public string MessageText {
			get { return messageText; }
		}

		public string NickName {
			get { return nickName; }
		}

        public bool IsSystem {
            get { return false; }
        }

        #endregion
    }
}
