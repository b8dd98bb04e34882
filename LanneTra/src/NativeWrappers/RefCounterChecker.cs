using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Keeps the native resource wrappers that are still open, so the ones left over after a case
    /// is closed can be reported.
    /// </summary>
    public static class RefCounterChecker
    {
        private static Dictionary<ResourceWrapper, object> wrappers = new Dictionary<ResourceWrapper, object>();

        internal static void Add(ResourceWrapper wrapper)
        {
            lock (wrappers)
            {
                wrappers[wrapper] = null;
            }
        }

        internal static void Remove(ResourceWrapper wrapper)
        {
            lock (wrappers)
            {
                wrappers.Remove(wrapper);
            }
        }

        /// <summary>
        /// Traces each wrapper still open.
        /// </summary>
        public static void CheckObjects()
        {
            List<ResourceWrapper> open;
            lock (wrappers)
            {
                open = new List<ResourceWrapper>(wrappers.Keys);
            }
            if (open.Count > 0)
            {
                Trace.WriteLine(String.Format("{0} native resources are still open", open.Count), "Dev");
                foreach (ResourceWrapper wrapper in open)
                {
                    Trace.WriteLine(wrapper.ToString(), "Dev");
                }
            }
        }

        /// <summary>
        /// Bytes of private memory the process uses.
        /// </summary>
        public static long GetProcessMemory()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return process.PrivateMemorySize64;
            }
        }

        /// <summary>
        /// One line on the memory of the process the connection runs in: the local connection
        /// runs in this process.
        /// </summary>
        public static string GetProcessMemoryInfo(Connection connection)
        {
            int openCount;
            lock (wrappers)
            {
                openCount = wrappers.Count;
            }
            return String.Format("Process memory: {0} bytes private, {1} bytes managed, {2} native resources open",
                GetProcessMemory(), GC.GetTotalMemory(false), openCount);
        }
    }
}
