using System;
using System.Threading;
using UtilsLib;
using UtilsLib.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using LanneTra.Tasks.Helpers;
using LanneTra.Model;

namespace LanneTra.Tasks
{
	/// <summary>
	/// Class implementing the functionality required of a logical task that may be started, paused,
	/// and canceled.
	/// </summary>
	public abstract class BaseTask : ITask
	{
		#region Internal

		/// <summary>
		/// Task state.
		/// </summary>
		protected TaskState taskState = TaskState.tsStopped;

		/// <summary>
		/// A delegate to call back client on the change of the state.
		/// </summary>
		private TaskDelegate stateChangedCallback = null;

		/// <summary>
		/// The rank of the task in the tasklist.
		/// </summary>
		protected int rank;

		/// <summary>
		/// Mark the object as being deleted.
		/// </summary>
		private bool markAsDeleted = false;

		/// <summary>
		/// Processing time of last update
		/// </summary>
		private DateTime lastUpdateProcessingTime;

		/// <summary>
		/// Elapsed time of last update
		/// </summary>
		private DateTime lastUpdateElapsedTime;

		#endregion Internal

		#region Interface ITask

		/// <summary>
		/// Indicates wether the case is the agent's one.
		/// </summary>
        public abstract bool IsAgentTask
        {
            get;
        }

        public abstract string SessionId
        {
            get;
        }

		/// <summary>
		/// Any needed cancellation procedure
		/// </summary>
        public abstract void Stop();

		/// <summary>
		/// Suspends the task execution.
		/// </summary>
        public abstract void Pause();

		/// <summary>
		/// Used for releasing all the resources takes by the task.
		/// </summary>
        public abstract void Dispose(); 

		#endregion Interface ITask

		/// <summary>
		/// Delegate on the update event.
		/// </summary>
		public event TaskUpdateDelegate Update;

		/// <summary>
		/// Delegate on the state change event.
		/// </summary>
		public event TaskDelegate StateChanged;

		#region Constructors

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		protected BaseTask()
		{
			// The shared info object points back to this task. Subclasses depend on taskInfo being
			// set before this runs, through its field initializer.
			taskInfo.Task = this;
            // Both timestamps start at construction, so the first RefreshCurrentInfo measures from
            // here.
            lastUpdateProcessingTime = DateTime.Now;
            lastUpdateElapsedTime = DateTime.Now;
        }

		/// <summary>
		/// Saved info replaces the default, but its Task is rebound to this instance, because the
		/// deserialized info carries no live task.
		/// </summary>
		protected BaseTask(TaskSerializationInfo info) : this()
		{
			if( info.Info != null )
				taskInfo = info.Info;
			// Applies to both the restored and the default info.
			taskInfo.Task = this;
		}

        #endregion Constructors

		/// <summary>
		/// Starts the task.
		/// </summary>
		public virtual void Start()
		{
            // The clocks are reset so that time spent stopped or paused before Start is not
            // counted.
            lastUpdateProcessingTime = DateTime.Now;
            lastUpdateElapsedTime = DateTime.Now;
		}

        /// <summary>
        /// Resumes the task after the pause.
        /// </summary>
        public virtual void Resume()
        {
            lastUpdateProcessingTime = DateTime.Now;
            lastUpdateElapsedTime = DateTime.Now;
        }

		/// <summary>
		/// Locks the common section to avoid thread race.
		/// </summary>
		/// <param name = "del">Delegate to run in critical section</param>
		public virtual void InterlockedAcces( ThreadStart del )
		{
            // This runs the caller's delegate under the same lock that guards the state and timing
            // fields.
            lock (syncTask)
            {
                del();
            }
		}

		/// <summary>
		/// Deserialization of the state.
		/// </summary>
		/// <param name = "info">Serialization information</param>
		protected void DeserializeState(TaskSerializationInfo info)
		{
			// With no saved info, the state falls back to stopped.
			if( info.Info == null )
			{
                taskState = TaskState.tsStopped;
				return;
			}

			taskState = info.Info.TaskState;
		}

		protected void SetFinishedState( TaskSerializationInfo info )
		{
			if( info.Info == null )
			{
                taskState = TaskState.tsFinished;
				return;
			}

			// A saved state that is not finished is forced to finished. An already finished state
			// is kept as it was.
			if( !TaskStates.IsFinished(info.Info.TaskState) )
                taskState = TaskState.tsFinished;
			else
				taskState = info.Info.TaskState;
		}

