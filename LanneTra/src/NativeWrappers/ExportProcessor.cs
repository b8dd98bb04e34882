/*
 * Forwards exports to native entry points in P2CNative. Each public method turns its managed lists
 * into arrays sent with their counts, wraps the storages as VariantDescriptorInfo values held by a
 * guard for the length of the call, and passes the native result to BaseNativeException.Dispatch.
 * ExportByURL and ExportByPath run under an ExportSession, whose id, description and observer are
 * sent to native code. ExportByPathDirect takes an export type and an EnumObserver instead. The
 * instance holds only the native handle it was built with, and that handle is the first argument
 * of every call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LanneTra.PluginContexts;
using LanneTra.Sessions;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Wraps the native export processor: it starts export sessions that write items, chosen by
    /// URL or by storage, to a folder through an export plugin.
    /// </summary>
    public class ExportProcessor
    {
        /// <summary>
        /// Every string array is marshalled as an array of UTF-16 string pointers, and its length
        /// goes in the int that follows it. Options and the observer are raw native handles.
        /// </summary>
        [DllImport("P2CNative")]
        private static extern IntPtr ExportByURL_ExportProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string sessionId,
            [MarshalAs(UnmanagedType.LPWStr)] string description,
            [MarshalAs(UnmanagedType.LPWStr)] string pluginName,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] urls, int urlsCount,
            IntPtr rootStorage,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] paths, int pathsCount,
            IntPtr options,
            [MarshalAs(UnmanagedType.LPWStr)] string pathToExport,
            IntPtr sessionObserver);

        /// <summary>
        /// Storages arrive as the pointer array from GCHandleArrayGuard. databaseUrls may be a null
        /// array sent with count 0.
        /// </summary>
        [DllImport("P2CNative")]
        private static extern IntPtr ExportByPath_ExportProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string sessionId,
            [MarshalAs(UnmanagedType.LPWStr)] string description,
            [MarshalAs(UnmanagedType.LPWStr)] string pluginName,
            IntPtr[] storages, int storagesCount,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] paths, int pathsCount,
            IntPtr options,
            [MarshalAs(UnmanagedType.LPWStr)] string pathToExport,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] databaseUrls, int databaseUrlsCount,
            IntPtr sessionObserver);

        /// <summary>
        /// Takes no session id, description or plugin name. Here enumObserver comes before
        /// databaseUrls, while in the session variant the observer comes last.
        /// </summary>
        [DllImport("P2CNative")]
        private static extern IntPtr ExportByPathDirect_ExportProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string exportType,
            IntPtr[] storages, int storagesCount,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] paths, int pathsCount,
            IntPtr options,
            [MarshalAs(UnmanagedType.LPWStr)] string pathToExport,
            IntPtr enumObserver,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] databaseUrls, int databaseUrlsCount);

        /// <summary>
        /// Native processor handle, set once by the internal constructor and never cleared or
        /// released by this class.
        /// </summary>
        private IntPtr self;

        internal ExportProcessor(IntPtr self)
        {
            this.self = self;
        }

        /// <summary>
        /// Exports the items at URLs, opened below rootStorage; paths gives each item's path in
        /// the output folder.
        /// </summary>
        public void ExportByURL(UserContext context, ExportSession session, string pluginName, List<string> URLs,
            StorageWrapper rootStorage, List<string> paths, StorageContainer options, string pathToExport)
        {
            // The native call runs inside the using block, so storageGuard is disposed only after
            // the call returns.
            using (GCHandleGuard storageGuard = new GCHandleGuard(VariantDescriptorInfo.Create(rootStorage)))
            {
                // A null options container is sent as IntPtr.Zero. URLs and paths go as separate
                // arrays, each with its own count.
                BaseNativeException.Dispatch(ExportByURL_ExportProcessor(self, context.Self, session.SessionId, session.Description,
                    pluginName, URLs.ToArray(), URLs.Count, storageGuard.Ptr, paths.ToArray(), paths.Count,
                    options != null ? options.Self : IntPtr.Zero, pathToExport, session.SessionObserver.Self));
            }
        }

        /// <summary>
        /// Exports the given storages, each to the path of the same index; databaseUrls may be null.
        /// </summary>
        public void ExportByPath(UserContext context, ExportSession session, string pluginName, List<StorageWrapper> storages,
            List<string> paths, StorageContainer options, string pathToExport, List<string> databaseUrls)
        {
            // One descriptor per storage, in list order, so index i of the pointer array lines up
            // with paths[i].
            List<VariantDescriptorInfo> descriptors = new List<VariantDescriptorInfo>();
            foreach (StorageWrapper storage in storages)
            {
                descriptors.Add(VariantDescriptorInfo.Create(storage));
            }
            using (GCHandleArrayGuard arrayGuard = new GCHandleArrayGuard(descriptors))
            {
                // A null databaseUrls list is sent as a null array with count 0. The storage count
                // comes from storages itself, and arrayGuard is disposed only after the call
                // returns.
                BaseNativeException.Dispatch(ExportByPath_ExportProcessor(self, context.Self, session.SessionId, session.Description,
                    pluginName, arrayGuard.PtrArray, storages.Count, paths.ToArray(), paths.Count,
                    options != null ? options.Self : IntPtr.Zero, pathToExport,
                    databaseUrls != null ? databaseUrls.ToArray() : null, databaseUrls != null ? databaseUrls.Count : 0,
                    session.SessionObserver.Self));
            }
        }
    
        /// <summary>
        /// Exports the given storages in the calling thread, without a session; progress goes to
        /// enumObserver.
        /// </summary>
        public void ExportByPathDirect(UserContext context, string exportType, List<StorageWrapper> storages, List<string> paths,
            StorageContainer options, string pathToExport, EnumObserver enumObserver, List<string> databaseUrls)
        {
            // Builds the descriptors the same way as ExportByPath. enumObserver must not be null,
            // because its Self is read on every call.
            List<VariantDescriptorInfo> descriptors = new List<VariantDescriptorInfo>();
            foreach (StorageWrapper storage in storages)
            {
                descriptors.Add(VariantDescriptorInfo.Create(storage));
            }
            using (GCHandleArrayGuard arrayGuard = new GCHandleArrayGuard(descriptors))
            {
                BaseNativeException.Dispatch(ExportByPathDirect_ExportProcessor(self, context.Self, exportType,
                    arrayGuard.PtrArray, storages.Count, paths.ToArray(), paths.Count,
                    options != null ? options.Self : IntPtr.Zero, pathToExport, enumObserver.Self,
                    databaseUrls != null ? databaseUrls.ToArray() : null, databaseUrls != null ? databaseUrls.Count : 0));
            }
        }
    }
}
