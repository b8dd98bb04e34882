using LanneTra.Utils;
using UtilsLib.Generic;
using LanneTra.Nodes.Types.Dates;
using UtilsLib.Utils;

namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Raised once for each folder that has been acquired.
    /// </summary>
    public delegate void FolderAcquiredDelegate(FolderData folderData);
}
