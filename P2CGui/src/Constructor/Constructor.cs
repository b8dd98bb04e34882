/*
 * Handles the main window's menu and toolbar commands: creating, opening, saving, closing and
 * reporting on cases, indexing and counting evidence, printing messages, toggling logging, help
 * and about, and rebuilding the dock layout. Most handlers act on the selection held by
 * dockViewEventProcessor, where a selected node group takes precedence over the last single node.
 * Exceptions are caught in each handler and passed to ProcessException or
 * Common.ExplorerManager.OnProcessException. Save and close share the waitingForm field: a
 * WaitingForm runs the work method, the work closes the form in its finally block, and the handler
 * then clears the field. Calls that may arrive off the UI thread are marshalled through
 * parentForm.Invoke.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using CommanderControlLib;
using CommanderControlLib.EventProcessors;
using dorlafen.Interfaces.Gui;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.CounterLogic;
using LanneTra.NodesLogic;
using CommanderControlLib.Controls;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards.NewWizard.ReportsWizard;
using CommanderControlLib.Wizards.NewCaseWizard;
using LanneTra.NativeWrappers;
using CommanderControlLib.NodeControls.ContextMenus;


namespace P2CGui.Constructor
{
	public partial class Constructor : IToolButtonValues
    {
        #region Start Indexing

        /// <summary>
        /// Builds the set of nodes to index from the selection. A selected group's nodes are used
        /// as they are. A single mount point is replaced by its storage child from GetStorageChild,
        /// and any other single node is indexed alone. Nothing runs when CheckCaseProduct fails or
        /// the resulting collection is null or empty.
        /// </summary>
        private void OnStartIndexingClick(object sender, EventArgs e)
        {
            try
            {
                if (!CheckCaseProduct())
                {
                    return;
                }

                INodeCollection nodeCollection = null;

                if (dockViewEventProcessor.LastSelectedNodeGroup != null)
                {
                    nodeCollection = dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes;
                }
                else if (dockViewEventProcessor.LastSelectedNode != null)
                {
                    // The as-cast gives null for any node that is not a mount point, which sends
                    // that node to the single-node branch.
                    LanneTra.Nodes.Storage.MountPointNode mountPoint = dockViewEventProcessor.LastSelectedNode as LanneTra.Nodes.Storage.MountPointNode;

                    if (mountPoint == null)
                    {
                        nodeCollection = new INodeCollection(dockViewEventProcessor.LastSelectedNode);
                    }
                    else
                    {
                        INode node = GetStorageChild(mountPoint);

                        // When the mount point has no storage child, nodeCollection stays null and
                        // the count check below skips indexing.
                        if (node != null)
                        {
                            nodeCollection = new INodeCollection(node);
                        }
                    }
                }

                if ((nodeCollection != null) && (nodeCollection.Count > 0))
                {
                    // Indexing starts with a freshly constructed IndexingOptions; no option is
                    // changed here.
                    LanneTra.Tasks.Storage.IndexTask.IndexingOptions options = new LanneTra.Tasks.Storage.IndexTask.IndexingOptions();
                    Common.ExplorerManager.OnStartIndexing(nodeCollection, options);
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        #endregion Start Indexing

        #region Viewers

        /// <summary>
        /// Keeps at most one index report document. An existing IndexReportControl found among
        /// dockPanel.Documents is shown again, and a new one is created only when none is open.
        /// </summary>
        private void OnIndexReportClick(object sender, EventArgs e)
        {
            try
            {
                IndexReportControl indexReport = null;
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent document in dockPanel.Documents)
                {
                    indexReport = document as IndexReportControl;
                    if (indexReport != null)
                    {
                        indexReport.Show(dockPanel);
                        return;
                    }
                }

                indexReport = new IndexReportControl();
                indexReport.Show(dockPanel);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

        }

        /// <summary>
        /// Uses the same single-instance lookup as the index report, this time for the log viewer
        /// document.
        /// </summary>
        private void OnLogHistoryClick(object sender, EventArgs e)
        {
            try
            {
                LogViewerControl logViewer = null;
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent document in dockPanel.Documents)
                {
                    logViewer = document as LogViewerControl;
                    if (logViewer != null)
                    {
                        logViewer.Show(dockPanel);
                        return;
                    }
                }

                logViewer = new LogViewerControl();
                logViewer.Show(dockPanel);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion Viewers

        #region Print

        /// <summary>
        /// Invoke runs Inv_Print on parentForm's thread and blocks until it returns, so the print
        /// dialog is always created on the UI thread.
        /// </summary>
        private void OnPrintClick(object sender, EventArgs e)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new DefaultEventDelegate(Inv_Print), new object[] { sender, e });
                return;
            }
            Inv_Print(sender, e);
        }

        /// <summary>
        /// A single selected message node is printed by itself. Otherwise every message node in the
        /// selected group is collected and other node types are skipped. The options dialog opens
        /// only when at least one message is found.
        /// </summary>
        private void Inv_Print(object sender, EventArgs e)
        {
            try
            {
                INode node = dockViewEventProcessor.LastSelectedNode;
                if (node != null && node is LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode)
                {
                    INodeCollection messages = new INodeCollection(node);
                    PrintOptionsForm _PrintOptionsForm = new PrintOptionsForm(messages);
                    _PrintOptionsForm.ShowDialog();
                }
                else
                {
                    INodeCollection messages = new INodeCollection();
                    if (dockViewEventProcessor.LastSelectedNodeGroup != null)
                    {
                        foreach (INode nd in dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes)
                        {
                            if (nd is LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode)
                                messages.Add(nd);
                        }
                    }
                    // For example, a group of three nodes holding two message nodes opens the
                    // dialog with those two messages, and a group with none opens nothing.
                    if (messages.Count > 0)
                    {
                        PrintOptionsForm _PrintOptionsForm = new PrintOptionsForm(messages);
                        _PrintOptionsForm.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion Print

        #region Export Checked Stuff

        private void OnExportCheckedClick(object sender, EventArgs e)
        {
            try
            {
                // Null sender and arguments are passed on; choosing which checked data to export
                // is left to ExplorerManager.OnExportData.
                Common.ExplorerManager.OnExportData(null, null);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion Export Checked Stuff

        #region Generate Report
        /// <summary>
        /// A case with unsaved changes must be saved before a report is made. Answering anything
        /// but Yes, or having too little disk space, ends the handler without a report. After the
        /// wizard closes with OK, an ExtendReportTask is built from the wizard's choices and queued
        /// in the task pool.
        /// </summary>
        private void OnGenerateReportClick(object sender, EventArgs e)
        {
            try
            {
                if (Common.Model.ActiveCase.Changed)
                {
                    DialogResult result = MessageBox.Show(parentForm,
                                                          string.Format(Common.ResourceManager.GetMessage("ReportCaseChagedWarning"), Common.Model.ActiveCase.CaseNode.Name),
                                                          Common.ResourceManager.GetHeader("ReportsWizard.Save"),
                                                          MessageBoxButtons.YesNo,
                                                          MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                        return;
                    // Paths starting with "\\" or "//" are network paths and skip the free-space
                    // check. DriveInfo is built from the first character, which is the drive
                    // letter for a path such as "D:\Cases\x".
                    if (!Common.Model.ActiveCase.Path.StartsWith("\\") && !Common.Model.ActiveCase.Path.StartsWith("//"))
                    {
                        DriveInfo driveInfo = new DriveInfo(Common.Model.ActiveCase.Path[0].ToString());
                        if (Common.Config.MinCaseSize > driveInfo.TotalFreeSpace)
                        {
                            MessageBox.Show(Common.ResourceManager.GetMessage("LowSpaceSavingCase2"), Common.ResourceManager.GetHeader("Warning"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                    // This save runs synchronously on the UI thread, unlike OnSaveClick, which
                    // runs its save behind a WaitingForm.
                    Common.Model.ActiveCase.Save();
                }
                ReportsWizard reportWizard = new ReportsWizard();
                if (reportWizard.ShowDialog() == DialogResult.OK)
                {
                    // The report type goes to the task's constructor; the remaining settings are
                    // copied from the wizard below.
                    LanneTra.Tasks.Storage.ExtendReportTask task = new LanneTra.Tasks.Storage.ExtendReportTask(reportWizard.ReportType);
                    task.Report.InvestigatorInfo = reportWizard.CaseInfo;
                    task.Report.NewReportSettings = reportWizard.ReportSettings;
                    task.Report.FilePath = reportWizard.OutputPath;
                    task.Info.Source = Common.Model.ActiveCase.Path;
                    task.Info.Destination = reportWizard.OutputPath;
                    // The stored version text is the product name, then " v.", then the product
                    // version.
                    task.Report.P2cVersion = Application.ProductName + " v." + Application.ProductVersion;
                    // SuppFiles may be null, and supplementary files are copied only when the
                    // wizard returns a list.
                    if (reportWizard.SuppFiles != null)
                        task.Report.SuppFiles.AddRange(reportWizard.SuppFiles.ToArray());
                    // When investigator info is to be included, the properties panel is filled
                    // with the case node's data.
                    if (reportWizard.GeneralOptionsPage.IncludeInvInfo)
                        properties.SetData(Common.Model.ActiveCase.CaseNode);
                    // The task is only queued in TaskPool here; the handler returns without
                    // waiting for the report to be written.
                    Common.Model.TaskPool.Add(task);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion Generate Report

        #region Counting

        /// <summary>
        /// Acts as a toggle: a running forced computation is stopped, otherwise one is started, so
        /// clicking the same node a second time stops it.
        /// </summary>
        private void ProcessCounting(ICounterManager counter)
        {
            if (counter.ForceComputingRunning)
            {
                counter.StopForceCompute();
            }
            else
            {
                counter.StartForceCompute();
            }
        }

        /// <summary>
        /// Only the case's direct children that are mount points are visited, and each one is
        /// passed to CountMountPoint.
        /// </summary>
        private void CountCase(LanneTra.Nodes.CaseNode caseNode)
        {
            foreach (INode node in caseNode.Nodes)
            {
                LanneTra.Nodes.Storage.MountPointNode mp = node as LanneTra.Nodes.Storage.MountPointNode;
                if (mp != null)
                {
                    CountMountPoint(mp);
                }
            }
        }

        /// <summary>
        /// Each direct child implementing ICounterManager is toggled on its own, so when children
        /// are in mixed states the running ones stop and the idle ones start.
        /// </summary>
        private void CountMountPoint(LanneTra.Nodes.Storage.MountPointNode mountPointNode)
        {
            foreach (INode node in mountPointNode.Nodes)
            {
                ICounterManager counter = node as ICounterManager;
                if (counter != null)
                {
                    ProcessCounting(counter);
                }
            }
        }


        /// <summary>
        /// A node that is itself a counter is toggled directly. Case and mount point nodes pass the
        /// toggle to their children, and any other selection does nothing.
        /// </summary>
        private void OnStartCountingClick(object sender, EventArgs e)
        {
            try
            {
                INode node = dockViewEventProcessor.LastSelectedNode;
                ICounterManager counter = node as ICounterManager;
                if (counter != null)
                {
                    ProcessCounting(counter);
                }
                else if (node is LanneTra.Nodes.CaseNode)
                {
                    //Case
                    LanneTra.Nodes.CaseNode caseNode = node as LanneTra.Nodes.CaseNode;
                    CountCase(caseNode);

                }
                else if (node is LanneTra.Nodes.Storage.MountPointNode)
                {
                    //MountPoint
                    LanneTra.Nodes.Storage.MountPointNode mountPontNode = node as LanneTra.Nodes.Storage.MountPointNode;
                    CountMountPoint(mountPontNode);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion Counting

        #region Logging

        /// <summary>
        /// When the sender is a TraceListener, the local connection's memory info is written to
        /// that listener. Otherwise it goes to Trace, in both cases under the "Dev" category.
        /// </summary>
        private void OnLogProcessMemoryClick(object sender, EventArgs e)
        {
            try
            {
                string info = RefCounterChecker.GetProcessMemoryInfo(LanneTra.Model.Model.MainModel.ConnectionManager.LocalConnection);
                if (sender is TraceListener)
                    (sender as TraceListener).WriteLine(info, "Dev");
                else
                    Trace.WriteLine(info, "Dev");
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// ThreadStart serves as a parameterless delegate so the update can be invoked on
        /// parentForm's thread when the options change on another thread.
        /// </summary>
        private void LogOptions_LogOptionsChanged()
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ThreadStart(Inv_LogOptions_LogOptionsChanged));
                return;
            }
            Inv_LogOptions_LogOptionsChanged();
        }


        /// <summary>
        /// Tag becomes true only when full and extended logging are both on. The button text key
        /// ends in "True" or "False" from bool.ToString, so full logging on with extended off gives
        /// Tag false and the key "toolStripButtonEnableLogging.False".
        /// </summary>
        private void Inv_LogOptions_LogOptionsChanged()
        {
            try
            {
                toolStripButtonEnableLogging.Tag = Common.Config.LogOptions.EnableFullLogging
                                                   && Common.Config.LogOptions.EnableExtendedLogging;

                bool tag = (bool)toolStripButtonEnableLogging.Tag;

                toolStripButtonEnableLogging.Text = Common.ResourceManager.GetHeader("toolStripButtonEnableLogging." + tag.ToString());
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion Logging

        #region Application's Events


        #region ToolStripButtonEnableLogging

        private void OnEnableLogging(object sender, EventArgs e)
        {
            try
            {
                // Tag holds a bool, set by Inv_LogOptions_LogOptionsChanged at the start and on
                // every change of the log options.
                bool logging = (bool)toolStripButtonEnableLogging.Tag;
                // Both flags are set to the negated Tag. If only one flag was on, Tag was false,
                // so the click turns both on.
                logging = !logging;

                Common.Config.LogOptions.EnableFullLogging = logging;
                Common.Config.LogOptions.EnableExtendedLogging = logging;

                // The new flag values are published through OnLogOptionsChanged before the
                // confirmation box is shown. The message key uses the new state.
                Common.Config.LogOptions.OnLogOptionsChanged();

                MessageBox.Show(Common.ResourceManager.GetMessage("toolStripButtonEnableLogging." + logging.ToString()),
                                Common.ResourceManager.GetHeader("Information"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion ToolStripButtonEnableLogging

        /// <summary>
        /// The license wizard is shown with false. OnRegisterSuccess is called only when
        /// ShowLicenseWizard returns true.
        /// </summary>
        private void menuItemRegisterClick(object sender, EventArgs e)
        {
            try
            {
                bool isRegisterSuccessfull;
                bool isRegistered = Registration.ShowLicenseWizard(false, out isRegisterSuccessfull);

                if (isRegistered)
                {
                    Common.ExplorerManager.OnRegisterSuccess();
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }
        /// <summary>
        /// Returns at once after appClosed is set. Otherwise it opens the help file named "EMX.chm"
        /// from the application's base directory with an empty keyword.
        /// </summary>
        private void OnHelpClick(object sender, EventArgs e)
        {
            try
            {
                if (appClosed)
                {
                    return;
                }
                string path = String.Empty;
                path = dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm");
                
                Help.ShowHelp(dockPanel, path, String.Empty);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }
        /// <summary>
        /// Same as OnHelpClick but opens "EMX_How_To.chm".
        /// </summary>
        private void OnHowToClick(object sender, EventArgs e)
        {
            try
            {
                if (appClosed)
                {
                    return;
                }
                string path = String.Empty;
                path = dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX_How_To.chm");

                Help.ShowHelp(dockPanel, path, String.Empty);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        private void OnAboutClick(object sender, EventArgs e)
        {
            try
            {
                AboutForm about = new AboutForm();
                // The about box is modal and owned by parentForm.
                about.ShowDialog(parentForm);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Recomputes the File menu's enabled states each time the menu opens. Reports need an
        /// active case, export needs checked evidence, and deleting evidence needs a selected mount
        /// point. Printing follows the same selection rule as Inv_Print.
        /// </summary>
        private void menuItemFile_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                //Report
                menuItemGenerateReport.Enabled = (LanneTra.Model.Model.MainModel.ActiveCase != null);
                //Export
                menuItemExportChecked.Enabled = CaseHasCheckedFsEvidence();
                //DeleteEvidence
                menuItemDeleteEvidence.Enabled = false;
                if (dockViewEventProcessor.LastSelectedNode is LanneTra.Nodes.Storage.MountPointNode)
                {
                    menuItemDeleteEvidence.Enabled = true;
                }
                //Print
                menuItemPrint.Enabled = false;
                if (dockViewEventProcessor.LastSelectedNode is LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode)
                {
                    menuItemPrint.Enabled = true;
                }
                else
                {
                    // With no selected group, print stays disabled from the reset above and the
                    // method ends.
                    if (dockViewEventProcessor == null || dockViewEventProcessor.LastSelectedNodeGroup == null)
                    {
                        return;
                    }

                    // The first message node found in the group enables printing and ends the
                    // scan.
                    foreach (INode nd in dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes)
                    {
                        if (nd is LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode)
                        {
                            menuItemPrint.Enabled = true;
                            return;
                        }
                    }
                    menuItemPrint.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Reads the mount point from treeViewExplorer.SelectedNode, while the menu item's enabled
        /// state comes from dockViewEventProcessor. The deletion itself is delegated to
        /// MountPointContextMenu.DeleteMountPoint with the same sender and arguments. The bookmark
        /// button is disabled afterwards.
        /// </summary>
        private void OnDeleteEvidenceClick(object sender, EventArgs e)
        {
            try
            {
                LanneTra.Nodes.Storage.MountPointNode mountPointNode = (LanneTra.Nodes.Storage.MountPointNode)(treeViewExplorer.SelectedNode as object);
                if (mountPointNode == null)
                {
                    return;
                }
                MountPointContextMenu mountPointContextMenu = new MountPointContextMenu(mountPointNode);
                mountPointContextMenu.DeleteMountPoint(sender, e);
                toolStripButtonAddBookmark.Enabled = false;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void OmExitClick(object sender, EventArgs e)
        {
            parentForm.Close();
        }

        /// <summary>
        /// After a case is created, the callback posts OnAddEvidenceClick with BeginInvoke so
        /// adding evidence follows the new case. The lock on syncAppClosed with the appClosed check
        /// keeps it from posting once the application has closed. A null case posts nothing.
        /// </summary>
        private void OnNewCaseClick(object sender, EventArgs e)
        {
            CaseDelegate newCaseDel = null;
            try
            {
                if (newCaseDel == null)
                {
                    newCaseDel = delegate(Case _case)
                    {
                        if (_case != null)
                        {
                            lock (syncAppClosed)
                            {
                                if (!appClosed)
                                {
                                    parentForm.BeginInvoke(new EventHandler(OnAddEvidenceClick), new object[] { sender, e });
                                }
                            }
                        }
                    };
                }
                // The delegate captures this handler's sender and e, which are passed on to
                // OnAddEvidenceClick.
                DoNewCase(newCaseDel);   
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// The wizard starts in the configured cases folder. Nothing happens if it is cancelled or
        /// if CloseActiveCaseCheck returns false. Otherwise ChangeCase gets the chosen path, the
        /// case info and a wrapper callback that stores the folder and then calls del.
        /// </summary>
        private void DoNewCase(CaseDelegate del)
        {
            CaseDelegate chageCaseDel = null;
            {
                NewCaseWizard wizard = new NewCaseWizard();
                wizard.SelectedPath = Common.Config.CasesFolder;
                if (wizard.ShowDialog(parentForm) == DialogResult.OK)
                {
                    if (CloseActiveCaseCheck())
                    {
                        string path = wizard.SelectedPath;
                        CaseInfo caseInfo = wizard.CaseInfo;
                        if (chageCaseDel == null)
                        {
                            chageCaseDel = delegate(Case newCase)
                            {
                                // The folder is remembered even when newCase is null, unlike the
                                // open paths, which only store it for a non-null case. After Finish
                                // the wizard's path is the new case's file.
                                Common.Config.CasesFolder = Path.GetDirectoryName(wizard.SelectedPath);
                                // del may be null, in which case only the folder is stored.
                                if (del != null)
                                {
                                    del(newCase);
                                }
                            };
                        }
                        ChangeCase(path, caseInfo, chageCaseDel);
                    }
                }
            }     
        }

        /// <summary>
        /// Opens a file chosen in a dialog that starts in the cases folder. The callback passed to
        /// OpenCase stores the file's folder as the cases folder only when the case opened, meaning
        /// newCase is not null.
        /// </summary>
        private void OnOpenClick(object sender, EventArgs e)
        {
            try
            {
                CaseDelegate caseDel = null;
                // The using block disposes the dialog when the block ends. The callback reads
                // openFileDialog.FileName through the captured variable.
                using (System.Windows.Forms.OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.InitialDirectory = Common.Config.CasesFolder;
                    openFileDialog.Filter = Common.ResourceManager.GetMessageExt("CaseFilterAll");
                    if (openFileDialog.ShowDialog(parentForm) == DialogResult.OK)
                    {
                        string path = openFileDialog.FileName;
                        if (caseDel == null)
                        {
                            caseDel = delegate(Case newCase)
                            {
                                if (newCase != null)
                                {
                                    Common.Config.CasesFolder = Path.GetDirectoryName(openFileDialog.FileName);
                                }
                            };
                        }
                        OpenCase(path, caseDel);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            try
            {
                // The free-space rule is the same as for reports, and only local drive paths are checked.
                if (Common.Model.ActiveCase != null && !Common.Model.ActiveCase.Path.StartsWith("\\") && !Common.Model.ActiveCase.Path.StartsWith("//"))
                {
                    DriveInfo driveInfo = new DriveInfo(Common.Model.ActiveCase.Path[0].ToString());
                    if (Common.Config.MinCaseSize > driveInfo.TotalFreeSpace)
                    {
                        MessageBox.Show(Common.ResourceManager.GetMessage("LowSpaceSavingCase2"), Common.ResourceManager.GetHeader("Warning"),
                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // SaveRun runs as the WaitingForm's work. ShowDialog blocks until SaveRun closes
                // the form, and waitingForm is set first so SaveRun can reach it, then cleared
                // afterwards.
                if (Common.Model.ActiveCase != null)
                {
                    waitingForm = new WaitingForm(new ThreadStart(SaveRun));
                    waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.CaseUpdate");
                    waitingForm.ShowDialog(parentForm);
                    waitingForm = null;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// A ThreadAbortException is swallowed so an aborted save ends quietly. The finally block
        /// closes the waiting form on every outcome, which lets ShowDialog in OnSaveClick return.
        /// </summary>
        private void SaveRun()
        {
            try
            {
                Common.Model.ActiveCase.Save();
            }
            catch (ThreadAbortException)
            { }
            catch(Exception ex)
            {
                 ProcessException(ex);
            }
            finally
            {
                waitingForm.SafeClose();
            }
        }

        /// <summary>
        /// Save As is refused with a warning while the task pool has running serializable tasks.
        /// SaveAs is called only when GetValidPath returns true.
        /// </summary>
        private void OnSaveAsClick(object sender, EventArgs e)
        {
            try
            {
                if (Common.Model.ActiveCase != null)
                {
                    if (Common.Model.TaskPool.HasRunningSerializableTasks())
                    {
                        MessageBox.Show(Common.ResourceManager.GetMessage("CaseSaveAsTaskWarning"), Common.ResourceManager.GetHeader("Warning"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    string filePath;
                    if (GetValidPath(out filePath))
                    {
                        SaveAs(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Once CloseActiveCaseCheck agrees, the viewer buttons are hidden and closing is posted
        /// with BeginInvoke, so the waiting form opens after this handler has returned.
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e)
        {
            try
            {
                if (CloseActiveCaseCheck())
                {
                    toolStripButtonText.Visible = false;
                    toolStripButtonHex.Visible = false;
                    toolStripButtonFileViewer.Visible = false;
                    parentForm.BeginInvoke(new ThreadStart(ShowWaitingFormCaseClosing));
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }

        }

        /// <summary>
        /// Follows the same WaitingForm pattern as OnSaveClick, with CloseCase as the work.
        /// </summary>
        private void ShowWaitingFormCaseClosing()
        {
            waitingForm = new WaitingForm(new ThreadStart(CloseCase));
            waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.CaseClose");
            waitingForm.ShowDialog(parentForm);
            waitingForm = null;
        }

        /// <summary>
        /// The case is closed by setting ActiveCase to null. As in SaveRun, the finally block
        /// closes the waiting form whatever happens.
        /// </summary>
        private void CloseCase()
        {
            try
            {
                Common.Model.ActiveCase = null;
            }
            catch (ThreadAbortException)
            { }
            catch(Exception ex)
            {
                 ProcessException(ex);
            }
            finally
            {
                waitingForm.SafeClose();
            }
        }

        /// <summary>
        /// Rebuilds the recent cases submenu each time it opens, with one item per configured path.
        /// Each item stores its path in Tag and is numbered from 1. If nothing was added, including
        /// after an exception, the finally block puts in menuItemRecentCasesEmpty.
        /// </summary>
        private void OnMenuItemRecentCasesOpening(object sender, EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ToolStripItem item in menuItemRecentCases.DropDownItems)
                {
                    // Items created below carry their path in Tag. Their Click handler is detached
                    // before Clear, so a rebuild does not leave handlers attached to removed
                    // items.
                    if (item.Tag != null)
                        item.Click -= OnSelectRecentCaseClick;
                }
                menuItemRecentCases.DropDownItems.Clear();

                if (Common.Config.RecentCases != null)
                {
                    int count = 0;
                    foreach (string projectPath in Common.Config.RecentCases)
                    {
                        ToolStripMenuItem menuItem = new ToolStripMenuItem();
                        menuItem.Tag = projectPath;
                        menuItem.Image = Common.ImageKeeper.GetImage("case");
                        count++;
                        // The number is right-aligned in two characters followed by two spaces:
                        // the third path "C:\a.case" shows as " 3  C:\a.case".
                        menuItem.Text = string.Format("{0,2}  {1}", count, projectPath);
                        menuItem.Click += new EventHandler(OnSelectRecentCaseClick);
                        menuItemRecentCases.DropDownItems.Add(menuItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                if (menuItemRecentCases.DropDownItems.Count == 0)
                {
                    menuItemRecentCases.DropDownItems.Add(menuItemRecentCasesEmpty);
                }
            }
        }

        /// <summary>
        /// The path comes from the clicked item's Tag. As with OnOpenClick, its folder becomes the
        /// cases folder only when the case opens.
        /// </summary>
        private void OnSelectRecentCaseClick(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem menuItem = (sender as ToolStripMenuItem);
                if (menuItem != null)
                {
                    string path = menuItem.Tag as string;
                    OpenCase(path, delegate (Case newCase)
                        {
                            if (newCase != null)
                            {
                                Common.Config.CasesFolder = Path.GetDirectoryName(path);
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Asks for a save path and warns on characters that are invalid in the path or file name.
        /// It returns false on cancel, leaving filepath "". For local drives with too little free
        /// space, OK asks again and Cancel returns false, while network paths skip that check.
        /// </summary>
        private bool GetValidPath(out string filepath)
        {
            filepath = "";
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Common.ResourceManager.GetMessageExt("CaseFilter");
                saveFileDialog.InitialDirectory = Common.Config.CasesFolder;
                if (saveFileDialog.ShowDialog(parentForm) == System.Windows.Forms.DialogResult.OK)
                {
                    // The whole path is checked against invalid path characters, and the file name
                    // part alone against invalid file name characters.
                    if (saveFileDialog.FileName.IndexOfAny(Path.GetInvalidPathChars()) != -1 || Path.GetFileName(saveFileDialog.FileName).IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                    {
                        MessageBox.Show(parentForm, Common.ResourceManager.GetMessage("WrongSymbolsInCasePathError"), Common.ResourceManager.GetHeader("Warning"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    filepath = saveFileDialog.FileName;
                    // The folder is stored before the free-space check, so the next dialog starts
                    // there even if this path is then rejected.
                    Common.Config.CasesFolder = Path.GetDirectoryName(saveFileDialog.FileName);
                }
                if (filepath == "")
                {
                    return false;
                }

                if (!filepath.StartsWith("\\") && !filepath.StartsWith("//"))
                {
                    DriveInfo driveInfo = new DriveInfo(filepath[0].ToString());
                    if (Common.Config.MinCaseSize > driveInfo.TotalFreeSpace)
                    {
                        if (MessageBox.Show(Common.ResourceManager.GetMessage("LowSpaceSavingCase"), Common.ResourceManager.GetHeader("Warning"),
                                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK)
                        {
                            // Each OK opens a new dialog through recursion. This repeats until a
                            // drive with enough space is chosen or the user cancels.
                            return GetValidPath(out filepath);
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            return true;
        }

        private void OnNewTabClick(object sender, EventArgs e)
        {
            // Every click adds another document container; unlike the report and log viewers,
            // existing ones are not reused.
            CommanderControlLib.Views.DocumentContainer newIE = new CommanderControlLib.Views.DocumentContainer();
            newIE.Show(dockPanel);
        }

        #region ViewDropDownOpening

        private void OnViewersRTFClick(object sender, EventArgs e)
        {
            try
            {
                // The check mark is flipped first and then decides whether chatRtf is shown or
                // hidden.
                menuItemViewersRTF.Checked = !menuItemViewersRTF.Checked;
                if (menuItemViewersRTF.Checked)
                {
                    chatRtf.Show(dockPanel);
                }
                else
                {
                    chatRtf.Hide();
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Records the URL of each open document container that has a view, and the URL of the
        /// active one, then restores the default layout. The recorded URLs are reopened in the
        /// finally block, so this happens even if RestoreDefaultLayout throws.
        /// </summary>
        private void OnRestoreLayoutClick(object sender, EventArgs e)
        {
            string singleActiveURL = null;
            CommanderControlLib.Views.DocumentContainer invActive = null;
            List<string> urls = new List<string>();
            try
            {
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent document in dockPanel.Documents)
                {
                    CommanderControlLib.Views.DocumentContainer sIE = document as CommanderControlLib.Views.DocumentContainer;
                    if (sIE != null && sIE.View != null)
                    {
                        urls.Add(sIE.View.URL);
                    }
                }

                CommanderControlLib.Views.DocumentContainer tmpSIE = dockPanel.ActiveDocument as CommanderControlLib.Views.DocumentContainer;
                if (tmpSIE != null && tmpSIE.View != null)
                {
                    singleActiveURL = tmpSIE.View.URL;
                }

                RestoreDefaultLayout();
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                try
                {
                    // LockPopulate is set under SynLockPopulate while containers are recreated.
                    // The inner finally clears it even if reopening fails.
                    lock (dockViewEventProcessor.SynLockPopulate)
                    {
                        dockViewEventProcessor.LockPopulate = true;
                    }
                    // Each container is shown, and its URL is opened only after WaitToInitialize
                    // returns.
                    foreach (string url in urls)
                    {
                        CommanderControlLib.Views.DocumentContainer newSIE = new CommanderControlLib.Views.DocumentContainer();
                        newSIE.Show(dockPanel);
                        newSIE.WaitToInitialize();
                        newSIE.SafeOpenURL(url);
                        // If two containers had the same active URL, the last one recreated is the
                        // one made active.
                        if (singleActiveURL == url)
                        {
                            invActive = newSIE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ProcessException(ex);
                }
                finally
                {
                    lock (dockViewEventProcessor.SynLockPopulate)
                    {
                        dockViewEventProcessor.LockPopulate = false;
                    }
                    // invActive stays null when no container was active before or no reopened URL
                    // matched, and then no container is reactivated.
                    if (singleActiveURL != null && invActive != null)
                    {
                        invActive.Show(dockPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Each time the View menu opens, its check marks are synced with the panels' real
        /// visibility and with the viewer toolbar buttons.
        /// </summary>
        private void OnViewDropDownOpening(object sender, EventArgs e)
        {
            try
            {
                menuItemViewExplorer.Checked = !treeViewExplorer.IsHidden;
                menuItemViewTypes.Checked = !treeViewTypes.IsHidden;
                menuItemViewHashes.Checked = !treeViewHashes.IsHidden;
                menuItemViewBookmarks.Checked = !treeViewBookmarks.IsHidden;
                menuItemViewProperties.Checked = !properties.IsHidden;
                menuItemViewLog.Checked = !commonLog.IsHidden;

                menuItemViewTasks.Checked = !taskList.IsHidden;

                menuItemViewersText.Checked = toolStripButtonText.Checked;
                menuItemViewersHex.Checked = toolStripButtonHex.Checked;
                
                menuItemViewersFileViewer.Checked = toolStripButtonFileViewer.Checked;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }
        private void OnViewExplorerClick(object sender, EventArgs e)
        {
            try
            {
                if (treeViewExplorer.IsHidden)
                {
                    treeViewExplorer.Show(dockPanel);
                }
                else
                {
                    treeViewExplorer.Hide();
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            // The check mark is set after the try block so it matches the explorer's final
            // visibility even if Show or Hide threw.
            menuItemViewExplorer.Checked = !treeViewExplorer.IsHidden;
        }

        #endregion ViewDropDownOpening

        #endregion Application's Events
    }


}
