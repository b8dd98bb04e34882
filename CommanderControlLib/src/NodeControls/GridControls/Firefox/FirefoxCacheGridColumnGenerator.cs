using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.Firefox
{
    /// <summary>
    /// Columns of the Firefox cache: the records with their properties; missing records are
    /// marked.
    /// </summary>
    public class FirefoxCacheGridColumnGenerator : PropertiesGridColumnsGenerator
    {
        public FirefoxCacheGridColumnGenerator(INode node)
            : base(node, false)
        {
        }

        public override BaseGridItem CreateGridItem(INode node)
        {
            return new FirefoxCacheGridItem(node, this);
        }
    }
}
