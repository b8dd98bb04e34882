using System;
using System.Runtime.InteropServices;

namespace dorlafen.Interfaces.Mount
{
    /// <summary>
    /// Callbacks that the mount manager's native entry points call back with; strings travel as
    /// UTF-16 pointers like the entry points' own.
    /// </summary>
    public delegate void FoundMountedDriveDelegate(int diskId, [MarshalAs(UnmanagedType.LPWStr)] string imageName, [MarshalAs(UnmanagedType.LPWStr)] string pointName);

    public delegate void InternalRefreshMountedDiskDelegate(int diskId);

    public delegate void InternalDeleteMountedDiskDelegate(int diskId);

    public delegate void FoundSystemDiskDelegate([MarshalAs(UnmanagedType.LPWStr)] string pointName);

    public delegate void InternalPluginFoundDelegate([MarshalAs(UnmanagedType.LPWStr)] string pluginName);

    public delegate IntPtr GetSessionIdDelegate();
}
