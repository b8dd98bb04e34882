/*
 * A storage node for the root of an NFS plugin. It adds only a generator, which builds it from a
 * parent and a storage wrapper, and a plugin icon, and inherits everything else.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib;

namespace LanneTra.Nodes.Storage.NFS
{
	[NodeType("FS"), NodeType("NFS")]
	public class NFSPluginRootNode : StorageNode
	{
		#region Generator
		public class NFSPluginRootNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NFSPluginRootNode(parent, storage);
			}
		}
		#endregion //Generator

		public NFSPluginRootNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{ }

		public override string IconName
		{
			get { return "plugin"; }
		}
	}
}
