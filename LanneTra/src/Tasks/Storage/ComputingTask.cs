/*
 * Runs a background walk over a storage subtree that reads every counter container and publishes
 * its counters, reporting progress as a task. Start opens a separate storage for the start node,
 * builds a fresh node over it and hands that node to a worker thread, which descends recursively.
 * Pause and Resume gate the walk through a manual-reset event, and Stop sets an abort flag that
 * the walk checks between nodes. State, progress and the flag are shared under syncTask. Node read
 * errors are handed back through their own lock and rethrown by the walk.
 */
using System;
using System.Collections.Generic;
using System.Text;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using System.Threading;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.CounterLogic;
using LanneTra.Model;
using LanneTra.Utils;
using UtilsLib.Utills;

namespace LanneTra.Tasks.Storage
{
    /// <summary>
    /// Force file system computing task
    /// </summary>
    public class ComputingTask : BaseTask
    {
        [Serializable]
        public class CountingTaskSerializationInfo : TaskSerializationInfo
        {
            public string startingNodeURL;

            public CountingTaskSerializationInfo() : base() { }

            public CountingTaskSerializationInfo(ComputingTask task)
                : base(task)
            {
                // Prefers the live node's URL; a task rebuilt from serialization has no node yet
                // and reuses its stored URL.
                startingNodeURL = task.startNode == null ? task.startNodeURL : task.startNode.URL;
            }
        }

        /// <summary>
        /// <see cref="CountingTaskSerializationInfo"/>
        /// </summary>
        public class CountingTaskCreator : ITaskCreator
        {
            /// <summary>
            /// ITaskCreator.Create
            /// </summary>
            /// <param name="taskData"></param>
            /// <returns></returns>
            public ITask Create(dorlafen.Interfaces.CaseDB.Task taskData)
            {
                // The internal constructor leaves startNode null, so the worker opens the node
                // from the URL when the task runs.
                CountingTaskSerializationInfo info = dorlafen.Interfaces.Serializer<CountingTaskSerializationInfo>.Deserialize(taskData.Value);
                return new ComputingTask(info);
            }
        }

        private StorageNode startNode;
        private string startNodeURL;
        private Thread forceComputeThread;
        /// <summary>
        /// Starts signalled so the walk runs freely; Pause resets it and the worker blocks at its
        /// next WaitOne.
        /// </summary>
        private ManualResetEvent pauseEvent = new ManualResetEvent(true);
        /// <summary>
        /// Guards readException, which node_Error writes and RecursiveRead checks after each folder
        /// read.
        /// </summary>
        private object sycError = new object();
        private object sycCurrentNodeRead = new object();
        private Exception readException;
        private INode currentNode;
        /// <summary>
        /// Set under syncTask by StopForceCompute; the worker polls it between nodes.
        /// </summary>
        private bool abortCalculating;

        /// <summary>
        /// strCurrentFolder is a format string that takes the child name and a percentage.
        /// </summary>
        private static string strName = Model.Model.MainModel.ResourceManager.GetMessage("ComputingTask.Name");
        private static string strCurrentFolder = Model.Model.MainModel.ResourceManager.GetMessage("ComputingTask.CurrentFolder");

