/*
 * Gives archive root and archive folder nodes the storage factory's behaviour with one change:
 * both build their grid columns with a PropertiesGridColumnsGenerator for the node, passing false
 * as its second argument.
 */
using Common;

using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Archive;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;

namespace CommanderControlLib.NodeControls.StorageFactories.Archive
{
    // ARCHIVE
    public class Archive_RootGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new PropertiesGridColumnsGenerator(node, false);
        }
    }
    /// <summary>
    /// Same override as the root factory, so folder grids get the same column setup as the archive
    /// root.
    /// </summary>
    public class Archive_FolderGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new PropertiesGridColumnsGenerator(node, false);
        }
    }
}