		protected void SetStoppedState( TaskSerializationInfo info )
		{
			if( info.Info == null )
			{
                taskState = TaskState.tsStopped;
				return;
			}

			// Unfinished states and the stopped state both become finished here. Other finished
			// states are kept.
			if( !TaskStates.IsFinished(info.Info.TaskState) || info.Info.TaskState == TaskState.tsStopped )
                taskState = TaskState.tsFinished;
			else
				taskState = info.Info.TaskState;
		}

		public TaskState TaskState
		{
			get
			{
                lock (syncTask)
                {
                    return taskState;
                }
			}
		}

        /// <summary>
        /// Gets the information about running this task.
        /// </summary>
		public virtual TaskInfo Info
		{
            get
            {
                lock( syncTask )
                {
                    // The timings are accumulated under syncTask before the snapshot is taken.
                    RefreshCurrentInfo();

                    // The updated flag guards against re-entry, because OnUpdate reads Info again.
                    // The nested call skips OnUpdate and only returns a snapshot.
                    lock (updated)
                    {
                        if (!updated.Value)
                        {
                            try
                            {
                                updated.Value = true;
                                OnUpdate();
                            }
                            catch (Exception ex)
                            {
                                OnException(ex);
                            }
                            finally
                            {
                                // The flag is cleared even if a listener throws, so later reads
                                // raise updates again.
                                updated.Value = false;
                            }
                        }
                    }

                    // Callers receive a copy, so later changes to the task do not show up in it.
                    return new TaskInfo(taskInfo);
                }
            }
        }

		public bool MarkAsDeleted
		{
			get
			{
				lock( syncTask )
				{
					return markAsDeleted;
				}
			}
			set
			{
				lock( syncTask )
				{
					markAsDeleted = value;
				}
			}
		}

		public virtual string TaskSerializationInfo
		{
			get
			{
				// Serializes a new TaskSerializationInfo built from this task.
				return dorlafen.Interfaces.Serializer<TaskSerializationInfo>.Serialize(new TaskSerializationInfo(this));
			}
		}

		/// <summary>
		/// Indicates wether the task is possible to be serialized/deserialized.
		/// </summary>
		public virtual bool IsSerializable
		{
			get
			{
				return false;
			}
		}

        #region Interface ILogicalTask

        public virtual int Id
        {
            get
            {
                return id;
            }
        }

        public void SetId(int id)
        {
            // Not locked. The default of -1 stands until this method is called.
            this.id = id;
        }

        /// <summary>
        /// Rank of the task in the task list.
        /// </summary>
        public int Rank
        {
            get
            {
                return rank;
            }
            set
            {
                rank = value;
            }
        }

        /// <summary>
        /// Name of the icon associated with the task representation in the list control.
        /// </summary>
        public virtual string IconName
        {
            get
            {
                return "task";
            }
        }

        // End of the ILogicalTask members

        #endregion

        /// <summary>
        /// Sets the state of the task to queued.
        /// </summary>
        public virtual void SetQueuedState()
        {
            lock (syncTask)
            {
                taskState = TaskState.tsQueuedToRun;
            }

            // The update is raised outside the lock, because OnUpdate reads Info, which takes
            // syncTask again.
            OnUpdate();
        }

        /// <summary>
        /// Sets the state of the task to suspended.
        /// </summary>
        public virtual void SetSuspendedState()
        {
            lock (syncTask)
            {
                taskState = TaskState.tsSuspended;
            }

            OnUpdate();
        }

        /// <summary>
        /// This function refresh current elapsed and processing times.
        /// </summary>
        protected virtual void RefreshCurrentInfo()
        {
            // Callers hold syncTask. Processing time grows only while running, and elapsed time
            // grows in every state except finished.
            taskInfo.TaskState = taskState;

            if (taskState == TaskState.tsRunning)
            {
                // For example, running for 3 s since the last refresh adds 3 s to processing time.
                // Both clocks are then reset, so each interval is counted once.
                taskInfo.ProcessingTime = taskInfo.ProcessingTime.Add(DateTime.Now - lastUpdateProcessingTime);
            }

            if (taskState != TaskState.tsFinished)
            {
                taskInfo.ElapsedTime = taskInfo.ElapsedTime.Add(DateTime.Now - lastUpdateElapsedTime);
            }

            lastUpdateProcessingTime = DateTime.Now;
            lastUpdateElapsedTime = DateTime.Now;
        }

        protected void OnUpdate(TaskInfo info)
        {
            // Passes the given info instead of a fresh snapshot.
            if (Update != null)
                Update(info);
        }

