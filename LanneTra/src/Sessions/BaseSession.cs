/*
 * Base for sessions tracked by a SessionManager: the constructor registers the session and Dispose
 * unregisters it and disposes its observer. Pause, Resume and Stop pass the session's GUID-string
 * id to the manager, and they act only while the manager's connection is alive; otherwise they
 * return without changing any flag. The paused and stopped flags each have their own lock object.
 * InterlockedSynStopped lets internal code run a delegate under the same lock Stop uses, so that
 * work cannot interleave with a stop.
 */
using System;
using System.Threading;
using LanneTra.NativeWrappers;

namespace LanneTra.Sessions
{
    public class BaseSession : IDisposable
    {
        protected SessionManager sessionManager;
        private bool paused;
        protected bool stopped;
        public event BaseSessionDelegate BeforeStart;

        protected string sessionId = Guid.NewGuid().ToString();
        protected string description = "";

        protected object synPaused = new Object();
        protected object synStopped = new Object();

        protected ISessionObserver sessionObserver = new SessionObserver();
        
        internal BaseSession(SessionManager sessionManager)
        {
            this.sessionManager = sessionManager;
            this.sessionManager.AddSession(this);

            // The default description is the runtime type name, so a subclass is described by its
            // own class name until Description is set.
            this.description = this.GetType().Name;
        }
        public SessionManager SessionManager
        {
            get { return sessionManager; }
        }

        public string SessionId
        {
            get { return sessionId; }
        }

        public ISessionObserver SessionObserver
        {
            get { return sessionObserver; }
        }

        public string Description
        {
          get { return description; }
          set { description = value; }
        }

        public bool Paused 
        { 
            get 
            {
                lock (synPaused)
                    return paused;
            }
            protected set 
            {
                lock (synPaused)
                    paused = value;
            }
        }

        public bool Stopped
        {
            get 
            { 
                lock (synStopped)
                    return stopped;
            }
        }

        public virtual void Pause()
        {
            if (!sessionManager.Connection.IsAlive)
                return;

            sessionManager.PauseSession(sessionId);
            // The flag changes only after the manager call returns; if that call throws, Paused
            // keeps its old value.
            Paused = true;

        }

        public virtual void Resume()
        {
            if (!sessionManager.Connection.IsAlive)
                return;

            sessionManager.ResumeSession(sessionId);
            Paused = false;
        }

        public virtual void Stop()
        {
            if (!sessionManager.Connection.IsAlive)
                return;

            // Check and set happen under one lock, so repeated or concurrent Stop calls reach
            // StopSession at most once; after that, stopped stays true.
            lock (synStopped)
            {
                if (!stopped)
                {
                    sessionManager.StopSession(sessionId);
                    stopped = true;
                }
            }
        }

        internal void InterlockedSynStopped(ThreadStart del)
        {
          lock (synStopped)
            del();
        }

        protected void OnBeforeStart()
        {
            if (BeforeStart != null)
                BeforeStart(this);
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            sessionManager.RemoveSession(this);
            sessionObserver.Dispose();
        }

        #endregion
    
    }
}
