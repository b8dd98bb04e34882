/*
 * Storage GUI factory whose only change is a grid laid out by IERecordGridColumngenerator for the
 * given node. All other members come from StorageGuiFactory.
 */
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.IECache;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.IECache;

namespace CommanderControlLib.NodeControls.StorageFactories.IECache
{
	public class IECacheRootGuiFactory : StorageGuiFactory
	{
		#region IGuiFactory Members
		public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
		{
			return new IERecordGridColumngenerator(node);
		}
		#endregion
	}
}
