/*
 * Ties a task to a session: HookToSession subscribes to the session's start, pause, resume,
 * progress and finish notifications and turns them into task state changes. Progress packets reach
 * the derived class's ProcessProgress either inline or, for async tasks, through a TaskQueue that
 * is drained before the task finishes. A finish that arrives before start is held and replayed by
 * the start handler, and the finish handler unhooks and disposes the session. Four lock objects
 * split the work: sync guards the session reference, syncObserver serializes notifications,
 * progressEnabled gates progress and syncIsRunning guards the running flag that ProcessTask
 * checks.
 */
namespace LanneTra.Tasks
{
    using System;
    using System.Text;
    using LanneTra.Model;
    using LanneTra.NativeWrappers;
    using LanneTra.Sessions;
    using LanneTra.Tasks.Helpers;
    using UtilsLib.Generic;

    /// <summary>
    /// Task that is provides common parsing
    /// session progress
    /// </summary>
    public abstract class SessionTask : BaseTask
    {
        /// <summary>
        /// Set by HookToSession and released to null by the finish handler or Dispose, both under
        /// sync.
        /// </summary>
        protected BaseSession session;
        /// <summary>
        /// This flag and the two fields after it hold one deferred finish until
        /// SessionObserver_Started replays it.
        /// </summary>
        private bool needToFinish;
        private SessionFinishState needToFinish_state;
        private byte[] needToFinish_data;
        /// <summary>
        /// When true the constructor creates processingQueue, and OnProgress relies on that pairing
        /// to queue packets.
        /// </summary>
        private bool useAsyncProcess;
        private TaskQueue processingQueue;
        protected object sync = new object();
        protected object syncObserver = new object();
        /// <summary>
        /// Holds the running flag and serves as its lock; read through IsRunning and written
        /// through SetIsRunning.
        /// </summary>
        private ObjectRef<bool> syncIsRunning = new ObjectRef<bool>(false);

        private delegate void ExceptionDelegate(Exception ex);

        protected abstract void ProcessProgress(byte[] data);

        protected SessionTask(TaskSerializationInfo info, bool useAsyncProcess)
            : base(info)
        {
            this.useAsyncProcess = useAsyncProcess;

            if (this.useAsyncProcess == true)
            {
                processingQueue = new TaskQueue();
            }
        }

        /// <summary>
        /// Tasks built from serialized info always process progress inline, so no queue is created.
        /// </summary>
        protected SessionTask(TaskSerializationInfo info)
            : base(info)
        {
            this.useAsyncProcess = false;

            if (this.useAsyncProcess == true)
            {
                processingQueue = new TaskQueue();
            }
        }

        /// <summary>
        /// Defaults to inline progress processing.
        /// </summary>
        public SessionTask()
            : this(false)
        {
        }

        public SessionTask(bool useAsyncProcess)
        {
            this.useAsyncProcess = useAsyncProcess;

            if (this.useAsyncProcess == true)
            {
                processingQueue = new TaskQueue();
            }
        }

        /// <summary>
        /// A null session leaves the current hook in place. One handler is added per notification,
        /// and UnhookFromSession removes the same set.
        /// </summary>
        protected void HookToSession(BaseSession session)
        {
            if (session != null)
            {
                this.session = session;

                this.session.BeforeStart += new BaseSessionDelegate(session_BeforeStart);

                this.session.SessionObserver.Started += new ActionDelegate(SessionObserver_Started);
                this.session.SessionObserver.Resumed += new ActionDelegate(SessionObserver_Resumed);
                this.session.SessionObserver.Paused += new ActionDelegate(SessionObserver_Paused);
                this.session.SessionObserver.Progress += new ProgressDelegate(SessionObserver_Progress);
                this.session.SessionObserver.Finished += new FinishedDelegate(SessionObserver_Finished);
            }
        }

        /// <summary>
        /// Fresh delegate instances still unsubscribe, because delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected void UnhookFromSession()
        {
            if (session != null)
            {
                session.BeforeStart -= new BaseSessionDelegate(session_BeforeStart);

                session.SessionObserver.Started -= new ActionDelegate(SessionObserver_Started);
                session.SessionObserver.Resumed -= new ActionDelegate(SessionObserver_Resumed);
                session.SessionObserver.Paused -= new ActionDelegate(SessionObserver_Paused);
                session.SessionObserver.Progress -= new ProgressDelegate(SessionObserver_Progress);
                session.SessionObserver.Finished -= new FinishedDelegate(SessionObserver_Finished);
            }
        }

        /// <summary>
        /// Opens the progress gate; while it is closed SessionObserver_Progress drops every packet.
        /// </summary>
        private void session_BeforeStart(BaseSession session)
        {
            lock (progressEnabled)
            {
                progressEnabled.Value = true;
            }
        }

