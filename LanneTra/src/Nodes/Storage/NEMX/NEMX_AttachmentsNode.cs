/*
 * A storage folder node for message attachments. Its generator has two entry points, and they
 * differ only in the forChain flag. The plain path reads the node's contents while it is being
 * constructed. The chain path leaves reading to the caller, and the node turns off the VFM option.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
	[NodeType("Acquirable"), NodeType("NEMX")]
	public class NEMX_AttachmentsNode : StorageFolderNode
	{
		public class NEMX_AttachmentsNodeGenerator : IStorageNodeGenerator, IStorageNodeGeneratorForChain
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_AttachmentsNode(parent, storage, false);
			}

			public StorageNode CreateNodeForChain(INode parent, StorageWrapper storage)
			{
				return new NEMX_AttachmentsNode(parent, storage, true);
			}
		}

		public NEMX_AttachmentsNode(INode parent, StorageWrapper storage, bool forChain) 
            : base(parent, storage)
		{
			// Only the non-chain construction reads at once, so a node built through
			// CreateNodeForChain stays unread until something later calls Read.
			if (!forChain)
				Read();
		}

		public override string IconName
		{
			get { return "attach"; }
		}

		public override bool AllowVFM
		{
			get { return false; }
		}
	}
}
