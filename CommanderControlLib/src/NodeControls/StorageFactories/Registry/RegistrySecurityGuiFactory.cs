/*
 * Handles registry security nodes: both factory methods return null, so these nodes get neither a
 * grid item nor a tree node. Selection goes to a RegSecuritySelectProcessor that the factory
 * creates once.
 */
using Microsoft.Win32;

using Common;

using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls.StorageFactories.Registry
{
    public class RegistrySecurityGuiFactory : StorageGuiFactory
    {
        /// <summary>
        /// Created with the factory and returned by every GetSelectProcessor call, so all security
        /// nodes share one processor per factory.
        /// </summary>
        private RegSecuritySelectProcessor selectProcessor = new RegSecuritySelectProcessor();

        public override BaseGridItem CreateGridItem(INode node, IGridColumnsGenerator columnsGenerator)
        {
            return null;
        }
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
