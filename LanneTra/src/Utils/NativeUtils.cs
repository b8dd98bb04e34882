/*
 * Static wrappers over native functions in the P2CNative library; each native call returns a
 * status pointer that is passed to BaseNativeException.Dispatch. They cover setting file times and
 * attributes, closing a handle by path, and getting a writable file handle.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using dorlafen.Interfaces;
using LanneTra.NativeWrappers;
using LanneTra.Resources;
using LanneTra.Model;

using Microsoft.Win32.SafeHandles;

namespace LanneTra.Utils
{
	public class NativeUtils
    {
        [DllImport("P2CNative", EntryPoint = "IsP2xPath")]
        private extern static IntPtr _IsP2xPath([MarshalAs(UnmanagedType.LPWStr)]string path, ref int val);

        [DllImport("P2CNative", EntryPoint = "SetFileInfo")]
        private extern static IntPtr _SetFileInfo([MarshalAs(UnmanagedType.LPWStr)]string path, long creationTime, long lastAccessTime, long lastWriteTime, long changeTime, UInt32 fileAttributes);

        [DllImport("P2CNative", EntryPoint = "GetWritableHandleCall")]
        private extern static IntPtr _GetWritableHandle([MarshalAs(UnmanagedType.LPWStr)] string path, int openExisting, ref IntPtr handle);

        [DllImport("P2CNative", EntryPoint = "CloseHandleCall")]
        private extern static IntPtr _CloseHandle([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string source);

        public static bool IsP2xPath(string path)
        {
            return false;
        }

        public static void SetFileInfo(string path, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime, DateTime changeTime, FileAttributes attr)
        {
            // Each DateTime becomes a UTC FILETIME value in 100-nanosecond ticks from the FILETIME
            // epoch, and the attributes pass as their raw bit flags.
            BaseNativeException.Dispatch(_SetFileInfo(path, creationTime.ToFileTimeUtc(), lastAccessTime.ToFileTimeUtc(), lastWriteTime.ToFileTimeUtc(), changeTime.ToFileTimeUtc(), (UInt32)attr));
        }

        public static void CloseHandle(string path, string source)
        {
            BaseNativeException.Dispatch(_CloseHandle(path, source));
        }

        public static SafeFileHandle GetWritableHandle(string path)
        {
            // Defaults openExisting to false, which reaches native code as 0.
            return GetWritableHandle(path, false);
        }

        /// <summary>
        /// When the native side reports success but yields no handle (Mono's FileStream takes only
        /// handles Mono opened), the file it made ready is opened here.
        /// </summary>
        public static SafeFileHandle GetWritableHandle(string path, bool openExisting)
        {
            IntPtr handle = IntPtr.Zero;
            // The native side writes the handle through the ref argument, and it stays zero if
            // none was produced.
            BaseNativeException.Dispatch(_GetWritableHandle(path, openExisting ? 1 : 0, ref handle));
            if (handle != IntPtr.Zero)
            {
                // The SafeFileHandle owns the native handle and closes it when disposed.
                return new SafeFileHandle(handle, true);
            }
            // Not finalized, so the handle stays open for the caller's FileStream.
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            GC.SuppressFinalize(stream);
            // The returned handle is open for read-write while other openers may only read; if the
            // open fails, FileStream throws.
            return stream.SafeFileHandle;
        }
    }
}
