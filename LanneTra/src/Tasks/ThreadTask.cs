using System;
using System.Diagnostics;
using System.Threading;
using LanneTra.Tasks.Helpers;

namespace LanneTra.Tasks
{
    public abstract class ThreadTask: BaseTask
    {
        #region Fields
        protected Thread thread;
        protected ManualResetEvent runEvent = new ManualResetEvent(true);

        protected object syncThreadAbort = new object();
        protected bool threadAbort;
        protected bool threadAborted;

        #endregion Fields


        protected ThreadTask()
        {

        }


        protected ThreadTask( TaskSerializationInfo info)
            :base(info)
        {

        }

        #region ITask Members

        public override void Start()
        {
            if (thread != null && thread.IsAlive)
            {
                return;
            }

            ThreadStop(true);

            lock (syncThreadAbort)
            {
                threadAbort = false;
                threadAborted = false;
            }

            if (BeforeStart())
            {
                lock (syncTask)
                {
                    taskState = TaskState.tsReady;
                }

                thread = new Thread(new ThreadStart(ThreadRun));
                thread.Start();
            }
        }

        public override void Stop()
        {
            ThreadStop(true);
        }

        public override void Pause()
        {
            runEvent.Reset();
            lock(syncTask)
            {
                taskState = TaskState.tsPaused;
            }
            
            OnUpdate();
        }

        public override void Resume()
        {
            base.Resume();
            runEvent.Set();
            lock (syncTask)
            {
                taskState = TaskState.tsRunning;
            }
            
            if (thread == null || !thread.IsAlive)
            {
                lock (syncThreadAbort)
                {
                    threadAbort = false;
                    threadAborted = false;
                }
                if (BeforeResume())
                {
                    thread = new Thread(new ThreadStart(ThreadRun));
                    thread.Start();
                }
            }
            OnUpdate();
        }

        public override void Dispose()
        {
            Stop();
        }

        #endregion ITask Members
        #region Task methods

        protected virtual bool BeforeStart()
        {
            return true;
        }

        protected virtual bool BeforeResume()
        {
            return true;
        }
        protected virtual void BeforeFinish() { }
        protected abstract void WorkFunc();
        protected virtual void DisposeObjects() { }

        protected virtual void ThreadRun()
        {
            bool fireFinish = true;
            try
            {
                
                DisposeObjects();

                lock (syncTask)
                {
                    taskState = TaskState.tsRunning;
                }

                WorkFunc();
            }
            catch (ThreadAbortException)
            {
                fireFinish = false;
                // ThreadAbortException isn't serious, so can be ignored
                lock (syncTask)
                {
                    taskState = TaskState.tsStopped;
                    taskInfo.Progress = "";
                }
            }
            catch (Exception ex)
            {
                fireFinish = false;
                lock(syncTask)
                {
                    taskState = TaskState.tsError;
                    ProcessException(ex);
                }
            }
            finally
            {
                try
                {

                    lock (syncThreadAbort)
                    {
                        if (threadAborted)
                        {
                            fireFinish = false;
                        }
                    }

                    if (fireFinish)
                    {
                        lock (syncTask)
                        {
                            taskState = TaskState.tsFinished;
                            taskInfo.Progress = "Done";
                        }
                    }
                    OnUpdate();
                    BeforeFinish();
                }
                finally
                {
                    try
                    {
                        DisposeObjects();
                    }
                    finally
                    {
                        OnStateChanged();
                    }
                }
            }
        }

        #endregion Task methods

        #region things
        // ======================================= not public ===================
        protected void ThreadStop(bool withJoin)
        {
            if (thread != null && thread.IsAlive)
            {
                lock (syncThreadAbort)
                {
                    threadAbort = true;
                }
                runEvent.Set();
                if (withJoin)
                {
                    thread.Join();
                }
            }
        }

        protected virtual void ProcessException(Exception ex)
        {
            taskInfo.Progress = ex.Message;
#if !DEBUG
            Trace.WriteLine(new Exception("Error while executing task", ex), LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("TaskListControl.Title"));
#endif

        }

        protected bool CheckAbort()
        {
            lock (syncThreadAbort)
            {
                if (threadAbort)
                {
                    threadAborted = true;
                    lock (syncTask)
                    {
                        taskState = TaskState.tsStopped;
                        taskInfo.Progress = "";
                    }

                    return true;
                }
                return false;
            }
        }
        #endregion things
    }
}
