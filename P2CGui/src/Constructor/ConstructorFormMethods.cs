/*
 * Event handlers and helpers for the main case window, covering case opening, creation, saving and
 * closing, view refresh, exportability and enablement checks, error reporting, and low-disk
 * warnings. Long work runs off the UI thread, either on a new thread or under a modal WaitingForm,
 * and hands its result back with parentForm.BeginInvoke or Invoke. Many of those hand-backs first
 * check appClosed under syncAppClosed, so nothing is posted once the application is closing. Case
 * changes set dockViewEventProcessor.LockOpenView, disable the form, load on the waiting form's
 * worker, and then unlock and re-enable in CaseChanged.
 */
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using CommanderControlLib;
using CommanderControlLib.Controls;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using CommanderControlLib.Views;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using UtilsLib.Generic;
using dorlafen.Interfaces.CaseDB;
using ProcessExceptionDelegate = LanneTra.Model.ProcessExceptionDelegate;

namespace P2CGui.Constructor {
	public partial class Constructor : IToolButtonValues {

		/// <summary>
		/// Opens the window list for dockPanel modally over parentForm; any failure is routed
		/// through ProcessException.
		/// </summary>
		void OnWindowWindowsClick(object sender, EventArgs e) {
			try {
			
				CommanderControlLib.Forms.WindowsForm windowsForm = new CommanderControlLib.Forms.WindowsForm(dockPanel);
				windowsForm.ShowDialog(parentForm);

			}
			catch (Exception ex) {
			  ProcessException(ex);
			}
		}

		void OnDeleteAllBookmarkClick(object sender, EventArgs e) {
			try {
				
				treeViewBookmarks.DeleteAllBookmarks(sender, e);
		    
			}
			catch (Exception ex) {
			  ProcessException(ex);
			}

		}

		/// <summary>
		/// Runs synchronously against the model; CheckCaseHasIndexedFiles wraps it so callers can
		/// get the answer without blocking the UI thread.
		/// </summary>
		bool CaseHasIndexedFiles() {
			
			return LanneTra.Model.Model.MainModel.CaseHasIndexedFiles();

		}


		bool CaseHasEmailEvidence() {
			return CaseHasSpecifiedEvidence("NEMX", false);
		}

		bool CaseHasCheckedFsEvidence() {
			return CaseHasSpecifiedEvidence("FS", true);
		}

		/// <summary>
		/// Scans only the direct children of the active case node that are mount points, and tests
		/// only each mount point's first child for the evidence type. With testCheckedState false,
		/// the check state is ignored. With it true, a checked or partly checked mount point
		/// counts, and an unchecked one does not. Returns false when there is no active case.
		/// </summary>
		bool CaseHasSpecifiedEvidence(string evType, bool testCheckedState) {
			if (Common.Model.ActiveCase != null && Common.Model.ActiveCase.CaseNode != null) {
				foreach (INode node in Common.Model.ActiveCase.CaseNode.Nodes) {
					MountPointNode mountPoint = node as MountPointNode;
					if (mountPoint != null && mountPoint.Nodes.Count > 0 && 
						NodeTypeAttribute.ContainsNodeType(mountPoint.Nodes[0], evType) ) {
						if (!testCheckedState || mountPoint.CheckState != NodeCheckState.Unchecked) {
							return true;
						}
					}
				}
			}
			return false;
		}

		
		/// <summary>
		/// Off the UI thread the work runs inline. On the UI thread it is started through the
		/// delegate's BeginInvoke, which runs it on a thread-pool thread, so the UI never blocks.
		/// Either way, del receives the result on the UI thread.
		/// </summary>
		void CheckCaseHasIndexedFiles(HasIndexedFilesResultDelegate del) {
			
			if (parentForm.InvokeRequired) {

				CheckCaseHasIndexedFilesRun(del);

			} else {
				
				// BeginInvoke
				CheckCaseHasIndexedFilesRunDelegate caller = CheckCaseHasIndexedFilesRun;
				caller.BeginInvoke(del, null, null);

			}
			
		}



