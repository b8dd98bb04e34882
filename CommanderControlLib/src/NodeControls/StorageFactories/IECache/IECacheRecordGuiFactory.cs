/*
 * Supplies the GUI pieces for an IE cache record. It returns no tree node and builds an
 * IEContextMenu for each node. A single IERecordSelectProcessor is kept per factory and returned
 * by every GetSelectProcessor call. Views and all other parts come from DefaultGuiFactory.
 */
using System.Windows.Forms;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.Views;
using LanneTra.Nodes.Storage.IECache;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories.IECache
{
	public class IECacheRecordGuiFactory : DefaultGuiFactory
	{
		public override BaseTreeNode CreateTreeNode(INode node)
		{
			return null;
		}

		private IERecordSelectProcessor processor = new IERecordSelectProcessor();
		public override ISelectProcessor GetSelectProcessor()
		{
			return processor;
		}

		public override IContextMenu CreateContextMenu(INode node)
		{
			return new IEContextMenu(node);
		}
	}
}
