/*
 * Runs a search-and-export job as a chain of three background tasks and shows its progress on a
 * wizard page. Start logs the options, starts FolderProcessingTask and a polling thread. When
 * folder scanning finishes, its StateChanged handler starts MountTask on the found items, and when
 * mounting yields nodes, the mount handler starts ExportTask. Task callbacks and the polling
 * thread reach the controls only through Invoke or BeginInvoke wrappers. The finished flag, set on
 * a terminal status or on cancel, ends polling, and each outcome is reported through
 * searchWizard.SetSearchResult.
 */
using System; 
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using LanneTra.Nodes.Storage;
using LanneTra.Tasks.Storage;
using LanneTra.Tasks;
using static CommanderControlLib.Common;

namespace CommanderControlLib.Wizards.SearchWizard
{
	public class ProcessingPage : NewWizard.BasePage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TableLayoutPanel tableLayoutPanel1;
		private ListView lwTaskView;
		private Button btDetails;
		private RichTextBox rtbDetails;
        private Label label1;
		private TableLayoutPanel tableLayoutPanel2;
        private Label lbElapsedText;
        private Label lbElapsed;

		/// <summary>
		/// InitializeComponent must run before InitListView, because InitListView adds columns and
		/// the row to lwTaskView. The resource strings then replace the designer's default
		/// captions. The page subscribes to the wizard's Canceled event so it can stop whichever
		/// tasks exist.
		/// </summary>
		public ProcessingPage(SearchWizard searchWizard)
		{
			InitializeComponent();
			InitListView();

			HeaderTitle =		Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.HeaderTitle");
			HeaderText =		Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.HeaderText");
			btDetails.Text =	Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.ShowDetails");
			lbElapsedText.Text= Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.lbElapsedText");

			this.searchWizard = searchWizard;
			this.searchWizard.Canceled += new CommanderControlLib.Wizards.SearchWizard.SearchWizard.CancelDelegate(searchWizard_Canceled);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lwTaskView = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.rtbDetails = new System.Windows.Forms.RichTextBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btDetails = new System.Windows.Forms.Button();
            this.lbElapsedText = new System.Windows.Forms.Label();
            this.lbElapsed = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.Controls.Add(this.lwTaskView, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.rtbDetails, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(394, 294);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // lwTaskView
            // 
            this.lwTaskView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lwTaskView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lwTaskView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lwTaskView.Location = new System.Drawing.Point(8, 21);
            this.lwTaskView.Name = "lwTaskView";
            this.lwTaskView.Size = new System.Drawing.Size(378, 58);
            this.lwTaskView.TabIndex = 1;
            this.lwTaskView.UseCompatibleStateImageBehavior = false;
            this.lwTaskView.View = System.Windows.Forms.View.Details;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Search progress";
            // 
            // rtbDetails
            // 
            this.rtbDetails.BackColor = System.Drawing.SystemColors.Window;
            this.rtbDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbDetails.Location = new System.Drawing.Point(8, 113);
            this.rtbDetails.Name = "rtbDetails";
            this.rtbDetails.ReadOnly = true;
            this.rtbDetails.Size = new System.Drawing.Size(378, 173);
            this.rtbDetails.TabIndex = 3;
            this.rtbDetails.Text = "";
            this.rtbDetails.Visible = false;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.btDetails, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.lbElapsedText, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lbElapsed, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(5, 82);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(384, 28);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // btDetails
            // 
            this.btDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btDetails.Location = new System.Drawing.Point(306, 3);
            this.btDetails.Name = "btDetails";
            this.btDetails.Size = new System.Drawing.Size(75, 22);
            this.btDetails.TabIndex = 2;
            this.btDetails.Text = "Show details";
            this.btDetails.UseVisualStyleBackColor = true;
            this.btDetails.Click += new System.EventHandler(this.btDetails_Click);
            // 
            // lbElapsedText
            // 
            this.lbElapsedText.AutoSize = true;
            this.lbElapsedText.Location = new System.Drawing.Point(3, 0);
            this.lbElapsedText.Name = "lbElapsedText";
            this.lbElapsedText.Size = new System.Drawing.Size(48, 13);
            this.lbElapsedText.TabIndex = 3;
            this.lbElapsedText.Text = "Elapsed:";
            // 
            // lbElapsed
            // 
            this.lbElapsed.AutoSize = true;
            this.lbElapsed.Location = new System.Drawing.Point(57, 0);
            this.lbElapsed.Name = "lbElapsed";
            this.lbElapsed.Size = new System.Drawing.Size(0, 13);
            this.lbElapsed.TabIndex = 4;
            // 
            // ProcessingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ProcessingPage";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }
		#endregion
		/// <summary>
		/// The list view's only row. Its own Text is the status column, and progressColumn and
		/// destinationColumn are its next two subitems.
		/// </summary>
		System.Windows.Forms.ListViewItem taskItem = new System.Windows.Forms.ListViewItem();

		private System.Windows.Forms.ListViewItem.ListViewSubItem progressColumn;
		private System.Windows.Forms.ListViewItem.ListViewSubItem destinationColumn;

		private SearchWizard searchWizard;
		/// <summary>
		/// Held while text is appended to rtbDetails.
		/// </summary>
		private object sync = new object();
		/// <summary>
		/// Set on a Done, Error or Warning status or on cancel. StatusUpdateThread checks it at the
		/// top of each loop and exits when it is true.
		/// </summary>
		private bool finished = false;

		private FolderProcessingTask folderProcessingTask;
		private MountTask mountTask;
		private ExportTask exportTask;

		private Thread updateThread;
		/// <summary>
		/// The last ProgressCount reported by the export task. At finish, the exact value "0" means
		/// nothing was found.
		/// </summary>
		private string foundItemsCount = "";

		#region Tasks settings

		/// <summary>
		/// ImageIndex is later set to (int)status, so each image's position must match the numeric
		/// value of the TaskStatus it stands for. Indices 0 and 1 both hold the preparing image. A
		/// column width of -2 sizes each column to its header text.
		/// </summary>
		private void InitListView()
		{
			progressColumn = new System.Windows.Forms.ListViewItem.ListViewSubItem(	taskItem, "");
			destinationColumn = new System.Windows.Forms.ListViewItem.ListViewSubItem(taskItem, "");
	
			taskItem.SubItems.Add(progressColumn);
			taskItem.SubItems.Add(destinationColumn);

			lwTaskView.Columns.Add("Status", -2, HorizontalAlignment.Left);
			lwTaskView.Columns.Add("Progress", -2, HorizontalAlignment.Center);
			lwTaskView.Columns.Add("Destination", -2, HorizontalAlignment.Left);

			ImageList il = new ImageList();
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_preparing"));
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_preparing"));
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_running"));
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_done"));
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_error"));
			il.Images.Add(ImageKeeper.GetImage("emx_wizard_warning"));
			lwTaskView.SmallImageList = il;
			lwTaskView.Items.Add(taskItem);
		}

		#endregion

		/// <summary>
		/// WriteOptions uses a blocking Invoke, so the page's handle must exist before Start is
		/// called. The status is set, and both handlers are attached, before the task starts.
		/// </summary>
		public void Start()
		{
			WriteOptions();

			folderProcessingTask = new FolderProcessingTask(searchWizard.sourcePathes, searchWizard.sourcePlugins, searchWizard.recursiveSource);
			OnTaskStatusChanged(TaskStatus.SourceScaning);
			folderProcessingTask.StateChanged += new LanneTra.Tasks.TaskDelegate(folderProcessingTask_StateChanged);
			folderProcessingTask.Update += new LanneTra.Tasks.TaskUpdateDelegate(folderProcessingTask_Update);
			folderProcessingTask.Start();

			// Created as a foreground thread; it ends only once finished becomes true or the
			// thread is aborted.
			updateThread = new Thread(new ThreadStart(StatusUpdateThread));
			updateThread.Start();
		}

		/// <summary>
		/// Writes a readable summary of the wizard's choices to the details box. With no wizard,
		/// only the three header lines are written.
		/// </summary>
		private void WriteOptions()
		{
			WriteDetails("Batch e-mail export was started");
			
			WriteDetails("Options: ");
			WriteDetails("Source: ");
			if(searchWizard == null)
				return;
			foreach(SourceItem item in searchWizard.sourcePathes)
				WriteDetails(string.Format("\t\"{0}\"", item.sourcePath));
			WriteDetails(string.Format("Search in subfolders: {0}", searchWizard.recursiveSource.ToString()));
			WriteDetails("Plugins for detecting:");
			foreach(string plugin in searchWizard.sourcePlugins)
				WriteDetails(string.Format("\t\"{0}\"", plugin));
			WriteDetails(searchWizard.SearchInfo.ToString());

			WriteDetails("Export options: ");
			WriteDetails(string.Format("\tOutput format: {0}", searchWizard.outputFormat.ToString()));
			WriteDetails(string.Format("\tSave attachments: {0}", searchWizard.SaveAttachments.ToString()));
			WriteDetails(string.Format("\tMD5 file names: {0}", searchWizard.MD5Filenames.ToString()));
			WriteDetails(string.Format("\tSeparate search results: {0}", searchWizard.SeparateFiles.ToString()));
			WriteDetails(string.Format("\tSave folder hierarchy: {0}", searchWizard.SaveHierarchy.ToString()));
			WriteDetails(string.Format("\tDestination: {0}", searchWizard.outputPath));

			WriteDetails("Common options: ");
			WriteDetails(string.Format("\tSkip errors: {0}", searchWizard.skipErrors.ToString()));


			// The program name is the resource prefix without trailing underscores, so a prefix of
			// "Abc_" gives "Abc". A null or empty prefix falls back to the literal name.
			string fileProgramName;
			if (!string.IsNullOrEmpty(LanneTra.ProjectsDefinition.ResourcePrefics))
				fileProgramName = LanneTra.ProjectsDefinition.ResourcePrefics.TrimEnd('_');
			else
				fileProgramName = "P2 Commander";
			WriteDetails(string.Format("\tClose {0}: {1}", fileProgramName, searchWizard.closeEmx.ToString()));
			WriteDetails(string.Format("\tOpen result folder: {0}", searchWizard.openResultFolder.ToString()));
			WriteDetails(string.Format("\tOpen result in {0}: {1}", fileProgramName, searchWizard.openResult.ToString()));

			WriteDetails(string.Format("{0} sources to process", searchWizard.sourcePathes.Count));
			WriteDetails("Preparing for search...");
		}

		#region Gui Thread-Safe methods
		private delegate void WriteDetailsDelegate(string text);
		/// <summary>
		/// Always marshals through Invoke, which waits until the UI thread has appended the text. A
		/// task thread that calls it therefore blocks until the UI thread processes the call.
		/// </summary>
		private void WriteDetails(string text)
		{
			this.Invoke(new WriteDetailsDelegate(WriteDetails_Inv), new object[]{text});
		}
		private void WriteDetails_Inv(string text)
		{
			try
			{
				lock(this.sync)
				{
					// A line break is added only between entries, so the box never starts with an
					// empty line.
					if(0 != rtbDetails.Text.Length)
						rtbDetails.AppendText("\r\n");
					rtbDetails.AppendText(text);
					rtbDetails.ScrollToCaret();
					System.Diagnostics.Trace.WriteLine(text);
				}
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}
		
		private delegate void UpdateTaskInfoDelegate(string progress, string destination, string time);
		/// <summary>
		/// Uses BeginInvoke from other threads, so the polling thread and task callbacks are not
		/// blocked by the UI. On the UI thread, it updates the row directly.
		/// </summary>
		private void UpdateTaskInfo(string progress, string destination, string time)
		{
			try
			{
				if(InvokeRequired)
					BeginInvoke(new UpdateTaskInfoDelegate(UpdateTaskInfo_Inv), new object[]{progress, destination, time});
				else
					UpdateTaskInfo_Inv(progress, destination, time);
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}
		private void UpdateTaskInfo_Inv(string progress, string destination, string time)
		{
			try
			{
				progressColumn.Text = progress;
				destinationColumn.Text = destination;
				lbElapsed.Text = time;
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion

		/// <summary>
		/// Runs on its own thread started by searchWizard_Canceled, so Stop calls do not block the
		/// UI. Copying each field to a local means the null test and Stop act on the same
		/// reference, even if a handler replaces the field meanwhile.
		/// </summary>
		private void StopThread()
		{
			try 
			{
                FolderProcessingTask folderProcessingTask = this.folderProcessingTask;
                MountTask mountTask = this.mountTask;
                ExportTask exportTask = this.exportTask;
                if (folderProcessingTask != null)
					folderProcessingTask.Stop();
                if (mountTask != null)
					mountTask.Stop();
                if (exportTask != null)
					exportTask.Stop();
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		#region ExportTask start/stop
		/// <summary>
		/// Builds three parallel lists with one entry for each StorageNode child of every mounted
		/// point: the node, its separate-file name, and an empty filter string. The actual search
		/// criteria go into exportOptions.Filters instead.
		/// </summary>
		private void StartExportTask(System.Collections.Generic.List<MountPointNode> sourceNodes)
		{
            System.Collections.Generic.List<LanneTra.NodesLogic.StorageNode> mainNodes = new System.Collections.Generic.List<LanneTra.NodesLogic.StorageNode>();
			System.Collections.Generic.List<string> filters = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> sepFileNames = new System.Collections.Generic.List<string>();

			string ptItemName;

			foreach(MountPointNode ptn in sourceNodes)
			{
				// The base name is the mount point name without its extension; for example,
				// "box.pst" gives "box".
				ptItemName = System.IO.Path.GetFileNameWithoutExtension(ptn.Name);
				if (searchWizard.SeparateFiles)
				{
					// A name already used by an earlier mount point is replaced with the full
					// name, a counter and a trailing backslash. For example, a second "box.pst"
					// becomes "box.pst (1)\". The counter restarts for each mount point.
					int count = 0;
					while (sepFileNames.Contains(ptItemName))
						ptItemName = String.Format("{0} ({1})\\", ptn.Name, ++count);
				}

				// ptn.Read() runs before ptn.Nodes is walked.
				ptn.Read();
				foreach(LanneTra.NodesLogic.INode n in ptn.Nodes)
				{
                    LanneTra.NodesLogic.StorageNode node = n as LanneTra.NodesLogic.StorageNode;
					// Children that are not StorageNode are skipped, so all three lists grow
					// together and keep the same length.
					if(null != node)
					{
						mainNodes.Add(node);
						sepFileNames.Add(ptItemName);
						filters.Add("");
					}
				}
			}
			
			ExportTask.ExportOptions exportOptions = new ExportTask.ExportOptions();
			exportOptions.Recursive = true;
			exportOptions.SaveAttachments = searchWizard.SaveAttachments;
			exportOptions.XTagsPrefics = "X-";
			exportOptions.SaveFoldersHierarchy = searchWizard.SaveHierarchy;
			exportOptions.MD5FileNames = searchWizard.MD5Filenames;

			exportOptions.LimitFileName = -1;
			exportOptions.ExportAllMessages = 0;
			exportOptions.ExportSubFolders = true;
			exportOptions.BookMarkMessagesWithErrorsLimit = 0;

			// The search criteria are turned into a filter buffer for the same nodes that are
			// passed to the task.
			exportOptions.Filters = this.searchWizard.SearchInfo.CreateBuffer(mainNodes);

			exportOptions.ToSeparateFiles = searchWizard.SeparateFiles;

			// In separate-file mode, every name gets the format's extension: EMX adds ".pmx" and
			// PST adds ".pst", so "box" becomes "box.pmx". Other formats keep the bare names.
			// SeparateFileNames is set only in this mode.
			if (searchWizard.SeparateFiles)
			{
				string fileExtension = null;
				if (searchWizard.outputFormat == LanneTra.Tasks.Helpers.ExportOutputFormat.EMX)
					fileExtension = ".pmx";
				else if (searchWizard.outputFormat ==
					LanneTra.Tasks.Helpers.ExportOutputFormat.PST)
					fileExtension = ".pst";
				if (fileExtension != null)
					for (int i = 0; i < sepFileNames.Count; ++i)
						sepFileNames[i] += fileExtension;
				exportOptions.SeparateFileNames = sepFileNames;
			}

			exportTask = new ExportTask(Common.Model.ConnectionManager.LocalConnection, searchWizard.outputFormat,
                                    mainNodes, filters, null, exportOptions, searchWizard.outputPath, true);

			// Both handlers are attached before Start, so they are already in place for any state
			// change after the task starts.
			exportTask.StateChanged += new TaskDelegate(exportTask_StateChanged);
			exportTask.Update += new TaskUpdateDelegate(exportTask_Update);
			exportTask.Start();
		}

		#endregion

		#region Tasks Eventhandlers
		private delegate void TaskStatusChangedDelegate(CommanderControlLib.Wizards.SearchWizard.TaskStatus status);
		/// <summary>
		/// Can be called from any thread. A terminal status sets finished before the UI update is
		/// posted, so the polling thread can stop even while that update is still queued.
		/// </summary>
		private void OnTaskStatusChanged(CommanderControlLib.Wizards.SearchWizard.TaskStatus status)
		{
			if(	status == CommanderControlLib.Wizards.SearchWizard.TaskStatus.Done ||
				status == CommanderControlLib.Wizards.SearchWizard.TaskStatus.Error ||
				status == CommanderControlLib.Wizards.SearchWizard.TaskStatus.Warning )
				finished = true;

			if(this.InvokeRequired)
				this.BeginInvoke(new TaskStatusChangedDelegate(TaskStatusChanged_Inv), new object[]{status});
			else
				TaskStatusChanged_Inv(status);
		}

		private void TaskStatusChanged_Inv(CommanderControlLib.Wizards.SearchWizard.TaskStatus status)
		{
			try
			{
				// The caption's resource key is built from the enum name; Done, for example, reads
				// "SearchWizard.TaskStatus.Done".
				taskItem.Text = Common.ResourceManager.GetHeader("SearchWizard.TaskStatus." + status.ToString());
				taskItem.ImageIndex = (int)status;
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Once per second, takes the first running task in the order folder, mount, export and
		/// pushes its Info through that stage's Update handler. This refreshes the elapsed time
		/// between events. An abort ends the thread without a report.
		/// </summary>
		private void StatusUpdateThread()
		{
			try
			{
				while(true)
				{
					if(finished)
						break;
					if(null != folderProcessingTask && TaskState.tsRunning == (folderProcessingTask).TaskState)
						folderProcessingTask_Update(folderProcessingTask.Info);
					else if(null != mountTask && TaskState.tsRunning == (mountTask).TaskState)
						mountTask_Update(mountTask.Info);
					else if(null != exportTask && TaskState.tsRunning == (exportTask).TaskState)
						exportTask_Update(exportTask.Info);
					Thread.Sleep(1000);
				}
			}
			catch(ThreadAbortException)
			{
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Removing freshly created delegates works because delegate equality compares the target
		/// and the method. After the handlers are removed, later task events no longer touch the
		/// page. Setting finished stops polling, and the tasks are stopped on a new thread.
		/// </summary>
		private void searchWizard_Canceled()
		{
			try 
			{
				if(null != folderProcessingTask)
				{
					folderProcessingTask.StateChanged -= new LanneTra.Tasks.TaskDelegate(folderProcessingTask_StateChanged);
					folderProcessingTask.Update -= new LanneTra.Tasks.TaskUpdateDelegate(folderProcessingTask_Update);
				}

				if(null != mountTask)
				{
					mountTask.StateChanged -= new LanneTra.Tasks.TaskDelegate(mountTask_StateChanged);
					mountTask.Update -= new LanneTra.Tasks.TaskUpdateDelegate(mountTask_Update);
				}
				
				if(null != exportTask)
				{
					exportTask.StateChanged -= new LanneTra.Tasks.TaskDelegate(exportTask_StateChanged);
					exportTask.Update -= new LanneTra.Tasks.TaskUpdateDelegate(exportTask_Update);
				}

				finished = true;
				Thread thread = new Thread(new ThreadStart(StopThread));
				thread.Start();
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Folder scanning shows its count as "n folders". An empty or null count leaves the
		/// progress column blank.
		/// </summary>
		private void folderProcessingTask_Update(TaskInfo taskInfo)
		{
			try 
			{
				string progress =  "";
				if (taskInfo.ProgressCount != null && taskInfo.ProgressCount != "")
					progress = taskInfo.ProgressCount + " folders";

				UpdateTaskInfo(progress, "", taskInfo.ElapsedTimeString);
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Scanning is the first stage of the chain. When it finishes, the items it found become
		/// the mount task's input. If it fails, the job ends here with a negative result.
		/// </summary>
		private void folderProcessingTask_StateChanged(LanneTra.Tasks.ITask task)
		{
			try
			{
				if(task.TaskState == TaskState.tsFinished)
				{
					WriteDetails(string.Format(Common.ResourceManager.GetMessage("BatchExportWizard.ToMount"), folderProcessingTask.FoundItems.Count));
					OnTaskStatusChanged(TaskStatus.Preparing);
					mountTask = new MountTask(folderProcessingTask.FoundItems);
					mountTask.StateChanged += new LanneTra.Tasks.TaskDelegate(mountTask_StateChanged);
					mountTask.Update += new LanneTra.Tasks.TaskUpdateDelegate(mountTask_Update);

					// Passive mode is switched on before mounting starts; mountTask_StateChanged
					// switches it off when mounting finishes.
					ExplorerManager.OnSetPassiveMode(true);
					mountTask.Start();
					WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.Mounting"));
				}

				if(task.TaskState == TaskState.tsError)
				{
					OnTaskStatusChanged(TaskStatus.Error);
					WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.ProcessingError"));
					searchWizard.SetSearchResult(false);
				}
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		private void mountTask_StateChanged(LanneTra.Tasks.ITask task)
		{
			try 
			{
				if(task.TaskState == TaskState.tsFinished)
				{
					WriteDetails(string.Format(Common.ResourceManager.GetMessage("BatchExportWizard.MountedSources"), mountTask.MountedNodes.Count));
					ExplorerManager.OnSetPassiveMode(false);
					// With no mounted nodes, the job ends as a Warning: the row is cleared and a
					// negative result is reported. Otherwise, each mounted path is logged and the
					// export starts on those nodes.
					if(0 < mountTask.MountedNodes.Count)
					{
						foreach(string s in mountTask.MountedPathes)
							WriteDetails(string.Format(Common.ResourceManager.GetMessage("BatchExportWizard.SourceMounted"), s));

						WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.Started"));
						StartExportTask(mountTask.MountedNodes);
					}
					else
					{
						OnTaskStatusChanged(TaskStatus.Warning);
						UpdateTaskInfo("", "", "");
						WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.Nothing"));
						searchWizard.SetSearchResult(false);
					}
				}

				if(task.TaskState == TaskState.tsError)
				{
					OnTaskStatusChanged(TaskStatus.Error);
					WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.MountError"));
					searchWizard.SetSearchResult(false);
				}
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Mount progress is shown as a percentage, for example "40%".
		/// </summary>
		private void mountTask_Update(LanneTra.Tasks.TaskInfo taskInfo)
		{
			try
			{
				string progress =  "";
				if (taskInfo.ProgressCount != null && taskInfo.ProgressCount != "")
					progress = taskInfo.ProgressCount + "%";

				UpdateTaskInfo(progress, "", taskInfo.ElapsedTimeString);
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// The final stage. A finished export sets the result from the number of exported items; an
		/// error ends the job with a negative result.
		/// </summary>
		private void exportTask_StateChanged(ITask task)
		{
			try
			{
				if(task.TaskState == TaskState.tsRunning)
					OnTaskStatusChanged(TaskStatus.Running);

				if(task.TaskState == TaskState.tsFinished)
				{
					// One last update with the final Info refreshes the row and foundItemsCount
					// before the count is checked.
					exportTask_Update(task.Info);
					OnTaskStatusChanged(TaskStatus.Done);
					WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.ExportComplete"));
					WriteDetails(string.Format(Common.ResourceManager.GetMessage("BatchExportWizard.CompleteDetails"), this.foundItemsCount));
					try
					{
						// Only the exact string "0" counts as no results: the result is negative,
						// and the whole output folder is deleted recursively. A null or empty
						// count goes to the success branch. A failed deletion is logged instead of
						// thrown.
						if (this.foundItemsCount == "0")
						{
							searchWizard.SetSearchResult(false);
							System.IO.Directory.Delete(searchWizard.outputPath, true);
						}
						else
						{
							searchWizard.SetSearchResult(true);
						}
					}
					catch(Exception ex)
					{
						WriteDetails(string.Format(Common.ResourceManager.GetMessage("BatchExportWizard.TmpDeletingError"), ex.Message));
					}
				}

				if(task.TaskState == TaskState.tsError)
				{
					OnTaskStatusChanged(TaskStatus.Error);
					WriteDetails(Common.ResourceManager.GetMessage("BatchExportWizard.ExportError"));
					searchWizard.SetSearchResult(false);
				}
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Shows the count as "n items" next to the task's destination, then keeps the raw count
		/// for the finish check in exportTask_StateChanged.
		/// </summary>
		private void exportTask_Update(TaskInfo taskInfo)
		{
			try
			{
				string progress =  "";
				if (taskInfo.ProgressCount != null && taskInfo.ProgressCount != "")
					progress = taskInfo.ProgressCount + " items";
				UpdateTaskInfo(progress, taskInfo.Destination, taskInfo.ElapsedTimeString);
				this.foundItemsCount = taskInfo.ProgressCount;
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion

		/// <summary>
		/// Toggles the details box and switches the button caption to match the new state.
		/// </summary>
		private void btDetails_Click(object sender, EventArgs e)
		{
			try 
			{
				rtbDetails.Visible = !rtbDetails.Visible;
				if(rtbDetails.Visible)
					btDetails.Text = Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.HideDetails");
				else
					btDetails.Text = Common.ResourceManager.GetHeader("SearchWizard.ProcessingPage.ShowDetails");
			}
			catch(Exception ex)
			{
				ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
