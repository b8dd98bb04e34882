using Common;

using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.EXT;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.ContextMenus.Storage.EXT;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.TreeControls.NTFS;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.TreeControls.NEMX;
using CommanderControlLib.NodeControls.ListControls.NTFS;
using CommanderControlLib.NodeControls.GridControls.NTFS;
using CommanderControlLib.Views.Properties;
using CommanderControlLib.Views.PropertyPageContainers;
using CommanderControlLib.Views.PropertyPages;
using CommanderControlLib.Views.PropertyPages.Storage.NTFS;
using CommanderControlLib.Views.PropertyPages.MetaData;
using CommanderControlLib.Views.PropertyPages.File;

namespace CommanderControlLib.NodeControls.StorageFactories.EXT
{
    /// <summary>
    /// EXT files use the NTFS file-stream viewer set, which includes the slack-space viewers.
    /// </summary>
    public class EXTFileGuiFactory : StorageFileGuiFactory
    {
        private NTFSFileStreamSelectProcessor selectProcessor = new NTFSFileStreamSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
