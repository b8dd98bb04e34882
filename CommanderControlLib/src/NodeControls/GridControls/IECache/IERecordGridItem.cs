/*
 * Shows a node's properties as a grid item, passing true as the base class's third argument.
 */
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.IECache
{
    class IERecordGridItem : PropertiesGridItem
    {
        public IERecordGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator, true)
        {
        }
    }
}
