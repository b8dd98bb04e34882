using System;
using System.Diagnostics;

namespace Common.ControlManager
{
    /// <summary>
    /// Receives the errors that background handlers catch, so that none escapes its thread.
    /// </summary>
    public static class ErrorObserver
    {
        public static void OnError(Exception ex)
        {
            OnError(null, ex);
        }

        public static void OnError(object parent, Exception ex)
        {
            Trace.WriteLine(string.Format("{0}: {1}", parent, ex));
        }
    }
}
