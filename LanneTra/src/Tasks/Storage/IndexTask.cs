/*
 * Runs one indexing task: it works out which storage roots and sources to index, packs them with
 * the options into a binary start buffer, and hands it to an IndexSession. The session streams
 * back binary progress records, which ProcessProgress parses into folder, checkpoint and file rows
 * in the case's data provider while counting items for the progress text. A task is built either
 * from a node, with its sources filled through Sources before starting, or from a serialized
 * IndexTaskSerInfo, whose saved root URLs are navigated again before restart. Start hands the
 * preparation to a background thread, and Stop, Dispose and OnStopped abort that thread and
 * release its navigation wait. When the session stops or finishes, Competed reports the last MD5
 * id seen before the run and refreshes the affected nodes on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Diagnostics;

using NodesLogic = LanneTra.NodesLogic;
using StorageNode = LanneTra.NodesLogic.StorageNode;
using MountPointNode = LanneTra.Nodes.Storage.MountPointNode;

using UtilsLib.Utills;
using P2CTypes;
using Model = LanneTra.Model.Model;
using Main = LanneTra.Model.Model;
using System.Text;
using LanneTra.Sessions;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Tasks.Helpers;

namespace LanneTra.Tasks.Storage
{
    /// <summary>
    /// Holds per-run parse state in fields: currentFolderId, currentURL, folderIdMap and counter
    /// are changed by ProcessProgress as records arrive, and they carry over from one data buffer
    /// to the next.
    /// </summary>
    public class IndexTask : SessionTask
    {
        #region resources
        /// <summary>
        /// These strings are read once, when the type is first used, so the main model and its
        /// resource manager must exist before any IndexTask is touched.
        /// </summary>
        private static string strName = Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.Name");
        private static string strItemsIndexed = Main.MainModel.ResourceManager.GetMessage("IndexTask.ItemsIndexed");
        private static string strPreparing = Main.MainModel.ResourceManager.GetMessage("IndexTask.Preparing");
        private static string strIntersectionMessage = Main.MainModel.ResourceManager.GetMessage("IndexingFailedCauseIntersectionWithRunningTask");
        private static string strCouldNotRestart = Main.MainModel.ResourceManager.GetMessage("IndexTask.CouldNotRestart");
        private static string strSourceEmpty = Main.MainModel.ResourceManager.GetMessage("IndexTask.SourceEmpty");
        private static string strEnumeratingStorage = Main.MainModel.ResourceManager.GetMessage("IndexTask.EnumeratingStorage");
        private static string strProcessingStorage = Main.MainModel.ResourceManager.GetMessage("IndexTask.ProcessingStorage");
        private static string strCalculatingHashes = Main.MainModel.ResourceManager.GetMessage("IndexTask.CalculatingHashes");
        private static string strIndexingCategory = Main.MainModel.ResourceManager.GetHeader("Indexing");
        #endregion

        /// <summary>
        /// Thrown inside parsing when the task is no longer running or no case is open;
        /// ProcessProgress catches it and drops the rest of the buffer without reporting an error.
        /// </summary>
        public class TaskStoppedException : System.Exception { }
        /// <summary>
        /// Signature used to run Inv_Competed through BeginInvoke, so node refresh happens off the
        /// thread that ends the session.
        /// </summary>
        private delegate void CompetedDelegate(List<StorageNode> toUpdate);
        /// <summary>
        /// Rebuilds a persisted task by deserializing its stored value into IndexTaskSerInfo and
        /// passing it to the restoring constructor.
        /// </summary>
        public class IndexTaskCreator : ITaskCreator
        {
            public ITask Create(Task taskData)
            {
                IndexTaskSerInfo taskInfo = dorlafen.Interfaces.Serializer<IndexTaskSerInfo>.Deserialize(taskData.Value);
                IndexTask task = new IndexTask(taskInfo);
                return task as ITask;
            }
        }

        /// <summary>
        /// Working record for one source while the start data is built: the source node, the mount
        /// point found above it, the root storage chosen for it and that root's position in the
        /// root list.
        /// </summary>
        public class SourceItem
        {
            public StorageNode StorageNode;
            public MountPointNode MountPointNode;
            public StorageNode RootStorageNode;
            public int RootStorageNumber;
        }

        /// <summary>
        /// Each record in a progress buffer starts with one of these as a byte, numbered 0 to 7 in
        /// declaration order. ProcessProgress tests the range
        /// smEnumerationStarted..smEnumerationContinue, so those five must stay next to each other
        /// and in this order.
        /// </summary>
        public enum SendMarker
        {
            smIndexResouceData,
            smEnumerationStarted,
            smIndexCheckpoint,
            smProgressURL,
            smCalculatingHashes,
            smEnumerationContinue,
            smStartedNewRootStorage,
            smAdditionalProgress
        }

        /// <summary>
        /// Byte values 0 to 4 that arrive after an smAdditionalProgress marker; each picks a format
        /// string from progressMarkerStrMap, and any other value fails the lookup and is only
        /// logged.
        /// </summary>
        public enum ProgressMarker
        {
            pmNormal,
            pmSearchDeleted,
            pmRecoverStructure,
            pmBuildingTrash,
            pmSearchUnallocated
        }

        /// <summary>
        /// Maps each progress phase to a format string that takes the current URL as {0} and a
        /// percentage as {1}.
        /// </summary>
        static Dictionary<ProgressMarker, string> progressMarkerStrMap;

        static IndexTask()
        {
            progressMarkerStrMap = new Dictionary<ProgressMarker, string>();
            progressMarkerStrMap.Add(ProgressMarker.pmNormal, Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.pmNormal"));
            progressMarkerStrMap.Add(ProgressMarker.pmBuildingTrash, Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.pmBuildingTrash"));
            progressMarkerStrMap.Add(ProgressMarker.pmRecoverStructure, Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.pmRecoverStructure"));
            progressMarkerStrMap.Add(ProgressMarker.pmSearchDeleted, Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.pmSearchDeleted"));
            progressMarkerStrMap.Add(ProgressMarker.pmSearchUnallocated, Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.pmSearchUnallocated"));
        }

        /// <summary>
        /// Builds a fresh task for a node; its sources list starts empty and must be filled through
        /// Sources before StartingThread runs, or start fails with the source-empty message.
        /// </summary>
        public IndexTask(NodesLogic.INode node,
                         IndexingOptions indexingOptions) : base(Main.MainModel.Config.EnableTaskQueue)
        {
            url = node.URL;
            taskInfo.Name = strName;
            taskInfo.Source = node.URL;
            baseNode = node;
            this.indexingOptions = indexingOptions;

            // State is set under syncTask, the same lock TaskSerializationInfo and
            // baseNode_Disposed use when they read it.
            lock (syncTask)
            {
                taskState = TaskState.tsReady;
            }
            // If the base node goes away while the task has not started yet, baseNode_Disposed
            // removes the task from the pool.
            baseNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(baseNode_Disposed);

            InitLogTrace();

            // Starts the ten-second throttle used by OnUpdate, so the first hashes-database notice
            // comes at least ten seconds after construction.
            lastIndexUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Restores a saved task: baseNode stays null, so StartingThread takes the RestoreRootNodes
        /// path using the saved root URLs and source infos.
        /// </summary>
        public IndexTask(IndexTaskSerInfo indexTaskSerInfo) : base(indexTaskSerInfo, Main.MainModel.Config.EnableTaskQueue)
        {
            taskInfo.Name = strName;
            taskInfo.Source = indexTaskSerInfo.BaseNodeURL;
            url = indexTaskSerInfo.BaseNodeURL;
            this.indexTaskSerInfo = indexTaskSerInfo;

            lock (syncTask)
            {
                DeserializeState(indexTaskSerInfo);
            }

            // The saved count is kept, so a restarted task keeps counting from where it stopped
            // instead of from zero.
            counter = indexTaskSerInfo.Counter;
            indexingOptions = indexTaskSerInfo.IndexingOptions;

            InitLogTrace();

            lastIndexUpdateTime = DateTime.Now;

            taskInfo.Progress = String.Format(strItemsIndexed, NumberWithSeparator.Convert(counter));
        }

        #region helpers
        /// <summary>
        /// Picks the first TextWriterTraceListener among the registered trace listeners; if there
        /// is none, logIndexing stays null and the full-logging lines in ProcessProgress are
        /// skipped.
        /// </summary>
        private void InitLogTrace()
        {
            foreach (TraceListener l in Trace.Listeners)
            {
                logIndexing = l as TextWriterTraceListener;
                if (logIndexing != null)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Parses one progress buffer from the session as a sequence of marker-tagged records until
        /// the stream ends. File records become provider index rows, and enumeration records open
        /// folders, switch the current folder or close it with a checkpoint. Any other exception
        /// stops the task asynchronously, but only while it is still running.
        /// </summary>
        protected override void ProcessProgress(byte[] data)
        {
            try
            {
                IDataProvider currentProvider = null;

                // The provider is taken fresh from the active case on every buffer; with no case
                // or no provider the whole buffer is skipped through TaskStoppedException.
                Model.Model.MainModel.ActiveCaseInterlockedAccess(_case => {
                    if (_case == null || _case.Provider == null)
                    {
                        throw new TaskStoppedException();
                    }
                    provider = _case.Provider;
                    currentProvider = provider;
                });

                // parse sorting data
                using (MemoryStream ms = new MemoryStream(data))
                using (BinaryReader reader = new BinaryReader(ms, Encoding.ASCII))
                    while (reader.PeekChar() != -1)
                    {
                        // An unknown byte still casts to SendMarker and is caught by the final
                        // else branch, which dumps the buffer and throws.
                        SendMarker explanationMarker = (SendMarker)reader.ReadByte();
                        // Layout of a file record: name, storage type, URL and path strings, size,
                        // three FILETIME values, attributes, type bytes, MD5, SHA1, thumbnail and
                        // a valid-extension flag. The fields must be read in exactly this order to
                        // stay in step with the stream.
                        if (explanationMarker == SendMarker.smIndexResouceData)//parse result set of found files for one request
                        {
                            List<IndexResultData> resultSet = new List<IndexResultData>();
                            int resultSetSize = reader.ReadInt32();
                            for (int i = 0; i < resultSetSize; i++)
                            {
                                IndexResultData resultData = new IndexResultData();
                                resultData.Name = ParseHelper.ReadWString(reader);
                                resultData.StorageType = ParseHelper.ReadWString(reader);
                                resultData.URL = ParseHelper.ReadWString(reader);
                                resultData.Path = ParseHelper.ReadWString(reader);
                                resultData.Size = reader.ReadInt64();
                                // The URL must contain a slash; URLName is the part after the last
                                // one, so "a/b/c.txt" gives "c.txt" and index 3.
                                int index = resultData.URL.LastIndexOf("/");
                                if (index == -1)
                                {
                                    throw new Exception("Not valid URL " + resultData.URL);
                                }
                                resultData.URLName = resultData.URL.Substring(index + 1);
                                // All three times are read before any conversion, so a bad value
                                // does not move the stream; a value of zero or less leaves that
                                // time unset.
                                long createTime = reader.ReadInt64();
                                long lastAccessedTime = reader.ReadInt64();
                                long lastModifyTime = reader.ReadInt64();
                                try
                                {
                                    if (createTime > 0)
                                    {
                                        resultData.CreationTime = DateTime.FromFileTimeUtc(createTime);
                                    }
                                    if (lastAccessedTime > 0)
                                    {
                                        resultData.LastAccessTime = DateTime.FromFileTimeUtc(lastAccessedTime);
                                    }
                                    if (lastModifyTime > 0)
                                    {
                                        resultData.LastModificationTime = DateTime.FromFileTimeUtc(lastModifyTime);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine(new Exception(String.Format("Sorting result \"{0}\" has wrong DateTime value", resultData.URL), e), strIndexingCategory);
                                }

                                // The folder id is resolved once per folder: while it is 0, the
                                // URL up to the last slash is looked up in the provider, for
                                // example "a/b/c.txt" looks up "a/b". Later records reuse the id
                                // until an enumeration marker changes it or
                                // smStartedNewRootStorage clears it.
                                resultData.FileAttributes = reader.ReadInt32();

                                if (currentFolderId == 0)
                                {
                                    String path = resultData.URL.Substring(0, index);
                                    currentFolderId = currentProvider.GetIndexFolderId(path);
                                }
                                resultData.FolderId = currentFolderId;

                                // A count of zero or less reads no type bytes and leaves
                                // TypesToAdd unset.
                                int numTypesToAdd = reader.ReadInt32();
                                if (numTypesToAdd > 0)
                                {
                                    resultData.TypesToAdd = reader.ReadBytes(numTypesToAdd);
                                }
                                // The MD5 bytes are read before their length is checked, so even
                                // an unexpected size is consumed from the stream; a length of zero
                                // stores an empty string.
                                int count = reader.ReadInt32();
                                byte[] bytes = new byte[count];
                                reader.Read(bytes, 0, count);
                                if (count == 0)
                                {
                                    resultData.MD5 = "";
                                }
                                else if (count == 16)
                                {
                                    // Each byte becomes two upper-case hex digits, for example
                                    // 0x0f gives "0F", so 16 bytes give a 32-character hash.
                                    StringBuilder sb = new StringBuilder();
                                    foreach (byte var in bytes)
                                    {
                                        sb.Append(var.ToString("x2").ToUpper());
                                    }
                                    resultData.MD5 = sb.ToString();
                                }
                                else
                                {
                                    // Any other MD5 length leaves MD5 unset and only writes a
                                    // warning.
                                    Trace.WriteLine("Sorting : Wrong md5 size - " + count.ToString(), Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                                }
                                // Unlike MD5, the SHA1 bytes are read inside each branch; 20 bytes
                                // give a 40-character upper-case hex string and an empty count
                                // gives an empty string.
                                int shaCount = reader.ReadInt32();
                                if (shaCount == 0)
                                {
                                    resultData.SHA1 = "";
                                }
                                else if (shaCount == 20)
                                {
                                    byte[] shaBytes = new byte[shaCount];
                                    reader.Read(shaBytes, 0, shaCount);
                                    StringBuilder sb = new StringBuilder();
                                    foreach (byte var in shaBytes)
                                    {
                                        sb.Append(var.ToString("x2").ToUpper());
                                    }
                                    resultData.SHA1 = sb.ToString();
                                }
                                else
                                {
                                    // An unexpected SHA1 length is still skipped over by reading
                                    // and dropping that many bytes, which keeps the following
                                    // fields aligned.
                                    reader.ReadBytes(shaCount);
                                    Trace.WriteLine("Sorting : Wrong sha1 size - " + shaCount.ToString(), Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                                }

                                // A positive size reads exactly that many thumbnail bytes; a short
                                // read throws, which stops the task through the outer handler.
                                int sizeOfThumbnail = reader.ReadInt32();
                                if (sizeOfThumbnail > 0)
                                {
                                    resultData.Thumbnail = new byte[sizeOfThumbnail];
                                    if (reader.Read(resultData.Thumbnail, 0, sizeOfThumbnail) != sizeOfThumbnail)
                                    {
                                        throw new Exception("Wrong buffer for thumbnails");
                                    }
                                }

                                resultData.ValidExtension = (reader.ReadByte() != 0);
                                resultSet.Add(resultData);
                            }

                            // Rows are added only after the whole record set was parsed, so a
                            // parse error partway leaves none of that set in the provider.
                            if (resultSet.Count > 0)
                            {
                                // A closed case turns into CaseClosedException, which the general
                                // handler treats like any other failure.
                                if (Model.Model.MainModel.ActiveCase == null) throw new Model.CaseClosedException();
                                foreach (IndexResultData var in resultSet)
                                {
                                    provider.AddIndexResult(var);
                                    counter++;
                                }
                                // The first non-empty result set of this task asks the model to
                                // check again whether the case has indexed files; later sets skip
                                // this.
                                if (!firstMd5Added)
                                {
                                    Model.Model.MainModel.NeedCheckCaseHasIndexedFiles();
                                    firstMd5Added = true;
                                }
                                taskInfo.Progress = String.Format(strItemsIndexed, NumberWithSeparator.Convert(counter));
                            }
                        }
                        else if (explanationMarker >= SendMarker.smEnumerationStarted && explanationMarker <= SendMarker.smEnumerationContinue)
                        {
                            // Markers 1 to 5 share a header of URL, name and checkpoint id, read
                            // before the branch picks what to do with them; progress markers read
                            // the id too but ignore it.
                            String url = ParseHelper.ReadWString(reader);
                            String name = ParseHelper.ReadWString(reader);
                            int checkpointId = reader.ReadInt32();
                            if (explanationMarker == SendMarker.smProgressURL)
                            {
                                taskInfo.Progress = String.Format(strProcessingStorage, url);
                            }
                            else if (explanationMarker == SendMarker.smCalculatingHashes)
                            {
                                taskInfo.Progress = String.Format(strCalculatingHashes, url);
                            }
                            else if (explanationMarker == SendMarker.smEnumerationStarted)
                            {
                                currentURL = url;
                                IndexFolder folder = new IndexFolder();
                                folder.URL = url;
                                folder.Name = name;

                                // A started folder gets its id from the provider under the
                                // checkpoint id and becomes the current folder for the file
                                // records that follow.
                                currentFolderId = provider.AddIndexFolder(checkpointId, folder);

                                // A URL already in folderIdMap makes Add throw; if the task is
                                // still running this is only logged and parsing goes on with the
                                // new id, otherwise TaskStoppedException ends the buffer.
                                try
                                {
                                    folderIdMap.Add(url, currentFolderId);
                                }
                                catch (Exception e)
                                {
                                    if (CheckNeedException())
                                    {
                                        Trace.WriteLine(e, Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                                    }
                                }

                                taskInfo.Progress = String.Format(strEnumeratingStorage, url);

                                if (config.LogOptions.EnableFullLogging && (logIndexing != null))
                                {
                                    logIndexing.WriteLine(
                                        String.Format("Started \"{0}\" memory {1:#,#}", name, NativeWrappers.RefCounterChecker.GetProcessMemory())
                                        , strIndexingCategory
                                        );
                                }
                            }
                            else
                            {
                                // Continuing a folder that was started earlier switches back to
                                // its stored id; an unknown URL logs a warning and keeps the
                                // previous folder id, though currentURL has already changed.
                                if (explanationMarker == SendMarker.smEnumerationContinue)
                                {
                                    try
                                    {
                                        currentURL = url;
                                        currentFolderId = folderIdMap[url];
                                    }
                                    catch (Exception e)
                                    {
                                        if (CheckNeedException())
                                        {
                                            Trace.WriteLine(e, Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                                        }
                                    }
                                }
                                else if (explanationMarker == SendMarker.smIndexCheckpoint)
                                {
                                    // A checkpoint closes a folder: its folder data follows the
                                    // header in the same stream, then the checkpoint and data are
                                    // written and the URL leaves folderIdMap, so a later continue
                                    // for it no longer finds an id.
                                    try
                                    {
                                        IndexFolder folder = new IndexFolder();
                                        folder.URL = url;
                                        folder.Name = name;

                                        // FolderData is built from the shared reader, so it
                                        // consumes its bytes before the next marker is read.
                                        folder.folderData = new dorlafen.Interfaces.CaseDB.FolderData(reader);

                                        provider.AddIndexCheckpoint(url);
                                        provider.UpdateFolderData(url, folder);
                                        folderIdMap.Remove(url);
                                    }
                                    catch (Exception e)
                                    {
                                        if (CheckNeedException())
                                        {
                                            Trace.WriteLine(new Exception("Failed to add sorting checkpoint : " + url, e), Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                                        }
                                    }

                                    if (config.LogOptions.EnableFullLogging && (logIndexing != null))
                                    {
                                        logIndexing.WriteLine(
                                            String.Format("End \"{0}\" memory {1:#,#}", name, NativeWrappers.RefCounterChecker.GetProcessMemory())
                                            , strIndexingCategory
                                            );
                                    }
                                }
                            }
                        }
                        else if (explanationMarker == SendMarker.smStartedNewRootStorage)
                        {
                            // Clearing the id makes the next file record look its folder up again
                            // by path under the new root.
                            currentFolderId = 0;
                        }
                        else if (explanationMarker == SendMarker.smAdditionalProgress)
                        {
                            // marker sended from cpp part
                            Byte global_marker = reader.ReadByte();
                            // Both counters are read before the checks below, so the stream stays
                            // aligned even when the phase byte is invalid.
                            Int64 current_prog = reader.ReadInt64();
                            Int64 max_prog = reader.ReadInt64();
                            try
                            {
                                ProgressMarker progress_marker = (ProgressMarker)(global_marker);
                                // With no known maximum the progress text is left as it was, which
                                // also avoids dividing by zero.
                                if (max_prog > 0)
                                {
                                    // Computed in double so a large current value does not
                                    // overflow before the division; for example 250 of 1000 gives
                                    // 25.
                                    int prog = (int)(current_prog * 100d / max_prog);
                                    // An unknown phase byte makes the dictionary lookup throw; the
                                    // catch below only logs it.
                                    taskInfo.Progress = String.Format(progressMarkerStrMap[progress_marker], currentURL, prog);
                                }
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(new Exception("Invalid progress marker " + global_marker.ToString(), e), Main.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                            }
                        }
                        else
                        {
                            // The position shown points just past the bad marker byte.
                            Trace.WriteLine("Invalid marker. Stream position = " + ms.Position, "Debug");
                            Trace.WriteLine("Buffer dump: ", "Debug");
                            Trace.WriteLine(Utils.DumpFormatter.Dump(ms.GetBuffer(), 16), "Debug");
                            throw new Exception("Binary parse error - invalid marker = " + (int)explanationMarker);
                        }
                    }
            }
            catch (TaskStoppedException)
            {
            }
            catch (Exception ex)
            {
                // Failures are reported only while the task runs; once stopped, late buffers fail
                // quietly.
                if (CheckNeedException(false))
                {
                    AsyncStopOnException(ex);
                }
            }
        }

        /// <summary>
        /// Used inside parse handlers: when the task no longer runs, it throws TaskStoppedException
        /// so the rest of the buffer is skipped, and otherwise it lets the caller log the warning.
        /// </summary>
        private bool CheckNeedException()
        {
            return CheckNeedException(true);
        }

        /// <summary>
        /// With needThrow false it only reports whether the task still runs, which the outer
        /// handler uses before stopping on an exception.
        /// </summary>
        private bool CheckNeedException(bool needThrow)
        {
            if (!IsRunning)
            {
                if (needThrow)
                {
                    throw new TaskStoppedException();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        public override bool IsAgentTask
        {
            get
            {
                return true;
            }
        }

        public override string IconName
        {
            get
            {
                return "indexing";
            }
        }

        public override bool IsSerializable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null until indexTaskSerInfo exists, which for a task built from a node happens
        /// only when StartingThread runs BuildIndexTaskSerInfo; before that nothing is saved.
        /// </summary>
        public override string TaskSerializationInfo
        {
            get
            {
                lock (syncTask)
                {
                    // Info, counter and options are copied in under syncTask just before
                    // serializing, so the saved data reflects the current progress.
                    if (indexTaskSerInfo != null)
                    {
                        indexTaskSerInfo.Info = Info;
                        indexTaskSerInfo.Counter = counter;
                        indexTaskSerInfo.IndexingOptions = indexingOptions;
                        return dorlafen.Interfaces.Serializer<IndexTaskSerInfo>.Serialize(indexTaskSerInfo);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Starts only when no session exists yet; a second call while the starting thread is alive
        /// does nothing. Errors here go to OnException.
        /// </summary>
        public override void Start()
        {
            try
            {
                lock (sync)
                {
                    if (session == null)
                    {
                        // The lock together with this check keeps at most one preparation thread
                        // running at a time.
                        if (threadStarting != null && threadStarting.IsAlive)
                        {
                            return;
                        }

                        taskInfo.Progress = strPreparing;
                        OnUpdate(TaskState.tsQueuedToRun);
                        threadStarting = new System.Threading.Thread(StartingThread);
                        threadStarting.Start();
                    }
                }
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        /// <summary>
        /// Prepares the run on a background thread: it resolves the root storages, packs the start
        /// buffer, checks for overlap with other indexing tasks and starts the IndexSession. The
        /// steps must run in this order, because the buffer needs the sources and the session needs
        /// the roots.
        /// </summary>
        private void StartingThread()
        {
            try
            {
                if (session == null)
                {
                    provider = Model.Model.MainModel.ActiveCase.Provider;
                    List<StorageNode> rootStorageNodes = null;
                    if (baseNode != null)
                    {
                        // The constructor leaves sources empty, and Sources returns this same
                        // list, so only entries added through it reach this check.
                        if (sources.Count == 0)
                        {
                            throw new Exception(strSourceEmpty);
                        }
                        // Builds indexTaskSerInfo as a side effect, which the later checks and
                        // TaskSerializationInfo rely on.
                        rootStorageNodes = BuildIndexTaskSerInfo();
                    }
                    else if (indexTaskSerInfo != null)
                    {
                        // May drop sources whose root can no longer be opened, so the SourceInfos
                        // count is checked again below.
                        rootStorageNodes = RestoreRootNodes();
                    }
                    else
                    {
                        throw new Exception("No serialized data to restore");
                    }

                    if (rootStorageNodes.Count == 0)
                    {
                        throw new Exception("No root storages created");
                    }

                    if (indexTaskSerInfo.SourceInfos.Count == 0)
                    {
                        throw new Exception("No sources to start sorting");
                    }

                    // Used as a set of distinct evidence ids; for example, sources on evidence 5,
                    // 5 and 7 give two entries, and the values are never read.
                    Dictionary<int, int> evidenceIdAllHashes = new Dictionary<int, int>();
                    foreach (IndexTaskSerInfo.SourceInfo info in indexTaskSerInfo.SourceInfos)
                    {
                        evidenceIdAllHashes[info.EvidenceId] = 0;
                    }

                    List<String> currHashes;

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter writer = new BinaryWriter(ms))
                    {
                        // Start buffer part one: for each evidence id, the id and the lower-cased
                        // hashes of folders already indexed for it.
                        writer.Write(evidenceIdAllHashes.Count);
                        foreach (int current in evidenceIdAllHashes.Keys)
                        {
                            writer.Write(current);
                            currHashes = provider.SelectIndexedFoldersHashes(current);
                            writer.Write(currHashes.Count);
                            foreach (String var in currHashes)
                            {
                                ParseHelper.WriteString(writer, var.ToLower());
                            }
                        }

                        // Part two: for each source, its parent URL, parent path, evidence id,
                        // partial URL and root index; the same loop builds the log text.
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Starting sorting task for source(s):");
                        writer.Write(indexTaskSerInfo.SourceInfos.Count);
                        foreach (IndexTaskSerInfo.SourceInfo source in indexTaskSerInfo.SourceInfos)
                        {
                            ParseHelper.WriteWString(writer, source.ParentURL);
                            ParseHelper.WriteWString(writer, source.ParentPath);
                            writer.Write(source.EvidenceId);
                            ParseHelper.WriteWString(writer, source.PartialURL);
                            writer.Write(source.RootStorageNumber);
                            sb.Append("\r\n\t    ");
                            sb.Append(source.ParentURL);
                            sb.Append("/");
                            sb.Append(source.PartialURL);
                        }
                        // Part three: the options block begins with a true flag written by
                        // PackIndexOptions, or a single false when there are none.
                        if (indexingOptions != null)
                        {
                            indexingOptions.PackIndexOptions(writer);
                            sb.Append("\r\n\t");
                            sb.Append(indexingOptions.ToString().Replace("\t", "\t    "));
                        }
                        else
                        {
                            writer.Write(false);
                        }

                        // Taken before the session starts, so IndexSessionFinished later gets the
                        // last MD5 id that existed before this run.
                        lastMD5Id = provider.LastIndexMD5Id();

                        // Stops here if another task in the pool is already indexing an
                        // overlapping URL.
                        if (Model.Model.MainModel.TaskPool.CheckIndexingIntersection(url, this))
                        {
                            throw new Exception(strIntersectionMessage);
                        }

                        // From now on, disposing any root storage removes the task from the pool.
                        foreach (StorageNode node in rootStorageNodes)
                        {
                            node.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(rootNode_Disposed);
                        }

                        // The session runs on the first root's connection, although all roots are
                        // passed to Start.
                        IndexSession sort = new IndexSession(rootStorageNodes[0].Connection);
                        // With AsyncMod false, session callbacks are expected in order, which the
                        // stateful parse in ProcessProgress depends on.
                        sort.SessionObserver.AsyncMod = false;
                        HookToSession(sort);

                        taskInfo.Progress = "";
                        OnUpdate(TaskState.tsQueuedToRun);
                        // The buffer is passed while the memory stream is still open inside the
                        // using block.
                        sort.Start(rootStorageNodes, ms.GetBuffer());

                        Trace.WriteLine(sb.Replace("\t","    ").ToString(), strIndexingCategory);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
        
        /// <summary>
        /// Without a session the task restarts from scratch through Start; with one, the existing
        /// session is resumed.
        /// </summary>
        public override void Resume()
        {
            if (session == null)
            {
                Start();
            }
            else
            {
                base.Resume();
            }
        }

        /// <summary>
        /// Setting the event releases a starting thread that may be blocked waiting for root
        /// navigation in RestoreRootNodes.
        /// </summary>
        public override void Dispose()
        {
            if ((threadStarting != null) && threadStarting.IsAlive)
            {
                threadStarting.Abort();
                waitRootStorageNavigate.Set();
            }
            base.Dispose();
        }

        /// <summary>
        /// Same as Dispose: abort the preparation thread and wake its navigation wait before the
        /// base stop.
        /// </summary>
        public override void Stop()
        {
            if ((threadStarting != null) && threadStarting.IsAlive)
            {
                threadStarting.Abort();
                waitRootStorageNavigate.Set();
            }
            base.Stop();
        }

        /// <summary>
        /// The final progress text shows the item count, so the log line records how many items
        /// were indexed before the error.
        /// </summary>
        protected override void OnError(string message)
        {
            taskInfo.Progress = String.Format(strItemsIndexed, NumberWithSeparator.Convert(counter));
            Trace.WriteLine(
                String.Format("Sorting task finished with error \"{0}\" - {1}", message, taskInfo.Progress)
                , strIndexingCategory
                );
            base.OnError(message);
        }

        /// <summary>
        /// An error state is kept as it is; any other state moves to stopped. Competed runs in both
        /// cases so the model is told and nodes are refreshed.
        /// </summary>
        protected override void OnStopped()
        {
            if ((threadStarting != null) && threadStarting.IsAlive)
            {
                threadStarting.Abort();
                waitRootStorageNavigate.Set();
            }
            if (taskState != TaskState.tsError)
            {
                taskInfo.Progress = String.Format(strItemsIndexed, NumberWithSeparator.Convert(counter));
                OnStateChanged(TaskState.tsStopped);
                Trace.WriteLine("Sorting task stopped - " + taskInfo.Progress, strIndexingCategory);
            }
            Competed();
        }

        /// <summary>
        /// Like OnStopped, but marks the task finished unless it already failed.
        /// </summary>
        protected override void OnFinished()
        {
            if (taskState != TaskState.tsError)
            {
                taskInfo.Progress = String.Format(strItemsIndexed, NumberWithSeparator.Convert(counter));
                OnStateChanged(TaskState.tsFinished);
                Trace.WriteLine("Sorting task finished - " + taskInfo.Progress, strIndexingCategory);
            }
            Competed();
        }

        /// <summary>
        /// The progress text is reset to the preparing message until the first data arrives.
        /// </summary>
        protected override void SessionObserver_Started()
        {
            taskInfo.Progress = strPreparing;
            Trace.WriteLine("Sorting task started", strIndexingCategory);
            base.SessionObserver_Started();
        }

        /// <summary>
        /// When types-tree updates are enabled, the hashes-database notice fires at most once per
        /// ten seconds. The first one also asks the model to check again for indexed files and
        /// passes true.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (Model.Model.MainModel.Config.EnableTypesTreeUpdate)
            {
                DateTime now = DateTime.Now;
                if ((now - lastIndexUpdateTime).TotalSeconds >= 10)
                {
                    if (firstlyUpdate)
                    {
                        Model.Model.MainModel.NeedCheckCaseHasIndexedFiles();
                    }
                    Model.Model.MainModel.OnHashesDatabaseChanged(firstlyUpdate);
                    lastIndexUpdateTime = now;
                    firstlyUpdate = false;
                }
            }
        }

        #region Agent event handlers
        /// <summary>
        /// Unsubscribes first so the handler runs only once, then removes the task from the pool
        /// only if it has not started; a running task stays.
        /// </summary>
        void baseNode_Disposed( dorlafen.Interfaces.ICallDisposable node)
        {
            try
            {
                baseNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(baseNode_Disposed);
                lock (syncTask)
                {
                    if (TaskStates.IsNotStarted(taskState))
                    {
                        Main.MainModel.TaskPool.Delete(this);
                    }
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }

        }

        /// <summary>
        /// Any root storage going away removes the task from the pool, whatever state it is in.
        /// </summary>
        private void rootNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
        {
            try
            {
                node.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(rootNode_Disposed);
                
                Main.MainModel.ActiveCaseInterlockedAccess( _case => {
                    if( _case != null && _case.IsClosing) 
                    {
                        
                    }
                });

                Main.MainModel.TaskPool.Delete(this);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Returns the live list, not a copy, so callers add the nodes to index through it before
        /// Start.
        /// </summary>
        public List<StorageNode> Sources
        {
            get
            {
                return sources;
            }
        }

        public string URL
        {
            get
            {
                return url;
            }
        }

        #region main sorting process

        /// <summary>
        /// Runs when the session ends: the model gets the MD5 id saved before the run and the nodes
        /// to refresh, the folder map is emptied for a later run, and the node refresh continues on
        /// a pool thread.
        /// </summary>
        private void Competed()
        {
            List<StorageNode> toUpdate = GetNodesToUpdate();
            Model.Model.MainModel.IndexSessionFinished(lastMD5Id, toUpdate);
            folderIdMap.Clear();
            (new CompetedDelegate(Inv_Competed)).BeginInvoke( toUpdate, null, null);
        }

        /// <summary>
        /// Runs only while a case is open and not closing: it saves the task state, then refreshes
        /// the index data of each live node and, for decorated parents, of that parent too, and
        /// finally announces the changed hashes database.
        /// </summary>
        private void Inv_Competed(List<StorageNode> toUpdate)
        {
            try
            {
                bool _continue = false;
                

                Model.Model.MainModel.ActiveCaseInterlockedAccess(_case =>
                {
                    // _continue is set inside the interlocked callback so the slower node refresh
                    // happens outside it.
                    if (_case != null && !_case.IsClosing)
                    {
                        _continue = true;
                        Model.Model.MainModel.TaskPool.SaveTaskState(this, _case);
                    }
                });
                if (_continue)
                {
                    foreach (StorageNode node in toUpdate)
                    {
                        if ((!node.IsDisposed) &&
                            (node.Parent != null) &&
                            (!node.Parent.IsDisposed))
                        {
                            // A parent is refreshed only when it is a decorated node; the as-cast
                            // to BaseContainerNode yields null for other types, and that null is
                            // handed to UpdateIndexedDataForNode.
                            if (node.Parent is NodesLogic.IDecoratedNode)
                            {
                                UpdateIndexedDataForNode(node.Parent as NodesLogic.BaseContainerNode);
                            }
                            // A node whose children were never read keeps what it knew of its
                            // index before the task; it asks again.
                            node.ResetIndexCheckPoint();
                            UpdateIndexedDataForNode(node);
                        }
                    }
                    Model.Model.MainModel.OnHashesDatabaseChanged();
                }
            }
            catch (Model.CaseClosedException)
            {
                return;
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
        }

        /// <summary>
        /// Only nodes whose reader is a BaseContainerNodeReader are refreshed; any other reader
        /// leaves the node as it is.
        /// </summary>
        private void UpdateIndexedDataForNode(NodesLogic.BaseContainerNode node)
        {
            NodesLogic.BaseContainerNode.BaseContainerNodeReader reader = node.Reader as NodesLogic.BaseContainerNode.BaseContainerNodeReader;
            if (reader != null)
            {
                reader.UpdateIndexedData();
            }
        }

        /// <summary>
        /// Returns the distinct live StorageNode parents of the sources first, then every source.
        /// For example, sources a/x and a/y under a give [a, a/x, a/y]. Parents are told apart by
        /// URL, and duplicate sources are kept.
        /// </summary>
        private List<StorageNode> GetNodesToUpdate()
        {
            List<StorageNode> res = new List<StorageNode>();

            Dictionary<string, StorageNode> parentHash = new Dictionary<string, StorageNode>();
            foreach (StorageNode node in sources)
            {
                if ((node.Parent != null) &&
                    (!node.Parent.IsDisposed) &&
                    (!parentHash.ContainsKey(node.Parent.URL)))
                {
                    StorageNode storageNode = node.Parent as StorageNode;
                    if (storageNode != null)
                    {
                        parentHash.Add(node.Parent.URL, storageNode);
                    }
                }
            }

            foreach (KeyValuePair<string, StorageNode> pair in parentHash)
            {
                res.Add(pair.Value);
            }
            foreach (StorageNode node in sources)
            {
                res.Add(node);
            }

            return res;
        }

        /// <summary>
        /// Registers every folder from the top ancestor down to node under the given evidence id,
        /// parents first; for a node c under b under a, the order is a, b, c.
        /// </summary>
        private void AddURLRecursive(NodesLogic.INode node, int evidenceId)
        {
            // unroll recursion for avoiding stackoverflows
            List<IndexFolder> folders = new List<IndexFolder>();
            // Inserting at position 0 while climbing reverses the walk, so the list runs from the
            // top down.
            while (node != null)
            {
                // add url
                IndexFolder folder = new IndexFolder();
                folder.URL = node.URL;
                folder.Name = node.Name;
                folders.Insert(0, folder);
                node = node.Parent;
            }

            foreach (IndexFolder folder in folders)
            {
                provider.AddIndexFolder(evidenceId, folder);
            }
        }
        #endregion
        #region helpers

        /// <summary>
        /// Tells whether this task's URL overlaps another. Siblings that differ only after the last
        /// slash do not overlap, for example "x/a" and "x/b", or "x/ab" and "x/a". Otherwise one
        /// URL being a prefix of the other counts, for example "x/a" and "x/a/b".
        /// </summary>
        public bool CheckIntersection(string URL)
        {
            //равно
            if (url == URL)
            {
                return true;
            }

            //внутри одного хранилища
            int i1 = url.LastIndexOf("/");
            int i2 = URL.LastIndexOf("/");
            // Both URLs must contain a slash for the sibling test; otherwise only the equality and
            // prefix tests apply.
            if ((i1 != -1) && (i2 != -1))
            {
                string storageurl1 = url.Substring(0, i1);
                string storageurl2 = URL.Substring(0, i2);
                if (storageurl1 == storageurl2)
                {
                    return false;
                }
            }

            //внутри хранилища
            if ((url.StartsWith(URL)) || (URL.StartsWith(url)))
            {
                // A plain string prefix test, so it does not require a slash after the shorter
                // URL.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create IndexTaskSource with list of root and source index.
        /// </summary>
        /// <returns>List of root nodes</returns>
        private List<StorageNode> BuildIndexTaskSerInfo()
        {
            // This local taskInfo hides the inherited field of the same name; it becomes
            // indexTaskSerInfo at the end.
            IndexTaskSerInfo taskInfo = new IndexTaskSerInfo();
            taskInfo.BaseNodeURL = baseNode.URL;
            // For URLs that IsSaUrl accepts, every source gets the base node as its root instead
            // of the storage just below the mount point.
            bool saWorker = IsSaUrl(taskInfo.BaseNodeURL);

            List<SourceItem> sourceItemList = new List<SourceItem>();
            // Used as an ordered set of distinct root storages; the values are not used.
            Dictionary<StorageNode, int> rootStorageNodeMap = new Dictionary<StorageNode, int>();
            foreach (StorageNode node in sources)
            {
                SourceItem sourceItem = new SourceItem();
                sourceItem.StorageNode = node;
                NodesLogic.INode currentNode = node;
                // Climbs until a parent is a MountPointNode, so the root is the ancestor directly
                // under that mount point.
                while (currentNode.Parent != null)
                {
                    sourceItem.MountPointNode = currentNode.Parent as MountPointNode;
                    if (sourceItem.MountPointNode != null)
                    {
                        if (saWorker)
                        {
                            sourceItem.RootStorageNode = baseNode as StorageNode;
                        }
                        else
                        {
                            sourceItem.RootStorageNode = currentNode as StorageNode;
                        }
                        break;

                    }
                    currentNode = currentNode.Parent;
                }
                // Sources with no mount point above them, or whose mount point is not saved yet
                // (Id -1), stop the build with an exception.
                if (sourceItem.MountPointNode == null)
                {
                    throw new Exception(node.Name + " has no evidence node");
                }
                if (sourceItem.MountPointNode.Id == -1)
                {
                    throw new Exception(Main.MainModel.ResourceManager.GetMessage("IndexingFailedCauseEvidenceNotSaved"));
                }

                // The source's ancestor folders are stored under the mount point id, so their
                // folder rows exist before indexing starts.
                AddURLRecursive(node.Parent, sourceItem.MountPointNode.Id);
                rootStorageNodeMap[sourceItem.RootStorageNode] = 0;
                sourceItemList.Add(sourceItem);
            }

            // Roots are numbered in the order the dictionary enumerates them, and the URL list is
            // filled in that same pass, so each RootStorageNumber is the index of its root in
            // RootNodesURLs.
            int rootStoragesCount = 0;
            foreach (StorageNode node in rootStorageNodeMap.Keys)
            {
                taskInfo.RootNodesURLs.Add(node.URL);
                foreach (SourceItem item in sourceItemList)
                {
                    if (item.RootStorageNode == node)
                    {
                        item.RootStorageNumber = rootStoragesCount;
                    }
                }
                rootStoragesCount++;
            }

            foreach (SourceItem item in sourceItemList)
            {
                taskInfo.SourceInfos.Add(new IndexTaskSerInfo.SourceInfo(item));
            }

            indexTaskSerInfo = taskInfo;

            return new List<StorageNode>(rootStorageNodeMap.Keys);
        }

        private static bool IsSaUrl(string baseNodeUrl)
        {
            bool saWorker = false;

            string rest = baseNodeUrl.Substring("emx://".Length);
            string[] parts = rest.Split(new char[] { '/' });
            int idx = Array.IndexOf(parts, "Data_Triage");
            if (idx != -1)
                saWorker = true;
            return saWorker;
        }

        /// <summary>
        /// Opens each saved root URL again, one at a time and waiting for each, then removes the
        /// roots that failed along with their sources and renumbers the rest. Last, it drops
        /// sources whose parent URL and root URL are not prefixes of each other.
        /// </summary>
        private List<StorageNode> RestoreRootNodes()
        {
            List<StorageNode> rootNodes = new List<StorageNode>();
            NodesLogic.URLNavigator navigator = new NodesLogic.URLNavigator();
            navigator.NavigationComplete += new NodesLogic.URLNavigator.NavigationCompleteDelegate(navigator_NavigationComplete);
            try
            {
                foreach (String url in indexTaskSerInfo.RootNodesURLs)
                {
                    navigationResult = null;
                    // Each navigation resets the event and blocks until
                    // navigator_NavigationComplete sets it; Stop and Dispose also set it, so an
                    // aborted start does not stay blocked here.
                    waitRootStorageNavigate.Reset();
                    navigator.OpenURL(url);
                    waitRootStorageNavigate.WaitOne();
                    // A result that is not a StorageNode becomes null here and is pruned below.
                    rootNodes.Add(navigationResult as StorageNode);
                }
            }
            finally
            {
                // Left signaled, as on construction, so a later wait does not block.
                waitRootStorageNavigate.Set();
                navigator.NavigationComplete -= new NodesLogic.URLNavigator.NavigationCompleteDelegate(navigator_NavigationComplete);
                navigator.Close();
            }

            // Compacts the list. For roots [A, null, C] with sources numbered 0, 1 and 2, the
            // source on 1 is removed, the source on 2 becomes 1, and the list ends as [A, C]. The
            // while loop handles several nulls in a row at the same index.
            for (int i = 0; i < rootNodes.Count; ++i)
            {
                while (i < rootNodes.Count && rootNodes[i] == null)
                {
                    foreach (IndexTaskSerInfo.SourceInfo info in indexTaskSerInfo.SourceInfos.ToArray())
                    {
                        if (info.RootStorageNumber == i)
                        {
                            indexTaskSerInfo.SourceInfos.Remove(info);
                        }
                        else if (info.RootStorageNumber > i)
                        {
                            --info.RootStorageNumber;
                        }
                    }
                    rootNodes.RemoveAt(i);
                }
            }

            // Iterates over a copy because mismatched sources are removed from the live list.
            foreach (IndexTaskSerInfo.SourceInfo info in indexTaskSerInfo.SourceInfos.ToArray())
            {
                string rootUrl = rootNodes[info.RootStorageNumber].URL;
                if (!info.ParentURL.StartsWith(rootUrl) && !rootUrl.StartsWith(info.ParentURL))
                {
                    Trace.WriteLine(String.Format("Saved source item \"{0}\" has wrong root \"{1}\"", info.ParentURL, rootNodes[info.RootStorageNumber].URL), strIndexingCategory);
                    indexTaskSerInfo.SourceInfos.Remove(info);
                }
            }

            return rootNodes;
        }

        /// <summary>
        /// Records the navigated node and wakes RestoreRootNodes; a non-storage result is only
        /// logged, and the cast there turns it into null.
        /// </summary>
        void navigator_NavigationComplete(NodesLogic.URLNavigator navigator, NodesLogic.INode node)
        {
            if (!(node is StorageNode))
            {
                Trace.WriteLine("Failed to navigate to root URL : " + navigator.NavigationURL, strIndexingCategory);
            }
            navigationResult = node;
            waitRootStorageNavigate.Set();
        }
        #endregion

        #region members
        /// <summary>
        /// Nodes chosen for indexing; read by StartingThread, BuildIndexTaskSerInfo and
        /// GetNodesToUpdate.
        /// </summary>
        private List<StorageNode> sources = new List<StorageNode>();
        private string url;
        private NodesLogic.INode baseNode;
        /// <summary>
        /// Items added to the provider by this task, including those restored from a saved state;
        /// it feeds the progress text and the saved Counter.
        /// </summary>
        private int counter;
        /// <summary>
        /// Provider id of the folder that incoming file records belong to; 0 means not yet
        /// resolved, and the next file record looks it up by path.
        /// </summary>
        private int currentFolderId;
        /// <summary>
        /// Last MD5 id in the provider before the session started, passed on to
        /// IndexSessionFinished.
        /// </summary>
        private int lastMD5Id;
        /// <summary>
        /// Folder URL most recently started or continued; shown in the additional-progress text.
        /// </summary>
        private string currentURL;
        private Model.IConfig config = Model.Model.MainModel.Config;
        /// <summary>
        /// Set in StartingThread and again at the start of each ProcessProgress call from the
        /// active case.
        /// </summary>
        private IDataProvider provider;
        private IndexTaskSerInfo indexTaskSerInfo;
        private NodesLogic.INode navigationResult;
        /// <summary>
        /// Created signaled; RestoreRootNodes resets it for each navigation, and the callback or a
        /// stop sets it.
        /// </summary>
        private ManualResetEvent waitRootStorageNavigate = new ManualResetEvent(true);
        /// <summary>
        /// Folder URL to provider id, for folders started but not yet closed by a checkpoint;
        /// emptied in Competed.
        /// </summary>
        private Dictionary<String, int> folderIdMap = new Dictionary<string, int>();
        /// <summary>
        /// Background thread that runs StartingThread; while it is alive, Start does nothing and a
        /// stop aborts it.
        /// </summary>
        private Thread threadStarting;
        /// <summary>
        /// First TextWriterTraceListener found by InitLogTrace, or null.
        /// </summary>
        private TraceListener logIndexing;
        private IndexingOptions indexingOptions;
        /// <summary>
        /// Time of the last hashes-database notice in OnUpdate; set at construction.
        /// </summary>
        private DateTime lastIndexUpdateTime;
        /// <summary>
        /// True until the first throttled notice in OnUpdate has fired.
        /// </summary>
        private bool firstlyUpdate = true;
        /// <summary>
        /// Lets the first non-empty result set ask the model to check for indexed files only once.
        /// </summary>
        private bool firstMd5Added = false;
        #endregion

        /// <summary>
        /// Saved form of a task: base URL, root URLs in root-number order, one SourceInfo per
        /// source, the item counter and the options.
        /// </summary>
        [Serializable]
        public class IndexTaskSerInfo : TaskSerializationInfo
        {
            [Serializable]
            public class SourceInfo
            {
                public string ParentURL;
                public String ParentPath;
                public int EvidenceId;
                public string PartialURL;
                public int RootStorageNumber;

                public SourceInfo() 
                { }

                /// <summary>
                /// Splits a source URL against its root. For root "r/disk" and source "r/disk/a/b",
                /// ParentURL is "r/disk/a" and PartialURL is "a/b". Math.Min clamps the cut so a
                /// source equal to its root gives an empty PartialURL instead of throwing.
                /// </summary>
                public SourceInfo(SourceItem sourceItem)
                {
                    int index = sourceItem.StorageNode.URL.LastIndexOf("/");
                    if (index == -1)
                    {
                        throw new ArgumentException("Wrong URL format");
                    }

                    ParentURL = sourceItem.StorageNode.URL.Substring(0, index);
                    // Requires the source node to have a parent.
                    ParentPath = sourceItem.StorageNode.Parent.Path;
                    EvidenceId = sourceItem.MountPointNode.Id;
                    index = Math.Min(sourceItem.StorageNode.URL.Length, sourceItem.RootStorageNode.URL.Length + 1);
                    PartialURL = sourceItem.StorageNode.URL.Substring(index);
                    RootStorageNumber = sourceItem.RootStorageNumber;
                }
            }

            /// <summary>
            /// Number of items indexed when the state was saved; the restoring constructor reads it
            /// back.
            /// </summary>
            public int Counter;
            public string BaseNodeURL;
            /// <summary>
            /// Index i here is the root that SourceInfo.RootStorageNumber i refers to.
            /// </summary>
            public List<string> RootNodesURLs = new List<string>();
            public List<SourceInfo> SourceInfos = new List<SourceInfo>();
            public IndexingOptions IndexingOptions;

            public IndexTaskSerInfo()
            {
            }
        }

        /// <summary>
        /// Field initializers set one set of defaults and the constructor then turns several of
        /// them off, so a new instance has deleted data, disk hash, file slack, free space, deep
        /// enumeration and the image analyzer disabled, with unknown files still indexed.
        /// </summary>
        [Serializable]
        #region options
        public class IndexingOptions
        {
            #region fields
            public bool CalcMD5 = true;
            public bool CalcSha1 = true;
            public bool IndexUnknown = true;
            public bool IndexDeletedData = true;
            public bool IndexFreeSpaces = true;
            public bool IndexFileSlack;
            public bool IndexDiskHash = true;
            public bool CountItemsInFolder;
            public bool CountFolderSizes;
            public bool DeepEnumerate;
            public bool UseImageAnalyzer = true;
            public int  EngineSensitivity = 75;
            public bool DirectFlush = false;
            public bool UseFileFilter;
            public bool UseImageFilter;
            public int  MinFileSize;
            public int  MaxFileSize = 2000000;
            public int MinImageW;
            public int MaxImageW = 300000;
            public int MinImageH;
            public int MaxImageH = 300000;
            public bool SkipUnknownOLE = true;
            public List<int> SkipSpecificTypeList = new List<int>();
            public List<String> SkipPluginsList = new List<String>();
            #endregion

            /// <summary>
            /// Starts the skip lists with "storage_plugin" and every key of
            /// FileTypes.SkippedInIndexTypes.
            /// </summary>
            public IndexingOptions()
            {
                SkipPluginsList.Add("storage_plugin");
                foreach (int type in FileTypes.SkippedInIndexTypes.Keys)
                {
                    SkipSpecificTypeList.Add(type);
                }
                IndexDeletedData = false;
                IndexDiskHash = false;
                IndexFileSlack = false;
                IndexFreeSpaces = false;
                DeepEnumerate = false;
                IndexUnknown = true;
                UseImageAnalyzer = false;
            }

            /// <summary>
            /// The summary shows the common header and the IndexUnknown setting only; the other
            /// options are not included.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.Parameters.Common"));
                sb.Append(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("IndexTask.Parameters.FileNemx"), IndexUnknown));
                return sb.ToString();
            }

            /// <summary>
            /// Writes a leading true flag, then every option in a fixed order, then both skip
            /// lists, each as a count followed by its items. This order is the layout the session
            /// receives, so reordering or adding fields changes the start buffer. It always returns
            /// true.
            /// </summary>
            public bool PackIndexOptions(BinaryWriter writer)
            {
                // This flag tells the reader an options block follows; StartingThread writes a
                // single false in its place when there are no options.
                writer.Write(true);  
                writer.Write(CalcMD5);  
                writer.Write(CalcSha1);  
                writer.Write(IndexUnknown);  
                writer.Write(IndexDeletedData);  
                writer.Write(IndexFreeSpaces);  
                writer.Write(IndexFileSlack);  
                writer.Write(IndexDiskHash);  
                writer.Write(CountItemsInFolder); 
                writer.Write(CountFolderSizes);  
                writer.Write(DeepEnumerate); 
                writer.Write(UseImageAnalyzer);  
                writer.Write(EngineSensitivity);  
                writer.Write(UseFileFilter);  
                writer.Write(UseImageFilter); 
                writer.Write(MinFileSize);  
                writer.Write(MaxFileSize);  
                writer.Write(MinImageW); 
                writer.Write(MaxImageW); 
                writer.Write(MinImageH);  
                writer.Write(MaxImageH);  
                writer.Write(SkipUnknownOLE);  
                writer.Write(DirectFlush);
                // Plugin names go out as wide strings and type ids as 32-bit integers, each list
                // after its count.
                writer.Write(SkipPluginsList.Count);
                foreach (string var in SkipPluginsList)
                {
                    ParseHelper.WriteWString(writer, var);
                }
                writer.Write(SkipSpecificTypeList.Count);
                foreach (int var in SkipSpecificTypeList)
                {
                    writer.Write(var);
                }
                return true;
            }

        }
        #endregion
    }
}
