/*
 * Creates the GUI for a table node: a TableView, a TableContextMenu, and a tree node with
 * OpenDoubleClickMode turned on.
 */
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Hashes;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.Views;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls
{
	public class TableGuiFactory : DefaultGuiFactory
	{
		public override BaseView CreateView(INode node)
		{
			// The cast throws for any node that is not a TableNode, so this factory works only
			// with table nodes.
			return new TableView((TableNode)node);
		}

		public override IContextMenu CreateContextMenu(INode node)
		{
			return new TableContextMenu(node);
		}

		public override BaseTreeNode CreateTreeNode(INode node)
		{
			return new BaseTreeNode(node, this)
				{
					OpenDoubleClickMode = true
				};
		}
	}
}
