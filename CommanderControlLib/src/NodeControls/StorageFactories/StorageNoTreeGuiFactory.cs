using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories
{
	/// <summary>
	/// StorageNoTreeGuiFactory class represents storage gui factory,
	/// with no tree nodes generation.
	/// </summary>
	public class StorageNoTreeGuiFactory : StorageGuiFactory
	{
		/// <summary>
		/// Always returns null, so this factory never produces tree nodes.
		/// </summary>
		public override CommanderControlLib.NodeControls.TreeControls.BaseTreeNode CreateTreeNode(INode node)
		{
			return null;
		}
	}
}
