/*
 * Makes a storage node produce no tree node, list node or grid item by returning null from all
 * three creators; every other behavior is inherited from StorageGuiFactory.
 */
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories
{
	public class StorageNoGuiFactory : StorageGuiFactory
	{
		public override BaseTreeNode CreateTreeNode(INode node)
		{
			return null;
		}

		public override BaseListNode CreateListNode(INode node)
		{
			return null;
		}

		public override BaseGridItem CreateGridItem(INode node, IGridColumnsGenerator columnsGenerator)
		{
			return null;
		}
	}
}