		void CheckCaseHasIndexedFilesRun(HasIndexedFilesResultDelegate del) {
			
			bool result = false;
				
			try {
				
				result = CaseHasIndexedFiles();

			} catch (Exception ex) {
				ProcessException(ex);
			} finally {

				// Without a created window handle, BeginInvoke would throw, so in that case del is
				// never called. After an exception, del still receives false.
				if (parentForm.IsHandleCreated) {

					parentForm.BeginInvoke(del, new object[] { result });

				}

			}
		}


		/// <summary>
		/// Invoke, not BeginInvoke, is used so that result.Value is set before this method returns
		/// to a background caller.
		/// </summary>
		void CheckCaseProduct(ObjectRef<bool> result) {
			
			if (parentForm.InvokeRequired) {
				
				parentForm.Invoke(new CheckCasePermissionsDelegate(Inv_CheckCaseProduct), new object[] { result });

			} else {
				
				Inv_CheckCaseProduct(result);

			}
		}

		void Inv_CheckCaseProduct(ObjectRef<bool> result) {
			
			try {

				result.Value = CheckCaseProduct();

			} catch (Exception ex) {
				
				ProcessException(ex);

			}

		}

		/// <summary>
		/// Returns true unconditionally, so result.Value ends up true unless an exception
		/// interrupts the assignment.
		/// </summary>
		bool CheckCaseProduct() {
			
			return true;

		}


