/*
 * Gives EXT file nodes the file factory's controls, changing only the select processor used for
 * viewers.
 */
using Common;

using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.EXT;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ListControls;

namespace CommanderControlLib.NodeControls.StorageFactories.EXT
{
    /// <summary>
    /// EXT files use the NTFS file-stream viewer set, which includes the slack-space viewers.
    /// </summary>
    public class EXTFileGuiFactory : StorageFileGuiFactory
    {
        /// <summary>
        /// Built once when the factory is constructed and returned on every call, so all nodes
        /// served by this factory instance share one processor.
        /// </summary>
        private NTFSFileStreamSelectProcessor selectProcessor = new NTFSFileStreamSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
