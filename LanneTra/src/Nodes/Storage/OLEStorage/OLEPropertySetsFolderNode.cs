/*
 * Node for the folder that holds an OLE storage's property sets. It shows a fixed icon, and its
 * nested generator lets the storage node factory create it.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.OLEStorage
{
	[NodeType("OLE")]
	public class OLEPropertySetsFolderNode: StorageNode
	{
		public OLEPropertySetsFolderNode(INode parent, StorageWrapper storage) : base (parent, storage)
		{
		}

		public override string IconName
		{
			get { return "propertysetsfolder"; }
		}

		public class OLEPropertySetsFolderNodeGenerator: IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new OLEPropertySetsFolderNode(parent, storage);
			}
			#endregion
		}
	}
}
