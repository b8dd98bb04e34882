/*
 * NTFS counterpart of the free-space content node. It is a leaf that is never a container, creates
 * no reader, and reports false for CanBeCleaned and MinimizeNativeMemory. Its property names and
 * category come from NTFS resources.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.Generic;

namespace LanneTra.Nodes.Storage.NTFS
{
	[NodeType("FreeSpace")]
	[NodeType("FS")]
	[NodeType("NTFS")]
	public class NTFSFreeSpaceContentNode : StorageFileNode
	{
		public class NTFSFreeSpaceContentNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NTFSFreeSpaceContentNode(parent, storage);
			}

			#endregion
		}

		public NTFSFreeSpaceContentNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		public override string IconName
		{
			get { return "hex"; }
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.NTFS."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.NTFS"); }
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
		/// Returns null, so no reader is created; IsContainer is false as well.
		/// </summary>
		protected override IReader CreateReader()
		{
			return null;
		}
	}
}