        protected virtual void SessionObserver_Started()
        {
            // Set before taking syncObserver, so ProcessTask accepts packets even while another
            // notification holds that lock.
            SetIsRunning = true;

            lock (syncObserver)
            {
                if (session != null)
                {
                    if (processingQueue != null)
                    {
                        processingQueue.Start();
                    }

                    OnRestarted();
                    OnStateChanged(TaskState.tsRunning);
                }

                // Replays a Finished notification that came in before start. The call re-enters
                // syncObserver on the same thread, which Monitor allows. The task still runs while
                // it is replayed, so a last progress packet that came with it is read; the finish
                // itself ends the running.
                if (needToFinish)
                {
                    SessionObserver_Finished(needToFinish_state, needToFinish_data);
                }
            }
        }

        protected virtual void SessionObserver_Resumed()
        {
            lock (syncObserver)
            {
                if (session != null)
                {
                    OnUpdate(TaskState.tsRunning);
                }
            }
        }

        /// <summary>
        /// Session paused by user
        /// </summary>
        protected virtual void SessionObserver_Paused()
        {
            lock (syncObserver)
            {
                if (session != null)
                {
                    OnUpdate(TaskState.tsPaused);
                }
            }
        }

        /// <summary>
        /// Retrieves process information
        /// </summary>
        private void SessionObserver_Progress(byte[] data)
        {
            lock (syncObserver)
            {
                // waitRequired records whether waitLastProgress was reset, so the finally block
                // sets it again only then; a packet dropped by the closed gate leaves it
                // untouched.
                bool waitRequired = false;
                try
                {
                    lock (progressEnabled)
                    {
                        if (progressEnabled.Value == false)
                        {
                            return;
                        }

                        // Reset while this packet is handled, so a waiter on waitLastProgress
                        // waits until OnProgress returns: after ProcessProgress when inline, after
                        // queuing when async.
                        waitLastProgress.Reset();
                        waitRequired = true;
                    }

                    OnProgress(data);
                }
                finally
                {
                    if (waitRequired == true)
                    {
                        waitLastProgress.Set();
                    }
                }
            }
        }

        protected virtual void SessionObserver_FinishedWithError(byte[] data)
        {
            lock (syncObserver)
            {
                // Null or empty data keeps this text; otherwise the bytes are read as ASCII.
                string errorMessage = "Unknown error";

                // if data not empty, error occured upon session creation
                if (data != null && data.Length > 0)
                {
                    errorMessage = Encoding.ASCII.GetString(data);
                }

                OnError(errorMessage);
            }
        }

        protected virtual void SessionObserver_Finished(SessionFinishState state, byte[] data)
        {
            lock (syncObserver)
            {
                // A finish that arrives before the task has started is deferred once. The
                // needToFinish check stops the replay from deferring itself again. The running
                // flag is left as it is: the start may already have set it.
                if (TaskStates.IsNotStarted(taskState) && !needToFinish)
                {
                    // wait for start
                    needToFinish = true;
                    needToFinish_state = state;
                    needToFinish_data = data;
                    return;
                }

                try
                {
                    // A stopped session wins over the reported state, so even sfsSuccess ends as
                    // stopped here.
                    if (session != null && session.Stopped == true)
                    {
                        SetIsRunning = false;
                        OnStopped();
                    }
                    else if (state == SessionFinishState.sfsNotStarted)
                    {
                        SetIsRunning = false;
                        OnStopped();
                    }
                    else if (state == SessionFinishState.sfsSuccess)
                    {
                        // The running flag stays true until the finally block, so ProcessTask
                        // still handles the packets the queue drains here.
                        if (processingQueue != null)
                        {
                            processingQueue.WaitForFinish();
                        }

                        OnFinished();
                    }
                    else if (state == SessionFinishState.sfsSuccessWithLastProgress)
                    {
                        // The data carries a final progress packet, sent through the normal gate
                        // before the task finishes.
                        this.SessionObserver_Progress(data);

                        if (processingQueue != null)
                        {
                            processingQueue.WaitForFinish();
                        }

                        OnFinished();
                    }
                    else if (state == SessionFinishState.sfsStopped)
                    {
                        SetIsRunning = false;
                        OnStopped();
                    }
                    else if (state == SessionFinishState.sfsSuccessWithStatus)
                    {
                        this.SessionObserver_Progress(data);

                        if (processingQueue != null)
                        {
                            processingQueue.WaitForFinish();
                        }

                        // Running is cleared only after the queue drains, so queued packets are
                        // not dropped by ProcessTask.
                        SetIsRunning = false;
                        OnFinishedWithStatus(data);
                    }
                    else
                    {
                        // Any state not matched above counts as an error.
                        SetIsRunning = false;
                        SessionObserver_FinishedWithError(data);
                    }
                }
                catch (Exception ex)
                {
                    OnException(ex);
                }
                finally
                {
                    // Unhooking and disposing under sync leaves Pause, Resume and Stop with a null
                    // session afterwards; this runs even when a branch above threw.
                    lock (sync)
                    {
                        if (session != null)
                        {
                            UnhookFromSession();
                            session.Dispose();
                            session = null;
                        }
                    }

                    needToFinish = false;
                    SetIsRunning = false;
                }
            }
        }

        public override void Pause()
        {
            try
            {
                lock (sync)
                {
                    // Pausing is passed on only while the task is in a running state.
                    if (session != null && TaskStates.IsRunning(taskState))
                    {
                        session.Pause();
                    }
                }
            }
            catch (Exception ex)
            {
                this.OnException(ex);
            }
        }

