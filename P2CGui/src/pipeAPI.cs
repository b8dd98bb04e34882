using System.Collections.Generic;
using System.Threading;

namespace P2CGui
{
    /// <summary>
    /// Events by handle, as the pipe server waits on them: a handle stands for a .NET event.
    /// </summary>
    static class pipeAPI
    {
        private static Dictionary<int, EventWaitHandle> events = new Dictionary<int, EventWaitHandle>();
        private static int lastHandle;

        /// <summary>
        /// A non-zero manualReset gives an event that stays set until reset; initialState sets it
        /// at once. The security attributes and the name are not used.
        /// </summary>
        public static int CreateEvent(System.IntPtr securityAttributes, int manualReset, int initialState, System.IntPtr name)
        {
            lock (events)
            {
                events[++lastHandle] = new EventWaitHandle(initialState != 0,
                    manualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset);
                return lastHandle;
            }
        }

        public static bool SetEvent(int handle)
        {
            EventWaitHandle e = GetEvent(handle);
            return e != null && e.Set();
        }

        public static bool CloseHandle(int handle)
        {
            lock (events)
            {
                EventWaitHandle e;
                if (!events.TryGetValue(handle, out e))
                    return false;
                events.Remove(handle);
                e.Close();
                return true;
            }
        }

        internal static EventWaitHandle GetEvent(int handle)
        {
            lock (events)
            {
                EventWaitHandle e;
                events.TryGetValue(handle, out e);
                return e;
            }
        }
    }
}
