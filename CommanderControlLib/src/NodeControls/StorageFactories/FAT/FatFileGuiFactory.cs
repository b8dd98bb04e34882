/*
 * Makes every FAT file use one shared NTFSFileStreamSelectProcessor instead of the select
 * processor of StorageFileGuiFactory. It is created once, when the class is first used; everything
 * else comes from the base factory.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.FAT
{
    /// <summary>
    /// FAT files also show their slack space.
    /// </summary>
    public class FatFileGuiFactory : StorageFileGuiFactory
    {
        private static NTFSFileStreamSelectProcessor selectProcessor = new NTFSFileStreamSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
