namespace LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories
{
	using Model;
	using NativeWrappers;
	using NodesLogic;

	public class AdvancedSaAvailableNodeFactory : IAdvancedSaDetectedNodeFactory
	{
		#region IAdvancedSaDetectedNodeFactory Members

		public AdvancedSaBaseDetectedNode CreateAdvancedSaDetectedNode(
			INode parent, 
			DetectorsDataFound commonDataEntry, 
			DetectedData dataEntry, 
			int urlIndex)
		{
			// The grandparent must provide the advanced manager. If it does not, the method
			// returns null and the caller must allow for that.
			IAdvancedSaManagerProvider advSaProvider = parent.Parent as IAdvancedSaManagerProvider;
			if (advSaProvider != null)
			{
				// Storage is pulled by the detected entry's path, and the node type is chosen from
				// that storage's own type.
				StorageWrapper saStorage = advSaProvider.AdvancedSaManager.PullSaStorage(dataEntry.Path);
				StorageNode storageNode = Model.MainModel.StorageNodeFactory.CreateNode(saStorage.StorageType, parent, saStorage);
				return new AdvancedSaAvailableNode(parent, storageNode, commonDataEntry, dataEntry, urlIndex);
			}
			return null;
		}
		#endregion
	}
}
