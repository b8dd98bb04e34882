using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.IECache
{
    /// <summary>
    /// Columns of the Internet Explorer cache: the properties of its records only.
    /// </summary>
    public class IERecordGridColumngenerator : PropertiesGridColumnsGenerator
    {
        public IERecordGridColumngenerator(INode node)
            : base(node, true)
        {
        }

        public override BaseGridItem CreateGridItem(INode node)
        {
            return new IERecordGridItem(node, this);
        }
    }
}
