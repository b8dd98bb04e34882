/*
 * Represents one chat message as a leaf storage node that is neither indexed nor a container and
 * may be cleaned. ProcessStream fills its text and time from named streams, and the message-node
 * interface reads them back through read-only properties.
 */
using System;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
	[NodeType("CHAT")]
	[NodeType("ContainsNoBinaryData")]
	public class Skype_MessageNode : StorageNode, IChatMessageNode
	{
		public class Skype_MessageNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
			{
				return new Skype_MessageNode(parent, storage);
			}

			#endregion
		}

		public Skype_MessageNode( INode parent, StorageWrapper storage) : base( parent, storage)
		{
		}

		public override bool CanBeIndexed
		{
			get { return false; }
		}

		protected override bool CanBeCleaned
		{
			get { return true; }
		}

		public override bool IsContainer
		{
			get { return false; }
		}

		public override string IconName
		{
			get { return "chat_message"; }
		}

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Skype.";
            }
        }

		/// <summary>
		/// Only two stream names are captured here and every other stream goes to the base
		/// handling, so a new field needs a case before default. The time value is converted
		/// through DateTimeCaster's explicit conversion to DateTime.
		/// </summary>
		protected override void ProcessStream(IStreamValue stream)
		{
			switch( stream.Name)
			{
				case	"message text": text = (string)stream.Value; break;
				case	"message time": time = (DateTime)(DateTimeCaster)stream.Value; break;

				default: base.ProcessStream(stream);	break;
			}
		}

        public DateTime TimeStamp
        {
            get
            {
                return time;
            }
        }

		/// <summary>
		/// Holds default(DateTime) until a "message time" stream is processed.
		/// </summary>
		private DateTime time;

        public string MessageText
        {
            get
            {
                return text;
            }
        }

		/// <summary>
		/// Starts as an empty string until a "message text" stream is processed.
		/// </summary>
		private string text = "";

        public string NickName
        {
            get
            {
                 // Returns the inherited name field.
                 return name;
            }
        }

        public bool IsSystem
        {
            get 
            {
                // Messages of this type are never flagged as system messages.
                return false;
            }
        }
    }
}
