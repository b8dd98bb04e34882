/*
 * Shows an email attached to another message as a list row: the constructor fills the type and
 * size columns, selecting the row shows its properties, and double-click calls
 * SetParentMessageAsContainer on the message node.
 */
using System;
using CommanderControlLib.NodeControls.ContextMenus;
using LanneTra.Nodes.Storage.NEMX;
using UtilsLib.Utills;
using Common=CommanderControlLib.Common;

namespace CommanderControlLib.NodeControls.ListControls
{
	public class AttachedEmailListNode:BaseListNode
	{
		public AttachedEmailListNode(NEMX_MessageNode node, IGuiFactory factory) : base(node,factory)
		{
			SubItems[1].Text=Common.ResourceManager.GetHeader("AttachedEmailListNode.Type");
			// Column 2 shows the message size with digit separators, formatted through the
			// inherited strBytes pattern.
			SubItems[2].Text=string.Format(strBytes,NumberWithSeparator.Convert(node.MessageSize));
		}

		public override void OnSelected (object sender, EventArgs e)
		{
			Common.ExplorerManager.OnShowProperties(INode.PropertyBag);
			Common.ExplorerManager.OnNodeSoftSelected(INode);
		}

		public override void OnDoubleClick (object sender, EventArgs e)
		{
			try
			{
				NEMX_MessageNode node=(NEMX_MessageNode)this.node;
				node.SetParentMessageAsContainer();
			}
			catch (Exception exception)
			{
				Common.ExplorerManager.OnProcessException(exception);
			}
		}
	}
}
