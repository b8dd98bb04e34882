/*
 * A leaf chat-message node for Hello storage. Its fields are filled from named streams as the
 * storage is read, and it exposes them through IChatMessageNode. The nested generator lets the
 * storage layer create instances without knowing the concrete type.
 */
using System;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.Hello
{
	[NodeType("ContainsNoBinaryData")]
	[NodeType("CHAT")]
	public class Hello_MessageNode : StorageNode, IChatMessageNode
	{
		private DateTime timeStamp;
		private string messageText = "";
		private string nickName = "";

		public Hello_MessageNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		#region - LanneTra.Nodes.Storage.StorageNode -
		public override bool CanBeIndexed { get { return false; } }
		protected override bool CanBeCleaned { get { return true; } }
		public override bool IsContainer { get { return false; } }
		public override string IconName { get { return "chat_message"; } }
		internal override string PropertyResourcePrefics { get { return "Properties.Hello."; } }
		/// <summary>
		/// Takes the three message streams by name. Any other stream goes to the base class so that
		/// it can become a regular property.
		/// </summary>
		protected override void ProcessStream(IStreamValue stream)
		{
			switch (stream.Name)
			{
				case "message time":
					{
						timeStamp = (DateTime)(DateTimeCaster)stream.Value;
						break;
					}
				case "message text":
					{
						// A missing text becomes an empty string, so MessageText is never null.
						// The nick has no such guard.
						messageText = (string)stream.Value;
						if (messageText == null)
							messageText = "";
						break;
					}
				case "sender nick":
					{
						nickName = (string)stream.Value;
						break;
					}
				default:
					 base.ProcessStream(stream);
					break;
			}
		}
		#endregion
		#region - LanneTra.Nodes.Storage.IChatMessageNode -
		public DateTime TimeStamp { get { return timeStamp; } }
		public string MessageText { get { return messageText; } }
		public string NickName { get { return nickName; } }
		public bool IsSystem { get { return false; } }
		#endregion

		#region - subclasses -
		/// <summary>
		/// Node generator
		/// </summary>
		public class Hello_MessageNodeGenerator : IStorageNodeGenerator
		{
			#region - LanneTra.Nodes.Storage.IStorageNodeGenerator -
			/// <summary>
			/// generator method
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="storage"></param>
			/// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new Hello_MessageNode(parent, storage);
			}
			#endregion
		}
		#endregion
	}
}
