/*
 * Storage file GUI factory that shows a node in lists as a RemoteControlListNode built with this
 * factory.
 */
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NFS;
using CommanderControlLib.NodeControls.ListControls;

namespace CommanderControlLib.NodeControls.StorageFactories.NFS
{
	public class NFSFileGuiFactory : StorageFileGuiFactory
	{
		public override BaseListNode CreateListNode(INode node)
		{
			return new RemoteControlListNode(node, this);
		}
	}
}
