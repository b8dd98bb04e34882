/*
 * Tracks sessions in a dictionary keyed by session id and sends stop, pause, resume and abort
 * requests to a native session manager handle through P/Invoke. Each native call returns a pointer
 * that is passed to BaseNativeException.Dispatch. Every access to the dictionary locks on it.
 * Removing a session also stops it natively while the connection is alive, and disposal disposes
 * every registered session.
 */
namespace LanneTra.Sessions
{
    using System;
    using System.Runtime.InteropServices;
    using System.Resources;
    using System.Collections;
    using System.Collections.Generic;

    using LanneTra.NativeWrappers;

    public class SessionManager : IDisposable
    {
        #region P/Invoke
        [DllImport("P2CNative")]
        protected extern static IntPtr StopSession_SessionManager(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string sessionId);

        [DllImport("P2CNative")]
        protected extern static IntPtr PauseSession_SessionManager(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string sessionId);

        [DllImport("P2CNative")]
        protected extern static IntPtr ResumeSession_SessionManager(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string sessionId);

        [DllImport("P2CNative")]
        protected extern static IntPtr AbortSessions_SessionManager(IntPtr self, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] sessionIds, int count);

        private IConnection connection;
        /// <summary>
        /// The native session manager handle, passed as the first argument of every native call.
        /// </summary>
        private IntPtr self;
        private Dictionary<string, BaseSession> sessions = new Dictionary<string, BaseSession>();

		internal SessionManager(IConnection connection, IntPtr self)
		{
			this.connection = connection;
			this.self = self;
		}
        
        #endregion P/Invoke

        #region Properties

        public IConnection Connection
        {
            get { return connection; }
        }

        #endregion Properties

        #region Work with Sessions

        /// <summary>
        /// Low-level function, don't use it directly.
        /// </summary>
        private BaseSession FindSession(string sessionId)
        {
            BaseSession session = null;
            lock (sessions)
            {
                sessions.TryGetValue(sessionId, out session);
            }

            return session;
        }

        /// <summary>
        /// Low-level function, don't use it directly.
        /// </summary>
        public void AddSession(BaseSession session)
        {
            lock (sessions)
            {
                // Dictionary.Add throws ArgumentException if a session with the same id is already
                // registered.
                sessions.Add(session.SessionId, session);
            }
        }

        /// <summary>
        /// Low-level function, don't use it directly.
        /// </summary>
        public void RemoveSession(BaseSession session)
        {
            lock (sessions)
            {
                sessions.Remove(session.SessionId);
            }

            if (connection.IsAlive)
            {
                // The stop check and the call run inside the session's own interlocked callback,
                // so a session already marked stopped is not stopped natively again. When the
                // connection is not alive, no native call is made.
                session.InterlockedSynStopped(
                    () =>
                    {
                        if (!session.Stopped)
                        {

                            StopSession(session.SessionId);
                        }
                    });
            }
        }

        public void StopSession(string sessionId)
        {
            BaseNativeException.Dispatch(
                StopSession_SessionManager(self, sessionId));
        }

        public void PauseSession(string sessionId)
        {
            BaseNativeException.Dispatch(
                PauseSession_SessionManager(self, sessionId));
        }

        public void ResumeSession(string sessionId)
        {
            BaseNativeException.Dispatch(
                ResumeSession_SessionManager(self, sessionId));
        }

        public void ClearAgentSessions()
        {
            lock (sessions)
            {
                int count;
                // With no sessions, nothing is sent. The ids are copied into an array while the
                // lock is held and aborted in one native call; the sessions stay in the
                // dictionary.
                if ((count = sessions.Keys.Count) > 0)
                {
                    string[] sessionIds = new string[count];
                    sessions.Keys.CopyTo(sessionIds, 0);
                    BaseNativeException.Dispatch(AbortSessions_SessionManager(self, sessionIds, count));
                }
            }
        }

        #endregion Work with Sessions

        #region IDisposable members

        public void Dispose()
        {
            lock (sessions)
            {
                // Enumerates a snapshot of the values, so the loop stays valid even if a session's
                // disposal changes the dictionary.
                foreach (BaseSession b in new ArrayList(sessions.Values))
                {
                    b.Dispose();
                }

                sessions.Clear();
            }
            // Suppresses finalization once disposed, so the finalizer runs only when Dispose was
            // never called.
            GC.SuppressFinalize(this);
        } // public void Dispose()

        ~SessionManager()
        {
            Dispose();
        }
        #endregion IDisposable members
    }
}