        protected void OnUpdate(TaskState state)
        {
            lock (syncTask)
            {
                taskState = state;
            }
            // The state is set under the lock and the event is raised after the lock is released.
            OnUpdate();
        }

        protected virtual void OnUpdate()
		{
            if (Update != null)
                Update(Info);
		}
        
        /// <summary>
        /// Called when an exception has been encountered
        /// </summary>
        /// <param name="ex">Type of exception thrown</param>
        protected void OnException(Exception ex)
		{
            // Any failure while reporting is traced and swallowed, so OnException itself never
            // throws to its caller.
            try
            {
                // When closing the case thread's abort will call parent state
                if (ex is ThreadAbortException)
                    return;

                // Note that case thread abort, reading thread abort must not be blocked!
                lock (syncTask)
                {
                    taskState = TaskState.tsError;


					// The message is used as a resource key for the text shown as task progress.
					if (ex.Message.EndsWith("\n"))
						taskInfo.Progress = Model.Model.MainModel.ResourceManager.GetMessage(ex.Message.Substring(0, ex.Message.Length - 2));
					else
						taskInfo.Progress = Model.Model.MainModel.ResourceManager.GetMessage(ex.Message);

                    Trace.WriteLine(new Exception("Error while executing task", ex), Model.Model.MainModel.ResourceManager.GetHeader("TaskListControl.Title"));
                }

                // Raised after syncTask is released.
                OnStateChanged();
            }
            catch (Exception trerr)
            {
                try
                {
                    Trace.WriteLine(trerr);
                }
                catch (Exception) { }
            }
            finally
            {
                // This runs in the finally block, so a full-disc error closes the case even when
                // reporting failed or the exception was a thread abort. The lock keeps two tasks
                // from closing the case at once.
                if (ex is dorlafen.Interfaces.CaseDB.DiscEmptyException)
                {
                    lock (caseClosingLock)
                    {
                        Model.Model.MainModel.OnCloseCaseDueToException(ex);
                    }
                }
            }
        }
        
        /// <summary>
        /// Invokes state changed event
        /// </summary>
        /// <param name="newState">New state</param>
		protected void OnStateChanged(TaskState newState)
		{
            lock (syncTask)
            {
                taskState = newState;
            }
            OnStateChanged();
        }

        /// <summary>
        /// Invokes state changed event.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            lock (syncStateChanged)
            {
                if (stateChangedCallback != null)
                {
                    // The hooked callback runs asynchronously on the thread pool, while the
                    // StateChanged event below runs on the calling thread.
                    stateChangedCallback.BeginInvoke(this, null, null);
                }
            }

            if (StateChanged != null)
            {
                StateChanged(this);
            }
        }

		public void SafeStateChangedHook( TaskDelegate callback )
		{
			lock( syncStateChanged )
			{
				// Only the first callback is kept until it is unhooked. Later hooks are ignored.
				if( stateChangedCallback == null )
					stateChangedCallback = callback;
			}
		}

		public void SafeStateChangedUnhook()
		{
			lock( syncStateChanged )
			{
				stateChangedCallback = null;
			}
		}

        public void WaitLastProgress()
        {
            lock (progressEnabled)
            {
                // This disables further progress, then blocks until waitLastProgress is signalled.
                // The event starts signalled, so the call returns at once unless a subclass has
                // reset it.
                progressEnabled.Value = false;
            }
            waitLastProgress.WaitOne();
        }

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void UpdateProvider(dorlafen.Interfaces.CaseDB.IDataProvider provider)
        {
        }

		#region Internal

		/// <summary>
		/// Task information.
		/// </summary>
		protected TaskInfo taskInfo = new TaskInfo();

        protected int id = -1;

		/// <summary>
		/// A synchronization object for running the task.
        /// Release only when the task will gain all the resources for it.
		/// </summary>
		protected object syncTask = new object();

		/// <summary>
		/// A synchronization object for the state change callback.
		/// </summary>
		protected object syncStateChanged = new object();

		protected object syncCaseClosing = new object();

		/// <summary>
		/// Shared by all tasks, so only one of them closes the case at a time.
		/// </summary>
		private static readonly object caseClosingLock = new object();

        protected ObjectRef<bool> progressEnabled = new ObjectRef<bool>(true);
        protected ObjectRef<bool> updated = new ObjectRef<bool>(false);
        /// <summary>
        /// The event starts signalled, so WaitLastProgress does not block unless progress is in
        /// flight.
        /// </summary>
        protected ManualResetEvent waitLastProgress = new ManualResetEvent(true);        

		#endregion Internal
    }
}