        public override void Resume()
        {
            // Base resume runs before the session is told to resume.
            base.Resume();

            try
            {
                lock (sync)
                {
                    if (session != null)
                    {
                        session.Resume();
                    }
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override void Stop()
        {
            try
            {
                lock (sync)
                {
                    if (session != null)
                    {
                        if (processingQueue != null)
                        {
                            processingQueue.Stop();
                        }

                        session.Stop();
                    }
                    else if (taskState != TaskState.tsError)
                    {
                        OnStateChanged(TaskState.tsStopped);
                    }
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        /// <summary>
        /// Errors here go to the model's process-exception handler rather than OnException, and the
        /// finally block clears the session even if disposing threw.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                lock (sync)
                {
                    if (processingQueue != null)
                    {
                        processingQueue.Dispose();
                    }

                    if (session != null)
                    {
                        this.UnhookFromSession();
                        session.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Model.MainModel.OnProcessException(ex);
            }
            finally
            {
                lock (sync)
                {
                    session = null;
                }
            }
        }

        public override string SessionId
        {
            get
            {
                if (session != null)
                {
                    return session.SessionId;
                }

                // Empty string once the session is released or before one is hooked.
                return "";
            }
        }

        /// <summary>
        /// Restarted
        /// </summary>
        protected virtual void OnRestarted()
        {
        }

        /// <summary>
        /// Session stopped event
        /// </summary>
        protected virtual void OnStopped()
        {
            // An error state and its message in Progress are kept; otherwise the progress text is
            // cleared.
            if (taskState != TaskState.tsError)
            {
                taskInfo.Progress = "";
                OnStateChanged(TaskState.tsStopped);
            }
        }

        /// <summary>
        /// Session finished event
        /// </summary>
        protected virtual void OnFinished()
        {
            // Draining here too makes OnFinished wait for queued packets whichever path calls it.
            if (processingQueue != null)
            {
                processingQueue.WaitForFinish();
            }

            if (taskState != TaskState.tsError)
            {
                taskInfo.Progress = "Done";
                OnStateChanged(TaskState.tsFinished);
            }
        }

        /// <summary>
        /// Ends the same way as OnFinished; derived classes can read the status carried in data.
        /// </summary>
        protected virtual void OnFinishedWithStatus(byte[] data)
        {
            if (processingQueue != null)
            {
                processingQueue.WaitForFinish();
            }

            if (taskState != TaskState.tsError)
            {
                taskInfo.Progress = "Done";
                this.OnStateChanged(TaskState.tsFinished);
            }
        }

        protected virtual void OnError(string message)
        {
            // The message becomes the task's progress text shown with the error state.
            taskInfo.Progress = message;
            OnStateChanged(TaskState.tsError);
        }

        /// <summary>
        /// Packets are dropped once the running flag is cleared, for example after a stop branch in
        /// the finish handler; an object that isn't a byte array is ignored.
        /// </summary>
        private void ProcessTask(object obj)
        {
            if (IsRunning == false)
            {
                return;
            }

            byte[] bs = obj as byte[];
            if (bs != null)
            {
                this.ProcessProgress(bs);
                bs = null;
            }
        }

        /// <summary>
        /// In async mode the packet goes to processingQueue; otherwise ProcessProgress runs inline
        /// while SessionObserver_Progress still holds syncObserver.
        /// </summary>
        private void OnProgress(byte[] data)
        {
            if (useAsyncProcess == true)
            {
                processingQueue.QueueTask(new TaskQueue.TaskDelegate(ProcessTask), data);
            }
            else
            {
                ProcessTask(data);
            }
        }

        /// <summary>
        /// Closing the gate first makes later packets return early in SessionObserver_Progress. The
        /// error state is set before Stop runs, so Stop and OnStopped leave it in place. Stop and
        /// OnException then run through BeginInvoke on a thread pool thread, and this method
        /// returns without waiting for them.
        /// </summary>
        protected void AsyncStopOnException(Exception ex)
        {
            // stop progress processing
            lock (progressEnabled)
            {
                progressEnabled.Value = false;
            }

            this.OnStateChanged(TaskState.tsError);

            ExceptionDelegate d = new ExceptionDelegate(AsyncStopRun);
            IAsyncResult result = d.BeginInvoke(ex, null, null);
        }

        /// <summary>
        /// Any exception from stopping or reporting goes to the model's process-exception handler,
        /// since no caller waits on this thread.
        /// </summary>
        private void AsyncStopRun(Exception ex)
        {
            try
            {
                Stop();
                OnException(ex);
            }
            catch (Exception ex1)
            {
                Model.MainModel.OnProcessException(ex1);
            }
        }

        /// <summary>
        /// Read under the same lock SetIsRunning writes with, so threads see a consistent value.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                bool result;
                lock (this.syncIsRunning)
                {
                    result = this.syncIsRunning.Value;
                }

                return result;
            }
        }

        private bool SetIsRunning
        {
            set
            {
                lock (syncIsRunning)
                {
                    this.syncIsRunning.Value = value;
                }
            }
        }
    }
}
