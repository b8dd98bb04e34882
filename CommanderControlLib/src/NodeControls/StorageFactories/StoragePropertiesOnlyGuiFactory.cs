/*
 * Picks grid columns per node: a grid node with a properties column list gets a
 * PropertiesGridColumnsGenerator, and any other node, including one that is not a grid node, falls
 * back to a BaseGridColumnsGenerator.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.GridControls;

namespace CommanderControlLib.NodeControls.StorageFactories
{
    public class StoragePropertiesOnlyGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            IGridNode gridNode = node as IGridNode;
            return gridNode?.PropertiesColumnsNames != null ? new PropertiesGridColumnsGenerator(node, true) : new BaseGridColumnsGenerator(node);
        }
    }
}
