/*
 * Leaf node for HFS free-space content. It is never a container, creates no reader, and reports
 * false for CanBeCleaned and MinimizeNativeMemory. A nested generator builds it from a storage.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.HFS
{
	[NodeType("FS")]
	[NodeType("HFS")]
	[NodeType("FreeSpace")]
	public class HFSFreeSpaceContentNode : StorageFileNode
	{
		public class HFSFreeSpaceContentNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new HFSFreeSpaceContentNode(parent, storage);
			}

			#endregion
		}

		/// <summary>
		/// Localized header read once, when the type is initialized.
		/// </summary>
		protected static string strFreeSpacesSearch = resourceManager.GetHeader("Nodes.FreeSpacesSearch");

		public HFSFreeSpaceContentNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		public override string IconName
		{
			get { return "hex"; }
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.HFS."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.HFS"); }
		}

		public override bool IsContainer
		{
			get { return false; }
		}

		protected override bool CanBeCleaned
		{
			get { return false; }
		}

		protected override bool MinimizeNativeMemory
		{
			get { return false; }
		}
		/// <summary>
		/// Returns null, so no reader exists for this node; IsContainer is false as well.
		/// </summary>
		protected override IReader CreateReader()
		{
			return null;
		}
	}
}
