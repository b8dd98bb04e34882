using dorlafen.Interfaces.Email;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.NEMX
{
	/// <summary>
	/// One To, Cc or Bcc recipient of a message: its name and e-mail address are taken from the
	/// "name" and "e-mail_address" streams.
	/// </summary>
	[NodeType("NEMX")]
	public class NEMX_RecipientNode : StorageNode, IRecipient
	{
		private string emailName;
		private string emailAddress;

		public NEMX_RecipientNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			base.ProcessStream(stream);
			switch (stream.Name)
			{
				case Names.recipient_name_name:
					emailName = (string)stream.Value;
					break;
				case Names.recipient_email_name:
					emailAddress = (string)stream.Value;
					break;
			}
		}

		#region IRecipient implementation
		public string EmailName
		{
			get { return emailName; }
		}

		public string EmailAddress
		{
			get { return emailAddress; }
		}
		#endregion

		#region Generator
		public class NEMX_RecipientNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_RecipientNode(parent, storage);
			}
		}
		#endregion
	}
}
