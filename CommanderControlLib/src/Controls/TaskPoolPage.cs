/*
 * Shows one category of task-pool tasks (running, completed, or queued plus suspended), chosen by
 * the page type, as a filtered, sortable list beside a tree of task types. Selecting a tree node
 * calls UpdateListView, which clears the rows and asks the main model's task pool to pass its
 * collection to AddListItems; each row subscribes to its task's Update event. task_Update only
 * queues TaskInfo snapshots, and the externally called TimerTick drains that queue and applies it
 * to the rows in one batch. UpdateTaskStates reads the whole category once, recounts tasks per
 * tree node for the captions and tab title, and rebuilds the list from that snapshot. Selected
 * rows on a completed page can be dragged onto a tree node of a running or queued page, which
 * hands them to the parent control.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

using static CommanderControlLib.Common;

using DORLAFENControlLib.Controls.ListViewSorted;
using DORLAFENControlLib.Controls;
using LanneTra.Tasks.Storage;
using LanneTra.Tasks;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// List of tasks
	/// </summary>
	public class TaskPoolPage : UserControl
	{

        // Task types
		static private ExportTaskFilter _exportTaskFilter = new ExportTaskFilter();
		/// <summary>
		/// These filters are static, so every page shares the same instances, and the tree nodes
		/// built in the constructor hold references to them.
		/// </summary>
		static private IndexTaskFilter _indexTaskFilter = new IndexTaskFilter();
        static private SearchTaskFilter _searchTaskFilter = new SearchTaskFilter();
        static private ReportTaskFilter _reportTaskFilter = new ReportTaskFilter();
        static private ComputingTaskFilter _computeTaskFilter = new ComputingTaskFilter();
		
		/// <summary>
		/// Result of IsAllowMoving; Both means the task may move either up or down.
		/// </summary>
		public enum MoveDirrection { None, Up, Down, Both };

		private delegate void OperationCompleteDelegate( System.Threading.ThreadStart delToFinishedOpeartion );

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.TreeView treeViewTaskTypes;

		/// <summary>
		/// synClosed guards closed, which task_Update checks first so that events arriving after
		/// the page is marked closed are dropped.
		/// </summary>
		private object synClosed = new object();
		private bool closed = false;

		
		/// <summary>
		/// Decides which pool collections are loaded and whether live updates are accepted; only
		/// Running pages accept them.
		/// </summary>
		private TaskListControl.TaskPoolPageType type;
		
		#region Columns
		private ColumnHeaderSorter columnHeaderName;
		private ColumnHeaderSorter columnHeaderSource;
		private ColumnHeaderSorter columnHeaderDestination;
		private ColumnHeaderSorter columnHeaderState;
		private ColumnHeaderSorter columnHeaderProgress;
		private ColumnHeaderSorter columnHeaderProcessingTime;
		private ColumnHeaderSorter columnHeaderElapsedTime;
		#endregion

		object synTimer = new object();

		/// <summary>
		/// synPages guards currentUpdatePage, which UpdateListView and UpdateTaskStates set to true
		/// for Running pages and false otherwise; task_Update discards events while it is false.
		/// </summary>
		object synPages = new object();
		bool currentUpdatePage = false; // this flag shows if this page gets current updates

		/// <summary>
		/// One row per task. The map is used to skip duplicate rows, to find a row from an update
		/// snapshot and to answer IsAllowMoving. Code that touches it locks on the dictionary
		/// itself.
		/// </summary>
		Dictionary<ITask, TaskListViewItem> tasksItems = new Dictionary<ITask, TaskListViewItem>();
		
		/// <summary>
		/// Pending snapshots, locked on the list itself; task_Update appends and TimerTick copies
		/// and clears.
		/// </summary>
		List<TaskInfo> tasksInfoToUpdate = new List<TaskInfo>();

		private ListViewSortedEx listView = new ListViewSortedEx();

		/// <summary>
		/// Sum of the per-node counts computed in UpdateTaskStates, shown in the tab title.
		/// </summary>
		private int taskCounter;
		private TaskListControl parentControl;
		/// <summary>
		/// Base tab title; UpdateTaskStates appends the task count to it.
		/// </summary>
		private string text;

		// Container for drag and drop of tasks
		private class TaskDragContainer
		{
			/// <summary>
			/// Drag payload. The class is private, so the GetDataPresent checks in the tree's drag
			/// handlers accept only drags started by a TaskPoolPage.
			/// </summary>
			public List<ITask> Tasks
			{
				get { return tasks; }
			}

			List<ITask> tasks = new List<ITask>();
		}

		Point screenOffset;


		ContextMenuStrip contextMenuStrip;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Builds only the split container with the task-type tree in Panel1; the constructor
		/// creates the list view and adds it to Panel2.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.treeViewTaskTypes = new System.Windows.Forms.TreeView();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.treeViewTaskTypes);
			this.splitContainer.Size = new System.Drawing.Size(747, 152);
			this.splitContainer.SplitterDistance = 161;
			this.splitContainer.TabIndex = 0;
			// 
			// treeViewTaskTypes
			// 
			this.treeViewTaskTypes.AllowDrop = true;
			this.treeViewTaskTypes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewTaskTypes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.treeViewTaskTypes.HideSelection = false;
			this.treeViewTaskTypes.Location = new System.Drawing.Point(0, 0);
			this.treeViewTaskTypes.Name = "treeViewTaskTypes";
			this.treeViewTaskTypes.Size = new System.Drawing.Size(161, 152);
			this.treeViewTaskTypes.TabIndex = 0;
			this.treeViewTaskTypes.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewTaskTypes_DragDrop);
			this.treeViewTaskTypes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewTaskTypes_AfterSelect);
			this.treeViewTaskTypes.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewTaskTypes_DragOver);
			// 
			// TaskPoolPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "TaskPoolPage";
			this.Size = new System.Drawing.Size(747, 152);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Constructor
		public TaskPoolPage( TaskListControl.TaskPoolPageType type, TaskListControl parentControl, string text )
		{
			InitializeComponent();

            this.text = text;
			this.type = type;

            // The parent's context menu is attached to this page's list view, so menu actions work
            // on whatever the parent reads from the selected rows.
            contextMenuStrip = parentControl.GetContextMenu();

            this.parentControl = parentControl;

			treeViewTaskTypes.ImageList = ImageKeeper.SmallIconsList;

			TaskTreeNode trToAdd;

            // Node order sets the order in which UpdateTaskStates counts and captions the nodes;
            // each node keeps the shared filter that selects its tasks.
            trToAdd = new TaskTreeNode("TaskListControl.nodeExport", "export"      , _exportTaskFilter);
            treeViewTaskTypes.Nodes.Add( trToAdd );
			
			trToAdd = new TaskTreeNode("TaskListControl.nodeIndex",  "indexing"    , _indexTaskFilter);
			treeViewTaskTypes.Nodes.Add( trToAdd );

			trToAdd = new TaskTreeNode("TaskListControl.nodeSearch", "search"      , _searchTaskFilter);
			treeViewTaskTypes.Nodes.Add( trToAdd );
            trToAdd = new TaskTreeNode("TaskListControl.nodeReport", "reports"     , _reportTaskFilter);
            treeViewTaskTypes.Nodes.Add( trToAdd );
            trToAdd = new TaskTreeNode("TaskListControl.nodeCompute", "counting",  _computeTaskFilter);
            treeViewTaskTypes.Nodes.Add(trToAdd);
			treeViewTaskTypes.ExpandAll();

			// Starts with the first node selected, so UpdateListView and the mouse handlers find a
			// TaskTreeNode.
			treeViewTaskTypes.SelectedNode = treeViewTaskTypes.Nodes[0]; // select first

			// Column order must match the SubItems order built in TaskListViewItem: name, source,
			// destination, state, progress, processing time, elapsed time. Columns[2], the
			// destination, is the one AfterSelect hides. The two time columns sort numerically and
			// the rest alphabetically.
			columnHeaderName            = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderName"),            120, SortingType.Alphabetical );
			columnHeaderSource          = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderSource"),          200, SortingType.Alphabetical  );
			columnHeaderDestination     = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderDestination"),     200, SortingType.Alphabetical  );
			columnHeaderState           = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderState"),           120, SortingType.Alphabetical  );
			columnHeaderProgress        = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderProgress"),        400, SortingType.Alphabetical  );
			columnHeaderProcessingTime  = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderProcessingTime"),  90, SortingType.Numerical  );
			columnHeaderElapsedTime     = new ColumnHeaderSorter( ResourceManager.GetHeader("TaskListControl.columnHeaderElapsedTime"),     90, SortingType.Numerical  );

			
			listView.SmallImageList = ImageKeeper.SmallIconsList;
			listView.AllowColumnReorder = true;
			listView.CanHideFirstColumn = false;
			listView.ContextMenuStrip = contextMenuStrip;
			listView.Dock = System.Windows.Forms.DockStyle.Fill;
			listView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			listView.FullRowSelect = true;
			listView.HideSelection = false;
			listView.Location = new System.Drawing.Point(0, 0);
			listView.Name = "listView";
			listView.Size = new System.Drawing.Size(540, 140);
			listView.TabIndex = 2;
			listView.UseCompatibleStateImageBehavior = false;
			listView.View = System.Windows.Forms.View.Details;
			listView.SelectedIndexChanged += new System.EventHandler(listView_SelectedIndexChanged);
			listView.MouseUp += new System.Windows.Forms.MouseEventHandler(listView_MouseUp);
			listView.MouseMove += new System.Windows.Forms.MouseEventHandler(listView_MouseMove);
			listView.MouseDown += new System.Windows.Forms.MouseEventHandler(listView_MouseDown);
			listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(listView_MouseDoubleClick);

			// Add the columns.
			listView.Columns.Add( columnHeaderName );
			listView.Columns.Add( columnHeaderSource );
			listView.Columns.Add( columnHeaderDestination );
			listView.Columns.Add( columnHeaderState );
			listView.Columns.Add( columnHeaderProgress );
			listView.Columns.Add( columnHeaderProcessingTime );
			listView.Columns.Add( columnHeaderElapsedTime );
			
			// The list is added to Panel2 only after its columns and handlers are set up.
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.Panel2.Controls.Add( listView );
			this.splitContainer.Panel2.ResumeLayout();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Area around the last mouse press on a selected row, sized by the system drag size;
        /// Rectangle.Empty means no drag is armed.
        /// </summary>
        private Rectangle dragBoxFromMouseDown = Rectangle.Empty;


		/// <summary>
		/// Hides the destination column for the search node and its children. The check uses
		/// StartsWith because UpdateTaskCount may append a count, for example turning the caption
		/// into "Search (3)". The list is then reloaded for the new node.
		/// </summary>
		private void treeViewTaskTypes_AfterSelect(object sender, TreeViewEventArgs e)
		{
			string resName = ResourceManager.GetHeader("TaskListControl.nodeSearch");
			if( treeViewTaskTypes.SelectedNode.Text.StartsWith(resName) )
				((ColumnHeaderSorter)listView.Columns[2]).Visible = false;
			else
			{
				if( treeViewTaskTypes.SelectedNode.Parent != null )
				{
					if( treeViewTaskTypes.SelectedNode.Parent.Text.StartsWith(resName) )
						((ColumnHeaderSorter)listView.Columns[2]).Visible = false;
					else
						((ColumnHeaderSorter)listView.Columns[2]).Visible = true;
				}
				else
					((ColumnHeaderSorter)listView.Columns[2]).Visible = true;
			}
			UpdateListView();
			UpdateToolStripButtonsState();
		}

		/// <summary>
		/// Reports the first selected task to ExplorerManager and takes focus. Toolbar buttons are
		/// refreshed even when the selection becomes empty.
		/// </summary>
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if( listView.SelectedIndices.Count > 0 )
				{
					TaskListViewItem item = (TaskListViewItem)listView.SelectedItems[0];
					ExplorerManager.OnTaskSelected( item.Task );
				
					if( !listView.Focused )
						listView.Focus();
				}

				UpdateToolStripButtonsState();
			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
		}

		/// <summary>
		/// Called through each shown task's Update event. It touches no controls and only queues
		/// the snapshot under locks, so the list itself is changed only in TimerTick.
		/// </summary>
		private void task_Update( TaskInfo taskInfo )
		{
			// Fix bug when application closed and at the time method called
			lock( synClosed )
				if( closed )
					return;

            
            // Bug TSK 128: "Unhandled exception occured at infrastructare updating thread at user closing"
            lock (synPages)
            {
                if (!currentUpdatePage) // updating disbaled
                    return;
            }


            // A task may queue several snapshots between ticks. TimerTick applies them in order,
            // so the last one wins.
            lock (tasksInfoToUpdate)
            {
                tasksInfoToUpdate.Add(taskInfo);
            }



        }

        /// <summary>
        /// Copies and clears the queue under its lock, then updates rows outside it, so task_Update
        /// can keep queuing while the list redraws. Snapshots for tasks that no longer have a row
        /// in tasksItems are ignored.
        /// </summary>
        public void TimerTick()
        {
            TaskInfo[] taskInfos = null;
            lock( tasksInfoToUpdate )
            {
                if (tasksInfoToUpdate.Count > 0)
                {
                    taskInfos = new TaskInfo[tasksInfoToUpdate.Count];
                    tasksInfoToUpdate.CopyTo( taskInfos );
                    tasksInfoToUpdate.Clear();
                }
            }

            if (taskInfos == null)
                return;

            
            lock (tasksItems)
            {

                // Hiding columns before redraw for avoid losing styles
                ArrayList hiddenColumns = null;
                try
                {
                    listView.BeginUpdate();
                    hiddenColumns = listView.ShowHiddenColumns();

                    TaskListViewItem item;
                    foreach (TaskInfo taskInfo in taskInfos)
                    {
                        item = null;

                        if (tasksItems.TryGetValue(taskInfo.Task, out item))
                        {
                            item.Update(taskInfo);
                        }
                    }
                    // Updated values can change the sort order, so the last sort is reapplied
                    // before the hidden columns are hidden again.
                    listView.RestoreLastSorting();
                    if( hiddenColumns != null )
                        listView.RestoreHiddenColumns( hiddenColumns );
                }
                finally
                {
                    listView.EndUpdate();
                }


            }
        }
        /// <summary>
        /// Useful for browsing meta-info extended reports
        /// </summary>
        private void listView_MouseDoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Only ExtendReportTask rows react: the file at FilePath is opened through the
                // shell. If no row is selected, indexing SelectedItems throws, and the exception
                // goes to Model.OnProcessException.
                var tsk = ((TaskListViewItem)listView.SelectedItems[0]).Task as ExtendReportTask;
                if (tsk != null)
                {
                    string path = tsk.FilePath;
                    System.Diagnostics.Process.Start(path);
                }
            }
            catch( Exception excep )
            {
                Model.OnProcessException( excep );
            }
		}
		#endregion
		/// <summary>
		/// Unsubscribes every shown task before removing the rows, so removed tasks stop adding
		/// snapshots to the queue.
		/// </summary>
		private void ClearListItems()
		{
			try
			{
				listView.BeginUpdate();

                foreach (TaskListViewItem item in listView.Items)
                    item.Task.Update -= new TaskUpdateDelegate(task_Update);

                lock( tasksItems )
                    tasksItems.Clear();

                listView.Items.Clear();

            }
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
			finally
			{
                listView.EndUpdate();
            }
		}
		
		/// <summary>
		/// Appends rows in collection order.
		/// </summary>
		private void AddListItems( IEnumerable<ITask> tasks, ITaskFilter taskFilter )
		{
			AddListItems( tasks, false, taskFilter );
		}
		/// <summary>
		/// Inserts each row at index 0, so a collection [A, B, C] is shown as C, B, A; used for
		/// completed tasks.
		/// </summary>
		private void AddListItemsReverted( IEnumerable<ITask> tasks, ITaskFilter taskFilter )
		{
			AddListItems( tasks, true, taskFilter );
		}

		/// <summary>
		/// A null filter accepts every task. A task that already has a row is skipped, so repeated
		/// calls never duplicate rows. Each new row subscribes to its task's Update event before it
		/// is stored in tasksItems.
		/// </summary>
		private void AddListItems( IEnumerable<ITask> tasks, bool reverse, ITaskFilter taskFilter )
		{
			try
			{
				listView.BeginUpdate();

				TaskListViewItem newTaskItem;
                lock( tasksItems )
                    foreach (ITask task in tasks)
                    {
                        if (taskFilter == null || taskFilter.Validate(task))
                        {
                            if (!tasksItems.ContainsKey(task))
                            {
                                newTaskItem = new TaskListViewItem(task);
                                newTaskItem.Task.Update += task_Update;
                                tasksItems.Add(task, newTaskItem);

                                if (reverse)
                                    listView.Items.Insert(0, newTaskItem);
                                else
                                    listView.Items.Add(newTaskItem);
                            }

                        }
                    }

				UpdateToolStripButtonsState();
			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
			finally
			{
				listView.EndUpdate();
			}
		}
        /// <summary>
        /// Fills list view with tasks of corresponding type
        /// </summary>
        public void UpdateListView()
        {
			// Rebuilds the list for the selected node from the task pool; the pool passes its
			// collection and the node's filter to the given AddListItems variant.
			ArrayList arHiddenColumns = null;
            try
            {
                listView.BeginUpdate();

                // Hiding columns before redraw for avoid losing styles
                arHiddenColumns = listView.ShowHiddenColumns();


                ClearListItems();

                TaskTreeNode taskNode = treeViewTaskTypes.SelectedNode as TaskTreeNode;
                if (taskNode != null)
                {
                    // Only Running pages turn live updates on; Completed and Queued pages turn
                    // them off and show a static snapshot.
                    if (type == TaskListControl.TaskPoolPageType.Running)
                    {
                        lock (synPages)
                            currentUpdatePage = true;

                        LanneTra.Model.Model.MainModel.TaskPool.RunningTasksInterlockedAccess(
							this.AddListItems, 
							taskNode.TaskFilter
							);
                    }
                    else
                    {
                        lock (synPages)
                            currentUpdatePage = false;

                        if (type == TaskListControl.TaskPoolPageType.Completed)
                        {
                            LanneTra.Model.Model.MainModel.TaskPool.CompletedTasksInterlockedAccess(
                                this.AddListItemsReverted,
                                taskNode.TaskFilter
                                );
                        }
                        else if( type == TaskListControl.TaskPoolPageType.Queued )
                        {
                            // A Queued page shows queued tasks followed by suspended ones, both
                            // through the same filter.
                            LanneTra.Model.Model.MainModel.TaskPool.QueuedTasksInterlockedAccess(
                                this.AddListItems,
                                taskNode.TaskFilter
                                );

                            LanneTra.Model.Model.MainModel.TaskPool.SuspendedTasksInterlockedAccess(
                                this.AddListItems,
                                taskNode.TaskFilter
                                );
                        }
                    }
                }

                listView.RestoreLastSorting();
                if (arHiddenColumns != null)
                    listView.RestoreHiddenColumns(arHiddenColumns);
            }
            catch( Exception excep )
            {
                Model.OnProcessException( excep );
            }
            finally
            {
                listView.EndUpdate();
            }
        }



        /// <summary>
        /// A task can move only if it has a row on this page, is not running and there are at least
        /// two rows. Up is allowed unless it is the first row; Down is allowed unless it is the
        /// last row or the next row is running. Example with three rows: the task at index 2 gets
        /// Up, and the task at index 0 gets Down when the row at index 1 is not running.
        /// </summary>
        public MoveDirrection IsAllowMoving(ITask task)
		{
			TaskListViewItem item = null;
			if( tasksItems.TryGetValue(task, out item) && task.TaskState!=TaskState.tsRunning &&  tasksItems.Count > 1 )
			{
				bool allowUp = false;
				bool allowDown = false;

				if( item.Index != 0 )
					allowUp = true;

				// tasksItems.Count equals the row count because rows are added and cleared
				// together with the map.
				if( item.Index != tasksItems.Count-1 )
				{
					TaskListViewItem nextItem = (TaskListViewItem)listView.Items[item.Index + 1];
					if( nextItem.Task.TaskState != TaskState.tsRunning )
						allowDown = true;
				}

				if( allowUp  ) 
				{
					if( allowDown )
						return MoveDirrection.Both;
				}

				if( allowUp )			return MoveDirrection.Up;
				if( allowDown )			return MoveDirrection.Down;
			}

			return MoveDirrection.None;
		}

		/// <summary>
		/// Does nothing when the task has no row on this page.
		/// </summary>
		public void SelectTask( ITask task )
		{
			lock( tasksItems )
			{
				TaskListViewItem item;
				if( tasksItems.TryGetValue(task, out item) )
					item.Selected = true;
			}
		}

		/// <summary>
		/// Refreshes only the two time columns from each task's current Info, without re-sorting
		/// and without the snapshot queue.
		/// </summary>
		public void UpdateElapsedTime()
        {

			listView.BeginUpdate();

			ArrayList hiddenColumns = listView.ShowHiddenColumns();

			foreach( TaskListViewItem item in listView.Items )
				item.UpdateTime();

			listView.RestoreHiddenColumns( hiddenColumns );

			listView.EndUpdate();
		}

		/// <summary>
		/// Collects tasks from task-pool callbacks and ignores the filter passed to the callback,
		/// so each tree node's count can be computed later from one unfiltered read.
		/// </summary>
		class TaskListHelper : List<ITask>
		{
			TaskCollectionWithFilterDelegate taskCollectionCallback;

			public TaskListHelper()
			{
				taskCollectionCallback = new TaskCollectionWithFilterDelegate( OnTaskCollection );
			}

			public TaskCollectionWithFilterDelegate TaskCollectionCallback
			{
				get { return taskCollectionCallback; }
			}
			
			/// <summary>
			/// Needs a non-null filter; every node built in the constructor is given one.
			/// </summary>
			public int FilterCount( ITaskFilter taskFilter )
			{
				int count = 0;
				foreach( ITask task in this )
					if( taskFilter.Validate(task) )
						count++;
				return count;
			}

			private void OnTaskCollection( IEnumerable<ITask> tasks, ITaskFilter taskFilter )
			{
				AddRange( tasks );
			}

		}

		/// <summary>
		/// Reads the whole category once with no filter, counts the tasks per tree node for
		/// captions and the tab title, then rebuilds the visible list from that same list instead
		/// of querying the pool again.
		/// </summary>
		public void UpdateTaskStates()
		{
			try
			{
				listView.BeginUpdate();


				TaskListHelper taskList = new TaskListHelper();
				if( type == TaskListControl.TaskPoolPageType.Running )
				{
					LanneTra.Model.Model.MainModel.TaskPool.RunningTasksInterlockedAccess( taskList.TaskCollectionCallback, null);
				}
				else if( type == TaskListControl.TaskPoolPageType.Completed )
					LanneTra.Model.Model.MainModel.TaskPool.CompletedTasksInterlockedAccess( taskList.TaskCollectionCallback, null );
				else if( type == TaskListControl.TaskPoolPageType.Queued )
				{
					LanneTra.Model.Model.MainModel.TaskPool.QueuedTasksInterlockedAccess( taskList.TaskCollectionCallback, null );
					LanneTra.Model.Model.MainModel.TaskPool.SuspendedTasksInterlockedAccess( taskList.TaskCollectionCallback, null );
				}
				else
					throw new Exception( "Wrong page type : " + type );

				// Example: node counts 2, 0, 1, 0, 0 give taskCounter 3, and the tab title becomes
				// the base text followed by " (3)"; with a total of 0, the plain text is used.
				taskCounter = 0;
				foreach( TaskTreeNode node in treeViewTaskTypes.Nodes )
				{
					node.UpdateTaskCount( taskList.FilterCount(node.TaskFilter) );
					taskCounter += node.TaskCount;
				}
                if( taskCounter > 0 )
                    parentControl.UpdateTabTitle(this, String.Format("{0} ({1})", text, taskCounter));
                else
                    parentControl.UpdateTabTitle(this, text);


                ArrayList hiddenColumns = null;
				hiddenColumns = listView.ShowHiddenColumns();

				ClearListItems();

				TaskTreeNode taskNode = treeViewTaskTypes.SelectedNode as TaskTreeNode;
				if( taskNode != null )
				{
					if( type == TaskListControl.TaskPoolPageType.Running )
					{
						lock( synPages )
							currentUpdatePage = true;
					}
					else
					{
						lock( synPages )
							currentUpdatePage = false;
					}


					// The snapshot holds every task of the category, and the selected node's
					// filter picks the rows to show.
					this.AddListItems( taskList, taskNode.TaskFilter );
				}

				listView.RestoreLastSorting();
				if( hiddenColumns != null )
				listView.RestoreHiddenColumns( hiddenColumns );
			}
			finally
			{
				listView.EndUpdate();
			}
		}

		/// <summary>
		/// Returns tasks in their current display order.
		/// </summary>
		public List<ITask> GetTasks()
		{
			List<ITask> list = new List<ITask>();
			foreach( var taskItem in listView.Items )
				list.Add( (taskItem as TaskListViewItem).Task );
			return list;
		}

		public List<ITask> GetSelectedTasks()
		{
			List<ITask> list = new List<ITask>();
			foreach( var taskItem in listView.SelectedItems )
				list.Add( (taskItem as TaskListViewItem).Task );
			return list;
		}

		/// <summary>
		/// Re-enables the page before the parent recomputes its toolbar buttons.
		/// </summary>
		private void UpdateToolStripButtonsState()
		{
			this.Enabled = true;
			parentControl.UpdateToolStripButtonsState();
		}

		#region Public
		#region Properties
		public TaskListControl.TaskPoolPageType PageType
		{
			get { return type; }
		}
		#endregion

        #endregion

		/// <summary>
		/// Arms a drag only on Completed pages with a selection, and only when the press lands on a
		/// selected row. Example: with a drag size of 4x4 and a press at (100, 50), the box is (98,
		/// 48, 4, 4). A press outside the selection clears the box.
		/// </summary>
		void listView_MouseDown( object sender, MouseEventArgs e )
		{
			try
			{
				TaskTreeNode taskNode = treeViewTaskTypes.SelectedNode as TaskTreeNode;
				if( taskNode != null && type == TaskListControl.TaskPoolPageType.Completed && listView.SelectedIndices.Count>0 )
				{
					ListViewItem clickedItem = listView.GetItemAt( e.X, e.Y );
					if( clickedItem != null && listView.SelectedIndices.Contains(clickedItem.Index) )
					{
						Size dragSize = SystemInformation.DragSize;
						dragBoxFromMouseDown = new Rectangle( new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize );
					}
					else						
						dragBoxFromMouseDown = Rectangle.Empty;
				}
			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
		}

		/// <summary>
		/// Starts the drag once the left button moves outside the armed box. The selected tasks are
		/// sent as a Move. If the drop target reports Move, the list is reloaded to reflect the
		/// tasks the parent took.
		/// </summary>
		void listView_MouseMove( object sender, MouseEventArgs e )
		{
			try
			{
			TaskTreeNode taskNode = treeViewTaskTypes.SelectedNode as TaskTreeNode;
			if( (e.Button & MouseButtons.Left) == MouseButtons.Left 
				&& taskNode != null && type == TaskListControl.TaskPoolPageType.Completed 
				&& dragBoxFromMouseDown != Rectangle.Empty && !dragBoxFromMouseDown.Contains(e.X, e.Y) )
			{
				TaskDragContainer dragTasks = new TaskDragContainer();
				foreach( TaskListViewItem item in listView.SelectedItems )
				{
					dragTasks.Tasks.Add( item.Task );
				}

				if( dragTasks.Tasks.Count > 0 )
				{
					screenOffset = SystemInformation.WorkingArea.Location;
					DragDropEffects dde = DoDragDrop( dragTasks, DragDropEffects.Move );
					if( dde == DragDropEffects.Move )
						UpdateListView();
				}
			}
			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
		}

		/// <summary>
		/// Releasing the button disarms the drag, so a later move without a new press never starts
		/// one.
		/// </summary>
		void listView_MouseUp( object sender, MouseEventArgs e )
		{
			dragBoxFromMouseDown = Rectangle.Empty;
		}

		/// <summary>
		/// Allows a Move only for a TaskDragContainer held over a TaskTreeNode of a Running or
		/// Queued page. If the source does not allow Move, the effect is left unchanged.
		/// </summary>
		void treeViewTaskTypes_DragOver( object sender, DragEventArgs e )
		{
			try
			{
				if( !e.Data.GetDataPresent(typeof(TaskDragContainer)) )
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				TaskTreeNode node = treeViewTaskTypes.GetNodeAt( treeViewTaskTypes.PointToClient(new Point(e.X, e.Y)) ) as TaskTreeNode;
				if( node == null )
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				if( type!=TaskListControl.TaskPoolPageType.Running	&& type!=TaskListControl.TaskPoolPageType.Queued )
				{
					e.Effect = DragDropEffects.None;
					return;
				}


				if( (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move )
					e.Effect = DragDropEffects.Move;

			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
		}

		/// <summary>
		/// Passes the dragged tasks to the parent only when the drop was accepted as a Move by
		/// DragOver.
		/// </summary>
		void treeViewTaskTypes_DragDrop( object sender, DragEventArgs e )
		{
			try
			{
				if( e.Data.GetDataPresent(typeof(TaskDragContainer)) )
				{
					TaskDragContainer taskDragContainer = e.Data.GetData( typeof(TaskDragContainer) ) as TaskDragContainer;
					if( taskDragContainer != null  &&  e.Effect == DragDropEffects.Move  )
						parentControl.DropTasks( taskDragContainer.Tasks );
				}
			}
			catch( Exception excep )
			{
				Model.OnProcessException( excep );
			}
		}

		/// <summary>
		/// List item showing a task
		/// </summary>
		public class TaskListViewItem : ListViewItem
		{
			/// <summary>
			/// The task this row shows. The row keeps the task so that menus, selection and moves
			/// can work on it.
			/// </summary>
			private ITask task;
			private object synShow = new object();

			/// <summary>
			/// Builds the six sub-items after the name in the same order as the columns; the icon
			/// comes from the task's icon name.
			/// </summary>
			public TaskListViewItem( ITask task )
			{
				this.task = task;
				TaskInfo info = task.Info;
				this.ImageIndex = ImageKeeper.GetIconIndex( task.IconName );
				Text = info.Name;
				SubItems.Add( info.Source );
				SubItems.Add( info.Destination );
				SubItems.Add( TaskStates.ToString(info.TaskState) );
				SubItems.Add( info.Progress );
				SubItems.Add( info.ProcessingTimeString );
				SubItems.Add( info.ElapsedTimeString );
			}

			/// <summary>
			/// Rewrites every column except the name from the snapshot; the lock keeps it from
			/// interleaving with UpdateTime.
			/// </summary>
			public void Update( TaskInfo info )
			{
				lock( synShow )
				{
					SubItems[1].Text = info.Source;
					SubItems[2].Text = info.Destination;
					SubItems[3].Text = TaskStates.ToString( info.TaskState );
					SubItems[4].Text = info.Progress;
					SubItems[5].Text = info.ProcessingTimeString;
					SubItems[6].Text = info.ElapsedTimeString;
				}
			}

			/// <summary>
			/// Reads live Info from the task, not a queued snapshot, so the times can move ahead of
			/// the other columns.
			/// </summary>
			public void UpdateTime()
			{
				lock( synShow )
				{
					SubItems[5].Text = task.Info.ProcessingTimeString;
					SubItems[6].Text = task.Info.ElapsedTimeString;
				}
			}

			public ITask Task
			{
				get { return task; }
			}
		}

		/// <summary>
		/// Tree node for a task type
		/// </summary>
		public class TaskTreeNode : TreeNode
		{
			private ITaskFilter taskFilter;
			private int taskCount;
			/// <summary>
			/// Caption taken from resources without any count; UpdateTaskCount rebuilds Text from
			/// it.
			/// </summary>
			private string customizedTitle = "";

			/// <summary>
			/// Leaves the filter null. AddListItems then accepts every task.
			/// </summary>
			public TaskTreeNode( string titleFromRes, string iconName )
				: this( titleFromRes, iconName, null )
			{
			}

			public TaskTreeNode( string titleFromRes, string iconName, ITaskFilter taskFilter )
			{
				customizedTitle = ResourceManager.GetHeader( titleFromRes );
				Text = customizedTitle;
				ImageIndex = SelectedImageIndex = ImageKeeper.GetIconIndex( iconName );
				this.taskFilter = taskFilter;
			}

			/// <summary>
			/// Example: a count of 4 sets the caption to the base title followed by " (4)", and a
			/// count of 0 restores the plain title.
			/// </summary>
			public void UpdateTaskCount( int taskCount )
			{
				this.taskCount = taskCount;
				if( this.taskCount > 0 )
				{
					Text = String.Format( "{0} ({1})", customizedTitle, this.taskCount );
					return;
				}
				Text = customizedTitle;
			}

			public ITaskFilter TaskFilter
			{
				get { return taskFilter; }
			}

			public int TaskCount
			{
				get { return taskCount; }
			}
		}
	}
}