		/// <summary>
		/// Returns true only when the file exists and the active case may be closed. The change
		/// itself then completes asynchronously through ChangeCase, so true does not mean the case
		/// is already loaded.
		/// </summary>
		bool OpenCase(string path, CaseDelegate del) {
			
			if (!File.Exists(path)) {
				
				MessageBox.Show(parentForm, Common.ResourceManager.GetMessage("CaseFileNotFound"),
				  Common.ResourceManager.GetHeader("Warning"),
				  MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

			}
			else {


				if (parentForm.WindowState == FormWindowState.Minimized)
					parentForm.WindowState = FormWindowState.Normal;

				parentForm.Activate();
				
				if (CloseActiveCaseCheck()) {

					ChangeCase(path, null, del);

					return true;

				}

			}

			return false;

		}

		bool IsCanClose() {
			
			if (!CloseActiveCaseCheck())
				return false;

			return true;
		}


		/// <summary>
		/// Returns true when the current case may be replaced or the window closed. It returns
		/// false if the task list refuses, if the user cancels the unsaved-changes prompt, if the
		/// drive is too full to save, or if anything throws.
		/// </summary>
		bool CloseActiveCaseCheck() {
			
			try {
				
				if (Common.Model.ActiveCase != null) {

					if (!taskList.CheckClosing())
						return false;

					if (Common.Model.ActiveCase.Changed) {

						DialogResult dr = MessageBox.Show(parentForm, string.Format(Common.ResourceManager.GetMessage("CaseChagedWarning"),
							Common.Model.ActiveCase.CaseNode.Name),
							Common.ResourceManager.GetHeader("Warning"),
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);

						if (dr == DialogResult.Yes) {

							// Paths starting with a backslash or "//" are treated as network paths
							// and skip the free-space test. For a path such as "D:\cases\a" the
							// drive is "D".
							if (!Common.Model.ActiveCase.Path.StartsWith(@"\") && !Common.Model.ActiveCase.Path.StartsWith("//")) {

								System.IO.DriveInfo di = new DriveInfo(Common.Model.ActiveCase.Path[0].ToString());

								// When the drive has less free space than Config.MinCaseSize,
								// saving is refused and the close is cancelled instead of risking
								// a partial save.
								if (Common.Config.MinCaseSize > di.TotalFreeSpace) {

									MessageBox.Show(Common.ResourceManager.GetMessage("LowSpaceSavingCase2"), Common.ResourceManager.GetHeader("Warning"),
										MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

									return false;

								}

							}

							Common.Model.ActiveCase.Save();

							return true;

						} else if (dr == DialogResult.No) {

							return true;

						} else {

							return false;

						}

					}

				}

			}
			catch (Exception ex) {

				Inv_ProcessException(ex);

				return false;

			}

			return true;

		}

		bool IsBookmarkExportable(INode node) {

			BookmarkNode bm = node as BookmarkNode;
			if (bm != null) {
				
				// Bookmarks whose URL matches searchUrlRegex point at a task. Group 1 is parsed as
				// the task id, and Convert.ToInt32 throws if that group is not a 32-bit integer.
				Match m = searchUrlRegex.Match(bm.URL);
				if (m.Success) {

					int taskid = Convert.ToInt32(m.Groups[1].ToString());

					ITask task = Common.Model.TaskPool.FindTaskByID(taskid);

					// A task bookmark is exportable only while its task still exists and has not
					// reached Indexed or IndexedWithErrors.
					return task != null && task.TaskState != TaskState.Indexed && task.TaskState != TaskState.IndexedWithErrors;

				}

				// Other bookmarks are exportable unless they are AppBookmark entries.
				return bm != null && bm.Datatype != dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType.AppBookmark;
			
			}

			return false;
			
		}

		/// <summary>
		/// Index, mail (NEMX) and file-system (FS) nodes always qualify. Other acquirable types
		/// qualify only when their parent exists and is not a mount point, which excludes top-level
		/// evidence roots.
		/// </summary>
		bool IsExportable(INode node) {

			if (LanneTra.NodesLogic.NodeTypeAttribute.ContainsNodeTypes(node, new string[] { "Index", "NEMX", "FS" }))
				return true;

			if (IsBookmarkExportable(node))
				return true;

			if (node.Parent != null && !(node.Parent is MountPointNode) && LanneTra.NodesLogic.NodeTypeAttribute.ContainsNodeTypes(node, acquirableTypes))
				return true;

			return false;
		}

		/// <summary>
		/// Can be called from any thread; the message box is always shown later on the UI thread by
		/// Inv_ProcessException. All failures inside are swallowed so that error reporting cannot
		/// raise a new error.
		/// </summary>
		void ProcessException(Exception ex) {
			
			try {
				
        try {
          Trace.WriteLine(ex);
        }
        catch (Exception) { }
				
				// On out-of-memory, a full collection, pending finalizers and a second collection
				// try to free memory before any UI work is attempted.
				if (ex is OutOfMemoryException || ex.InnerException is OutOfMemoryException) {
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}

				lock (syncAppClosed)
					if (appClosed)
						return;

				// OpenFailedException is only traced, never shown to the user.
				if (!(ex is LanneTra.NativeWrappers.OpenFailedException)) {

					parentForm.BeginInvoke(new ProcessExceptionDelegate(Inv_ProcessException), new object[] { ex });

				}
			}
			catch (Exception) { }

		}

		void ProcessFirebirdException(DbException ex) {
			// Builds a resource key from the error code. When GetMessage hands back the key
			// unchanged, no localized text exists, and the exception's own message is shown
			// instead.
			string textTag = "FbException." + ex.ErrorCode;
			string tag = Common.ResourceManager.GetMessage(textTag);
			if (textTag == tag) {
				tag = ex.Message;
			}

			MessageBox.Show(parentForm, tag,
					Common.ResourceManager.GetHeader("Warning"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

		}

		/// <summary>
		/// Must run on the UI thread. AgentIsMissingException sets forceClose and closes the main
		/// form. Database errors get their own message lookup, and any other exception's Message is
		/// used as a resource key.
		/// </summary>
		void Inv_ProcessException(Exception ex) {

			try {
				if (ex is LanneTra.NativeWrappers.AgentIsMissingException) {
					forceClose = true;
					parentForm.Close();
					return;
				}

				if (ex is DbException) {
					ProcessFirebirdException((DbException)ex);
				  return;
				}

				string errorString = Common.ResourceManager.GetMessage(ex.Message);

				MessageBox.Show(parentForm, errorString,
					Common.ResourceManager.GetHeader("Warning"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

			}
			catch (Exception ex1) {
			  Trace.WriteLine(new Exception("Error in ProcessException", ex1));
			}

		}
		

		/// <summary>
		/// Refreshes on a new dedicated thread running RefreshThreadRun. The other overload lets a
		/// caller choose how the packed argument array is started.
		/// </summary>
		void StartRefresh(ThreadStart inRefresh, ThreadStart afterRefresh) {

			StartRefresh(
				(obj) => {

					Thread t = new Thread(new ParameterizedThreadStart(RefreshThreadRun));
					t.Start(obj);

				}, inRefresh, afterRefresh
			);

		}

		/// <summary>
		/// Must run on the UI thread. It records each document tab's current or pending URL, closes
		/// the views, drops branched trees and the node selection, and only then starts the
		/// refresh. The argument array is always ordered as URLs, inRefresh, afterRefresh.
		/// </summary>
		void StartRefresh(ParameterizedThreadStart doStart, ThreadStart inRefresh, ThreadStart afterRefresh) {

			List<KeyValuePair<string, DocumentContainer>> URLs =
					new List<KeyValuePair<string, DocumentContainer>>();

			foreach (IDockContent content in new List<IDockContent>(dockPanel.Documents)) {
				
				DocumentContainer container = content as DocumentContainer;
				if (container != null) {
					if (container.View != null && container.View.ActiveNode != null && container.View.ActiveNode.URL != null) {
						URLs.Add(new KeyValuePair<string, DocumentContainer>(container.View.ActiveNode.URL, container));
					} else
						if (container.NavigatingURL != null) {
							URLs.Add(new KeyValuePair<string, DocumentContainer>(container.NavigatingURL, container));
						}
					
					container.CloseView();
				}

			}

			ClearBrunchedTrees();
			((INodeProcessor)dockViewEventProcessor).OnNodeSelected(null);
			
			doStart(new object[] { URLs, inRefresh, afterRefresh });

		}

		/// <summary>
		/// Clears the case node and runs inRefresh on the worker thread. The finally block posts
		/// EndRefresh unless the app is closing, and it does so even after a thread abort, because
		/// the return inside try still passes through finally.
		/// </summary>
		void RefreshThreadRun(object obj) {
			
			List<KeyValuePair<string, DocumentContainer>> URLs = null;
			ThreadStart afterRefresh = null;
			try {
				
				try {
					
					object[] objs = (object[])obj;

					URLs = (List<KeyValuePair<string, DocumentContainer>>)objs[0];
					

					ThreadStart inRefresh = (ThreadStart)objs[1];
					afterRefresh = (ThreadStart)objs[2];

					Common.Model.ActiveCase.CaseNode.Clear();
					
					if (inRefresh != null)
						inRefresh();

				}
				catch (ThreadAbortException) {
					return;
				}
				catch (Exception ex) {
					Common.ExplorerManager.OnProcessException(ex);
				}
			}
			finally {
				lock (syncAppClosed)
					if (!appClosed)
						parentForm.BeginInvoke(new URLRefreshDelegate(EndRefresh), new object[] { URLs, afterRefresh });

			}

		}

		/// <summary>
		/// Runs on the UI thread after the worker. It calls afterRefresh, restores branched trees,
		/// rebuilds the explorer tree while processing is locked, and reopens the saved URLs.
		/// </summary>
		void EndRefresh(List<KeyValuePair<string, DocumentContainer>> URLs, ThreadStart afterRefresh) {
			
			try {
				
				lock (syncAppClosed)
					if (appClosed)
						return;

				if (afterRefresh != null)
					afterRefresh();

				if (LanneTra.Model.Model.MainModel.ActiveCase != null) {
					
					RestoreBranchedURLs(Common.Model.ActiveCase);

					treeViewExplorer.LockProcessing(
						delegate() {
							
							treeViewExplorer.RefillRootNode(LanneTra.Model.Model.MainModel.ActiveCase.CaseNode);

						}
					);

					OpenInExistingTabs(URLs);

				}

			}
			catch (Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void OpenInExistingTabs(List<KeyValuePair<string, DocumentContainer>> URLs) {
			foreach (KeyValuePair<string, DocumentContainer> item in URLs) {
				// Tabs the user closed during the refresh are skipped.
				if (!item.Value.Closed) {
					item.Value.SafeOpenURL(item.Key);
				}
			}
		}

		void OpenURL(string URL) {

			DocumentContainer container = new DocumentContainer();
			container.Show(dockPanel);
			// The container is shown and given time to initialize before a URL is opened in it.
			container.WaitToInitialize();
			container.SafeOpenURL(URL);

		}

		void ClearBrunchedTrees() {
		
			// The trees are collected first so that dockPanel.Contents is not enumerated while
			// trees are being disposed and detached from the panel.
			List<BranchedTreeViewControl> trees = new List<BranchedTreeViewControl>();
			
			foreach (IDockContent content in dockPanel.Contents) {
				
				BranchedTreeViewControl branchedTree = content as BranchedTreeViewControl;
				if (branchedTree != null) {

					trees.Add(branchedTree);

				}

			}

			foreach (BranchedTreeViewControl branchedTree in trees ) {
				
				branchedTree.Dispose();

				branchedTree.DockPanel = null;

			}

		}

		void RestoreBranchedURLs(LanneTra.Model.Case _case) {
			
			try {

				// branchRestorers is locked on every access because restorer_Finished may modify
				// it from another thread.
				lock (branchRestorers) {

					branchRestorers.Clear();

				}

				if (_case != null) {

					foreach (BranchedURL branch in _case.BranchedURLs) {

						// A branch with ParentId 0 is a root, and each root gets one restorer
						// holding the root plus its direct children. For example, with ids 1
						// (parent 0), 2 (parent 1) and 3 (parent 2), one restorer gets [1, 2], and
						// branch 3 belongs to no list.
						if (branch.ParentId == 0) {

							List<BranchedURL> url = new List<BranchedURL>();
							url.Add(branch);

							foreach (BranchedURL ibranch in _case.BranchedURLs) {

								if (ibranch.ParentId == branch.Id) {
									url.Add(ibranch);
								}
							}

							BranchesRestorer restorer = new BranchesRestorer(url);
							lock (branchRestorers) {

								branchRestorers.Add(restorer);

							}
							// The handler is attached after the restorer joins the list and before
							// DoRun, so that a finish is always counted against the list.
							restorer.Finished += new BranchesRestorer.BranchesRestorerDelegate(restorer_Finished);
							restorer.DoRun();

						}

					}

				}
			}
			catch (Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void restorer_Finished(BranchesRestorer restorer) {
			try {
				lock (branchRestorers) {
					branchRestorers.Remove(restorer);

					// When the last restorer finishes, focus is handed back through Inv_FocusPanel
					// on the UI thread.
					if (branchRestorers.Count == 0) {
						parentForm.BeginInvoke(new ThreadStart(Inv_FocusPanel));
					}
				}
			} catch (Exception ex) {
				ProcessException(ex);
			}
		}


		void Inv_FocusPanel() {
			
			try {
				
				// The explorer panel is brought forward only if branched trees exist.
				lock (branchedTrees) {

					if (branchedTrees.Count > 0)
						treeViewExplorer.Show(dockPanel);

				}
			} catch (Exception ex) {

				ProcessException(ex);

			}
		}

		void SaveAs(string filepath) {

			string message = null;

			// Saving is refused while an indexing or index-linking task is running, and the user
			// is told which one.
			if (Common.Model.TaskPool.CheckRunningIndexTasks()) {

				message = Common.ResourceManager.GetMessage("FailedIndexTaskRunning");

			}
			else if (Common.Model.TaskPool.CheckRunningIndexLinkingTask()) {

				message = Common.ResourceManager.GetMessage("FailedIndexLinkingTaskRunning");

			}

			if (message != null) { // cancel saving
				
				MessageBox.Show(parentForm, message,
					Common.ResourceManager.GetHeader("Warning"),
					 MessageBoxButtons.OK, MessageBoxIcon.Exclamation
				);
				
				return;

			}

			parentForm.Enabled = false;

			// ShowDialog blocks this UI call until SaveAsRun closes the waiting form. parentForm
			// stays disabled until SaveAsFinished.
			waitingForm = new WaitingForm(new ParameterizedThreadStart(SaveAsRun), filepath);
			waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.CaseCopy");
			
			waitingForm.ShowDialog(parentForm);
			
			waitingForm = null;

		}

		void SaveAsRun(Object ob) {
			
			string path = (string)ob;

			try {

				
				// A false result from SaveAs turns path into null, which tells SaveAsFinished not
				// to record a recent case.
				if (!Common.Model.ActiveCase.SaveAs(path)) {

					path = null;

				}

			}
			catch (ThreadAbortException) {
			}
			catch (Exception ex) {

				ProcessException(ex);

			}
			finally {

				lock (syncAppClosed)
					if (!appClosed)
						parentForm.BeginInvoke(new SaveAsDelegate(SaveAsFinished), new object[] { path });

				// The waiting form is closed after SaveAsFinished has been posted, so the finish
				// runs once the dialog has returned.
				waitingForm.SafeClose();
			}

		}

		void SaveAsFinished(string filepath) {
			
			try {

				parentForm.Enabled = true;

				// The title is rebuilt from ActiveCase.Path whether or not saving succeeded.
				parentForm.Text = CommanderControlLib.Common.GetApplicationTitle() + " - " + Path.GetFileName(Common.Model.ActiveCase.Path);

				if (filepath != null) {
					
					Common.Config.AddRecentCase(filepath);
					Trace.WriteLine(string.Format(Common.ResourceManager.GetMessage("CaseSaved"), Common.Model.ActiveCase.Info.CaseName));

				}

			}
			catch (Exception ex) {

				ProcessException(ex);

			}
		}


		void ChangeCase(string path, dorlafen.Interfaces.CaseDB.CaseInfo caseInfo, CaseDelegate caseChangeFinished) {

			// While LockOpenView is true no views are opened. CaseChanged resets it once the new
			// case is in place.
			lock (dockViewEventProcessor.LockOpenView) {

				dockViewEventProcessor.LockOpenView.Value = true;

			}

			((INodeProcessor)dockViewEventProcessor).OnNodeSelected(null);


			parentForm.Enabled = false;

			// The argument array is wrapped in a one-element array. BeginInvoke spreads its params
			// array into separate arguments, and the single ParameterizedThreadStart argument must
			// be the whole inner array.
			parentForm.BeginInvoke(new ParameterizedThreadStart(ShowWaitingFormCaseChanging), new object[] { 
        new object[] { path, caseInfo, caseChangeFinished } 
      });

		}

		/// <summary>
		/// The case ChangeCaseThreadRun loaded, null when loading failed; read once the waiting form has closed.
		/// </summary>
		LanneTra.Model.Case changedCase;

		void ShowWaitingFormCaseChanging(object ob) {
			try {

				waitingForm = new WaitingForm(new ParameterizedThreadStart(ChangeCaseThreadRun), ob);
				waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.CaseOpen");
				
				waitingForm.ShowDialog(parentForm);

				waitingForm = null;

				// CaseChanged runs once the waiting form's loop has ended: under Mono that loop first runs
				// all that was posted to the window, so the dialogs that follow a case change would run
				// inside it and keep it open.
				CaseChanged(changedCase, (CaseDelegate)((object[])ob)[2]);

			}
			catch (Exception ex) {

				ProcessException(ex);

			}
		}

		/// <summary>
		/// Runs on the waiting form's worker. With caseInfo null it opens and immediately saves an
		/// existing case; otherwise it deletes any file at path and creates a new case there.
		/// </summary>
		void ChangeCaseThreadRun(Object ob) {
			
			object[] objs = (object[])ob;
			
			string path = (string)objs[0];
			dorlafen.Interfaces.CaseDB.CaseInfo caseInfo = (dorlafen.Interfaces.CaseDB.CaseInfo)objs[1];
			CaseDelegate caseChangeFinished = (CaseDelegate)objs[2];
			
			// The old case's drive stops being watched before the case is dropped, keyed by the
			// first character of its path.
			if (Common.Model.ActiveCase != null)
				Common.Model.FreeSpaceMonitor.RemoveMonitoringDrive(Common.Model.ActiveCase.Path[0]);

			LanneTra.Model.Case newCase = null;
		    
			try {

				// ActiveCase stays null if loading throws, so a failed change leaves no case open.
				Common.Model.ActiveCase = null;

				if (caseInfo == null) { // Open case
					
					newCase = new LanneTra.Model.Case(path);
					Trace.WriteLine(string.Format("Case \"{0}\" opened", newCase.Info.CaseName));

					newCase.Save();

				}
				else { // Create new case
					
					if (File.Exists(path))
						File.Delete(path);

					newCase = LanneTra.Model.Case.Create(path, caseInfo);
					Trace.WriteLine(string.Format("New case created \"{0}\"\r\n{1}", path, 
						newCase.Info.ToString().Replace("\t", "    ")));

				}

				Common.Model.ActiveCase = newCase;
				// Drive monitoring is skipped for paths starting with a backslash, such as network
				// paths.
				if (newCase != null && newCase.Path[0] != '\\') {
					Common.Model.FreeSpaceMonitor.AddMonitoringDrive(newCase.Path[0]);
				}

				Common.Config.AddRecentCase(path);
				
			}
			catch (ThreadAbortException) {

				return;

			}
			catch (Exception ex) {

				ProcessException(ex);

			}
			finally {

				lock (syncAppClosed) {

					if (!appClosed) {

						// CaseChanged follows even when loading failed, with newCase null, so
						// the form is re-enabled and the callback still runs.
						changedCase = newCase;
						waitingForm.SafeClose();

					}

				}

			}
		}

		/// <summary>
		/// Runs on the UI thread after the waiting form closes. newCase is null when loading
		/// failed, and the callback still receives it.
		/// </summary>
		void CaseChanged(LanneTra.Model.Case newCase, CaseDelegate caseChangeFinished) {
			try {

				lock (syncAppClosed)
					if (appClosed)
						return;

				lock (dockViewEventProcessor.LockOpenView) {

					dockViewEventProcessor.LockOpenView.Value = false;

				}

				parentForm.Enabled = true;

				if (caseChangeFinished != null)
					caseChangeFinished(newCase);

			}
			catch (Exception ex) {

				ProcessException(ex);

			}
		}

		/// <summary>
		/// The selected node is tried first. If it cannot be searched and is a case node, each
		/// mount point's first child is tried until one succeeds; for a mount point, only its own
		/// first child is tried.
		/// </summary>
		bool SearchEnabledCheck(ObjectRef<bool> multiSelect) {

			ObjectRef<bool> result = new ObjectRef<bool>(false);
			
			if (dockViewEventProcessor.LastSelectedNode != null) {
				
				dockViewEventProcessor.CanOpenSearch(dockViewEventProcessor.LastSelectedNode, result);

				if (!result.Value) {
					
					if (dockViewEventProcessor.LastSelectedNode is CaseNode) {
						
						foreach (MountPointNode mountPoint in dockViewEventProcessor.LastSelectedNode.Nodes) {
							
							if (mountPoint.Nodes.Count > 0) {
								
								dockViewEventProcessor.CanOpenSearch(mountPoint.Nodes[0], result);

								if (result.Value) {

									break;

								}

							}

						}

					}
					else if (dockViewEventProcessor.LastSelectedNode is MountPointNode && dockViewEventProcessor.LastSelectedNode.Nodes.Count > 0) {
						
						dockViewEventProcessor.CanOpenSearch(dockViewEventProcessor.LastSelectedNode.Nodes[0], result);

					}
				
				}

			}

			return result.Value;

		}

		/// <summary>
		/// The quiet variant checks only that the storage is attached to a mount point, not part of
		/// an index checkpoint, and indexable. It produces no message.
		/// </summary>
		bool IndexingEnabledCheckWeak() {

			StorageNode storage = null;

			MountPointNode mp = dockViewEventProcessor.LastSelectedNode as MountPointNode;
			if (mp != null) {

				storage = GetStorageChild(mp);

			}
			else {

				storage = dockViewEventProcessor.LastSelectedNode as StorageNode;

			}

			if (storage == null) {

				return false;

			}

			if (storage.MountPointNode == null) {

				return false;

			}

			return !storage.BelongsToIndexCheckpoint && storage.CanBeIndexed;

		}

		/// <summary>
		/// Reports why indexing is blocked: unsaved evidence, a running index-linking task, or
		/// overlap with a running indexing task. mes must be null on entry, since the result is
		/// simply whether mes is still null.
		/// </summary>
		bool IndexingEnabledCheck(ref string mes) {

			StorageNode storage = null;

			MountPointNode mp = dockViewEventProcessor.LastSelectedNode as MountPointNode;
			if (mp != null) {

				storage = GetStorageChild(mp);

			}
			else {

				storage = dockViewEventProcessor.LastSelectedNode as StorageNode;

			}

			if (storage == null) {

				return false;

			}

			if (storage.MountPointNode == null) {

				return false;

			}

			if (!storage.MountPointNode.Saved) {

				mes = string.Format(Common.ResourceManager.GetMessage("IndexingFailedCauseEvidenceNotSaved"),		
					Common.Model.ActiveCase.CaseNode.Name);

			}
			else if (Common.Model.TaskPool.CheckRunningIndexLinkingTask()) {
				
				mes = Common.ResourceManager.GetMessageExt("IndexingFailedCauseIndexLinkingTaskRunning");

			}
			else if (Common.Model.TaskPool.CheckIndexingIntersection(storage.URL, null)) {
				
				mes = Common.ResourceManager.GetMessage("IndexingFailedCauseIntersectionWithRunningTask");

			}

			return mes == null;
		}

		void OnLowDiskSpace(char driveLetter) {

			if (parentForm.InvokeRequired)
				parentForm.Invoke(new LanneTra.Utils.FreeSpaceMonitor.LowDiskSpaceDelegate(Inv_OnLowDiskSpace), new object[] { driveLetter });
			else
				Inv_OnLowDiskSpace(driveLetter);

		}

		/// <summary>
		/// driveLetter is compared with upper-cased path characters. If the case's drive is low and
		/// tasks are running, every task is paused before the warning; otherwise, if the
		/// application's drive is low, only a logs warning appears.
		/// </summary>
		void Inv_OnLowDiskSpace(char driveLetter) {
			
			try {

				if (Common.Model.ActiveCase != null && Char.ToUpper(Common.Model.ActiveCase.Path[0]) == driveLetter && Common.Model.TaskPool.RunningTasksCount != 0) {

					Common.Model.TaskPool.PauseAll();

					MessageBox.Show(
						string.Format(Common.ResourceManager.GetMessage("LowSpaceForCase"), driveLetter, Common.Model.FreeSpaceMonitor.MinFreeSpaceMb),
						"Low disk space", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				} else if (Char.ToUpper(Application.ExecutablePath[0]) == driveLetter) {
					
					MessageBox.Show(
						string.Format(Common.ResourceManager.GetMessage("LowSpaceForLogs"), driveLetter, Common.Model.FreeSpaceMonitor.MinFreeSpaceMb),
						"Low disk space", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				}

			}
			catch (Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}

		}

	    #region IToolButtonValues Members

	    /// <summary>
	    /// Mirrors the Hex toolbar button's checked state in both directions.
	    /// </summary>
	    public bool HexChecked {
	        get { return toolStripButtonHex.Checked; }
	        set { toolStripButtonHex.Checked = value; }
	    }

	    public bool TextChecked {
	        get { return toolStripButtonText.Checked; }
	        set { toolStripButtonText.Checked = value; }
	    }

	    #endregion
	}
}
