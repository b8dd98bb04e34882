/*
 * Loads a native library once and hands out typed delegates for its exports, caching each by
 * function name under a lock. Dispose or the finalizer clears the cache and frees the library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dorlafen.Framework.Utils
{
    public class NativeDllLoader : IDisposable
    {
        #region Imports
        internal class Imports
        {
            [DllImport("kernel32.dll")]
            public static extern IntPtr LoadLibrary(string lpFileName);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

            [DllImport("kernel32.dll", SetLastError=true)]
            public static extern bool FreeLibrary(IntPtr hModule);
        }
        #endregion Imports

        private IntPtr _hDll;
        private Dictionary<string, Delegate> delMap = new Dictionary<string, Delegate>();

        /// <summary>
        /// Throws at once if LoadLibrary fails, so a constructed loader always starts with a valid
        /// handle.
        /// </summary>
        public NativeDllLoader(string dllName)
        {
            _hDll = Imports.LoadLibrary(dllName);
            if (_hDll == IntPtr.Zero)
            {
                throw new Exception(String.Format("Dll with name {0} not found", dllName));
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing and freeing under the same lock as GetDelegate keeps a lookup from racing
            // the unload; zeroing the handle makes repeated Dispose calls do nothing.
            lock (delMap)
            {
                delMap.Clear();
                if (_hDll != IntPtr.Zero)
                {
                    Imports.FreeLibrary(_hDll);
                    _hDll = IntPtr.Zero;
                }
            }
            GC.SuppressFinalize(this);
        }

        ~NativeDllLoader()
        {
            Dispose();
        }
        #endregion

        private Delegate GetDelegate(string funcName, Type delType)
        {
            Delegate del = null;
            lock (delMap)
            {
                // The cache key is the name alone. A later request for the same name with another
                // delegate type gets the first delegate, and the generic overload then returns
                // null.
                if (!delMap.TryGetValue(funcName, out del))
                {
                    IntPtr funcAddress = IntPtr.Zero;
                    funcAddress = Imports.GetProcAddress(_hDll, funcName);
                    if (funcAddress == IntPtr.Zero)
                    {
                        throw new Exception(String.Format("Function with name {0} not found", funcName));
                    }
                    del = Marshal.GetDelegateForFunctionPointer(funcAddress, delType);
                    delMap.Add(funcName, del);
                }
            }
            return del;
        }

        /// <summary>
        /// Delegates obtained here point into the library, so they must not be called after Dispose
        /// frees it.
        /// </summary>
        public TDel GetDelegate<TDel>(string funcName) where TDel : class
        {
            return GetDelegate(funcName, typeof(TDel)) as TDel;
        }
    }
}
