/*
 * Shows the task pool in a dockable pane with three tabs (Running, Completed, Queued), each
 * holding a TaskPoolPage, and lets the user start, stop, pause, resume, delete and reorder tasks
 * from a toolbar, a context menu or the Delete key. Each command passes a TaskCollectionDelegate
 * and a task list to StartOperation, which runs it on a background thread against the model's
 * TaskPool. When that thread ends, OperationComplete is posted back to the UI thread to refresh
 * button state and run a completion callback. A second thread requests elapsed-time refreshes once
 * a second, and a WinForms timer drives each page's TimerTick. The closed flag, guarded by
 * synClosed, is shared by all of these paths so that nothing is posted to the pane after it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using LanneTra.Model;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;

using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Provides the management of the task list control.
	/// </summary>
	public partial class TaskListControl : DockContent
	{
		/// <summary>
		/// A task list that can be filled through TaskCollectionCallback: a pool accessor given
		/// that delegate appends each collection it hands over, and FilterCount then counts the
		/// stored tasks that pass a filter.
		/// </summary>
		private class TaskListHelper : List<ITask>
		{
			private TaskCollectionWithFilterDelegate taskCollectionCallback;

			public TaskListHelper()
			{
				// The bound delegate is created once here, so the property returns the same
				// instance on every read.
				taskCollectionCallback = OnTaskCollection;
			}

			#region TaskCollectionCallback Property

			public TaskCollectionWithFilterDelegate TaskCollectionCallback
			{
				get
				{
					return taskCollectionCallback;
				}
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Counts the tasks for which Validate returns true; an empty list gives 0 without ever
			/// touching the filter.
			/// </summary>
			public int FilterCount(ITaskFilter taskFilter)
			{
				int count = 0;

				foreach (ITask task in this)
				{
					if (taskFilter.Validate(task))
					{
						count++;
					}
				}

				return count;
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// The filter argument is ignored and tasks are appended as given, so invoking the
			/// callback twice with the same tasks stores them twice.
			/// </summary>
			private void OnTaskCollection(IEnumerable<ITask> tasks, ITaskFilter taskFilter)
			{
				AddRange(tasks);
			}

			#endregion
		}

		/// <summary>
		/// Return types of task pool pages.
		/// </summary>
		public enum TaskPoolPageType
		{
			Running = 0,
			Completed = 1,
			Queued = 2
		}

		/// <summary>
		/// Signature used to post OperationComplete to the UI thread with BeginInvoke; the
		/// completion callback is its only argument.
		/// </summary>
		private delegate void OperationCompleteDelegate(ThreadStart delToFinishedOpeartion);

		/// <summary>
		/// Set to true by ActiveCaseChanged once a non-null case is loaded, and to false by
		/// Model_ActiveCaseClosing. While it is false, task-state events from the pool are dropped.
		/// Read and written under synClosed.
		/// </summary>
		private bool enableUpdate;

		private object synClosed = new object();
		/// <summary>
		/// Set by FormClosing, FormClosed and SetCloseFlag. Every background path checks it under
		/// synClosed before posting to the UI thread, and the timer checks it before restarting.
		/// </summary>
		private bool closed;
		private object synTimer = new object();
		/// <summary>
		/// True while timerUpdate_Tick is processing a page. Together with synTimer it keeps the
		/// constructor and UpdateListView from restarting the timer in the middle of a tick.
		/// </summary>
		private bool inTimerUpdate;
		/// <summary>
		/// Holds the pages in tab order (Running, Completed, Queued), filled by the constructor.
		/// </summary>
		private List<TaskPoolPage> pages = new List<TaskPoolPage>();

		/// <summary>
		/// At most one operation runs at a time: StartOperation aborts a live thread before
		/// starting the next one.
		/// </summary>
		private System.Threading.Thread operationThread;

		/// <summary>
		/// Each "all" delegate points to the same method as its single-task counterpart. They
		/// differ only in the task list the caller passes.
		/// </summary>
		private TaskCollectionDelegate startAllProcessing;
		private TaskCollectionDelegate stopAllProcessing;
		private TaskCollectionDelegate startProcessing;
		private TaskCollectionDelegate stopProcessing;
		private TaskCollectionDelegate deleteProcessing;
		private TaskCollectionDelegate resumePauseProcessing;
		private TaskCollectionDelegate upProcessing;
		private TaskCollectionDelegate downProcessing;
		private TaskCollectionDelegate pauseProcessing;
		private TaskCollectionDelegate resumeProcessing;
		/// <summary>
		/// Default completion callback: it refreshes every page.
		/// </summary>
		private ThreadStart finishedOperation;
		/// <summary>
		/// Created in the constructor but started in the Load handler.
		/// </summary>
		private System.Threading.Thread updateElapsedTime;

		/// <summary>
		/// Create instance of task list control
		///	</summary>
		public TaskListControl()
		{
			// Must run first, because every designer field used below is created here.
			InitializeComponent();

			// All toolbar items start disabled. UpdateToolStripButtonsState enables them later
			// according to the page and the selection.
			foreach (ToolStripItem item in toolStripActions.Items)
			{
				item.Enabled = false;
			}

			// No tick can be running yet, so this starts the timer unless it is already enabled.
			lock (synTimer)
			{
				if (!inTimerUpdate && !timerUpdate.Enabled)
				{
					timerUpdate.Start();
				}
			}
			
			this.TabText = Common.ResourceManager.GetHeader("TaskListControl.Title");
			Icon = Common.ImageKeeper.GetIcon("tasklist");

			// Removes the document area from the allowed dock areas, so the pane docks only as a
			// tool window.
			this.DockAreas &= ~DockAreas.Document;

			startAllProcessing = Start;
			stopAllProcessing = Stop;
			startProcessing = Start;
			stopProcessing = Stop;
			deleteProcessing = Delete;
			resumePauseProcessing = ResumePause;
			upProcessing = Up;
			downProcessing = Down;
			pauseProcessing = Pause;
			resumeProcessing = Resume;
			finishedOperation = UpdateListView;
			updateElapsedTime = new System.Threading.Thread(UpdateElapsedTime);

			toolStripActions.ImageList = Common.ImageKeeper.SmallIconsList;
			toolStripButtonStartAll.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstartall");
			toolStripButtonResumePauseAll.ImageIndex = Common.ImageKeeper.GetIconIndex("taskresumepauseall");
			toolStripButtonStopAll.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstopall");
			toolStripButtonDeleteAll.ImageIndex = Common.ImageKeeper.GetIconIndex("taskdeleteall");
			toolStripButtonStart.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstart");
			toolStripButtonResumePause.ImageIndex = Common.ImageKeeper.GetIconIndex("taskresumepause");
			toolStripButtonStop.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstop");
			toolStripButtonDelete.ImageIndex = Common.ImageKeeper.GetIconIndex("taskdelete");
			toolStripButtonUp.ImageIndex = Common.ImageKeeper.GetIconIndex("taskup");
			toolStripButtonDown.ImageIndex = Common.ImageKeeper.GetIconIndex("taskdown");

			toolStripButtonStartAll.Text = Common.ResourceManager.GetHeader("TaskListControl.StartAll");
			toolStripButtonResumePauseAll.Text = Common.ResourceManager.GetHeader("TaskListControl.ResumePauseAll");
			toolStripButtonStopAll.Text = Common.ResourceManager.GetHeader("TaskListControl.StopAll");
			toolStripButtonDeleteAll.Text = Common.ResourceManager.GetHeader("TaskListControl.DeleteAll");
			toolStripButtonStart.Text = Common.ResourceManager.GetHeader("TaskListControl.Start");
			toolStripButtonResumePause.Text = Common.ResourceManager.GetHeader("TaskListControl.ResumePause");
			toolStripButtonStop.Text = Common.ResourceManager.GetHeader("TaskListControl.Stop");
			toolStripButtonDelete.Text = Common.ResourceManager.GetHeader("TaskListControl.Delete");
			toolStripButtonUp.Text = Common.ResourceManager.GetHeader("TaskListControl.Up");
			toolStripButtonDown.Text = Common.ResourceManager.GetHeader("TaskListControl.Down");

			// The three tabs are built the same way: a TaskPoolPage fills its tab page, is added
			// to pages, and receives the tab's text. The order of these blocks fixes the order of
			// pages.
			tabControl.SuspendLayout();
			TabPage tabPage;
			TaskPoolPage tpPage;

			tabPage = new TabPage("Running");
			tabPage.SuspendLayout();
			tpPage = new TaskPoolPage(TaskPoolPageType.Running, this, tabPage.Text);
			pages.Add(tpPage);
			tpPage.Dock = DockStyle.Fill;
			tabPage.Controls.Add(tpPage);
			tabPage.ResumeLayout();
			this.tabControl.TabPages.Add(tabPage);

			tabPage = new TabPage("Completed");
			tabPage.SuspendLayout();
			tpPage = new TaskPoolPage(TaskPoolPageType.Completed, this, tabPage.Text);
			pages.Add(tpPage);
			tpPage.Dock = DockStyle.Fill;
			tabPage.Controls.Add(tpPage);
			tabPage.ResumeLayout();
			this.tabControl.TabPages.Add(tabPage);

			tabPage = new TabPage("Queued");
			tabPage.SuspendLayout();
			tpPage = new TaskPoolPage(TaskPoolPageType.Queued, this, tabPage.Text);
			pages.Add(tpPage);
			tpPage.Dock = DockStyle.Fill;
			tabPage.Controls.Add(tpPage);
			tabPage.ResumeLayout();
			this.tabControl.TabPages.Add(tabPage);
			tabControl.ResumeLayout();

			this.contextMenuStrip.ImageList = Common.ImageKeeper.SmallIconsList;
			this.miStart.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstart");
			this.miResume.ImageIndex = Common.ImageKeeper.GetIconIndex("taskresume");
			this.miPause.ImageIndex = Common.ImageKeeper.GetIconIndex("taskpause");
			this.miStop.ImageIndex = Common.ImageKeeper.GetIconIndex("taskstop");
			this.miDelete.ImageIndex = Common.ImageKeeper.GetIconIndex("taskdelete");
			this.miUp.ImageIndex = Common.ImageKeeper.GetIconIndex("taskup");
			this.miDown.ImageIndex = Common.ImageKeeper.GetIconIndex("taskdown");
			this.miSelectAll.ImageIndex = Common.ImageKeeper.GetIconIndex("copy");
			this.miOpenReport.ImageIndex = Common.ImageKeeper.GetIconIndex("reports");

			this.miStart.Text = Common.ResourceManager.GetHeader("TaskListControl.Start");
			this.miResume.Text = Common.ResourceManager.GetHeader("TaskListControl.Resume");
			this.miPause.Text = Common.ResourceManager.GetHeader("TaskListControl.Pause");
			this.miStop.Text = Common.ResourceManager.GetHeader("TaskListControl.Stop");
			this.miDelete.Text = Common.ResourceManager.GetHeader("TaskListControl.Delete");
			this.miUp.Text = Common.ResourceManager.GetHeader("TaskListControl.Up");
			this.miDown.Text = Common.ResourceManager.GetHeader("TaskListControl.Down");
			this.miSelectAll.Text = Common.ResourceManager.GetHeader("menuSelectAll");
			this.miOpenReport.Text = Common.ResourceManager.GetHeader("TaskListControl.OpenReport");
			// Ctrl+A triggers Select All while the menu item is enabled.
			this.miSelectAll.ShortcutKeys = Keys.Control | Keys.A;

			this.Load += new System.EventHandler(TaskListControl_Load);

			// Creates the model's task pool with the configured maximum number of running tasks.
			// Hook later subscribes to that pool.
			Common.Model.InitTaskPool(Common.Config.RunningTasksMaxCount);

			// Both subscriptions are removed again in OnClosed.
			Common.Config.ColorOptionsChanged += new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

			Common.SetCommonFontSizeOptions(this);
			Common.SetCommonColorOptions(this);
		}

		/// <summary>
		/// Always runs on the UI thread. Exceptions are reported instead of being thrown back into
		/// the configuration event.
		/// </summary>
		private void Inv_FontSizeOptions_Changed()
		{
			try
			{
				Common.SetCommonFontSizeOptions(this);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void Inv_ColorOptions_Changed()
		{
			try
			{
				Common.SetCommonColorOptions(this);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Configuration events may be raised off the UI thread. Invoke runs the handler
		/// synchronously on the UI thread, and the early return keeps it from running twice.
		/// </summary>
		private void ColorOptions_Changed()
		{
			if (InvokeRequired)
			{
				Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
				return;
			}

			Inv_ColorOptions_Changed();
		}

		private void FontSizeOptions_Changed()
		{
			if (InvokeRequired)
			{
				Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
				return;
			}

			Inv_FontSizeOptions_Changed();
		}

		#region Task List Control Event Handlers

		/// <summary>
		/// On load form handler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event parameters.</param>
		private void TaskListControl_Load(object sender, EventArgs e)
		{
			// The elapsed-time thread starts on Load rather than in the constructor. At Load the
			// handle exists, and the thread's BeginInvoke calls need it. Under Mono Load comes
			// again each time the window is made again (the pane docked anew), so it starts once.
			if (updateElapsedTime.ThreadState == System.Threading.ThreadState.Unstarted)
				updateElapsedTime.Start();
		}

		/// <summary>
		/// On closing form hanler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event parameters.</param>
		private void TaskListControl_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Setting the flag first makes the background loops and any already queued callbacks
			// return before the threads are aborted.
			lock (synClosed)
			{
				closed = true;
			}
			// An aborted operation thread catches ThreadAbortException and then posts no
			// completion.
			if (operationThread != null && operationThread.IsAlive)
			{
				operationThread.Abort();
			}
			if (updateElapsedTime != null && updateElapsedTime.IsAlive)
			{
				updateElapsedTime.Abort();
			}
			// The tick handler also checks closed before it restarts the timer, so a tick that is
			// in progress does not revive it.
			timerUpdate.Stop();
		}

		/// <summary>
		/// On closed form hanler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event parameters.</param>
		private void TaskListControl_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Sets the same flag again; setting it more than once has no further effect.
			lock (synClosed)
			{
				closed = true;
			}
		}

		/// <summary>
		/// On item click hanler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event parameters.</param>
		private void toolStripActions_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			try
			{
				// Finds the page hosted on the selected tab. If no page matches, both lists remain
				// null.
				List<ITask> correrntTasks = null;
				List<ITask> selectedTasks = null;
				foreach(TaskPoolPage page in pages)
				{
					if (tabControl.SelectedTab.Controls.Contains(page))
					{
						correrntTasks = page.GetTasks();
						selectedTasks = page.GetSelectedTasks();
					}
				}

				// The "all" buttons act on every task of the page (GetTasks); the single buttons
				// act only on the selection. Both resume/pause buttons use the same ResumePause
				// method.
				if (e.ClickedItem == toolStripButtonStartAll)
				{
					StartOperation(startAllProcessing, correrntTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonResumePauseAll)
				{
					StartOperation(resumePauseProcessing, correrntTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonStopAll)
				{
					StartOperation(stopAllProcessing, correrntTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonDeleteAll)
				{
					StartOperation(deleteProcessing, correrntTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonStart)
				{
					StartOperation(startProcessing, selectedTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonStop)
				{
					StartOperation(stopProcessing, selectedTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonResumePause)
				{
					StartOperation(resumePauseProcessing, selectedTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonDelete)
				{
					StartOperation(deleteProcessing, selectedTasks, finishedOperation);
				}
				else if (e.ClickedItem == toolStripButtonUp)
				{
					// The callback refreshes the lists and then reselects the tasks captured at
					// click time, so the moved tasks stay selected. The page is looked up when the
					// callback runs, so it is whichever tab is selected then.
					StartOperation(upProcessing, selectedTasks, delegate()
						{
							UpdateListView();
							TaskPoolPage page = getSelectedPage();
							foreach (ITask task in selectedTasks)
							{
								page.SelectTask(task);
							}
						});
				}
				else if (e.ClickedItem == toolStripButtonDown)
				{
					StartOperation(downProcessing, selectedTasks, delegate()
						{
							UpdateListView();
							TaskPoolPage page = getSelectedPage();
							foreach (ITask task in selectedTasks)
							{
								page.SelectTask(task);
							}
						});
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Process key hanler.
		/// </summary>
		/// <param name="ref msg">Sent message.</param>
		/// <param name="keyData">Key board data.</param>
		/// <returns>True if the key was processed, false otherwise.</returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			try
			{
				// Matches only the plain Delete key, because keyData must equal Keys.Delete
				// exactly; Shift+Delete does not match. Any other key goes to the base handler,
				// and the method then returns false.
				if (keyData == (Keys.Delete))
				{
					StartOperation(deleteProcessing, getSelectedTasks(), UpdateListView);
					return true;
				}
				else
				{
					base.ProcessCmdKey(ref msg, keyData);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
			return false;
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Recomputes which toolbar buttons are enabled for the newly shown page.
			UpdateToolStripButtonsState();
		}

		/// <summary>
		/// May be raised on a pool thread. The event is dropped when no handle exists yet
		/// (BeginInvoke needs one), after closing, or while updates are disabled. The flags are
		/// checked under the lock, but the post is made outside it.
		/// </summary>
		private void TaskPool_UpdatedTaskStates()
		{
			if (IsHandleCreated)
			{
				lock (synClosed)
				{
					if (closed)
					{
						return;
					}

					if (!enableUpdate)
					{
						return;
					}
				}

				base.BeginInvoke(new TaskPool.UpdatedTaskStatesDelegate(Inv_TaskPool_UpdatedTaskStates));
			}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke. ActiveCaseChanged also calls it directly.
		/// </summary>
		private void Inv_TaskPool_UpdatedTaskStates()
		{
			try
			{
				foreach(TaskPoolPage page in pages)
				{
					page.UpdateTaskStates();
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		#endregion

		#region Public Methods

		public ContextMenuStrip GetContextMenu()
		{
			return this.contextMenuStrip;
		}

		public void UpdateToolStripButtonsState()
		{
			// Re-enables the whole pane, which StartOperation disabled, then disables every
			// button. Only the rules below turn buttons back on; if no page is found, all of them
			// stay off.
			base.Enabled = true;
			foreach (ToolStripItem item in toolStripActions.Items)
			{
				item.Enabled = false;
			}

			TaskPoolPage curPage = getSelectedPage();
			if (curPage == null)
				return;
			List<ITask> visitableTasks = getVisibleItems();
			List<ITask> selectedTasks = getSelectedTasks();

			switch (curPage.PageType)
			{
				case TaskPoolPageType.Running:
					// On the Running page, any task enables resume/pause-all, stop-all and
					// delete-all. The start buttons were already disabled by the reset above.
					if (visitableTasks.Count != 0)
					{
						toolStripButtonStartAll.Enabled = false;
						toolStripButtonStart.Enabled = false;
						toolStripButtonResumePauseAll.Enabled = true;
						toolStripButtonStopAll.Enabled = true;
						toolStripButtonDeleteAll.Enabled = true;
					}

					if (selectedTasks.Count != 0)
					{
						toolStripButtonResumePause.Enabled = true;
						toolStripButtonStop.Enabled = true;
						toolStripButtonDelete.Enabled = true;
					}
					break;
				case TaskPoolPageType.Completed:
					// Start All turns on if at least one visible task is not Canceled. For
					// example, tasks [Canceled, Finished] enable it through the Finished one,
					// while [Canceled] alone leaves it off. This matches Start, which skips
					// Canceled tasks.
					if (visitableTasks.Count != 0)
					{
						foreach (ITask task in visitableTasks)
						{
							if (task.TaskState != TaskState.Canceled)
							{
								toolStripButtonStartAll.Enabled = true;
								break;
							}
						}
						toolStripButtonDeleteAll.Enabled = true;
					}

					if (selectedTasks.Count != 0)
					{
						foreach (ITask task in selectedTasks)
						{
							if (task.TaskState != TaskState.Canceled)
							{
								toolStripButtonStart.Enabled = true;
								break;
							}
						}
						toolStripButtonDelete.Enabled = true;
					}
					break;
				case TaskPoolPageType.Queued:
					if (visitableTasks.Count != 0)
					{
						toolStripButtonDeleteAll.Enabled = true;
					}
					if (selectedTasks.Count != 0)
					{
						toolStripButtonDelete.Enabled = true;
					}
					// Up and Down are offered only for exactly one selected task, as IsAllowMoving
					// reports. Any other result leaves both off.
					if(selectedTasks.Count == 1)
					{
						switch (getSelectedPage().IsAllowMoving(selectedTasks[0]))
							{
								case TaskPoolPage.MoveDirrection.Up:
									toolStripButtonUp.Enabled = true;
									break;
								case TaskPoolPage.MoveDirrection.Down:
									toolStripButtonDown.Enabled = true;
									break;
								case TaskPoolPage.MoveDirrection.Both:
									toolStripButtonUp.Enabled = true;
									toolStripButtonDown.Enabled = true;
									break;
							}
					}
						
					// A selected task in tsQueuedToRun keeps both start buttons off. A non-agent
					// task in Starting enables Stop and Stop All.
					foreach(ITask task in selectedTasks)
					{
						if (task.TaskState == TaskState.tsQueuedToRun)
						{
							toolStripButtonStartAll.Enabled = false;
							toolStripButtonStart.Enabled = false;
						}
						else if (task.TaskState == TaskState.Starting && false == task.IsAgentTask)
						{
							toolStripButtonStop.Enabled = true;
							toolStripButtonStopAll.Enabled = true;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Renames every tab page that contains the given page anywhere among its child controls.
		/// </summary>
		public void UpdateTabTitle(TaskPoolPage page, string newTitle)
		{
			foreach(Control control in this.tabControl.TabPages)
			{
				if (control.Contains(page))
				{
					control.Text = newTitle;
				}
			}
		}

		/// <summary>
		/// Dropped tasks are started with the standard completion refresh.
		/// </summary>
		public void DropTasks(List<ITask> tasks)
		{
			StartOperation(startProcessing, tasks, finishedOperation);
		}

		#endregion

		#region Service Methods

		/// <summary>
		/// Posts Inv_UpdateTime about once a second until closed is set. The ThreadAbortException
		/// raised by FormClosing is swallowed so the thread ends quietly.
		/// </summary>
		private void UpdateElapsedTime()
		{
			try
			{
				while (true)
				{
					lock (synClosed)
					{
						if (closed)
						{
							return;
						}
					}

					base.BeginInvoke(new ThreadStart(Inv_UpdateTime));
					System.Threading.Thread.Sleep(1000);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// The closed flag is checked again because a posted call can run after the pane has
		/// closed. Only the Running and Queued pages show elapsed time.
		/// </summary>
		private void Inv_UpdateTime()
		{
			try
			{
				lock (synClosed)
				{
					if (closed)
					{
						return;
					}
				}

				foreach (TaskPoolPage page in pages)
				{
					if (page.PageType == TaskPoolPageType.Running || page.PageType == TaskPoolPageType.Queued)
					{
						page.UpdateElapsedTime();
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Restarts the timer if it is stopped and no tick is in progress, then refreshes every
		/// page, not only the visible one.
		/// </summary>
		private void UpdateListView()
		{
			try
			{
				lock (synTimer)
				{
					if (!inTimerUpdate && !timerUpdate.Enabled)
					{
						timerUpdate.Start();
					}
				}

				foreach(TaskPoolPage page in pages)
					page.UpdateListView();
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Returns the selection of the page on the selected tab, or an empty list if no page
		/// matches, so callers never receive null.
		/// </summary>
		private List<ITask> getSelectedTasks()
		{
			List<ITask> retList = new List<ITask>();
			foreach(TaskPoolPage page in pages)
			{
				if (tabControl.SelectedTab.Controls.Contains(page))
				{
					retList = page.GetSelectedTasks();
					break;
				}
			}
			return retList;
		}

		/// <summary>
		/// Like getSelectedTasks, but returns all tasks of the page; the result is empty if no page
		/// matches.
		/// </summary>
		private List<ITask> getVisibleItems()
		{
			List<ITask> retList = new List<ITask>();
			foreach (TaskPoolPage page in pages)
			{
				if (tabControl.SelectedTab.Controls.Contains(page))
				{
					retList = page.GetTasks();
					break;
				}
			}
			return retList;
		}

		/// <summary>
		/// Returns null when the selected tab hosts no page. UpdateToolStripButtonsState checks for
		/// this.
		/// </summary>
		private TaskPoolPage getSelectedPage()
		{
			foreach (TaskPoolPage page in pages)
			{
				if (tabControl.SelectedTab.Controls.Contains(page))
				{
					return page;
				}
			}

			return null;
		}

		/// <summary>
		/// Hooks on the main model events
		/// </summary>
		public void Hook()
		{
			// Unhook removes these handlers with new delegate instances. That works because
			// delegate removal matches on target and method.
			Common.Model.TaskPool.UpdatedTaskStates += new LanneTra.Tasks.TaskPool.UpdatedTaskStatesDelegate(TaskPool_UpdatedTaskStates);
			Common.Model.ActiveCaseClosing += new CaseDelegate(Model_ActiveCaseClosing);
		}

		/// <summary>
		/// Unhooks from the main model events
		/// </summary>
		public void Unhook()
		{
			Common.Model.TaskPool.UpdatedTaskStates -= new TaskPool.UpdatedTaskStatesDelegate(TaskPool_UpdatedTaskStates);
			Common.Model.ActiveCaseClosing -= new CaseDelegate(Model_ActiveCaseClosing);
		}

		/// <summary>
		/// Activates some case in the main model.
		/// </summary>
		/// <param name="_case">Active case.</param>
		public void ActiveCaseChanged(LanneTra.Model.Case _case)
		{
			try
			{
				// Loads the pool for the case, which may be null. Updates are enabled and the
				// saving thread is started only for a real case. The pages are then refreshed by a
				// direct call with no Invoke, because this method touches the controls itself.
				Common.Model.TaskPool.Load(_case, Common.Config.ResumeSavedTasksOnStart);

				if (_case != null)
				{
					lock (synClosed)
					{
						enableUpdate = true;
					}
					Common.Model.TaskPool.StartSavingTasksThread();
				}

				Inv_TaskPool_UpdatedTaskStates();
			}
			catch (Exception ex)
			{
				LanneTra.Model.Model.MainModel.OnProcessException(ex);
			}
		}

		private void Model_ActiveCaseClosing(LanneTra.Model.Case _case)
		{
			// Stops forwarding pool events while the case closes. The next ActiveCaseChanged with
			// a case turns forwarding back on.
			lock (synClosed)
			{
				enableUpdate = false;
			}
		}

		/// <summary>
		/// Returns true if the "Exit application" should be processed.
		/// </summary>
		/// <returns>True if the "Exit application" should be processed, false otherwise.</returns>
		public bool CheckClosing()
		{
			try
			{
				int count = 0;
				// Sums the running tasks through the pool's locked accessor; the callback casts
				// the collection to List<ITask>. With a count of 0 no prompt appears and exit goes
				// ahead. Answering No cancels the exit. After an exception, true is returned.
				Common.Model.TaskPool.RunningTasksInterlockedAccess(delegate(IEnumerable<ITask> col, ITaskFilter taskFilter) { count += (col as List<ITask>).Count; }, null);
				if (0 < count && MessageBox.Show(this, LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("RunningTasksWarning"), LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			return true;
		}

		/// <summary>
		/// Marks the pane closed without closing it. The background threads stop the next time they
		/// check the flag.
		/// </summary>
		public void SetCloseFlag()
		{
			lock (synClosed)
			{
				closed = true;
			}
		}

		/// <summary>
		/// On tick timerUpdate tick hanler.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event parameters.</param>
		private void timerUpdate_Tick(object sender, EventArgs e)
		{
			// For each page, the timer is disabled and the in-tick flag is set under synTimer,
			// then the page ticks. The finally block restarts the timer unless closed and clears
			// the flag, so one tick stops and restarts the timer once per page. Locks are taken in
			// the order synTimer, then synClosed.
			foreach (TaskPoolPage page in pages)
			{
				try
				{
					lock (synTimer)
					{
            inTimerUpdate = true;
						timerUpdate.Enabled = false;
					}
					page.TimerTick();
				}
				catch (Exception ex)
				{
          Common.Model.OnProcessException(ex);
				}
				finally
				{
					lock (synTimer)
					{
            lock (synClosed)
            {
              if (!closed)
              {
                timerUpdate.Start();
              }
            }

            inTimerUpdate = false;
					}
				}
			}
		}

		/// <summary>
		/// Starts tasks processing.
		/// </summary>
		/// <param name="tasks">Executed task list.</param>
		private void Start(IEnumerable<ITask> tasks)
		{
			// Canceled tasks are skipped. An exception from one task ends the loop, so the
			// remaining tasks are left untouched and the error is reported.
			try
			{
				foreach (ITask task in tasks)
				{
					if (task.TaskState != TaskState.Canceled)
						LanneTra.Model.Model.MainModel.TaskPool.Start(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Stops tasks processing.
		/// </summary>
		/// <param name="tasks">Executed task list.</param>
		private void Stop(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					// Stops each task whatever its state.
					LanneTra.Model.Model.MainModel.TaskPool.Stop(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Pauses/resumes tasks processing.
		/// </summary>
		/// <param name="tasks">Executed task list.</param>
		private void ResumePause(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					// Toggles each task on its own: Running is paused, Paused is resumed, and any
					// other state is left alone. For example, a selection of [Running, Paused]
					// becomes [Paused, Running].
					if (task.TaskState == TaskState.tsRunning)
					{
						LanneTra.Model.Model.MainModel.TaskPool.Pause(task);
					}
					else if (task.TaskState == TaskState.tsPaused)
					{
						LanneTra.Model.Model.MainModel.TaskPool.Resume(task);
					}
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Resumes tasks processing.
		/// </summary>
		/// <param name="tasks">Executed task list.</param>
		private void Resume(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					// Only paused tasks are resumed; others are skipped.
					if (task.TaskState == TaskState.tsPaused)
					{
						LanneTra.Model.Model.MainModel.TaskPool.Resume(task);
					}
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Pauses tasks processing.
		/// </summary>
		/// <param name="tasks">Executed task list.</param>
		private void Pause(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					// Only running tasks are paused; others are skipped.
					if (task.TaskState == TaskState.tsRunning)
					{
						LanneTra.Model.Model.MainModel.TaskPool.Pause(task);
					}
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Deletes tasks from task pool.
		/// </summary>
		/// <param name="tasks">Tasks being deleted.</param>
		private void Delete(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					LanneTra.Model.Model.MainModel.TaskPool.Delete(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Moves tasks up on task list.
		/// </summary>
		/// <param name="tasks">Tasks being moved.</param>
		private void Up(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					// Tasks move one at a time in selection order, each through the pool.
					LanneTra.Model.Model.MainModel.TaskPool.Up(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Moves tasks down on task list.
		/// </summary>
		/// <param name="tasks">Tasks being moved.</param>
		private void Down(IEnumerable<ITask> tasks)
		{
			try
			{
				foreach (ITask task in tasks)
				{
					LanneTra.Model.Model.MainModel.TaskPool.Down(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		#endregion

		#region Operation Processing

		/// <summary>
		/// Initiates tasks processing.
		/// </summary>
		/// <param name="del">Processing fuction.</param>
		/// <param name="tasks">Executed task list.</param>
		/// <param name="delToFinishedOpeartion">Callback on finished.</param>
		private void StartOperation(TaskCollectionDelegate del, List<ITask> tasks, ThreadStart delToFinishedOpeartion)
		{
			// Disables the whole pane until OperationComplete re-enables it through
			// UpdateToolStripButtonsState. A still-running previous operation is aborted, and its
			// completion is never posted.
			base.Enabled = false;

			if (operationThread != null && operationThread.IsAlive)
			{
				operationThread.Abort();
			}

			operationThread = new System.Threading.Thread(OperationThreadRun);
			// The three arguments are packed into an object array in the order OperationThreadRun
			// reads them back.
			operationThread.Start(new object[] { del, tasks, delToFinishedOpeartion });
		}

		private void OperationThreadRun(object ob)
		{
			ThreadStart delToFinishedOpeartion = null;
			bool abort = false;
			try
			{
				object[] data = ob as object[];
				TaskCollectionDelegate del = data[0] as TaskCollectionDelegate;
				List<ITask> tasks = data[1] as List<ITask>;
				delToFinishedOpeartion = data[2] as ThreadStart;

				// Runs on the background thread, so the processing methods must not touch
				// controls.
				del((IEnumerable<ITask>)tasks);
			}
			catch (System.Threading.ThreadAbortException)
			{
				abort = true;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
				// The completion is posted only if the pane is still open and this thread was not
				// aborted. The post happens while the lock is held.
				lock (synClosed)
				{
					if (!closed && !abort)
					{
						base.BeginInvoke(new OperationCompleteDelegate(OperationComplete), delToFinishedOpeartion);
					}
				}
			}
		}
		
		/// <summary>
		/// Completes processing.
		/// </summary>
		/// <param name="delToFinishedOpeartion">Callback on finished.</param>
		private void OperationComplete(ThreadStart delToFinishedOpeartion)
		{
			// The flag is checked again because the queued call can run after the pane has closed.
			// Buttons are recomputed before the callback so the callback sees the restored state.
			try
			{
				lock (synClosed)
				{
					if (closed)
					{
						return;
					}
				}

				UpdateToolStripButtonsState();
				delToFinishedOpeartion();
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		#endregion

		#region Context Menu Handlers

		private void miStart_Click(object sender, EventArgs e)
		{
			try
			{
				// The context menu handlers act on the selection of the current tab and use the
				// default refresh, except Up and Down.
				StartOperation(startProcessing, getSelectedTasks(), finishedOperation);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miStop_Click(object sender, EventArgs e)
		{
			try
			{
				StartOperation(stopProcessing, getSelectedTasks(), finishedOperation);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miResume_Click(object sender, EventArgs e)
		{
			try
			{
				// Unlike the toolbar's combined button, this one only resumes tasks that are
				// paused.
				StartOperation(resumeProcessing, getSelectedTasks(), finishedOperation);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miPause_Click(object sender, EventArgs e)
		{
			try
			{
				StartOperation(pauseProcessing, getSelectedTasks(), finishedOperation);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miUp_Click(object sender, EventArgs e)
		{
			try
			{
				List<ITask> selectedItems = getSelectedTasks();
				// The selection is captured before the move and reselected afterwards.
				// getSelectedPage is evaluated on each pass of the loop.
				StartOperation(upProcessing, selectedItems, delegate()
				{
					UpdateListView();
					foreach (ITask task in selectedItems)
					{
						getSelectedPage().SelectTask(task);
					}
				});
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miDown_Click(object sender, EventArgs e)
		{
			try
			{
				List<ITask> selectedItems = getSelectedTasks();
				StartOperation(downProcessing, selectedItems, delegate()
				{
					UpdateListView();
					foreach (ITask task in selectedItems)
					{
						getSelectedPage().SelectTask(task);
					}
				});
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miDelete_Click(object sender, EventArgs e)
		{
			try
			{
				StartOperation(deleteProcessing, getSelectedTasks(), finishedOperation);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Runs directly on the UI thread rather than through StartOperation, selecting every task
		/// of the current page.
		/// </summary>
		private void miSelectAll_Click(object sender, EventArgs e)
		{
			try
			{
				TaskPoolPage page = getSelectedPage();
				foreach (ITask task in getVisibleItems())
				{
					page.SelectTask(task);
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void miOpenReport_Click(object sender, EventArgs e)
		{
			try
			{
				// Only the first selected task is considered. If it is an ExtendReportTask, its
				// file is opened with Process.Start, which hands the path to the shell's file
				// association.
				List<ITask> selectedItems = getSelectedTasks();
				if (selectedItems.Count > 0)
				{
					ExtendReportTask extendReportTask = selectedItems[0] as ExtendReportTask;
					if (extendReportTask != null)
					{
						string filePath = extendReportTask.FilePath;
						System.Diagnostics.Process.Start(filePath);
					}
				}
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Every item is hidden and its Tag cleared. Items chosen below get Visible set to true
			// and, for most of them, a non-null Tag. The separator helper at the end receives all
			// the items.
			try
			{
				foreach (ToolStripItem item in contextMenuStrip.Items)
				{
					item.Visible = false;
					item.Tag = null;
				}
				// With no tasks on the tab the menu is canceled, but the rest of the handler still
				// runs.
				if (getVisibleItems().Count > 0)
				{
					miSelectAll.Visible = true;
					miSelectAll.Tag = "";
				}
				else
					e.Cancel = true;
				List<ITask> selectedTasks = getSelectedTasks();
				if (selectedTasks.Count > 0)
				{
					miDelete.Visible = true;
					// On the Queued page, Up and Down follow the same single-selection rule as the
					// toolbar. Start appears for tsQueuedToRun tasks, and Stop for agent tasks
					// that are Starting.
					if (getSelectedPage().PageType == TaskPoolPageType.Queued)
					{
						if (selectedTasks.Count == 1)
						{
							switch (getSelectedPage().IsAllowMoving(selectedTasks[0]))
							{
								case TaskPoolPage.MoveDirrection.Up:
									miUp.Visible = true;
									miUp.Tag = "";
									break;
								case TaskPoolPage.MoveDirrection.Down:
									miDown.Visible = true;
									miDown.Tag = "";
									break;
								case TaskPoolPage.MoveDirrection.Both:
									miUp.Visible = true;
									miUp.Tag = "";
									miDown.Visible = true;
									miDown.Tag = "";
									break;
							}
						}
						
						foreach (ITask task in selectedTasks)
						{
							if(task.TaskState == TaskState.tsQueuedToRun)
							{
								miStart.Visible = true;
								miStart.Tag = "";
							}
							else if (task.TaskState == TaskState.Starting && task.IsAgentTask)
							{
								miStop.Visible = true;
								miStop.Tag = "";
							}
						}
					}
					else if (getSelectedPage().PageType == TaskPoolPageType.Running)
					{
						// On the Running page, Stop always appears. Pause or Resume is added per
						// task state, so a mixed selection shows both.
						foreach (ITask task in selectedTasks)
						{
							miStop.Visible = true;
							miStop.Tag = "";
							if (task.TaskState == TaskState.tsRunning)
							{
								miPause.Visible = true;
								miPause.Tag = "";
							}
							else if (task.TaskState == TaskState.tsPaused)
							{
								miResume.Visible = true;
								miResume.Tag = "";
							}
						}
					}
					else if (getSelectedPage().PageType == TaskPoolPageType.Completed)
					{
						// On the Completed page, Start appears if any selected task is Finished or
						// Stopped. Open Report appears if any selected task is an
						// ExtendReportTask, though the click handler looks only at the first
						// selected task.
						foreach (ITask task in selectedTasks)
						{
							if (task.TaskState == TaskState.tsFinished || task.TaskState == TaskState.tsStopped)
							{
								miStart.Visible = true;
								miStart.Tag = "";
							}

							if (task is ExtendReportTask)
							{
								miOpenReport.Visible = true;
							}
						}
					}
				}
				// Repaints the strip after the visibility changes, before the separators are
				// adjusted.
				contextMenuStrip.Update();
				// Separators
				Utils.SetSeparatorsVisibilityWithTags(contextMenuStrip.Items);
			}
			catch (Exception ex)
			{
				Common.Model.OnProcessException(ex);
			}
		}

		#endregion

		/// <summary>
		/// Removes the configuration subscriptions added in the constructor. New delegate instances
		/// match the stored ones by target and method.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

			base.OnClosed(e);
		}
	}
}
