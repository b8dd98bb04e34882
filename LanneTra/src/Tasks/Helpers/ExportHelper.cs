/*
 * Drives an export of stored items into one chosen output format. The constructor fixes the
 * format, for which SetStrings picks the native plugin name and display strings, builds the option
 * container from the ExportOptions and keeps the default target path. Start then takes an
 * ExportSession from the caller's callback and hands it the plugin name, storages, paths, options
 * and path, either on the calling thread or on a background thread. OnProgress and
 * OnFinishedWithError decode byte payloads into Update and Error events, and Dispose aborts that
 * thread and releases the option container.
 */
using System;
using System.Collections.Generic;
using System.IO;

using static LanneTra.Tasks.Storage.ExportTask;
using LanneTra.Sessions;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Resources;

using LanneTra.Model;
using System.Threading;


namespace LanneTra.Tasks.Helpers
{
    public class ExportHelper : BaseTaskHelper
    {
        #region Strings

        /// <summary>
        /// These static strings load when the class is first used, so the model's resource manager
        /// must be ready by then; strMessagesProcessed is a format string that takes the running
        /// message total.
        /// </summary>
        public static string strName = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Name");
        public static string strMessagesProcessed = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.MessagesProcessed");
        public static string strOutputFormat_AttachOnly = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.AttachOnly");
        public static string strOutputFormat_EML = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.EML");
        public static string strOutputFormat_EMX = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.EMX");
        public static string strOutputFormat_MSG = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.MSG");
        public static string strOutputFormat_PST = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.PST");
        public static string strOutputFormat_MHT = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Destination.OutputFormat.MHT");

        public static string strCategoryExport = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Export");
        public static string strMAPIInitError = LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.MAPIInitError");

        #endregion //Strings


        #region Constructor

        public ExportHelper(ExportOutputFormat outputFormat, ExportOptions options, string pathToExport)
        {
            this.outputFormat = outputFormat;
            this.exportOptions = options;

            // This helper owns the container built here and releases it in Dispose.
            this.options = exportOptions.CreateStorageContainer();

            this.pathToExport = pathToExport;
            // Runs last because it switches on outputFormat; an unrecognised format throws
            // ArgumentException, so no helper is created.
            SetStrings();

        }
        #endregion //Constructor

        #region Utils
        /// <summary>
        /// Turns a search task's results into one ExportTaskParams per root storage, or returns
        /// null when the task has no result data.
        /// </summary>
        public static List<ExportTaskParams> MakeExportTasksForSearchResults(string typeFilter, int taskId)
        {
            IEnumerable<SearchResultData> data = SearchHelper.GetAllResults(taskId);
            if (data == null)
                return null;

            Dictionary<string, int> urlData = new Dictionary<string, int>();
            foreach (SearchResultData el in data)
            {
                // Keeps results whose Type contains typeFilter and drops repeated URLs; the
                // dictionary serves only as a set and its values are unused.
                if (el.Type.Contains(typeFilter) && !urlData.ContainsKey(el.Url))
                {
                    urlData.Add(el.Url, 0);
                }
            }

            Dictionary<StorageNode, List<string>> dicNode = new Dictionary<StorageNode, List<string>>();

            foreach (string s in urlData.Keys)
            {
                // URLs that resolve to the same root node share one list, so each root yields one
                // export job.
                StorageNode rootNode = URLNavigator.GetRootStorageNode(s);
                if (!dicNode.ContainsKey(rootNode))
                {
                    dicNode.Add(rootNode, new List<string>());
                }
                dicNode[rootNode].Add(s);
            }

            List<ExportTaskParams> export = new List<ExportTaskParams>();

            foreach (StorageNode n in dicNode.Keys)
            {

                List<string> currentPaths = new List<string>();
                List<string> currentUrls = dicNode[n];
                foreach (string s in currentUrls)
                {
                    // Paths are made relative by deleting every occurrence of the root URL, e.g.
                    // root "db/x" and URL "db/x/inbox/1" give "/inbox/1".
                    currentPaths.Add(s.Replace(n.URL, ""));
                }

                export.Add(new ExportTaskParams(currentPaths, currentUrls, n));
            }

            return export;
        }

        private void SetStrings()
        {
            // Each format maps to a native plugin name, a localized short label and a fixed
            // English name, e.g. MSG gives "msg_export".
            switch (outputFormat)
            {
                case ExportOutputFormat.AttachOnly:
                    this.pluginName = "att_export";
                    this.shortFormatString = strOutputFormat_AttachOnly;
                    this.strFormat = "Attachments only";
                    break;
                case ExportOutputFormat.EML:
                    this.pluginName = "eml_export";
                    this.shortFormatString = strOutputFormat_EML;
                    this.strFormat = "EML";
                    break;
                case ExportOutputFormat.EMX:
                    this.pluginName = "emx_export";
                    this.shortFormatString = strOutputFormat_EMX;
                    this.strFormat = "EMX";
                    break;
                case ExportOutputFormat.MSG:
                    this.pluginName = "msg_export";
                    this.shortFormatString = strOutputFormat_MSG;
                    this.strFormat = "MSG";
                    break;
                case ExportOutputFormat.PST:
                    this.pluginName = "pst_export";
                    this.shortFormatString = strOutputFormat_PST;
                    this.strFormat = "PST";
                    break;
                case ExportOutputFormat.MHT:
                    pluginName = "mht_export";
                    shortFormatString = strOutputFormat_MHT;
                    strFormat = "MHT";
                    break;
                default:
                    throw new ArgumentException("Wrong output format");
            }
        }
        #endregion //Utils

