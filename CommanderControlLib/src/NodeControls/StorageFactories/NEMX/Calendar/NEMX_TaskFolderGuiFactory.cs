using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.StorageFactories.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Calendar
{
    /// <summary>
    /// A task folder: its tasks are listed as messages.
    /// </summary>
    public class NEMX_TaskFolderGuiFactory : NEMX_FolderGuiFactory
    {
    }
}
