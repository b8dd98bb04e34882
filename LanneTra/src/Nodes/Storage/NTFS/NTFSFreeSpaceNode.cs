using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.NTFS
{
	/// <summary>
	/// NTFS free space node.
	/// </summary>
	[NodeType("FreeSpace")]
	[NodeType("FS")]
	[NodeType("NTFS")]
	public class NTFSFreeSpaceNode : DetectingFileNode
	{
        /// <summary>
        /// Саздание узла NTFSFreeSpaceNode.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
		public NTFSFreeSpaceNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
		}

        /// <summary>
        /// Префикс ресурса свойств.
        /// </summary>
		internal override string PropertyResourcePrefics
		{
			// Property names are resolved with the NTFS resource prefix.
			get { return "Properties.NTFS."; }
		}

        /// <summary>
        /// Категория свойств.
        /// </summary>
		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.NTFS"); }
		}

		#region Generator
		/// <summary>
		/// NTFSFreeSpaceNodeGenerator.
		/// </summary>
		public class NTFSFreeSpaceNodeGenerator : IStorageNodeGenerator
		{
			/// <summary>
			/// Создает NTFSFreeSpaceNode.
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="storage"></param>
			/// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NTFSFreeSpaceNode(parent, storage);
			}
		}
		#endregion
        /// <summary>
        /// Free-space nodes are excluded from the file extension check.
        /// </summary>
        public override bool NeedExtensionCheck()
        {
            return false;
        }
	}
}
