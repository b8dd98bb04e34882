using dorlafen.Interfaces.Email;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.NEMX
{
	/// <summary>
	/// Message header node.
	/// </summary>
	[NodeType("NEMX")]
	public class NEMX_HeaderNode : StorageFileNode, IBody
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="storage"></param>
		public NEMX_HeaderNode(INode parent, StorageWrapper storage) : base(parent, storage, false)
		{
			// The header text is taken from the "text_file" stream.
			MountStreamName = "text_file";
		}

		#region Generator

		/// <summary>
		/// NEMXNode generator.
		/// </summary>
		public class NEMX_HeaderNodeGenerator : IStorageNodeGenerator
		{
			/// <summary>
			/// 
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="storage"></param>
			/// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_HeaderNode(parent, storage);
			}
		}
		#endregion
	}
}
