/*
 * Storage GUI factory that changes only the grid columns, creating a new
 * FirefoxCacheGridColumnGenerator for each requested node.
 */
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.Firefox;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories.Firefox
{
    public class FirefoxCacheRootGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new FirefoxCacheGridColumnGenerator(node);
        }
    }
}
