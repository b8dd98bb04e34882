/*
 * HFS+ files all share one NTFSFileStreamSelectProcessor, created when the class is first used and
 * returned in place of the base factory's processor; all other parts are inherited.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.HFS
{
    /// <summary>
    /// HFS+ files also show their slack space.
    /// </summary>
    public class HfsPlusFileGuiFactory : StorageFileGuiFactory
    {
        private static NTFSFileStreamSelectProcessor selectProcessor = new NTFSFileStreamSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
