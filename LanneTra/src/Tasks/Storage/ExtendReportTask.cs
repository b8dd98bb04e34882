/*
 * Builds a report over nodes of the active case on a worker thread, feeding report progress into
 * taskInfo and tracing start and end messages under the report category. A new task takes the
 * case's current nodes, while ReportTaskCreator rebuilds a task from saved data, matching stored
 * URLs against the case. WorkFunc traces the start text, clears it and runs GenerateReport;
 * BeforeFinish then appends the outcome to the same builder and may open the finished report. Stop
 * works with the worker through threadAbort, report.Aborted, the current node's reading abort and
 * runEvent, and disposal of any selected node calls Stop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Reports;
using LanneTra.Model;
using LanneTra.NodesLogic;

namespace LanneTra.Tasks.Storage
{
    public class ExtendReportTask : ThreadTask
    {
        /// <summary>
        /// The report being generated; FilePath, serialization and Stop all read through it, and
        /// Dispose sets it to null after disposing it.
        /// </summary>
        ReportBase report;
        /// <summary>
        /// Nodes whose Disposed events are hooked and whose URLs are written when the task is
        /// serialized.
        /// </summary>
        INodeCollection selectedNodes;

        public string FilePath
        {
            get { return report.FilePath; }
        }

        public ReportBase Report
        {
            get { return report; }
            set { report = value; }
        }
        /// <summary>
        /// Trace text built in stages: the constructor adds the report type line, WorkFunc adds the
        /// start lines and clears it, BeforeFinish adds the outcome.
        /// </summary>
        private StringBuilder log = new StringBuilder();
        private string Category = Model.Model.MainModel.ResourceManager.GetHeader("Report");
        /// <summary>
        /// Looked up once and shared by all instances, while Category is read per instance.
        /// </summary>
        private static string strName = Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Name");

        internal ExtendReportTask(ReportSerializationInfo reportSerInfo)
        {
            // A task restored in an unfinished state is shown as stopped, since it is not resumed.
            taskState = TaskStates.IsFinished(reportSerInfo.Info.TaskState) ? reportSerInfo.Info.TaskState : TaskState.tsStopped;
            // The report object is rebuilt from the saved type and given back its saved file path.
            report = ReportBase.CreateReport(reportSerInfo.ReportType);
            report.FilePath = reportSerInfo.FilePath;

            var reportNodes = new INodeCollection();
            // Only case nodes whose URL was saved are reattached; nodes no longer in the case are
            // silently dropped.
            foreach(INode caseNode in Model.Model.MainModel.ActiveCase.CaseNode.Nodes)
                if (reportSerInfo.StorageURLs.Contains(caseNode.URL)) reportNodes.Add(caseNode);
            selectedNodes = reportNodes;

            // Disposing any selected node stops the report, since it can no longer be read.
            foreach (INode storageNode in selectedNodes)
            {
                if (storageNode != null)
                    ((ICallDisposable)storageNode).Disposed += storageNode_Disposed;
            }

            // taskInfo is built from the saved task info, so name, source and progress come back
            // as they were.
            this.taskInfo = new TaskInfo(reportSerInfo.Info);
            report.AddNodes(reportNodes);
            report.UpdateProgress += report_UpdateProgress;
        }

        public ExtendReportTask(ReportTypes reportType)
        {
            // A new task uses the case's node collection itself, so it covers every top-level node
            // of the active case.
            selectedNodes = Model.Model.MainModel.ActiveCase.CaseNode.Nodes;
            foreach (INode storageNode in selectedNodes)
                if (storageNode != null) ((ICallDisposable)storageNode).Disposed += storageNode_Disposed;

            // The source names the case path rather than any one node.
            taskInfo.Source = Model.Model.MainModel.ActiveCase.CaseNode.Path;

            taskInfo.Name = strName;
            report = ReportBase.CreateReport(reportType);
            report.AddNodes(selectedNodes);
            // Only these six types add a type line to the log; any other type starts the log
            // directly with the start text.
            switch (reportType)
            {
                case ReportTypes.HTML_Summary:
                    log.Append("Report type:\tHTML Summary\r\n\t"); break;
                case ReportTypes.HTML_Investigator:
                    log.Append("Report type:\tHTML Investigator\r\n\t"); break;
                case ReportTypes.SimpleText:
                    log.Append("Report type:\tSimple text\r\n\t"); break;
                case ReportTypes.CSV_Text:
                    log.Append("Report type:\tCSV text\r\n\t"); break;
                case ReportTypes.HTML_SearchResult:
                    log.Append("Report type:\tHTML search result text\r\n\t"); break;
                case ReportTypes.CSV_SearchResult:
                    log.Append("Report type:\tCSV search result text\r\n\t"); break;
            }
            // Hooked last, after the report already holds its nodes.
            report.UpdateProgress += report_UpdateProgress;
        }

        /// <summary>
        /// Waits on runEvent first, so progress updates block while the run event is not set; Stop
        /// sets it to release them.
        /// </summary>
        private void report_UpdateProgress(string progress)
        {
            runEvent.WaitOne();
            lock (syncTask)
            {
                taskInfo.Progress = progress;
            }
        }

        private void storageNode_Disposed(ICallDisposable node)
        {
            // Stop does nothing unless the worker thread is alive.
            Stop();
        }

        public INodeCollection SelectedNodes
        {
            get { return selectedNodes; }
        }

        #region Serializations members

        /// <summary>
        /// Saves the file path, the report type taken from NewReportSettings, and the URLs of the
        /// selected nodes.
        /// </summary>
        [Serializable]
        public class ReportSerializationInfo : TaskSerializationInfo
        {
            public string FilePath;
            public ReportTypes ReportType;
            public List<string> StorageURLs = new List<string>();

            public ReportSerializationInfo() { }
            public ReportSerializationInfo(ExtendReportTask task) : base(task)
            {
                FilePath = task.FilePath;
                // NewReportSettings must be set when the task is serialized, since its ReportType
                // is read here.
                ReportType = task.Report.NewReportSettings.ReportType;
                foreach (INode caseNode in task.SelectedNodes) StorageURLs.Add(caseNode.URL);
            }
        }

        public override string TaskSerializationInfo
        {
            get { return Serializer<ReportSerializationInfo>.Serialize(new ReportSerializationInfo(this)); }
        }

        public override String IconName
        {
            get { return "reports"; }
        }

        public override bool IsAgentTask
        {
            get { return false; }
        }

        /// <summary>
        /// Empty, as this task runs locally and is not an agent task.
        /// </summary>
        public override string SessionId
        {
            get { return ""; }
        }
        #endregion

        /// <summary>
        /// Marks the abort under syncThreadAbort, interrupts the node being read, then releases
        /// runEvent so the worker can reach the abort and be joined.
        /// </summary>
        public override void Stop()
        {
            if (thread != null && thread.IsAlive)
            {
                lock (syncThreadAbort)
                {
                    // Both flags are set before the current node's reading is aborted, so the
                    // worker sees the abort once it resumes.
                    threadAbort = true;
                    report.Aborted = true;

                    if (report.CurrentNode != null)
                    {
                        report.CurrentNode.AbortReading();
                        report.CurrentNode.WaitPauseAbort();
                    }
                }
                // Releases any progress update blocked on runEvent, so the worker can reach the
                // abort and end before Join.
                runEvent.Set();
                thread.Join();
                // Set only after Join, once the worker thread has ended.
                taskState = TaskState.tsStopped;
            }
        }


        protected override void WorkFunc()
        {
            try
            {
                log.Append("Starting generating report task:\r\n\t");
                // The destination is taken from the report's file path when work starts.
                taskInfo.Destination = report.FilePath;
                log.Append("Destination Folder:\r\n\t\t");
                log.Append(report.FilePath);
                Trace.WriteLine(log.Replace("\t", "    ").ToString(), Category);
                if(Report.NewReportSettings != null) {
                    Trace.WriteLine(Report.NewReportSettings.ToString(), Category);
                }
                // The log builder is reused by BeforeFinish for the closing message, so the start
                // text is cleared here.
                log.Remove(0, log.Length);
                report.GenerateReport();
            }
            catch (AbortReadingException)
            {
                // An aborted read ends the task as stopped with its progress cleared, rather than
                // as an error.
                lock (syncTask)
                {
                    taskState = TaskState.tsStopped;
                    taskInfo.Progress = "";
                }
            }
            catch (System.Exception err)
            {
                OnException(err);
            }
            finally
            {
                // Forces a full collection after each report, including the finalizers, since
                // report generation can leave many large objects behind.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        protected override void BeforeFinish()
        {
            try
            {
                // taskState here is whatever WorkFunc, OnException or Stop left behind.
                switch (taskState)
                {
                    case TaskState.tsError:
                        log.Append("Report generation finished with error.");
                        break;
                    case TaskState.tsStopped:
                        log.Append("Report generation stopped.");
                        break;
                    default:
                        //try to start result report automaticly
                        if (Report.NewReportSettings != null && Report.NewReportSettings.OpenReportOnFinish)
                        {
                            string reportFile = Report.FilePath;
                            try
                            {
                                // Hands the report file to the shell to open; a failure is only
                                // traced and the task is still logged as finished.
                                Process.Start(reportFile);
                            }
                            catch (Exception exp)
                            {
                                Trace.WriteLine(exp);
                            }
                        }
                        log.Append("Report generation finished.");
                        break;
                }
                Trace.WriteLine(log.Replace("\t", "    ").ToString(), Category);
            }
            catch (Exception err)
            {
                OnException(err);
            }
        }
        

        #region IDisposable Members

        public override void Dispose()
        {
            lock (this)
            {
                if (report != null)
                {
					report.UpdateProgress -= report_UpdateProgress;
                    base.Dispose();
                }
            }
            base.Dispose();

            lock (this)
            {
                if (report != null)
                {
                    report.Dispose();
                    report = null;
                }
            }
        }

        #endregion

        internal class ReportTaskCreator : ITaskCreator
        {
            #region ITaskCreator Members

            public ITask Create(dorlafen.Interfaces.CaseDB.Task taskData)
            {
                // The restored task starts stopped unless it was saved in a finished state, and
                // keeps only nodes whose URLs still appear in the case.
                var reportDetails = Serializer<ReportSerializationInfo>.Deserialize(taskData.Value);
                var reportTask = new ExtendReportTask(reportDetails);
                return reportTask;
            }

            #endregion
        }
    }
}
