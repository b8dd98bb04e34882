/*
 * Represents a stream inside an OLE structured storage as a detecting file node that cannot be
 * cleaned and skips the extension check. The nested generator creates instances.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.OLEStorage
{
	[NodeType("OLE")]
	[NodeType("Acquirable")]
	public class OLEStorageStreamNode : DetectingFileNode
	{
		public override string IconName { get { return "stream"; } }

		protected override bool CanBeCleaned { get { return false; } }
		
		public OLEStorageStreamNode( INode parent, StorageWrapper storage) : base( parent, storage)
		{
		}

		/// <summary>
		/// Always false, so no extension check is requested for these streams.
		/// </summary>
		public override bool NeedExtensionCheck()
		{
			return false;
		}

		#region Generator

		public class OLEStorageStreamNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new OLEStorageStreamNode(parent, storage);
			}

			#endregion
		}

		#endregion
	}
}
