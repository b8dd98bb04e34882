/*
 * Represents one ICQ chat message as a storage node. ProcessStream takes the message text and time
 * out of the node's streams as they arrive and passes every other stream to the base class. The
 * IChatMessageNode properties then return those cached values, using the inherited name as the
 * sender's nick.
 */
using System;

using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.ICQ
{
	[NodeType( "CHAT" )]
	[NodeType( "ContainsNoBinaryData" )]
	public class ICQ_MessageNode : StorageNode, IChatMessageNode
	{
		private DateTime time;
		/// <summary>
		/// Starts empty, and ProcessStream turns a null stream value back into "", so MessageText
		/// never returns null.
		/// </summary>
		private string text = "";

		public ICQ_MessageNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		public class ICQ_MessageNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode( INode parent, StorageWrapper storage )
			{
                return new ICQ_MessageNode(parent, storage);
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

		public override string IconName
		{
			get
			{
				return "chat_message";
			}
		}

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.ICQ.";
			}
		}

		protected override void ProcessStream( IStreamValue stream )
		{
			switch( stream.Name )
			{
				case "message text":
					text = (string)stream.Value;
					if( text == null ) text = "";
					break;

				case "message time":
					// The value goes through an explicit DateTimeCaster conversion before it
					// becomes a DateTime; if no time stream arrives, TimeStamp stays at
					// default(DateTime).
					time = (DateTime)(DateTimeCaster)stream.Value;
					break;

				default:
					base.ProcessStream( stream );
					break;
			}
		}

		#region IChatMessageNode Members

		public DateTime TimeStamp
		{
			get { return time; }
		}

		public string MessageText
		{
			get { return text; }
		}

		public string NickName
		{
			// No stream of its own feeds the nick; it is whatever the inherited name field holds.
			get { return name; }
		}

		public bool IsSystem
		{
			get { return false; }
		}

		#endregion
	}
}
