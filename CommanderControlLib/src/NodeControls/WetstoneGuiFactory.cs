/*
 * Creates the GUI for a Wetstone node: a WetstoneView, a WetstoneContextMenu, and a tree node with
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
	public class WetstoneGuiFactory : DefaultGuiFactory
	{
		public override BaseView CreateView(INode node)
		{
			// The cast throws InvalidCastException for any node that is not a WetstoneNode.
			return new WetstoneView((WetstoneNode)node);
		}

		public override IContextMenu CreateContextMenu(INode node)
		{
			return new WetstoneContextMenu(node);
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
