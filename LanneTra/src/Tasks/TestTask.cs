/*
 * Simulates a long-running task: a background thread raises a percentage by 5 every 500 +
 * delayDiff milliseconds and publishes the progress text and state through the base task's update
 * and state-change notifications. Start, Stop, Pause and Resume control that thread through
 * syncTask, an abort, and a manual-reset event that the loop waits on at each step. The name,
 * delay, progress, state and progress text round-trip through TestTaskSerInfo, which
 * TestTaskCreator deserializes to rebuild the task.
 */
using System;
using System.Threading;
using System.Diagnostics;
using LanneTra.NodesLogic;
using dorlafen.Interfaces.CaseDB;

using LanneTra.Tasks.Helpers;

namespace LanneTra.Tasks
{
    public class TestTask : BaseTask
    {
        #region Serialization

        [Serializable]
        public class TestTaskSerInfo : TaskSerializationInfo
        {
            public string Name;

            public int DelayDiff;

            public int Progress;

            public string ProgressMessage;

            public TaskState TaskState;

            public TestTaskSerInfo() { }

            /// <summary>
            /// Snapshot taken by TaskSerializationInfo; ProgressMessage comes from the task's
            /// current progress text.
            /// </summary>
            public TestTaskSerInfo(TestTask task)
                : base()
            {
                this.Name = task.name;
                this.DelayDiff = task.delayDiff;
                this.Progress = task.progress;
                this.TaskState = task.taskState;
                this.ProgressMessage = task.taskInfo.Progress;
            }
        }

        public class TestTaskCreator : ITaskCreator
        {
            #region ITaskCreator Members

            public ITask Create(Task taskData)
            {
                // Value must hold a serialized TestTaskSerInfo, from which the deserializing
                // constructor rebuilds the task.
                TestTaskSerInfo serInfo =
                    dorlafen.Interfaces.Serializer<TestTaskSerInfo>.Deserialize(taskData.Value);
                            return new TestTask(serInfo);
            }
            #endregion
        }

        #endregion

        private string name = "unknown";
        private int delayDiff;
        private int progress = 0;
        private Thread thread;
        /// <summary>
        /// Starts set so the loop runs; Pause resets it to hold the thread at its next WaitOne, and
        /// Resume and Stop set it again.
        /// </summary>
        private ManualResetEvent runEvent = new ManualResetEvent(true);

        public TestTask(TestTaskSerInfo serInfo)
            : base(serInfo)
        {
            this.name = serInfo.Name;
            this.delayDiff = serInfo.DelayDiff;
            this.progress = serInfo.Progress;
            // The restored state and progress last only until Start, which resets the state to
            // ready and progress to 0.
            this.taskState = serInfo.TaskState;
            this.taskInfo.Source = "Some description of actions";
            this.taskInfo.Name = serInfo.Name;
            this.taskInfo.Progress = serInfo.ProgressMessage;
        }

        public TestTask(string name, int delayDiff)
            : base()
        {
            this.name = name;
            this.delayDiff = delayDiff;
            this.taskInfo.Name = name;
            this.taskInfo.Source = "Some description of actions";
            this.taskState = TaskState.tsReady;
        }

        #region ITask Members

        public override void Start()
        {
            lock (this.syncTask)
            {
                // A second Start while the thread runs does nothing.
                if (thread != null && thread.IsAlive)
                    return;

                this.taskState = TaskState.tsReady;

                runEvent.Set();
                progress = 0;
                thread = new Thread(new ThreadStart(ThreadRun));
                thread.Start();
            }
        }

        public override void Stop()
        {
            lock (this.syncTask)
            {
                // Releases a paused loop, then aborts the thread; ThreadRun's abort handler
                // records tsStopped and clears the progress text.
                runEvent.Set();
                if (thread != null && thread.IsAlive)
                {
                    thread.Abort();
                    thread = null;
                }
            }
        }

        public override void Pause()
        {
            // Takes effect only while the thread is alive; the loop halts at its next WaitOne,
            // after the current step's sleep.
            if (thread != null && thread.IsAlive)
            {
                lock (this.syncTask)
                    this.taskState = TaskState.tsPaused;
                runEvent.Reset();
                OnUpdate();
            }
        }

        public override void Resume()
        {
            // The base Resume runs even when there is no live thread to wake.
            base.Resume();
            if (thread != null && thread.IsAlive)
            {
                lock (this.syncTask)
                    this.taskState = TaskState.tsRunning;

                runEvent.Set();
                OnUpdate();
            }
        }

        public override string SessionId
        {
            get { return ""; }
        }

        #endregion

        private void ThreadRun()
        {
            // Stays true only when the loop ends normally, because both exception handlers clear
            // it, so the finally block marks tsFinished and "Done" only after a full run.
            bool wasCanceled = true;
            try
            {
                while (true)
                {
                    runEvent.WaitOne();
                    // progress is checked before it is shown, so the last step reads "Processing
                    // 100 %": 21 steps from 0 to 100, then the loop ends at 105, e.g. about 10.5 s
                    // with delayDiff 0.
                    if (progress > 100) break;

                    lock (this.syncTask)
                    {
                        this.taskInfo.Progress = "Processing " + progress.ToString() + " %";
                        this.taskState = TaskState.tsRunning;
                    }
                    progress += 5;
                    OnUpdate();

                    Thread.Sleep(500 + delayDiff);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                wasCanceled = false;
                lock (this.syncTask)
                {
                    this.taskState = TaskState.tsStopped;
                    this.taskInfo.Progress = "";
                }
            }
            catch (Exception ex)
            {
                wasCanceled = false;
                lock (this.syncTask)
                {
                    this.taskState = TaskState.tsError;
                    this.taskInfo.Progress = ex.Message;

                    // The error is written to trace under the task list title, with the task name
                    // in the message.
                    Trace.WriteLine(new Exception("Error while executing task \"" + name + "\"", ex),
                        LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("TaskListControl.Title"));
                }
            }
            finally
            {
                try
                {
                    if (wasCanceled)
                    {
                        lock (this.syncTask)
                        {
                            this.taskState = TaskState.tsFinished;
                            this.taskInfo.Progress = "Done";
                        }
                    }
                    // OnStateChanged sits in an inner finally so it fires even if an update
                    // subscriber throws.
                    OnUpdate();
                }
                finally
                {
                    this.OnStateChanged();
                }
            }
        }

        public override void Dispose()
        {
            Stop();
        }

        public override string TaskSerializationInfo
        {
            get
            {
                return dorlafen.Interfaces.Serializer<TestTaskSerInfo>.Serialize(new TestTaskSerInfo(this));
            }
        }

        public override bool IsAgentTask
        {
            get { return false; }
        }
    }
}
