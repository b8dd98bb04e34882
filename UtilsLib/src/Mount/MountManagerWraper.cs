using System;
using UtilsLib.Native;
using dorlafen.Framework.Utils;
using dorlafen.Interfaces.Mount;
using System.Runtime.InteropServices;

namespace UtilsLib.Mount
{
    /// <summary>
    /// Class providing access to private's library entry points. This class is wrapper for P/Invoke methods and should be kept up to date with it - 
    /// most functions and member variables are copies of entry points so for details take look at IMountManager interface which is it's real representation
    /// </summary>
    public class MountManagerWraper
    {
        #region Constants

        /// <summary>
        /// Each constant is an exported symbol name in the native library; it must match the export
        /// exactly, or the delegate lookup for that entry point fails.
        /// </summary>
        private const string _CONSTRUCTOR = "ctor_MountManagerLocal";
        private const string _DESTRUCTOR = "dtor_MountManager";
        private const string _QUERY_MOUNTED_DISK = "p2x_QueryMountedDisks";
        private const string _QUERY_SYSTEM_DISK = "p2x_QuerySystemDisk";
        private const string _UNMOUNT_IMAGE = "p2x_UnmountImage";
        private const string _UNMOUNT_IMAGE_ANYWAY = "p2x_UnmountImageAnyway";
        private const string _UNMOUNT_ALL_IMAGES = "p2x_UnmountAllImages";
        private const string _UNMOUNT_ALL_IMAGES_ANYWAY = "p2x_UnmountAllImagesAnyway";
        private const string _CREATE_STORAGE = "p2x_CreateStorage";
        private const string _GET_DRIVE_LOG_SIZE = "p2x_GetDriveLogSize";
        private const string _CAN_PROVIDE_LOG = "p2x_CanProvideLog";
        private const string _READ_DRIVE_LOG = "p2x_ReadDriveLog";
        /// <summary>
        /// This is the only export name here without the p2x_ prefix, so it is spelled as the
        /// library exports it.
        /// </summary>
        private const string _FORMAT_DRIVE_AS_NTFS = "FormatDriveAsNTFS";
        private const string _SEARCH_PLUGINS = "p2x_SearchPlugins";
        private const string _MOUNT_PLUGIN_IMAGE = "p2x_MountPluginImage";
        private const string _MOUNT_REMOTE_IMAGE = "p2x_MountRemoteImage";

        #endregion

        #region Delegates Definiton

