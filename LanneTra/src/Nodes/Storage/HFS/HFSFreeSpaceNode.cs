/*
 * Registers a storage node under the type names FreeSpace, FS and HFS that keeps the
 * DetectingFileNode behaviour, takes its property labels and category from the HFS resource keys,
 * and does not check file extensions.
 */
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Utils;

namespace LanneTra.Nodes.Storage.HFS
{
	[NodeType("FreeSpace")]
	[NodeType("FS")]
	[NodeType("HFS")]
	public class HFSFreeSpaceNode : DetectingFileNode
	{
		
		public HFSFreeSpaceNode(INode parent, StorageWrapper storage) :
			base(parent, storage)
		{
		}

		#region StorageNode impl

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.HFS."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.HFS"); }
		}

		public override bool NeedExtensionCheck()
		{
			return false;
		}

		#endregion

		public class HFSFreeSpaceNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator implementation

			/// <summary>
			/// The storage node factory calls this to build the node from a parent and a storage
			/// wrapper.
			/// </summary>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new HFSFreeSpaceNode(parent, storage);
			}

			#endregion
		}

	}
}
