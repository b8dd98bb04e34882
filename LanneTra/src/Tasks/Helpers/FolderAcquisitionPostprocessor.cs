using LanneTra.Utils;
using UtilsLib.Generic;

namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Raised once for each folder that has been acquired.
    /// </summary>
    public delegate void FolderAcquiredDelegate(FolderData folderData);
}
