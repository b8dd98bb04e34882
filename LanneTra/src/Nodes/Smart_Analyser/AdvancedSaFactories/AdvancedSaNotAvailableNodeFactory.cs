/*
 * Factory that always builds an AdvancedSaNotAvailableNode, passing the parent, both data entries
 * and the URL index through unchanged.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories
{
	public class AdvancedSaNotAvailableNodeFactory : IAdvancedSaDetectedNodeFactory
	{
		#region IAdvancedSaDetectedNodeFactory Members

		public AdvancedSaBaseDetectedNode CreateAdvancedSaDetectedNode(INode parent,
			DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex)
		{
			return new AdvancedSaNotAvailableNode(parent, commonDataEntry, dataEntry, urlIndex);
		}

		#endregion
	}
}
