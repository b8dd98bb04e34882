/*
 * GUI factory that gives a node no tree node and no list node, returning null for both. Its
 * context menu is an AdvancedSaContextMenu, and everything else comes from DefaultGuiFactory.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ListControls;

namespace CommanderControlLib.NodeControls.StorageFactories.Advanced_SA
{
	public class AdvancedSaNotAvailableGuiFactory : DefaultGuiFactory
	{
		public override BaseTreeNode CreateTreeNode(INode node)
		{
			return null;
		}

		public override BaseListNode CreateListNode(INode node)
		{
			return null;
		}

		public override IContextMenu CreateContextMenu(INode node)
		{
			return new AdvancedSaContextMenu(node);
		}
	}
}
