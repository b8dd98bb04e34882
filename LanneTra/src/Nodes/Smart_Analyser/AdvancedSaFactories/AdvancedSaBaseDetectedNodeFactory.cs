using System;
using dorlafen.Interfaces;
using LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories
{
	/// <summary>
	/// A factory for creating <see cref="AdvancedSaFactories.AdvancedSaBaseDetectedNode"/> nodes.
	/// </summary>
    public class AdvancedSaBaseDetectedNodeFactory : IAdvancedSaDetectedNodeFactory
	{
		#region Public Methods

		/// <summary>
		/// Creates <see cref="AdvancedSaFactories.AdvancedSaBaseDetectedNode"/> node.
		/// </summary>
		/// <param name="parent">Parent of the node</param>
		/// <param name="commonDataEntry">A common data entry</param>
		/// <param name="dataEntry">Data entry</param>
		/// <param name="urlIndex">Index of the URL</param>
		/// <returns>The created node</returns>
		public AdvancedSaBaseDetectedNode CreateAdvancedSaDetectedNode( INode parent, DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex )
		{
			// This creates a node on every call and never returns null.
			return new AdvancedSaBaseDetectedNode(parent, commonDataEntry, dataEntry, urlIndex);
		}

		#endregion Public Methods
	}
}
