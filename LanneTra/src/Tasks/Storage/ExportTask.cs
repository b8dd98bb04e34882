/*
 * Runs one or more export jobs one after another as a session task, with progress reported through
 * an ExportHelper. Each ExportTaskParams describes one job: parallel URL and path lists, or
 * storage nodes, resolved to a root storage node. Start takes the job at taskIndex, restores its
 * root node from the saved URL if needed, and gives the helper a prepare delegate that creates the
 * ExportSession. When a session finishes without error and jobs remain, SessionObserver_Finished
 * advances taskIndex and starts the next job. ExportTaskSerializationInfo stores jobs as
 * compressed base64 binary so ExportTaskCreator can rebuild the task; helper events feed taskInfo
 * and OnException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.NativeWrappers;
using LanneTra.Sessions;
using LanneTra.Nodes.Storage;
using LanneTra.PluginContexts;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using LanneTra.Tasks.Helpers;

namespace LanneTra.Tasks.Storage
{
    public class ExportTask : SessionTask
    {
        /// <summary>
        /// Serializable option set; CreateStorageContainer turns it into named streams for the
        /// export processor.
        /// </summary>
        [Serializable]
        public class ExportOptions
        {
            public bool Recursive;
            public bool SaveAttachments;
            public bool SaveFoldersHierarchy;
            public bool MD5FileNames;
            public int LimitFileName;
            public int ExportAllMessages;
            public bool ExportSubFolders;
            public int BookMarkMessagesWithErrorsLimit;
            public byte[] Filters;
            public string XTagsPrefics = "";
            public string EMLXTags = "";

            public bool ToSeparateFiles;
            public List<string> SeparateFileNames;
            public bool LimitPstSize = false;

            /// <summary>
            /// Writes every option under a fixed key. eml_x_tags is added only when non-empty, and
            /// separate_filenames only when ToSeparateFiles is set.
            /// </summary>
            internal StorageContainer CreateStorageContainer()
            {
                StorageContainer storageContainer = new StorageContainer();
                storageContainer.AddStream("recursive", Recursive);
                storageContainer.AddStream("save_attachments", SaveAttachments);
                storageContainer.AddStream("x_tags_prefix", XTagsPrefics);
                storageContainer.AddStream("save_folder_hierarchy", SaveFoldersHierarchy);
                storageContainer.AddStream("md5_file_name", MD5FileNames);
                storageContainer.AddStream("limit_file_name", LimitFileName);
                storageContainer.AddStream("export_all_messages", ExportAllMessages);
                storageContainer.AddStream("export_subfolder", ExportSubFolders);
                storageContainer.AddStream("bookmark_messages_with_errors", BookMarkMessagesWithErrorsLimit);
                storageContainer.AddStream("limit_pst_size", LimitPstSize);
                // A null Filters is sent as a zero-length array, so the filters key is always
                // present.
                storageContainer.AddStream("filters", Filters == null ? new byte[0] : Filters);

                // EMLXTags starts as an empty string; it must not be set to null, or Length throws
                // here.
                if (EMLXTags.Length > 0)
                    storageContainer.AddStream("eml_x_tags", EMLXTags);

                storageContainer.AddStream("export_to_separate", ToSeparateFiles);
                // When ToSeparateFiles is set, SeparateFileNames must be non-null. The blob is an
                // int32 count followed by each name written with WriteWString.
                if (ToSeparateFiles)
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms))
                    {
                        bw.Write(SeparateFileNames.Count);
                        foreach (var name in SeparateFileNames)
                            UtilsLib.Utills.ParseHelper.WriteWString(bw, name);
                        // GetBuffer returns the stream's whole internal buffer, which can be
                        // longer than the data, so ms.Length limits the bytes stored.
                        storageContainer.AddStream("separate_filenames", ms.GetBuffer(), (int)ms.Length);
                    }
                }
                return storageContainer;
            }
        }

        /// <summary>
        /// Rebuilds a persisted export task by deserializing its stored value and using the private
        /// restoring constructor.
        /// </summary>
        internal class ExportTaskCreator : ITaskCreator
        {
            public ITask Create(dorlafen.Interfaces.CaseDB.Task taskData)
            {
                ExportTaskSerializationInfo ssInfo = dorlafen.Interfaces.Serializer<ExportTaskSerializationInfo>.Deserialize(taskData.Value);
                return new ExportTask(ssInfo);
            }
        }

        [Serializable]
        public class ExportTaskSerializationInfo : TaskSerializationInfo
        {
            public string PathToExport;
            public string TaskParams;
            public ExportOutputFormat OutputFormat;
            public ExportOptions Options;

            public ExportTaskSerializationInfo()
            { }

            /// <summary>
            /// Reverses the encoding made by the task constructor: base64 decode, decompress, read
            /// an int32 job count, then per job an int32 pair count and alternating URL and path
            /// strings. For example, one job with two pairs reads 1, 2, url0, path0, url1, path1.
            /// Each job is rebuilt through the URL constructor, which resolves root nodes and
            /// throws if none of a job's URLs has a live root.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public List<ExportTaskParams> TaskParamsList
            {
                get
                {
                    List<ExportTaskParams> list = new List<ExportTaskParams>();
                    using (System.IO.Stream stream = new System.IO.MemoryStream(UtilsLib.Utills.Compressor.Decompress(Convert.FromBase64String(TaskParams))))
                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
                    {
                        int c = br.ReadInt32();
                        for (int j = 0; j < c; j++)
                        {
                            List<string> urls = new List<string>();
                            List<string> paths = new List<string>();
                            int i = br.ReadInt32();
                            for (int n = 0; n < i; n++)
                            {
                                urls.Add(br.ReadString());
                                paths.Add(br.ReadString());
                            }
                            list.Add(new ExportTaskParams(paths, urls));
                        }
                    }
                    return list;
                }
            }

            /// <summary>
            /// TaskParams holds only each job's URLs and paths; root node, node lists, directExport
            /// and databaseUrls are not written into it.
            /// </summary>
            public ExportTaskSerializationInfo(ExportTask task)
                : base(task)
            {
                PathToExport = task.helper.PathToExport;
                using (System.IO.Stream stream = new System.IO.MemoryStream())
                using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(stream))
                {
                    bw.Write(task.tasks.Count);
                    foreach (var t in task.tasks)
                    {
                        bw.Write(t.urls.Count);
                        // Paths are indexed by the URL count, relying on the two lists having
                        // equal length as the job constructors require.
                        for (int i = 0; i < t.urls.Count; i++)
                        {
                            bw.Write(t.urls[i]);
                            bw.Write(t.paths[i]);
                        }
                    }
                    // Flushes so every written byte is in the memory stream before ToArray copies
                    // it.
                    bw.Flush();
                    TaskParams = Convert.ToBase64String(UtilsLib.Utills.Compressor.Compress(((System.IO.MemoryStream)stream).ToArray()));
                }
                OutputFormat = task.helper.OutputFormat;
                Options = task.helper.ExportOptions;
            }
        }

        /// <summary>
        /// Guards the helper field so OnError and OnStopped never read it while Dispose is clearing
        /// it.
        /// </summary>
        private object syncHelperDestroyed = new object();

        List<IDisposable> objectsToDispose = new List<IDisposable>();

        /// <summary>
        /// Restores taskInfo from storage and links it back to this task. A task that was not
        /// queued to run is put straight into its stopped state.
        /// </summary>
        private ExportTask(ExportTaskSerializationInfo info)
            : this(info.OutputFormat, info.TaskParamsList, info.Options, info.PathToExport)
        {
            taskInfo = info.Info;
            taskInfo.Task = this;
            if (info.Info.TaskState != TaskState.tsQueuedToRun)
                SetStoppedState(info);
        }

        /// <summary>
        /// One export job. urls and paths are parallel lists, with index i of each describing the
        /// same item.
        /// </summary>
        [Serializable]
        public class ExportTaskParams
        {
            public List<string> paths;
            public List<string> urls;
            /// <summary>
            /// Serialized form of rootStorageNode; Start uses it to find the root node again after
            /// restore.
            /// </summary>
            public string rootStorageNodeUrl;

            [System.Xml.Serialization.XmlIgnore]
            public StorageNode rootStorageNode;
            [System.Xml.Serialization.XmlIgnore]
            private List<StorageNode> nodesToExport;
            [System.Xml.Serialization.XmlIgnore]
            public bool directExport;

            public List<string> databaseUrls;

            public ExportTaskParams()
            {
            }
            public ExportTaskParams(List<string> paths, List<string> urls)
                : this(paths, urls, null)
            {
            }

            /// <summary>
            /// With an explicit root, the URLs are accepted without checks. Otherwise each URL's
            /// root is looked up: URLs with no root are removed from both lists in place, which
            /// mutates the caller's lists, and all remaining URLs must share the same root object.
            /// </summary>
            public ExportTaskParams(List<string> paths, List<string> urls, StorageNode root)
            {
                if (urls.Count != paths.Count)
                    throw new ArgumentException("URLs count is not equal to paths count");
                this.paths = paths;
                this.urls = urls;
                if (root != null)
                {
                    this.rootStorageNode = root;
                    rootStorageNodeUrl = root.URL;
                    return;
                }
                if (this.urls.Count == 0)
                    throw new ArgumentException("URLs collection must not be empty");
                StorageNode rootStorageNode = null;
                for (int i = 0; i < urls.Count; i++)
                {
                    StorageNode root2 = URLNavigator.GetRootStorageNode(urls[i]);
                    if (root2 == null)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("Root node not exists for \"{0}\"", urls[i]), Model.Model.MainModel.ResourceManager.GetMessage("Warning"));
                        urls.RemoveAt(i);
                        paths.RemoveAt(i);
                        // RemoveAt shifts the next item into index i, so i is stepped back to
                        // avoid skipping it. For example, with [a, b, c] and b rootless, the loop
                        // checks c next and ends with [a, c].
                        i--;
                        continue;
                    }
                    if (rootStorageNode == null)
                        rootStorageNode = root2;
                    else if (!ReferenceEquals(rootStorageNode, root2))
                        throw new ArgumentException("URLs in collection has different root nodes");
                }
                // Every URL was dropped, so no root is left to export from.
                if (rootStorageNode == null)
                    throw new ArgumentException("None of URLs has live root node");
                this.rootStorageNode = rootStorageNode;
                rootStorageNodeUrl = rootStorageNode.URL;
            }

            public ExportTaskParams(List<StorageNode> nodes, List<string> paths)
                : this(nodes, paths, false)
            { }

            /// <summary>
            /// In direct mode the first node becomes the root and the list is exported as given.
            /// Otherwise the nodes must share the first node's mount point, ProcessNodes chooses
            /// the root, and each node's URL is collected.
            /// </summary>
            public ExportTaskParams(List<StorageNode> nodes, List<string> paths, bool directExport)
            {
                this.directExport = directExport;
                if (nodes.Count != paths.Count)
                    throw new ArgumentException("Nodes count is not equal to paths count");
                this.paths = paths;
                if (nodes.Count == 0)
                    throw new ArgumentException("Nodes collection must not be empty");
                if (this.directExport)
                {
                    rootStorageNode = nodes[0];
                    this.nodesToExport = nodes;
                }
                else
                {
                    MountPointNode mpNode = nodes[0].MountPointNode;
                    if (mpNode == null)
                        throw new ArgumentException("Node to export has no MountPointNode");
                    ProcessNodes(mpNode, nodes);

                    rootStorageNodeUrl = rootStorageNode.URL;
                    urls = new List<string>();
                    foreach (StorageNode sn in nodes)
                    {
                        if (!ReferenceEquals(sn.MountPointNode, mpNode))
                            throw new ArgumentException("Nodes collection must have a same MountPointNode");
                        urls.Add(sn.URL);
                    }
                }


                // For each node, walks up its parents to the nearest NEMX database or mailbox node
                // and records that node's URL. Every node must have one; for example, three nodes
                // with one lacking such an ancestor give two URLs and the constructor throws.
                databaseUrls = new List<string>();
                foreach (StorageNode sn in nodes)
                {
                    for (INode p = sn; p != null; p = p.Parent)
                        if (p is Nodes.Storage.NEMX.NEMX_DatabaseNode || p is Nodes.Storage.NEMX.NEMX_MailboxNode)
                        {
                            databaseUrls.Add(p.URL);
                            break;
                        }
                }
                if (nodes.Count != databaseUrls.Count)
                    throw new ArgumentException("Nodes count is not equal to urls count");
            }

            /// <summary>
            /// Chooses the root by the first node's URL. If one '/'-separated segment is exactly
            /// Data_Triage, several nodes take their root from URLNavigator and keep the list for
            /// node export, while a single node is its own root. Otherwise the root is the mount
            /// point's first child.
            /// </summary>
            private void ProcessNodes(MountPointNode mpNode, List<StorageNode> nodes)
            {
                string[] parts = nodes[0].URL.Split('/');
                if (Array.IndexOf(parts, "Data_Triage") != -1)
                {
                    if (nodes.Count > 1)
                    {
                        rootStorageNode = URLNavigator.GetRootStorageNode(nodes[0].URL);
                        nodesToExport = nodes;
                    }
                    else
                        rootStorageNode = nodes[0];
                }
                else
                    rootStorageNode = (StorageNode)mpNode.Nodes[0];
            }

            /// <summary>
            /// Set only in direct mode or the multi-node Data_Triage case; it is not serialized, so
            /// restored jobs have it null.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public List<StorageNode> NodesToExport
            {
                get
                {
                    return nodesToExport;
                }
            }
        }

        /// <summary>
        /// Jobs run in order; taskIndex selects the current one and only SessionObserver_Finished
        /// advances it.
        /// </summary>
        List<ExportTaskParams> tasks;

        int taskIndex = 0;
        /// <summary>
        /// Fallback connection used when the root's mount point has no connection of its own.
        /// </summary>
        Connection startNodeConnection;
        /// <summary>
        /// When set, written to the trace after each job starts.
        /// </summary>
        public string log = null;

        ExportHelper helper;
        /// <summary>
        /// Single job with an explicit root; rootStorageNode must be non-null because its URL
        /// becomes the task source.
        /// </summary>
        public ExportTask(ExportOutputFormat outputFormat, List<string> paths, List<string> URLs, ExportOptions options, string pathToExport, StorageNode rootStorageNode)
        {
            helper = new ExportHelper(outputFormat, options, pathToExport);
            helper.Update += new UpdateProgressDelagate(helper_Update);
            helper.Error += new ErrorDelegate(helper_Error);

            tasks = new List<ExportTaskParams>();
            tasks.Add(new ExportTaskParams(paths, URLs, rootStorageNode));

            taskInfo.Name = ExportHelper.strName;
            this.taskState = TaskState.tsQueuedToRun;
            taskInfo.Destination = string.Format(helper.shortFormatString, pathToExport);
            taskInfo.Source = rootStorageNode.URL;
        }

        public ExportTask(Connection connection, ExportOutputFormat outputFormat, List<StorageNode> storages, List<string> paths, INode startNode, ExportOptions options, string pathToExport)
            : this(connection, outputFormat, storages, paths, startNode, options, pathToExport, false)
        { }

        /// <summary>
        /// Builds one job from storage nodes. If startNode is given, its disposal stops the task.
        /// </summary>
        public ExportTask(Connection connection, ExportOutputFormat outputFormat, List<StorageNode> storages, List<string> paths, INode startNode, ExportOptions options, string pathToExport, bool directExport)
        {
            helper = new ExportHelper(outputFormat, options, pathToExport);
            this.startNodeConnection = connection;
            helper.Update += new UpdateProgressDelagate(helper_Update);
            helper.Error += new ErrorDelegate(helper_Error);

            taskInfo.Name = ExportHelper.strName;
            this.taskState = TaskState.tsQueuedToRun;
            taskInfo.Destination = string.Format(helper.shortFormatString, pathToExport);
            if (startNode != null)
            {
                taskInfo.Source = startNode.URL;
                startNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(startNode_Disposed);
            }
            tasks = new List<ExportTaskParams>();
            tasks.Add(new ExportTaskParams(storages, paths, directExport));
        }



        /// <summary>
        /// Multi-job form used on restore. The source is left for Start to fill in from each job's
        /// root.
        /// </summary>
        public ExportTask(ExportOutputFormat outputFormat, List<ExportTaskParams> tasks, ExportOptions options, string pathToExport)
        {
            helper = new ExportHelper(outputFormat, options, pathToExport);
            helper.Update += new UpdateProgressDelagate(helper_Update);
            helper.Error += new ErrorDelegate(helper_Error);

            taskInfo.Name = ExportHelper.strName;
            this.taskState = TaskState.tsQueuedToRun;
            taskInfo.Destination = string.Format(helper.shortFormatString, pathToExport);
            this.tasks = tasks;
        }

        public ExportTask(ExportOutputFormat outputFormat, List<ExportTaskParams> tasks, ExportOptions options, string pathToExport, Connection connection)
            : this(outputFormat, tasks, options, pathToExport)
        {
            this.startNodeConnection = connection;
        }

        public override string TaskSerializationInfo
        {
            get
            {
                return dorlafen.Interfaces.Serializer<ExportTaskSerializationInfo>.Serialize(
                    new ExportTaskSerializationInfo(this));
            }
        }

        /// <summary>
        /// Export tasks always report themselves as agent tasks.
        /// </summary>
        public override bool IsAgentTask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Unsubscribes first so this handler does not stay attached to a disposed node, then stops
        /// the task.
        /// </summary>
        void startNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
        {
            node.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(startNode_Disposed);
            Stop();
        }

        void helper_Error(Exception ex)
        {
            OnException(ex);
        }

        void helper_Update(Dictionary<UpdateValue, string> changes)
        {
            BaseTaskHelper.ChangesToTaskInfo(changes, taskInfo);
        }

        /// <summary>
        /// A restored or not-yet-started task has no session, so resuming starts it instead.
        /// </summary>
        public override void Resume()
        {
            if (session == null)
            {
                Start();
                return;
            }
            base.Resume();
        }

        /// <summary>
        /// Runs under sync and only while session is null, so a second call during an active
        /// session does nothing.
        /// </summary>
        public override void Start()
        {
            try
            {
                lock (sync)
                    if (session == null)
                    {
                        var task = tasks[taskIndex];
                        // Restores a job's root after deserialization. The mount point found by
                        // URL must have the saved root URL as its first child, or the job fails.
                        if (task.rootStorageNode == null && !string.IsNullOrEmpty(task.rootStorageNodeUrl))
                        {
                            MountPointNode mpNode = NodeUtils.GetMountPointNodeByUrl(task.rootStorageNodeUrl) as MountPointNode;
                            if (mpNode == null)
                                throw new Exception(string.Format("Could not find evidence node to restore root storage from \"{0}\"", task.rootStorageNodeUrl));
                            if (mpNode.Nodes[0].URL != task.rootStorageNodeUrl)
                                throw new Exception(string.Format("Could not find root storage from \"{0}\"", task.rootStorageNodeUrl));
                            task.rootStorageNode = (StorageNode)mpNode.Nodes[0];
                        }
                        if (task.rootStorageNode == null)
                            throw new Exception("Could not restore root storage to export");
                        // Called by the helper to create the session. It subscribes to mount point
                        // disposal so the task stops if the evidence goes away, prefers the mount
                        // point's connection over startNodeConnection, and hooks this task to the
                        // new session.
                        ExportHelper.PrepareToStartDelegate prepare = delegate(out ExportSession exportSession)
                        {
                            MountPointNode mpNode = task.rootStorageNode.MountPointNode;
                            if (mpNode != null)
                                mpNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(startNode_Disposed);
                            Connection connection = mpNode.Connection;
                            if (connection == null)
                            {
                                connection = startNodeConnection;
                            }
                            exportSession = new ExportSession(connection, mpNode.UserContext);
                            HookToSession(exportSession);
                            OnUpdate(TaskState.tsQueuedToRun);
                        };
                        taskInfo.Source = task.rootStorageNode.URL;
                        // Chooses how to export. Direct jobs export their node list. A single URL
                        // equal to the root exports the root node alone. Several URLs with a known
                        // node list export those nodes. Otherwise the helper exports by URL
                        // relative to the root.
                        if (task.directExport)
                        {
                            String pathToExport = null;
                            // SeparateFileNames is indexed by taskIndex, so it needs one name per
                            // job. For example, the second job uses the second name combined with
                            // PathToExport.
                            if (helper.ExportOptions.ToSeparateFiles)
                                pathToExport = dorlafen.Framework.File.NameChecker.PathCombine(helper.PathToExport, helper.ExportOptions.SeparateFileNames[taskIndex]);
                            helper.Start(prepare,
                                task.NodesToExport, task.paths, task.databaseUrls, pathToExport);
                        }
                        else if (task.urls.Count == 1 && task.rootStorageNode.URL == task.urls[0])
                        {
                            helper.Start(prepare,
                                new List<StorageNode>(new StorageNode[] { task.rootStorageNode }), task.paths, task.databaseUrls, null);
                        }
                        else if (task.urls.Count > 1 && task.NodesToExport != null)
                        {
                            helper.Start(prepare, task.NodesToExport, task.paths, task.databaseUrls, null);
                        }
                        else
                        {
                            String pathToExport = null;
                            if (helper.ExportOptions.ToSeparateFiles)
                                pathToExport = dorlafen.Framework.File.NameChecker.PathCombine(helper.PathToExport, helper.ExportOptions.SeparateFileNames[taskIndex]);
                            helper.Start(prepare,
                                task.urls, task.paths,
                                task.rootStorageNode, pathToExport);
                        }
                        if (log != null)
                            System.Diagnostics.Trace.WriteLine(log, ExportHelper.strCategoryExport);
                    }
            }
            catch (Exception ex)
            {
                // Failures while starting are reported through OnException rather than thrown to
                // the caller.
                OnException(ex);
            }
        }

        protected override void ProcessProgress(byte[] data)
        {
            helper.OnProgress(data);
        }

        /// <summary>
        /// Non-empty error data is decoded by the helper; empty or null data falls back to the base
        /// handling.
        /// </summary>
        protected override void SessionObserver_FinishedWithError(byte[] data)
        {
            if (data != null && data.Length > 0)
                helper.OnFinishedWithError(data);
            else
                base.SessionObserver_FinishedWithError(data);
        }

        protected override void SessionObserver_Started()
        {
            System.Diagnostics.Trace.WriteLine("Export task started", ExportHelper.strCategoryExport);
            base.SessionObserver_Started();
        }

        /// <summary>
        /// Detaches the disposal handler from the finished job's mount point. If jobs remain and
        /// this one did not fail, processed counts are carried forward and the next job starts;
        /// otherwise the whole task finishes. For example, with three jobs, job 0 finishing
        /// normally moves to job 1, while an error in job 0 ends the task.
        /// </summary>
        protected override void SessionObserver_Finished(SessionFinishState state, byte[] data)
        {
            if (tasks[taskIndex].rootStorageNode != null && tasks[taskIndex].rootStorageNode.MountPointNode != null)
                tasks[taskIndex].rootStorageNode.MountPointNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(startNode_Disposed);
            if (taskIndex < tasks.Count - 1 && state != SessionFinishState.sfsError)
            {
                helper.PrevTasksCount += helper.LastCount;
                taskIndex++;
                // Cleared before Start, because Start only creates a session while session is
                // null.
                session = null;
                UnhookFromSession();
                Start();
            }
            else
                base.SessionObserver_Finished(state, data);
        }

        /// <summary>
        /// Reads the processed count under the lock. If the helper was already disposed, it returns
        /// without calling base.OnError.
        /// </summary>
        protected override void OnError(string message)
        {
            long processed = 0;

            lock (syncHelperDestroyed)
            {
                if (helper == null)
                    return;
                processed = helper.TotalCount;

            }

            taskInfo.Progress = string.Format(ExportHelper.strMessagesProcessed, UtilsLib.Utills.NumberWithSeparator.Convert(processed));
            System.Diagnostics.Trace.WriteLine(string.Format("Export task finished with error \"{0}\" - {1}", message, taskInfo.Progress), ExportHelper.strCategoryExport);
            base.OnError(message);
        }
        /// <summary>
        /// Same count reading as OnError. After Dispose it returns without raising the stopped
        /// state.
        /// </summary>
        protected override void OnStopped()
        {
            long processed = 0;

            lock (syncHelperDestroyed)
            {
                if (helper == null)
                    return;
                processed = helper.TotalCount;
            }

            taskInfo.Progress = string.Format(ExportHelper.strMessagesProcessed, UtilsLib.Utills.NumberWithSeparator.Convert(processed));
            System.Diagnostics.Trace.WriteLine("Export task stopped - " + taskInfo.Progress, ExportHelper.strCategoryExport);
            OnStateChanged(TaskState.tsStopped);
        }

        /// <summary>
        /// Uses helper without the lock, so it must run before Dispose clears it.
        /// </summary>
        protected override void OnFinished()
        {
            taskInfo.Progress = string.Format(ExportHelper.strMessagesProcessed, UtilsLib.Utills.NumberWithSeparator.Convert(helper.TotalCount));
            System.Diagnostics.Trace.WriteLine("Export task finished - " + taskInfo.Progress, ExportHelper.strCategoryExport);
            OnStateChanged(TaskState.tsFinished);
        }

        /// <summary>
        /// The status data starts with an int64 that is skipped, then an int32 status that selects
        /// a resource message; status 2 looks up "ExportTask.StatusText.2".
        /// </summary>
        protected override void OnFinishedWithStatus(byte[] data)
        {
            int status;
            using (System.IO.Stream stream = new System.IO.MemoryStream(data))
            using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
            {
                br.ReadInt64();
                status = br.ReadInt32();
            }
            string strStatus = Model.Model.MainModel.ResourceManager.GetMessage(string.Format("ExportTask.StatusText.{0}", status));
            string strProcessed = string.Format(ExportHelper.strMessagesProcessed, UtilsLib.Utills.NumberWithSeparator.Convert(helper.TotalCount));
            taskInfo.Progress = string.Format("{0}. {1}.", strStatus, strProcessed);
            System.Diagnostics.Trace.WriteLine("Export task finished - " + taskInfo.Progress, ExportHelper.strCategoryExport);
            OnStateChanged(TaskState.tsFinished);

        }

        /// <summary>
        /// Under sync, disposes the base, then detaches and releases the helper under
        /// syncHelperDestroyed so later OnError or OnStopped calls see null and return.
        /// </summary>
        public override void Dispose()
        {
            lock (sync)
            {
                base.Dispose();
                lock (syncHelperDestroyed)
                {
                    if (helper != null)
                    {
                        helper.Update -= new UpdateProgressDelagate(helper_Update);
                        helper.Error -= new ErrorDelegate(helper_Error);
                        helper.Dispose();
                        helper = null;
                    }
                }
                URLNavigator.ClearObjectsToDispose(objectsToDispose);
            }
        }

        /// <summary>
        /// Exposes the helper's format string; it fails once Dispose has cleared the helper.
        /// </summary>
        public string StrFormat
        {
            get
            {
                return helper.strFormat;
            }
        }
    }
}
