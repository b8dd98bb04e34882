using System;
using LanneTra.Nodes.Types;
using LanneTra.NativeWrappers;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Tasks
{
    public delegate void TaskCollectionDelegate(System.Collections.Generic.IEnumerable<ITask> tasks);

    public delegate void TaskCollectionWithFilterDelegate(System.Collections.Generic.IEnumerable<ITask> tasks, ITaskFilter taskFilter);

    public delegate void TaskUpdateDelegate(TaskInfo taskInfo);
    public delegate void TaskDelegate(ITask task);

    /// <summary>
    /// Task lifecycle states, positional from tsNotInitialized = 0. tsStopped, tsFinished and
    /// tsError are the end states.
    /// </summary>
    public enum TaskState : int
    {
        tsNotInitialized,
        tsReady,
        tsSuspended,
        tsQueuedToRun,
        tsRunning,
        tsPaused,
        tsStopped,
        tsFinished,
        tsError,
        Indexed,
        IndexedWithErrors,
        // states the windows test for (task list, search control); no task here sets them
        Starting,
        Pausing,
        Stopping,
        Restarted,
        Canceled
    }

    /// <summary>
    /// A background job with start, stop, pause and resume control that reports progress through
    /// Update.
    /// </summary>
    public interface ITask: IDisposable
    {
        #region Methods

        void Start();
        void Stop();
        void Pause();
        void Resume();

        #endregion Methods

        #region Properties

        string IconName { get; }

        string SessionId { get; }

        TaskState TaskState { get; }

        TaskInfo Info { get; }

        bool MarkAsDeleted { get; set; }

        string TaskSerializationInfo { get; }

        int Id { get; }

        /// <summary>
        /// The Id getter is read-only; SetId is the only way to assign it.
        /// </summary>
        void SetId(int Id);

        /// <summary>
        /// Rank is the task's ordering value among other tasks.
        /// </summary>
        int Rank { get; set; }

        bool IsAgentTask { get; }
        bool IsSerializable { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Moves the task to tsQueuedToRun or tsSuspended without starting it.
        /// </summary>
        void SetQueuedState();

        void SetSuspendedState();

        /// <summary>
        /// Runs del while holding the task's own lock, so state reads and changes do not interleave
        /// with other threads.
        /// </summary>
        void InterlockedAcces(System.Threading.ThreadStart del);

        #endregion Methods

        #region Events

        event TaskUpdateDelegate Update;

        event TaskDelegate StateChanged;

        /// <summary>
        /// Attaches a single StateChanged callback that can be removed later with
        /// SafeStateChangedUnhook.
        /// </summary>
        void SafeStateChangedHook(TaskDelegate callback);

        void SafeStateChangedUnhook();

        /// <summary>
        /// Blocks until the last progress update has been delivered.
        /// </summary>
        void WaitLastProgress();

        #endregion Events

        /// <summary>
        /// Points the task at a different case database provider.
        /// </summary>
        void UpdateProvider(IDataProvider provider);
    }

    public interface ITaskCreator
    {
        #region Methods (1)

        // Public Methods (1)

        ITask Create(Task taskData);

        #endregion Methods
    }

    /// <summary>
    /// Validate returns true for tasks that pass the filter.
    /// </summary>
    public interface ITaskFilter
    {
        #region Methods (1)

        // Public Methods (1)

        bool Validate(ITask task);

        #endregion Methods
    }
}
