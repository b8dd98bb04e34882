/*
 * Schedules tasks for a case. Ordinary tasks move between queued, suspended, running and completed
 * lists, while agent tasks sit in one separate list and start without waiting for a slot.
 * UpdateTasks moves tasks from the head of the queue into runningTasks until runningTasksMaxCount
 * is reached. Add, Start, Stop, Delete, StartAll, Up, Down and the state-change handler all end by
 * calling it. Each list is its own lock object, and state and rank go to the active case's
 * provider under syncDBAccess. Load rebuilds tasks from stored type names through creatorsMap, and
 * ActiveCaseClosing saves, shuts off DB access and clears everything.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using LanneTra.Model;

using dorlafen.Interfaces.CaseDB;

using LanneTra.Sessions;

#endregion

namespace LanneTra.Tasks
{
  public class TaskPool : IDisposable
  {
    
    #region Fields

    /// <summary>
    /// Upper bound on non-agent tasks that UpdateTasks will start; agent tasks are never counted
    /// against it.
    /// </summary>
    private int runningTasksMaxCount;
    /// <summary>
    /// Each of these lists is used as its own lock object, so code touching a list must lock that
    /// list itself, and where two are nested the outer one differs per method (for example
    /// runningTasks before queuedTasks in UpdateTasks).
    /// </summary>
    private List<ITask> completedTasks = new List<ITask>();
    private List<ITask> suspendedTasks = new List<ITask>();
    private List<ITask> runningTasks = new List<ITask>();
    private List<ITask> queuedTasks = new List<ITask>();
    /// <summary>
    /// Agent tasks stay in this list for their whole life, whatever their state; the access methods
    /// below filter it by state instead of moving tasks between lists.
    /// </summary>
    private List<ITask> agentTasks = new List<ITask>();
    /// <summary>
    /// Keyed by the short type name, which is the same string SaveTaskState stores via
    /// task.GetType().Name, so a stored task can only be restored if its type is registered here.
    /// </summary>
    private Dictionary<string, ITaskCreator> creatorsMap = new Dictionary<string, ITaskCreator>();
    /// <summary>
    /// Serializes Load and Save so a save never runs while the lists are being rebuilt.
    /// </summary>
    private object syncSaveLoad = new Object();
    /// <summary>
    /// Held by the saving thread around each single save and by StopSavingTasksThread while setting
    /// abortedSaving, so the stop waits for any save in progress to finish.
    /// </summary>
    private object syncSavingTaskThread = new object();
    /// <summary>
    /// Milliseconds between periodic saves, i.e. 20 seconds.
    /// </summary>
    private int sleepInterval = 20000;
    /// <summary>
    /// Guards enableDBAccess together with the provider calls it gates; once enableDBAccess is
    /// false, rank and state writes return without touching the database.
    /// </summary>
    private object syncDBAccess = new object();
    private Thread savingTasksThread;
    private bool abortedSaving = false;
    private bool enableDBAccess = true;
    /// <summary>
    /// First TextWriterTraceListener found at construction; stays null if there is none, and the
    /// memory log lines are then skipped.
    /// </summary>
    private TextWriterTraceListener logTraceListener = null;

    /// <summary>
    /// One delegate instance shared by every hook call, so all tasks report back to
    /// TaskStateChangedProcessing.
    /// </summary>
    private TaskDelegate taskStateChanged;
    #endregion

    #region Public Members

    public TaskPool(int runningTasksMaxCount)
    {
      // Created before any task is hooked, since Add, Start and Load pass this delegate to the
      // tasks.
      taskStateChanged = new TaskDelegate(TaskStateChangedProcessing);
      this.runningTasksMaxCount = runningTasksMaxCount;
      Registration();

      // Takes the first listener that is a TextWriterTraceListener and stops there.
      foreach (System.Diagnostics.TraceListener listener in System.Diagnostics.Trace.Listeners)
      {
        logTraceListener = listener as TextWriterTraceListener;
        if (logTraceListener != null)
          break;
      }
    }

    private void Registration()
    {
      // Adding a duplicate key here would throw from the constructor, so each task type can be
      // registered only once.
      creatorsMap.Add(typeof(TestTask).Name, new BaseCreator<TestTask.TestTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.StreamAcquiringTask).Name, new BaseCreator<LanneTra.Tasks.Storage.StreamAcquiringTask.StreamAcquiringTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.SearchTask).Name, new BaseCreator<LanneTra.Tasks.Storage.SearchTask.SearchTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.IndexTask).Name, new BaseCreator<LanneTra.Tasks.Storage.IndexTask.IndexTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.ExtendReportTask).Name, new BaseCreator<LanneTra.Tasks.Storage.ExtendReportTask.ReportTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.ExportTask).Name, new BaseCreator<LanneTra.Tasks.Storage.ExportTask.ExportTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.ComputingTask).Name, new BaseCreator<LanneTra.Tasks.Storage.ComputingTask.CountingTaskCreator>());
      creatorsMap.Add(typeof(LanneTra.Tasks.Storage.DataAcquisitionTask).Name, new BaseCreator<LanneTra.Tasks.Storage.DataAcquisitionTask.DataAcquisitionTaskCreator>());
    }

    /// <summary>
    /// Returns null, with the error traced as a warning, when the type name is not registered or
    /// the creator throws; Load then skips that record.
    /// </summary>
    private ITask CreateTask(Task taskData)
    {
      ITaskCreator cr = null;
      creatorsMap.TryGetValue(taskData.Type, out cr);
      if (cr != null)
        try
        {
          return cr.Create(taskData);
        }
        catch (Exception e)
        {
          Trace.WriteLine(new Exception("Error on restoring task " + taskData, e), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
        }
      return null;
    }

    public delegate void TaskAddedDelegate();
    public event TaskAddedDelegate TaskAdded;

    public delegate void UpdatedTaskStatesDelegate();
    public event UpdatedTaskStatesDelegate UpdatedTaskStates;

    public delegate void TaskDeletedDelegate(int taskId);
    public event TaskDeletedDelegate TaskDeleted;

    public void Add(ITask task)
    {
      Add(new ITask[] { task });
    }

    /// <summary>
    /// Agent tasks are started at once and never queued; the others are appended to the queue tail,
    /// marked queued, saved, and then all queue ranks are recomputed. With two queued tasks ranked
    /// 1 and 0, adding one gives ranks 2, 1 and 0, the new task taking 0.
    /// </summary>
    public void Add(IEnumerable<ITask> tasks)
    {
      var queued = new List<ITask>();

      // Agent tasks are handled entirely under the agentTasks lock; queued ones are only collected
      // here so the queue lock is taken once, separately.
      lock (agentTasks)
      {
        foreach (ITask task in tasks)
        {
          if (task.IsAgentTask)
          {
            agentTasks.Add(task);
            task.SafeStateChangedHook(taskStateChanged);
            task.Start();
          }
          else
            queued.Add(task);
        }
      }

      if (queued.Count > 0)
      {
        lock (queuedTasks)
        {
          foreach (ITask task in queued)
          {
            task.SafeStateChangedHook(taskStateChanged);
            queuedTasks.Add(task);
            task.SetQueuedState();
            // SaveTaskState assigns a database Id on the first save, which UpdateRanks needs for
            // its rank writes.
            SaveTaskState(task);
          }

          UpdateRanks(queuedTasks);
        }
      }

      // May start some of the newly queued tasks straight away if running slots are free, before
      // TaskAdded is raised.
      UpdateTasks();

      // raising event
      if (TaskAdded != null)
        TaskAdded();
    }

    /// <summary>
    /// Chooses by current state: a paused task is resumed in place, while a suspended or finished
    /// (stopped, error, finished) task is moved to the queue tail. Queued or running tasks are left
    /// as they are, apart from the UpdateTasks call in finally. Agent tasks skip the lists and are
    /// resumed or started directly.
    /// </summary>
    public void Start(ITask task)
    {
      try
      {
        if (task.IsAgentTask)
        {
          task.SafeStateChangedHook(taskStateChanged);
          if (task.TaskState == TaskState.tsPaused)
            task.Resume();
          else
            task.Start();
        }
        else
        {
          if (task.TaskState == TaskState.tsPaused)
          {
            task.Resume();
            return;
          }

          // A suspended task is moved out of suspendedTasks into the queue; the suspended list's
          // ranks are not recomputed here.
          if (task.TaskState == TaskState.tsSuspended)
          {
            lock (suspendedTasks)
            {
              suspendedTasks.Remove(task);
              lock (queuedTasks)
              {
                task.SafeStateChangedHook(taskStateChanged);
                queuedTasks.Add(task);
                task.SetQueuedState();
                SaveTaskState(task);
                UpdateRanks(queuedTasks);
              }
            }
            return;
          }

          lock (completedTasks)
          {
            // Only these three end states are re-queued from the completed list; other states fall
            // through and only UpdateTasks runs.
            if (task.TaskState == TaskState.tsStopped ||
                task.TaskState == TaskState.tsError ||
                task.TaskState == TaskState.tsFinished)
            {
              completedTasks.Remove(task);

              lock (queuedTasks)
              {
                task.SafeStateChangedHook(taskStateChanged);
                queuedTasks.Add(task);
                task.SetQueuedState();
                SaveTaskState(task);
                UpdateRanks(queuedTasks);
              }
              return;
            }
          }
        }
      }
      finally
      {
        UpdateTasks();
      }
    }

    /// <summary>
    /// A running task is told to stop and is then moved by the state-change handler, if that
    /// reports a finished state. A queued non-agent task is instead moved to suspendedTasks, saved
    /// and re-ranked, so it can later be restarted with Start or StartAll.
    /// </summary>
    public void Stop(ITask task)
    {
      try
      {
        if (TaskStates.IsRunning(task.TaskState))
          task.Stop();

        if (!task.IsAgentTask)
        {
          lock (queuedTasks)
          {
            if (queuedTasks.Contains(task))
            {
              queuedTasks.Remove(task);
              lock (suspendedTasks)
              {
                suspendedTasks.Add(task);
                task.SetSuspendedState();
                SaveTaskState(task);
                UpdateRanks(suspendedTasks);
              }
              return;
            }
          }
        }
      }
      finally
      {
        UpdateTasks();
      }
    }

    /// <summary>
    /// Marks the task as deleted before stopping it, so that TaskStateChangedProcessing, on seeing
    /// a finished state, does not put it into completedTasks. Tasks that are not running are pulled
    /// out of whichever list holds them. The task is then disposed, and in finally its database row
    /// is removed when it has an Id and DB access is enabled.
    /// </summary>
    public void Delete(ITask task)
    {
      Case _case;
      try
      {
        task.MarkAsDeleted = true;
        // An agent task that is only queued to run is stopped as well, because it is not in any
        // list that would be searched below.
        if (TaskStates.IsRunning(task.TaskState) || (task.IsAgentTask && (task.TaskState == TaskState.tsQueuedToRun)))
          task.Stop();
        else if (!task.IsAgentTask)
        {
          if (TaskStates.IsFinished(task.TaskState))
          {
            // A finished task can still be in runningTasks if the state-change handler has not yet
            // moved it, so both lists are tried.
            lock (completedTasks)
              if (!completedTasks.Remove(task))
                lock (runningTasks)
                  runningTasks.Remove(task);
          }
          else
            lock (queuedTasks)
              if (!queuedTasks.Remove(task))
                lock (suspendedTasks)
                  suspendedTasks.Remove(task);
        }

        if (task.IsAgentTask)
        {
          lock (agentTasks)
            agentTasks.Remove(task);
        }

        task.Dispose();
      }
      finally
      {
          // attempt to delete task from db
          if (task.Id != -1)
          {
              if ((_case = Model.Model.MainModel.ActiveCase) != null)
                  lock (syncDBAccess)
                  {
                      if (enableDBAccess)
                      {
                          _case.Provider.DeleteTask(task.Id);
                          if(TaskDeleted != null)
                              TaskDeleted(task.Id);
                      }
                  }
          }
          // reset task state and refresh the  task screen
          UpdateTasks();
      }
    }

    /// <summary>
    /// Moves every suspended task to the queue in list order, recomputes queue ranks, then resumes
    /// paused running and agent tasks; UpdateTasks in finally starts queued ones into free slots.
    /// </summary>
    public void StartAll()
    {
      try
      {
        lock (queuedTasks)
        {
          lock (suspendedTasks)
          {
            foreach (ITask task in suspendedTasks)
            {
              task.SafeStateChangedHook(taskStateChanged);
              queuedTasks.Add(task);
              task.SetQueuedState();
              SaveTaskState(task);
            }
            UpdateRanks(queuedTasks);
            // Cleared only after the loop, because the list cannot be modified while it is being
            // enumerated.
            suspendedTasks.Clear();
          }
        }

        lock (runningTasks)
        {
          foreach (ITask task in runningTasks)
          {
            if (task.TaskState == TaskState.tsPaused)
              task.Resume();
          }
        }

        lock (agentTasks)
        {
          foreach (ITask task in agentTasks)
          {
            if (task.TaskState == TaskState.tsPaused)
              task.Resume();
          }
        }
      }
      finally
      {
        UpdateTasks();
      }
    }

    public void StopAll()
    {
      StopAll(true);
    }

    /// <summary>
    /// Queued tasks become suspended in their queue order and running tasks are told to stop. Agent
    /// tasks are stopped only when exactly in tsRunning, so paused agent tasks stay paused. Load
    /// and ActiveCaseClosing pass false so that the stored state of tasks being discarded is not
    /// overwritten.
    /// </summary>
    public void StopAll(bool withSaving)
    {
      lock (queuedTasks)
      {
        lock (suspendedTasks)
        {
          foreach (ITask task in queuedTasks)
          {
            suspendedTasks.Add(task);
            task.SetSuspendedState();
            if (withSaving) SaveTaskState(task);
          }
          UpdateRanks(suspendedTasks);
          queuedTasks.Clear();
        }
      }

      lock (runningTasks)
      {
        foreach (ITask task in runningTasks)
        {
          task.Stop();
        }
      }

      // Called between stopping running tasks and stopping agent tasks, and on every call,
      // whatever the task lists contained.
      Model.Model.MainModel.ConnectionManager.ClearAllSession();

      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          if (task.TaskState == TaskState.tsRunning)
          {
            task.Stop();
          }
        }
      }
    }

    /// <summary>
    /// Polls every 100 ms for at most 1000 rounds, so it returns after roughly 100 seconds even if
    /// tasks are still running. The agent list is checked only once runningTasks is empty.
    /// </summary>
    public void WaitTillAllStopped()
    {
      for (int i = 0; i < 1000; i++)
      {
        bool tasksRunning = false;
        lock (runningTasks)
        {
          tasksRunning = runningTasks.Count > 0;
        }

        bool agentTasksRunning = false;
        if (!tasksRunning)
        {
          lock (agentTasks)
          {
            foreach (ITask task in agentTasks)
            {
              if (TaskStates.IsRunning(task.TaskState))
              {
                agentTasksRunning = true;
                break;
              }
            }
          }
        }

        if (!tasksRunning && !agentTasksRunning)
          break;

        Thread.Sleep(100);
      }
    }

    /// <summary>
    /// Pauses only tasks exactly in tsRunning; Save relies on this to keep task data from changing
    /// while it is serialized.
    /// </summary>
    public void PauseAll()
    {
      lock (runningTasks)
      {
        foreach (ITask task in runningTasks)
        {
          if (task.TaskState == TaskState.tsRunning)
            task.Pause();
        }
      }

      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          if (task.TaskState == TaskState.tsRunning)
            task.Pause();
        }
      }
    }

    /// <summary>
    /// The state is saved right after the call, so the stored record reflects the pause or resume
    /// only if the task has changed state by then.
    /// </summary>
    public void Pause(ITask task)
    {
      task.Pause();
      SaveTaskState(task);
    }

    public void Resume(ITask task)
    {
      task.Resume();
      SaveTaskState(task);
    }

    /// <summary>
    /// Swaps the task with its predecessor in the queue, or failing that in the suspended list, and
    /// adjusts both ranks by one. For queue [A rank 2, B rank 1, C rank 0], Up(B) gives [B rank 2,
    /// A rank 1, C rank 0]. A task already at index 0, or in neither list, is left unchanged.
    /// </summary>
    public void Up(ITask task)
    {
      try
      {
        if (task.IsAgentTask)
          return;

        bool queue = false;
        lock (queuedTasks)
        {
          int index = queuedTasks.IndexOf(task);
          // Index 0 means already at the head and -1 means not queued; both fall through to the
          // suspended list.
          if (index > 0)
          {
            ITask down = queuedTasks[index - 1];
            // Ranks are written through UpdateTaskRank, which changes the in-memory Rank only when
            // there is an active case and DB access is enabled.
            UpdateTaskRank(down, down.Rank - 1);
            queuedTasks.RemoveAt(index);
            queuedTasks.Insert(index - 1, task);
            UpdateTaskRank(task, task.Rank + 1);
            queue = true;
          }
        }

        if (!queue)
        {
          lock (suspendedTasks)
          {
            int index = suspendedTasks.IndexOf(task);
            if (index > 0)
            {
              ITask down = suspendedTasks[index - 1];
              UpdateTaskRank(down, down.Rank - 1);
              suspendedTasks.RemoveAt(index);
              suspendedTasks.Insert(index - 1, task);
              UpdateTaskRank(task, task.Rank + 1);
            }
          }
        }
      }
      finally
      {
        UpdateTasks();
      }
    }

    /// <summary>
    /// Mirror of Up: swaps the task with its successor, raising the successor's rank by one and
    /// lowering the task's rank by one. A task already last, or absent, is left as it is.
    /// </summary>
    public void Down(ITask task)
    {
      try
      {
        if (task.IsAgentTask)
          return;

        bool queue = false;
        lock (queuedTasks)
        {
          int index = queuedTasks.IndexOf(task);

          if (index != -1 && index < queuedTasks.Count - 1)
          {
            ITask up = queuedTasks[index + 1];
            UpdateTaskRank(up, up.Rank + 1);
            queuedTasks.RemoveAt(index);
            queuedTasks.Insert(index + 1, task);
            UpdateTaskRank(task, task.Rank - 1);
            queue = true;
          }
        }

        if (!queue)
        {
          lock (suspendedTasks)
          {
            int index = suspendedTasks.IndexOf(task);
            if (index != -1 && index < suspendedTasks.Count - 1)
            {
              ITask up = suspendedTasks[index + 1];
              UpdateTaskRank(up, up.Rank + 1);
              suspendedTasks.RemoveAt(index);
              suspendedTasks.Insert(index + 1, task);
              UpdateTaskRank(task, task.Rank - 1);
            }
          }
        }
      }
      finally
      {
        UpdateTasks();
      }
    }

    /// <summary>
    /// Finished agent tasks are restarted in place. Every other task is taken out of completedTasks
    /// and passed to Add, which re-queues ordinary tasks and starts any agent tasks among them
    /// immediately.
    /// </summary>
    public void RestartFromCompleted(IEnumerable<ITask> tasks)
    {
      List<ITask> needAdd = new List<ITask>();
      foreach (ITask task in tasks)
      {
        if (task.IsAgentTask && TaskStates.IsFinished(task.TaskState))
        {
          task.SafeStateChangedHook(taskStateChanged);
          task.Start();
        }
        else
          needAdd.Add(task);
      }

      lock (completedTasks)
      {
        foreach (ITask task in needAdd)
          completedTasks.Remove(task);
      }

      Add(needAdd);
    }

    /// <summary>
    /// Disposes and empties every list, each under its own lock; one task's Dispose failing is
    /// traced and does not stop the rest.
    /// </summary>
    public void ClearAll()
    {
      ClearWithDispose(runningTasks);
      ClearWithDispose(completedTasks);
      ClearWithDispose(queuedTasks);
      ClearWithDispose(suspendedTasks);
      ClearWithDispose(agentTasks);
    }

    public void ClearWithDispose(List<ITask> col)
    {
      lock (col)
      {
        foreach (ITask task in col)
        {
          try
          {
            task.Dispose();
          }
          catch (Exception e)
          {
            Trace.WriteLine(e, Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
          }
        }
        col.Clear();
      }
    }

    /// <summary>
    /// Detaches the state-change delegate from every task, so that stopping them afterwards no
    /// longer reaches TaskStateChangedProcessing.
    /// </summary>
    private void UnhookAll()
    {
      Unhook(runningTasks);
      Unhook(completedTasks);
      Unhook(queuedTasks);
      Unhook(suspendedTasks);
      Unhook(agentTasks);
    }

    private void Unhook(List<ITask> col)
    {
      lock (col)
      {
        foreach (ITask task in col)
        {
          task.SafeStateChangedUnhook();
        }
      }
    }

    /// <summary>
    /// Runs whenever a hooked task reports a state change. Once a task is finished it is unhooked.
    /// A non-agent task then leaves runningTasks and joins completedTasks unless marked deleted,
    /// while an agent task leaves agentTasks only if marked deleted. Every change is saved, and
    /// UpdateTasks refills any freed slot.
    /// </summary>
    private void TaskStateChangedProcessing(ITask task)
    {
      if (TaskStates.IsFinished(task.TaskState))
      {
        task.SafeStateChangedUnhook();
        if (!task.IsAgentTask)
        {
          lock (runningTasks)
            runningTasks.Remove(task);

          if (!task.MarkAsDeleted)
          {
            lock (completedTasks)
              completedTasks.Add(task);
          }
        }
        else
          if (task.MarkAsDeleted)
          {
            lock (agentTasks)
              agentTasks.Remove(task);
          }
      }

      SaveTaskState(task);

      UpdateTasks();
    }

    /// <summary>
    /// Moves tasks from the queue head into runningTasks and starts them until either the running
    /// count reaches runningTasksMaxCount or the queue is empty. With a maximum of 2, one running
    /// task and three queued, exactly one is started. UpdatedTaskStates is raised in finally on
    /// every path, including the early returns.
    /// </summary>
    private void UpdateTasks()
    {
      try
      {
        lock (runningTasks)
        {
          // Checked before taking the queue lock, so a full pool never touches queuedTasks; Load
          // can leave more restored running tasks than the maximum, and then nothing starts until
          // enough of them finish.
          if (runningTasks.Count >= runningTasksMaxCount)
            return;

          lock (queuedTasks)
          {
            while (runningTasks.Count < runningTasksMaxCount)
            {
              if (queuedTasks.Count == 0)
                return;

              ITask run = queuedTasks[0];
              queuedTasks.RemoveAt(0);
              runningTasks.Add(run);
              // The task is already in runningTasks when it starts, so a state change it reports
              // at once finds it there.
              run.Start();
              SaveTaskState(run);
            }
          }
        }

      }
      finally
      {
        OnUpdatedTaskStates();        
      }
    }

    /// <summary>
    /// The callback runs while the list lock is held, so it must not call back into methods that
    /// lock lists in another order. It is called twice: once with the live runningTasks list and
    /// once with a new list of agent tasks whose state counts as running.
    /// </summary>
    public void RunningTasksInterlockedAccess(TaskCollectionWithFilterDelegate processTasks, ITaskFilter taskFilter)
    {
      lock (runningTasks)
      {
        processTasks(runningTasks, taskFilter);
      }

      lock (agentTasks)
      {
        List<ITask> filteredTasks = new List<ITask>();
        foreach (ITask task in agentTasks)
        {
          if (TaskStates.IsRunning(task.TaskState))
            filteredTasks.Add(task);
        }
        processTasks(filteredTasks, taskFilter);
      }
    }

    /// <summary>
    /// Same pattern as above: the live completedTasks list, then a new list of agent tasks whose
    /// state counts as finished.
    /// </summary>
    public void CompletedTasksInterlockedAccess(TaskCollectionWithFilterDelegate processTasks, ITaskFilter taskFilter)
    {
      lock (completedTasks)
      {
        processTasks(completedTasks, taskFilter);
      }

      lock (agentTasks)
      {
        List<ITask> filteredTasks = new List<ITask>();
        foreach (ITask task in agentTasks)
        {
          if (TaskStates.IsFinished(task.TaskState))
            filteredTasks.Add(task);
        }
        processTasks(filteredTasks, taskFilter);
      }
    }

    /// <summary>
    /// The live queue, then a new list of agent tasks whose state counts as not started.
    /// </summary>
    public void QueuedTasksInterlockedAccess(TaskCollectionWithFilterDelegate processTasks, ITaskFilter taskFilter)
    {
      lock (queuedTasks)
      {
        processTasks(queuedTasks, taskFilter);
      }

      lock (agentTasks)
      {
        List<ITask> filteredTasks = new List<ITask>();
        foreach (ITask task in agentTasks)
        {
          if (TaskStates.IsNotStarted(task.TaskState))
            filteredTasks.Add(task);
        }
        processTasks(filteredTasks, taskFilter);
      }
    }

    /// <summary>
    /// Only the suspended list is passed, because agent tasks are never suspended.
    /// </summary>
    public void SuspendedTasksInterlockedAccess(TaskCollectionWithFilterDelegate processTasks, ITaskFilter taskFilter)
    {
      lock (suspendedTasks)
      {
        processTasks(suspendedTasks, taskFilter);
      }
    }

    public int RunningTasksCount
    {
      get
      {
        lock (runningTasks)
        {
          return runningTasks.Count;
        }
      }
    }

    /// <summary>
    /// Stops and disposes the current tasks without saving them, re-enables DB access, and rebuilds
    /// the lists from the case's stored tasks. The queue and suspended lists are then sorted by
    /// rank, highest first, to restore their order. When resumeSavedTasks is set, tasks that were
    /// running are resumed on a separate thread. A null case leaves the pool empty and starts
    /// nothing.
    /// </summary>
    public void Load(Case _case, bool resumeSavedTasks)
    {
      lock (syncSaveLoad)
      {
        StopAll(false);
        ClearAll();

        lock (syncDBAccess)
        {
          // Turned back on here because ActiveCaseClosing turns it off, and SaveTaskState and
          // UpdateTaskRank write nothing while it is off.
          enableDBAccess = true;
        }

        if (_case != null)
        {
          foreach (Task taskData in _case.Provider.GetTasks())
          {
            try
            {
              ITask task = CreateTask(taskData);
              if (task != null)
                AddTaskToLists(task);
            }
            catch (Exception e)
            {
              Trace.WriteLine(new Exception("Task creation error", e), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
            }
          }



          lock (queuedTasks)
          {
            queuedTasks.Sort(rankComparer);
          }

          lock (suspendedTasks)
          {
            suspendedTasks.Sort(rankComparer);
          }

          if (resumeSavedTasks)
          {
            // Collected into a copy under each lock, so the resume thread walks the copy without
            // holding the list locks.
            List<ITask> tasks = new List<ITask>();
            lock (runningTasks)
            {
              foreach (ITask task in runningTasks)
              {
                tasks.Add(task);
              }
            }

            lock (agentTasks)
            {
              foreach (ITask task in agentTasks)
              {
                if (TaskStates.IsRunning(task.TaskState))
                  tasks.Add(task);
              }
            }

            if (tasks.Count > 0)
            new Thread(new ParameterizedThreadStart(ResumeThread)).Start(tasks);
          }

          // start task processing
          UpdateTasks();  // update tasks after loading
        }
      }
    }

    /// <summary>
    /// Hooks each restored task before resuming it, because AddTaskToLists does not hook agent
    /// tasks. After resuming it calls UpdateTasks; an abort ends the thread silently and other
    /// errors go to the model's exception handler.
    /// </summary>
    private void ResumeThread(object ob)
    {
      try
      {
        foreach (ITask task in (List<ITask>)ob)
        {
          task.SafeStateChangedHook(taskStateChanged);
          task.Resume();
        }

        UpdateTasks();
      }
      catch (ThreadAbortException) { }
      catch (Exception e)
      {
        Model.Model.MainModel.OnProcessException(e);
      }
    }

    /// <summary>
    /// Pauses running tasks first, then takes a snapshot of all five lists, each copied under its
    /// own lock. Each task then waits for its last progress before being written to the given case.
    /// Tasks are left paused afterwards. Does nothing for a null case.
    /// </summary>
    public void Save(Case _case)
    {
      if (_case != null)
      {
        lock (syncSaveLoad)
        {
          // Pause tasks to sure that data structure will not change in another thead while a task saving
          // For example, indexing task can changing termsCache collection while the task saving
          // Another solution is to take locking...
          PauseAll();

          List<ITask> allTasks = new List<ITask>();
          AddTasksToList(suspendedTasks, allTasks);
          AddTasksToList(queuedTasks, allTasks);
          AddTasksToList(runningTasks, allTasks);
          AddTasksToList(completedTasks, allTasks);
          AddTasksToList(agentTasks, allTasks);
          foreach (ITask task in allTasks)
          {
            task.WaitLastProgress();
            SaveTaskState(task, _case);
          }
        }
      }
    }

    private void AddTasksToList(IEnumerable<ITask> source, List<ITask> dest)
    {
      lock(source)
      {
        foreach (ITask task in source)
        {
          dest.Add(task);
        }
      }
    }

    /// <summary>
    /// Agent tasks are added without a lock or a hook; running ones get hooked later by
    /// ResumeThread. Finished tasks go to completedTasks unhooked, and a state that matches no
    /// group is only traced.
    /// </summary>
    private void AddTaskToLists(ITask task)
    {
      if (task.IsAgentTask)
      {
        agentTasks.Add(task);
        return;
      }

      TaskState state = task.TaskState;

      if (state == TaskState.tsSuspended)
        lock (suspendedTasks)
        {
          suspendedTasks.Add(task);
          task.SafeStateChangedHook(taskStateChanged);
        }
      else
        if (TaskStates.IsNotStarted(state))
          lock (queuedTasks)
          {
            queuedTasks.Add(task);
            task.SafeStateChangedHook(taskStateChanged);
          }
        else
          if (TaskStates.IsRunning(state))
            lock (runningTasks)
            {
              runningTasks.Add(task);
              task.SafeStateChangedHook(taskStateChanged);
            }
          else
            if (TaskStates.IsFinished(state))
              lock (completedTasks)
                completedTasks.Add(task);
            else
              Trace.WriteLine("TaskPool: Could not process task : " + task.ToString(), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
    }

    internal void SaveTaskState(ITask task)
    {
      SaveTaskState(task, Model.Model.MainModel.ActiveCase);
    }

    /// <summary>
    /// Stores the task's serialization string under its short type name. When the task has no Id
    /// (-1), the row is inserted and the returned Id is set on the task; otherwise the existing row
    /// is updated. A null serialization string instead deletes any stored row and resets the Id to
    /// -1. Errors are written to Trace and not rethrown.
    /// </summary>
    internal void SaveTaskState(ITask task, Case _case)
    {
      try
      {
        if (_case != null)
        {
          // Load looks this name up in creatorsMap, so the stored type only round-trips if it was
          // registered there.
          string type = task.GetType().Name;
          string value = task.TaskSerializationInfo;
          if (value != null)
          {
            lock (syncDBAccess)
            {
              if (!enableDBAccess)
                return;

              // The cast assumes every pooled task derives from BaseTask; any other type throws,
              // and the catch below only traces it.
              if (task.Id == -1)
                ((BaseTask)task).SetId(_case.Provider.AddTask(task.SessionId, type, value));
              else
                _case.Provider.UpdateTaskValue(task.Id, value);
            }
          }
          else
          {
            // attempt to delete task from db
            if (task.Id != -1)
            {
              _case.Provider.DeleteTask(task.Id);
              ((BaseTask)task).SetId(-1);
            }
          }
        }
      }
      catch (Exception e)
      {
        try
        {
          Trace.WriteLine(e);
        }
        catch (Exception) { }
      }
    }

    private void UpdateTaskRank(ITask task, int rank)
    {
      UpdateTaskRank(task, rank, Model.Model.MainModel.ActiveCase);
    }

    /// <summary>
    /// The in-memory Rank is set only after the database write, and it is skipped when there is no
    /// case or DB access is off. In those cases the task keeps its old rank.
    /// </summary>
    private void UpdateTaskRank(ITask task, int rank, Case _case)
    {
      if (_case != null)
      {
        lock (syncDBAccess)
        {
          if (!enableDBAccess)
            return;
          _case.Provider.UpdateTaskRank(task.Id, rank);
        }
        task.Rank = rank;
      }
    }

    private void UpdateRanks(List<ITask> tasks)
    {
      UpdateRanks(tasks, Model.Model.MainModel.ActiveCase);
    }

    /// <summary>
    /// Numbers the list from Count-1 at the head down to 0 at the tail, so that sorting with
    /// RankComparer (highest first) restores this order on Load. Three tasks get ranks 2, 1, 0.
    /// </summary>
    private void UpdateRanks(List<ITask> tasks, Case _case)
    {
      lock (tasks)
      {
        int rank = tasks.Count;
        foreach (ITask task in tasks)
        {
          rank--;
          UpdateTaskRank(task, rank, _case);
        }
      }
    }

    public void OnUpdatedTaskStates()
    {
      if (UpdatedTaskStates != null)
        UpdatedTaskStates();
    }

    /// <summary>
    /// Any previous saving thread is stopped and joined first, so at most one thread started here
    /// runs at a time.
    /// </summary>
    public void StartSavingTasksThread()
    {
      StopSavingTasksThread();

      lock (syncSavingTaskThread)
      {
        abortedSaving = false;
      }

      savingTasksThread = new Thread(SavingTasksThreadRun);
      savingTasksThread.Start();
    }

    /// <summary>
    /// The flag is set under the lock the saver holds while saving, so a save in progress finishes
    /// before the abort. Join then waits until the thread has actually ended.
    /// </summary>
    public void StopSavingTasksThread()
    {
      if (savingTasksThread != null && savingTasksThread.IsAlive)
      {
        lock (syncSavingTaskThread)
        {
          abortedSaving = true;
          savingTasksThread.Abort();
        }

        savingTasksThread.Join();
      }
    }

    /// <summary>
    /// Every 20 seconds, saves each running task and each running agent task, checking
    /// abortedSaving before every single save. Afterwards, if managed memory after a forced
    /// collection is above 500 MB (524,288,000 bytes), it runs a full collect, waits for finalizers
    /// and collects again, logging the size before and after.
    /// </summary>
    private void SavingTasksThreadRun()
    {
      try
      {
        while (true)
        {
          Thread.Sleep(sleepInterval);
          lock (runningTasks)
          {
            foreach (ITask task in runningTasks)
            {
              lock (syncSavingTaskThread)
              {
                if (abortedSaving)
                  return;

                SaveTaskState(task);
              }
            }
          }
          lock (agentTasks)
          {
            foreach (ITask task in agentTasks)
            {
              if (TaskStates.IsRunning(task.TaskState))
              {
                lock (syncSavingTaskThread)
                {
                  if (abortedSaving)
                    return;

                  SaveTaskState(task);
                }
              }
            }
          }


          if (GC.GetTotalMemory(true) > 500L * 1024L * 1024L)
          {
            if (logTraceListener != null)
              logTraceListener.WriteLine(String.Format("Started GC collect (tasks thread) - managed memory {0:#,#}", GC.GetTotalMemory(true)));

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (logTraceListener != null)
              logTraceListener.WriteLine(String.Format("End GC collect (tasks thread) - managed memory {0:#,#}", GC.GetTotalMemory(true)));
          }
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception e)
      {
        Model.Model.MainModel.OnProcessException(e);
      }
    }


    /// <summary>
    /// The order matters. The saving thread is stopped so it cannot write during the final save,
    /// then the save runs. DB access is shut off so later state changes write nothing, and tasks
    /// are unhooked so stopping them no longer moves them between lists. Only then are they stopped
    /// without saving and disposed.
    /// </summary>
    public void ActiveCaseClosing(Case _case)
    {
      StopSavingTasksThread();

      Save(_case);

      lock (syncDBAccess)
      {
        enableDBAccess = false;
      }
      UnhookAll();

      StopAll(false);
      ClearAll();
    }

    /// <summary>
    /// True if any agent task in exactly tsRunning has a source starting with the node's URL, a
    /// plain prefix comparison.
    /// </summary>
    public bool RunningTaskCheck(LanneTra.NodesLogic.INode node)
    {
      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          if (task.TaskState == TaskState.tsRunning && task.Info.Source.StartsWith(node.URL))
           return true;
        }
        return false;
      }
    }


    public bool HasRunningSerializableTasks()
    {
      lock (agentTasks)
      {
        foreach (var task in agentTasks)
          if (task.IsSerializable && TaskStates.IsRunning(task.TaskState))
            return true;
        return false;
      }
    }

    /// <summary>
    /// Passes the provider to every agent task; non-agent tasks are not updated.
    /// </summary>
    public void UpdateProvider(IDataProvider provider)
    {
      foreach (ITask task in agentTasks)
      {
        task.UpdateProvider(provider);
      }
    }

    /// <summary>
    /// Checks if index linking task is running.     
    /// </summary>
    public bool CheckRunningIndexLinkingTask()
    {      
      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          IndexLinkingTask indexLinkingTask = task as IndexLinkingTask;
          if (indexLinkingTask != null && TaskStates.IsRunning(task.TaskState))
          {
            return true;
          }
        }
      }

      return false;
    }


    /// <summary>
    /// Checks if indexing is in progress with the specified task
    /// </summary>
    /// <param name="url">Document url</param>    
    /// <returns>true if indexing is in progress with the specified task</returns>
    public bool CheckIndexingIntersection(string url, ITask callingTask)
    {
      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          if (task == callingTask)
            continue;

          var bt = task as LanneTra.Tasks.Storage.IndexTask;
          if (bt!=null && TaskStates.IsRunning(task.TaskState) 
            && bt.CheckIntersection(url))
          {
            return true;
          }
        }
      }      
      return false;
    }


    /// <summary>
    /// Checks if index tasks are running.     
    /// </summary>
    public bool CheckRunningIndexTasks()
    {      
      lock (agentTasks)
      {
        foreach (ITask task in agentTasks)
        {
          var indexTask = task as LanneTra.Tasks.Storage.IndexTask;
          if (indexTask != null && TaskStates.IsRunning(task.TaskState))
          {
            return true;
          }
        }
      }

      return false;
    }


    /// <summary>
    /// Find tasks by id
    /// </summary>
    /// <param name="id">ID of task</param>
    /// <returns>Null if not found, else found task</returns>
    public ITask FindTaskByID(int id)
    {
      //Agent tasks
      foreach (ITask task in agentTasks)
      {
        BaseTask bt = task as BaseTask;
        if (bt != null && bt.Id == id)
          return task;
      }

      return null;
    }


    #endregion

    #region IDisposable Members

    ~TaskPool()
    {
      Dispose();
    }

    /// <summary>
    /// Stops everything without saving and then waits, for at most about 100 seconds, for running
    /// tasks to end. It is also reached from the finalizer when Dispose was never called.
    /// </summary>
    public void Dispose()
    {
      lock (this)
        StopAll(false);

      WaitTillAllStopped();
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Rank comparer

    /// <summary>
    /// Orders by rank descending, the inverse of UpdateRanks' numbering: ranks 0, 2, 1 sort to 2,
    /// 1, 0. The subtraction can overflow for ranks of opposite sign near the int limits, but
    /// UpdateRanks only ever assigns values from 0 up to the list count minus one.
    /// </summary>
    public class RankComparer : IComparer<ITask>
    {

      #region IComparer<ITask> Members

      public int Compare(ITask x, ITask y)
      {
        return y.Rank-x.Rank;
      }

      #endregion
    }

    /// <summary>
    /// A single shared instance is used by Load for both the queue sort and the suspended-list
    /// sort.
    /// </summary>
    static RankComparer rankComparer = new RankComparer();
	  #endregion
  }
}
