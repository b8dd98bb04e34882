using CommanderControlLib.NodeControls.SelectProcessors;

namespace CommanderControlLib.NodeControls.StorageFactories
{
    /// <summary>
    /// Files also show in the hex, text and file viewers.
    /// </summary>
    public class StorageFileGuiFactory : StorageGuiFactory
    {
        private static FileStreamSelectProcessor selectProcessor = new FileStreamSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
    }
}
