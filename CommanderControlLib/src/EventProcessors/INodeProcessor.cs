using LanneTra.NodesLogic;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// A processor told of the node selected in a tree; null clears the views.
    /// </summary>
    public interface INodeProcessor
    {
        void OnNodeSelected(INode node);
    }
}