        /// <summary>
        /// Delegate signatures must match the native exports parameter for parameter, since the
        /// marshaller builds calls from them; a mismatch corrupts the stack or arguments.
        /// </summary>
        public delegate IntPtr CounstructorDelegate(FoundMountedDriveDelegate addDel, InternalRefreshMountedDiskDelegate refreshDel, InternalDeleteMountedDiskDelegate deleteDel, ref IntPtr self);
        public delegate IntPtr DestructorDelegate(IntPtr self);
        public delegate IntPtr QueryMountedDelegate(IntPtr self, FoundMountedDriveDelegate del);
        public delegate IntPtr QuerySystemDiskDelegate(FoundSystemDiskDelegate del);
        public delegate IntPtr UnmountImageDelegate(IntPtr self, int diskId);
        public delegate IntPtr UnmountImageAllDelegate(IntPtr self);
        /// <summary>
        /// Strings are marshalled as UTF-16 pointers (LPWStr), so the native side must take wide
        /// strings.
        /// </summary>
        public delegate IntPtr CreateForensicStorageDelegate(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)]string imageName, [MarshalAs(UnmanagedType.LPWStr)]string password, long size, [MarshalAs(UnmanagedType.LPWStr)]string PointName, ref int diskId);
        public delegate IntPtr GetLogSizeForensicStorageDelegate(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string mountPoint, ref long logSize);
        /// <summary>
        /// Unlike the other log calls, this one takes the mount point as an int, not a string.
        /// </summary>
        public delegate IntPtr CanProvideForensicStorageLogDelegatre(IntPtr self, int mountPoint, ref bool canProvide);
        public delegate IntPtr ReadLogForensicStorageDelegate(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string mountPoint, ref IntPtr logMessage, long offset, int bytesToRead, ref int bytesRead);
        /// <summary>
        /// This returns an int status, while every other entry point returns an IntPtr.
        /// </summary>
        public delegate int FormatDriveAsNTFSDelegate(IntPtr hwnd, int drive, int fmtID, int options);
        public delegate IntPtr QueryPluginsDelegate([MarshalAs(UnmanagedType.LPWStr)]string RootFolder, InternalPluginFoundDelegate del);
        public delegate IntPtr MountPluginImageDelegate(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)]string ImageName, [MarshalAs(UnmanagedType.LPWStr)]string password, [MarshalAs(UnmanagedType.LPWStr)]string PointName, [MarshalAs(UnmanagedType.LPWStr)]string PluginName, int type, ref int diskId);
        /// <summary>
        /// The callback delegate passed here must stay referenced by the caller for as long as
        /// native code may invoke it, or the GC can collect it.
        /// </summary>
        public delegate IntPtr MountRemoteImageDelegate(IntPtr self, int agentID, [MarshalAs(UnmanagedType.LPWStr)]string ImageName, [MarshalAs(UnmanagedType.LPWStr)]string PointName, int type, GetSessionIdDelegate sidcallback, ref int diskId);
        
        #endregion

        #region Private Members

        /// <summary>
        /// Every property asks the loader afresh on each get, so callers that invoke an entry point
        /// often may want to cache the returned delegate.
        /// </summary>
        NativeDllLoader _loader;
        #endregion

        #region Public Properties

        /// <summary>
        /// Give access to library object constructor entry point
        /// </summary>
        public CounstructorDelegate Counstructor { get { return _loader.GetDelegate<CounstructorDelegate>(_CONSTRUCTOR); } }

        /// <summary>
        /// Give access to object destructor entry point 
        /// </summary>
        public DestructorDelegate Destructor { get { return _loader.GetDelegate<DestructorDelegate>(_DESTRUCTOR); } }

        /// <summary>
        /// Give access to mounted disk search entry point
        /// </summary>
        public QueryMountedDelegate QueryMountedDisks {get { return _loader.GetDelegate<QueryMountedDelegate>(_QUERY_MOUNTED_DISK); }}

        /// <summary>
        /// Give access to query OS disk entry point
        /// </summary>
        public QuerySystemDiskDelegate QuerySystemDisk { get { return _loader.GetDelegate<QuerySystemDiskDelegate>(_QUERY_SYSTEM_DISK); } }

        /// <summary>
        /// Give access to image unmount entry point (operating system disk will fail to unmount)
        /// </summary>
        public UnmountImageDelegate UnmountImage { get { return _loader.GetDelegate<UnmountImageDelegate>(_UNMOUNT_IMAGE); } }

        /// <summary>
        /// Give access to force umount diskentry point (operating system disk will fail to unmount)
        /// </summary>
        public UnmountImageDelegate UnmountImageAnyway { get { return _loader.GetDelegate<UnmountImageDelegate>(_UNMOUNT_IMAGE_ANYWAY); } }

        /// <summary>
        /// Give access to unmount all images entry point
        /// </summary>
        public UnmountImageAllDelegate UnmountImageAll { get { return _loader.GetDelegate<UnmountImageAllDelegate>(_UNMOUNT_ALL_IMAGES); } }

        /// <summary>
        /// Give access to force umount all images entry point
        /// </summary>
        public UnmountImageAllDelegate UnmountImageAllAnyway { get { return _loader.GetDelegate<UnmountImageAllDelegate>(_UNMOUNT_ALL_IMAGES_ANYWAY); } }

        /// <summary>
        /// Give access to crerate storage entry point
        /// </summary>
        public CreateForensicStorageDelegate CreateForensicStorage { get { return _loader.GetDelegate<CreateForensicStorageDelegate>(_CREATE_STORAGE); } }

        /// <summary>
        /// Return size of the voulme log
        /// </summary>
        public GetLogSizeForensicStorageDelegate GetLogSizeForensicStorage { get { return _loader.GetDelegate<GetLogSizeForensicStorageDelegate>(_GET_DRIVE_LOG_SIZE); } }

        /// <summary>
        /// Return true if volume can provide device log
        /// </summary>
        public CanProvideForensicStorageLogDelegatre CanProvideForensicStorageLog { get { return _loader.GetDelegate<CanProvideForensicStorageLogDelegatre>(_CAN_PROVIDE_LOG); } }

        /// <summary>
        /// Reads virtual volume logged objects
        /// </summary>
        public ReadLogForensicStorageDelegate ReadLogForensicStorage { get { return _loader.GetDelegate<ReadLogForensicStorageDelegate>(_READ_DRIVE_LOG); } }

        /// <summary>
        /// Format existing virtual storage drive
        /// </summary>
        public FormatDriveAsNTFSDelegate FormatDriveAsNTFS { get { return _loader.GetDelegate<FormatDriveAsNTFSDelegate>(_FORMAT_DRIVE_AS_NTFS); } }

        /// <summary>
        /// Search for plugins
        /// </summary>
        public QueryPluginsDelegate QueryPlugins { get { return _loader.GetDelegate<QueryPluginsDelegate>(_SEARCH_PLUGINS); } }

        /// <summary>
        /// mount plugin image
        /// </summary>
        public MountPluginImageDelegate MountPluginImage { get { return _loader.GetDelegate<MountPluginImageDelegate>(_MOUNT_PLUGIN_IMAGE); } }

        /// <summary>
        /// mount remote plugin image
        /// </summary>
        public MountRemoteImageDelegate MountRemoteImage { get { return _loader.GetDelegate<MountRemoteImageDelegate>(_MOUNT_REMOTE_IMAGE); } }
        #endregion


        /// <summary>
        /// Mount manager wrapper CTOR
        /// </summary>
        /// <param name="dllName">Library path: in 99% of cases you need just library name since our default directory search logic for P/Invoke is sufficient</param>
        public MountManagerWraper(string dllName)
        {
            // Loading happens in the constructor, so a bad library name surfaces here rather than
            // on first call.
            _loader = new NativeDllLoader(dllName);
        }
    }
}
