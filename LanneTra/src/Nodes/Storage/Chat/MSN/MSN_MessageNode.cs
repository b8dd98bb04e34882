/*
 * Holds one MSN chat message read from storage. ProcessStream takes the text, sender and time from
 * named streams and passes every other stream to the base class, and the IChatMessageNode members
 * return those values.
 */
using System;
using System.Linq;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.MSN
{
	[NodeType("CHAT")]
	[NodeType("ContainsNoBinaryData")]
	public class MSN_MessageNode : StorageNode, IChatMessageNode
	{
		#region Members
		private string text;
		private DateTime time;
		#endregion
		public MSN_MessageNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		#region Overrides
		/// <summary>
		/// Chat message nodes are excluded from indexing.
		/// </summary>
		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		public override string IconName
		{
			get { return "chat_message"; }
		}

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.MSN.";
			}
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			switch (stream.Name)
			{
			case "message text":
				// A null stream value becomes "", so MessageText is never null once this stream
				// has been processed.
				text = (string)stream.Value;
				if (text == null)
				{
					text = "";
				}
				break;
			case "from":
				// The sender goes into the inherited name field, and NickName returns it.
				name = (string)stream.Value;
				break;
			case "time":
				// The raw value is converted through DateTimeCaster before being stored in
				// TimeStamp.
				time = (DateTime)(DateTimeCaster)stream.Value;
				break;
			default:
				base.ProcessStream(stream);
				break;
			}
		}

		#endregion

		#region IChatMessageNode Members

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
				return name;
			}
		}

		public bool IsSystem
		{
			get
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Factory that storage code uses to create this node type.
		/// </summary>
		public class MSN_MessageNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new MSN_MessageNode(parent, storage);
			}

			#endregion
		}
	}
}