        public delegate void PrepareToStartDelegate(out ExportSession exportSession);

        /// <summary>
        /// Runs the export synchronously on the caller's thread for one root storage; an empty path
        /// falls back to the path given at construction.
        /// </summary>
        public void Start(PrepareToStartDelegate prepareToStart, List<string> urls, List<string> paths, StorageNode root, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                path = this.pathToExport;
            }

            ExportSession session;
            // The callback must assign the session, since the next line calls Start on it.
            prepareToStart(out session);

            session.Start(this.pluginName, urls, root.Storage, paths, this.options, path);
        }

        /// <summary>
        /// Runs the same export across several storages, but the session runs on a new thread, so
        /// this call returns at once and failures there reach the Error event instead of the
        /// caller.
        /// </summary>
        public void Start(PrepareToStartDelegate prepareToStart, List<StorageNode> storages, List<string> paths, List<string> databaseUrls, string newPath)
        {
            ExportSession session;
            prepareToStart(out session);

            startThread = new Thread(new ParameterizedThreadStart(StartThread));
            // The array order must match the order StartThread unpacks it in: session, storages,
            // paths, database URLs, path.
            startThread.Start(new object[] { session, storages, paths, databaseUrls, newPath });
        }

        public void StartThread(object obj)
        {
            // When Dispose aborts this thread, the abort lands in the empty ThreadAbortException
            // handler; every other exception, including a bad cast from a misordered array, goes
            // to OnError.
            try
            {
                int param = 0;
                object[] oParameters = (object[])obj;

                ExportSession session = (ExportSession)oParameters[param++];
                List<StorageNode> storages = (List<StorageNode>)oParameters[param++];
                List<string> paths = (List<string>)oParameters[param++];
                List<string> databaseUrls = (List<string>)oParameters[param++];
                string newPath = (string)oParameters[param++];

                List<StorageWrapper> currentStorages = new List<StorageWrapper>();
                foreach (StorageNode storage in storages)
                    currentStorages.Add(storage.Storage);

                if (String.IsNullOrEmpty(newPath))
                {
                    newPath = this.pathToExport;
                }

                session.Start(this.pluginName, currentStorages, paths, this.options, newPath, databaseUrls);
            }catch(ThreadAbortException){
            }
            catch (Exception ex)
            {
                OnError(ex);
            }

        }

        #region Events handling
        /// <summary>
        /// The payload starts with an Int64 count for the current run, and the reported total adds
        /// PrevTasksCount, e.g. 200 earlier plus 35 now gives 235 in both the message and
        /// ProgressCount.
        /// </summary>
        public void OnProgress(byte[] data)
        {
            using (MemoryStream mStream = new MemoryStream(data))
            using (BinaryReader bReader = new BinaryReader(mStream))
            {
                lastCount = bReader.ReadInt64();
                OnUpdate(UpdateValue.Progress, String.Format(strMessagesProcessed, this.prevTasksCount + lastCount));
                OnUpdate(UpdateValue.ProgressCount, (this.prevTasksCount + lastCount).ToString());
            }
        }

        /// <summary>
        /// The payload holds two Int32 values, plugin id then error code, which are handed to
        /// Dispatch; any exception raised there, or while reading a too-short payload, is reported
        /// through OnError.
        /// </summary>
        public void OnFinishedWithError(byte[] data)
        {
            try
            {
                using (MemoryStream mStream = new MemoryStream(data))
                using (BinaryReader bReader = new BinaryReader(mStream))
                {
                    int pluginId = bReader.ReadInt32();
                    int pluginError = bReader.ReadInt32();

                    BaseNativeException.Dispatch(pluginId, pluginError);
                }
            }
            catch (Exception ex)
            {
                // An InitErrorException is wrapped under the strMAPIInitError message and kept as
                // the inner exception.
                if (ex is InitErrorException)
                {
                    OnError(new Exception(strMAPIInitError, ex));
                }
                else
                {
                    OnError(ex);
                }
            }
        }

        #endregion //Events handling


        /// <summary>
        /// Can be called repeatedly: a live background export is aborted first, and the options
        /// container is disposed once, after which the field is cleared.
        /// </summary>
        public override void Dispose()
        {
            if (startThread != null && startThread.IsAlive)
            {
                startThread.Abort();
            }
            if (options != null)
            {
                options.Dispose();
                options = null;
            }
        }

        #region Properties

        public long LastCount
        {
            get { return lastCount; }
        }

        /// <summary>
        /// Set by the caller; OnProgress adds it to every progress figure it reports.
        /// </summary>
        public long PrevTasksCount
        {
            get { return prevTasksCount; }
            set { prevTasksCount = value; }
        }

        public long TotalCount
        {
            get { return lastCount + prevTasksCount; }
        }

        public ExportOptions ExportOptions
        {
            get { return exportOptions; }
        }

        internal string PathToExport
        {
            get { return pathToExport; }
        }

        internal ExportOutputFormat OutputFormat
        {
            get { return outputFormat; }
        }

        #endregion //Properties

        #region Private members
        private StorageContainer options;
        private ExportOptions exportOptions;
        private string pathToExport;
        private ExportOutputFormat outputFormat;

        /// <summary>
        /// Chosen by SetStrings and passed to every session start.
        /// </summary>
        private string pluginName;

        private long lastCount = 0;
        private long prevTasksCount = 0;

        private Thread startThread;

        /// <summary>
        /// strFormat is a fixed English format name, while shortFormatString is the localized label
        /// from resources.
        /// </summary>
        internal string strFormat;
        internal string shortFormatString;
        #endregion //Private members

    }
}
