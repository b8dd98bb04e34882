/*
 * Supplies the GUI pieces for registry root nodes: a properties grid generator, a registry context
 * menu built for each node, and one select processor shared across calls.
 */
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.SelectProcessors;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories.Registry
{
    public class RegistryRootGuiFactory : StorageGuiFactory
    {
        #region StorageGuiFactory implements
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new PropertiesGridColumnsGenerator(node, true);
        }

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }

        public override ContextMenus.IContextMenu CreateContextMenu(INode node)
        {
            return new ContextMenus.RegistryContextMenu(node);
        }
        #endregion

        /// <summary>
        /// Created once per factory, so every GetSelectProcessor call returns this same instance.
        /// </summary>
        private RegistrySelectProcessor selectProcessor = new RegistrySelectProcessor();
    }
}
