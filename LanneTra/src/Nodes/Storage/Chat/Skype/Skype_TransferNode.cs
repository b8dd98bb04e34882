/*
 * A storage node for one chat transfer entry. The nested generator builds it from a parent node
 * and a storage wrapper. Its overrides keep it out of indexing, report that it has no children,
 * give it a transfer icon and point property lookups at transfer-specific resource keys.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
	[NodeType("CHAT"), NodeType("ContainsNoBinaryData")]
	public class Skype_TransferNode : StorageNode
	{
		public class Skype_TransferNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new Skype_TransferNode(parent, storage);
			}
		}

		public Skype_TransferNode(INode parent, StorageWrapper storage) 
            : base(parent, storage)
		{ }

		public override bool CanBeIndexed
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
				return "chat_transfer";
			}
		}

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.Skype.transfer_";
			}
		}

		public override bool IsContainer
		{
			get
			{
				return false;
			}
		}
	}
}
