using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories
{
    public interface IAdvancedSaDetectedNodeFactory
    {
        /// <summary>
        /// urlIndex selects which URL of the detected data entry the new node uses.
        /// </summary>
        AdvancedSaBaseDetectedNode CreateAdvancedSaDetectedNode(INode parent, DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex);       
    }
}