        internal ComputingTask(CountingTaskSerializationInfo info) : base(info)
        {
            this.taskInfo = info.Info;
            SetFinishedState(info);
            // Only the URL is kept; ForceComputeThreadRun opens the node from it and disposes it
            // at the end of the run.
            this.startNodeURL = info.startingNodeURL;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_startNode">force file system computing node</param>
        public ComputingTask(StorageNode _startNode)
        {
            startNode = _startNode;

            taskState = TaskState.tsReady;

            taskInfo.Name = strName;
            taskInfo.Source = startNode.URL;
        }


        #region ITask Members

        /// <summary>
        /// Gets task serialization info
        /// </summary>
        public override string TaskSerializationInfo
        {
            get { return dorlafen.Interfaces.Serializer<CountingTaskSerializationInfo>.Serialize(new CountingTaskSerializationInfo(this)); }
        }

        /// <summary>
        /// Gets icon 
        /// </summary>
        public override string IconName
        {
            get { return "counting"; }
        }

        /// <summary>
        /// Gets if task is agent task
        /// </summary>
        public override bool IsAgentTask
        {
            get { return false; }
        }

        /// <summary>
        /// sessionm id
        /// </summary>
        public override string SessionId
        {
            get { return ""; }
        }

        /// <summary>
        /// ITask.Start
        /// </summary>
        public override void Start()
        {
            StartForceCompute();
        }

        /// <summary>
        /// ITask.Stop
        /// </summary>
        public override void Stop()
        {
            StopForceCompute();
        }

        public override void Pause()
        {
            // The worker finishes any node it is already reading and then blocks at its next wait.
            pauseEvent.Reset();
            lock (syncTask)
            {
                taskState = TaskState.tsPaused;
            }

            OnUpdate();
        }

        public override void Resume()
        {
            base.Resume();
            pauseEvent.Set();

            lock (syncTask)
            {
                taskState = TaskState.tsRunning;
            }
            OnUpdate();
        }


        /// <summary>
        /// IDisposable
        /// </summary>
        public override void Dispose()
        {
            // Only flags the walk to stop; it does not wait for the worker thread to exit.
            this.Stop();
        }

        #endregion

        private void StartForceCompute()
        {
            // Any walk still running is flagged to abort and joined before the new thread starts.
            StopForceCompute();
            if (forceComputeThread != null && forceComputeThread.IsAlive)
            {
                forceComputeThread.Join();
            }

            lock (syncTask)
            {
                taskState = TaskState.tsReady;

                // Cleared after the old thread has ended so the new walk does not inherit the stop
                // request.
                abortCalculating = false;
            }

            forceComputeThread = new Thread(this.ForceComputeThreadRun);
            forceComputeThread.Start();
        }

        private void StopForceCompute()
        {
            // Only a live thread is flagged; stopping an idle task leaves its state and progress
            // untouched.
            if (forceComputeThread != null && forceComputeThread.IsAlive)
            {
                lock (syncTask)
                {
                    abortCalculating = true;
                    taskState = TaskState.tsStopped;
                    this.taskInfo.Progress = "";
                }
            }
            // Always signalled so a paused worker wakes, sees the flag and returns instead of
            // waiting forever.
            pauseEvent.Set();
        }

        private void ForceComputeThreadRun()
        {
            lock (sycError)
            {
                readException = null;
            }

            bool needUpdate = true;
            StorageNode streamFactory = null;
            List<IDisposable> urlObjectsToDispose = null;
            StorageWrapper storage = null;

            bool isNetNode = false;

            try
            {
                // A restored task has no node, so it is opened by URL here and marked for disposal
                // in finally.
                if (startNode == null)
                {
                    List<IDisposable> openedObjects = new List<IDisposable>();
                    startNode = NodeUtils.OpenNodeByURL(startNodeURL, openedObjects, true) as StorageNode;
                    isNetNode = true;
                }

                // A start node nested in another storage node is reopened by URL, which also
                // yields helper objects to release later. A top-level node clones its storage.
                // Either way, the walk uses its own storage.
                if (startNode.Parent != null && startNode.Parent is StorageNode)
                {
                    storage = URLNavigator.OpenStorageByURL(startNode.URL, out urlObjectsToDispose);

                    lock (syncTask)
                    {
                        // A stop requested while the storage was opening ends the run here;
                        // finally still releases what was opened.
                        if (abortCalculating)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    storage = startNode.Storage.Clone();
                }

                streamFactory = Model.Model.MainModel.StorageNodeFactory.CreateNode(storage.StorageType, startNode.Parent, storage);
                // The storage now belongs to the new node, so finally disposes the node and not
                // the storage separately.
                storage = null;

                if (startNode.SourceStreamName != null)
                {
                    streamFactory.SetAsStreamResult(startNode.SourceStreamName);
                }

                streamFactory.InjectionInit(Model.Model.MainModel.ConnectionManager.LocalConnection, startNode.URL);

                streamFactory.PluginId = startNode.PluginId;

                lock (syncTask)
                {
                    taskState = TaskState.tsRunning;
                }

                OnUpdate();

                // Only counter containers are walked; any other node finishes at once with "Done"
                // as progress.
                var cc = streamFactory as ICounterContainer;
                if (cc != null)
                {
                    RecursiveRead(cc);
                }
            }
            catch (ThreadAbortException)
            {
                // needUpdate false skips the finished branch, so the stopped or error state set
                // here stays.
                needUpdate = false;
                lock (syncTask)
                {
                    taskState = TaskState.tsStopped;
                    this.taskInfo.Progress = "";
                }
            }
            catch (Exception ex)
            {
                needUpdate = false;
                lock (syncTask)
                {
                    taskState = TaskState.tsError;
                    this.taskInfo.Progress = ex.Message;

                    // A tracing failure is swallowed so it cannot escape the catch block.
                    try
                    {
                        System.Diagnostics.Trace.WriteLine(
                            new Exception("Error while executing task", ex),
                            Model.Model.MainModel.ResourceManager.GetHeader("TaskListControl.Title"));
                    }
                    catch (Exception)
                    { }
                }
            }
            finally
            {
                try
                {
                    // A stopped run keeps the tsStopped state set by StopForceCompute.
                    if (!abortCalculating)
                    {
                        if (needUpdate)
                        {
                            lock (syncTask)
                            {
                                taskState = TaskState.tsFinished;

                                var str = streamFactory as ICounterContainer;
                                if (str != null)
                                {
                                    // For example, 1200 messages in subfolders plus 34 in the
                                    // start folder give 1234, formatted by NumberWithSeparator
                                    // into ProcessedString.
                                    taskInfo.Progress =
                                        string.Format(str.ProcessedString,
                                            NumberWithSeparator.Convert(
                                                str.SubFoldersMessageCount + str.MessageCount));
                                }
                                else
                                {
                                    taskInfo.Progress = "Done";
                                }
                            }

                            if (!startNode.IsDisposed)
                            {
                                startNode.OnUpdate();
                            }
                        }
                    }

                    this.OnUpdate();
                }
                finally
                {
                    // Raised whatever the outcome, before the run's own objects are released.
                    OnStateChanged();

                    if (streamFactory != null)
                    {
                        streamFactory.Dispose();
                        streamFactory = null;
                    }

                    if (storage != null)
                    {
                        storage.Dispose();
                        storage = null;
                    }

                    if (urlObjectsToDispose != null)
                    {
                        URLNavigator.ClearObjectsToDispose(urlObjectsToDispose);
                        urlObjectsToDispose = null;
                    }

                    // Only a node this run opened from its URL is disposed. Clearing it makes the
                    // next Start reopen it from startNodeURL.
                    if (isNetNode)
                    {
                        startNode.Dispose();
                        startNode = null;
                    }
                }
            }
        }

        private void RecursiveRead(ICounterContainer node)
        {
            pauseEvent.WaitOne();

            if (node.IsDisposed)
            {
                return;
            }

            lock (syncTask)
            {
                if (abortCalculating)
                {
                    return;
                }
            }

            // Folders are cleared at the end only if this call loaded them; containers already
            // expanded keep their children.
            bool needClose = true;
            try
            {
                try
                {
                    lock (sycCurrentNodeRead)
                    {
                        currentNode = node;
                    }

                    // Attached only while ReadFolders runs, so errors are recorded for the check
                    // below.
                    node.Error += new INodeErrorDelegate(node_Error);
                    if (!node.FoldersReaded)
                    {
                        node.ReadFolders();
                    }
                    else
                    {
                        needClose = false;
                    }
                }
                finally
                {
                    node.Error -= new INodeErrorDelegate(node_Error);

                    lock (sycCurrentNodeRead)
                    {
                        currentNode = null;
                    }
                }

                // Rethrowing ends the whole walk; ForceComputeThreadRun's catch sets tsError with
                // the message.
                lock (sycError)
                {
                    if (readException != null)
                    {
                        throw readException;
                    }
                }

                // necessary to refresh file system structure
                var cc = node as ICounterContainer;
                if (cc != null)
                {
                    Model.Model.MainModel.OnUpdateCounters(cc);
                }

                // The percentage covers this level only: the third of 8 children (n = 2) shows 2 *
                // 100 / 8 = 25.
                for (int n = 0; n < node.Nodes.Count; n++)
                {
                    INode child = node.Nodes[n];

                    pauseEvent.WaitOne();

                    lock (syncTask)
                    {
                        taskInfo.Progress = String.Format(
                            strCurrentFolder,
                            child.Name,
                            (int)((n * 100.0) / node.Nodes.Count));
                    }

                    if (child is ICounterContainer)
                    {
                        RecursiveRead((ICounterContainer)child);

                        // Rechecked after each child so a stop skips the rest of this level.
                        lock (syncTask)
                        {
                            if (abortCalculating)
                            {
                                return;
                            }
                        }
                    }
                }

                node.ReadMessageCount();

                // necessary to refresh file system structure
                {
                    ICounterContainer ccn = node;
                    if (cc != null)
                    {
                        Model.Model.MainModel.OnUpdateCounters(ccn);
                    }
                }
            }
            finally
            {
                if (needClose)
                {
                    // The cast requires every walked container to derive from BaseContainerNode;
                    // any other type throws InvalidCastException here.
                    node.Clear();

                    var snodex = (BaseContainerNode)node;
                    snodex.OnUpdate(true);
                }
            }
        }

        /// <summary>
        /// Keeps only the most recent error; RecursiveRead rethrows it once ReadFolders returns.
        /// </summary>
        private void node_Error(INode node, Exception ex)
        {
            lock (sycError)
            {
                readException = ex;
            }
        }
    }
}
