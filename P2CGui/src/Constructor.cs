/*
 * Builds the main window's toolbars, runs startup and a two-pass shutdown, restores and saves the
 * docking layout, and handles several toolbar clicks. At load, the command line is applied to the
 * configuration before Init. Init initialises the model, on a splash form's thread or directly,
 * and marshals Inv_EndInit back to the UI thread; the layout is then restored and a case may be
 * opened for automatic mounting and search. On close, the first request is cancelled, state is
 * saved and a waiting form runs ClosingThreadRun, which sets realClose so the second Close lets
 * the window go. Layout restore maps saved type names back to the existing controls through
 * GetContentFromPersistString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using CommanderControlLib.CmdProcessing;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Controls;
using CommanderControlLib.Forms;
using CommanderControlLib.Views;

using LanneTra;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Types;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage.NTFS;
using UtilsLib.Utills;
using UtilsLib.Generic;

using dorlafen.Interfaces.Gui;


namespace P2CGui
{
    namespace Constructor
    {
	public partial class Constructor : IToolButtonValues
	{
		#region Toolbar building

		/// <summary>
		/// Places both button groups on the panel. With UseTextToolbar on, the second group gets
		/// its own strip, toolStrip2; otherwise it is appended to toolStrip after the first group,
		/// and toolStrip2 stays empty and is never added to the panel.
		/// </summary>
		void BuildToolbar()
		{
			// The trailing numbers are array indexes. This group always goes on toolStrip; the two
			// separators here are created new on each call, not taken from fields.
			ToolStripItem[] arToolStripItems = new ToolStripItem[]{toolStripButtonNewCase,//0
                                                                   toolStripButtonOpen,//1
                                                                   toolStripButtonAddEvidence,//2
                                                                   toolStripSep1,//3
                                                                   toolStripButtonBack,//4
                                                                   toolStripButtonForward,//5
                                                                   toolStripButtonRefresh,//6
                                                                   toolStripButtonRefreshAll,//7
                                                                   (ToolStripItem)new ToolStripSeparator(),//8
                                                                   toolStripHideEmptyFolders,//9
                                                                   toolStripSep2,//10
                                                                   toolStripButtonLogHistory,//11
                                                                   (ToolStripItem)new ToolStripSeparator(),//12
                                                                   toolStripButtonOptions,//13
                                                                   toolStripButtonEnableLogging};//14

			// Where two items share a line, the index comment marks the last of them:
			// toolStripButtonHex is 14 and toolStripButtonFileViewer is 16.
			ToolStripItem[] arToolStripItems2 = new ToolStripItem[]{toolStripButtonAddToSearch,//0
                                                                    toolStripButtonSearchWizard,//1
                                                                    toolStripButtonExport,//2
                                                                    toolStripSep3,//3
                                                                    toolStripButtonStartIndexing,//4
                                                                    toolStripButtonIndexReport,//5
                                                                    (ToolStripItem)new ToolStripSeparator(),//6
                                                                    toolStripButtonGenerateReport,//7
                                                                    toolStripButtonStartCounting,//8
                                                                    toolStripButtonAddBookmark,//9
                                                                    toolStripSepEmailData,//10
                                                                    toolStripButtonEmailData,//11
                                                                    toolStripSepViewers,//12
                                                                    toolStripButtonThumbnails, toolStripButtonHex,//14
                                                                    toolStripButtonText, toolStripButtonFileViewer};//16
			#region Set Button Styles

			// Both groups follow one rule: image and text when UseTextToolbar is on, image only
			// when it is off.
			foreach (ToolStripItem item in arToolStripItems)
			{
				if(Common.Config.UseTextToolbar)
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				}
				else
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.Image;
				}
			}
			foreach (ToolStripItem item in arToolStripItems2)
			{
				if(Common.Config.UseTextToolbar)
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				}
				else
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.Image;
				}
			}

			// These three buttons are image-only whatever the setting, and they are in neither
			// array, so this method adds none of them to a strip.
			toolStripButtonNistHash.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonWetstoneHash.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonWetstoneSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;

			#endregion

			// Add items to the toolbar

			toolStrip.SuspendLayout();

			// The strip's layout is suspended just before this, so all items are added with a
			// single layout pass at ResumeLayout and PerformLayout.
			toolStrip.Items.AddRange(arToolStripItems);

			// The second strip gets its own suspend and resume pair, because only this branch
			// fills it.
			if (Common.Config.UseTextToolbar)
			{
				toolStrip2.SuspendLayout();

				toolStrip2.Items.AddRange(arToolStripItems2);

				toolStrip2.ResumeLayout(false);
				toolStrip2.PerformLayout();
			}
			else
			{
				toolStrip.Items.AddRange(arToolStripItems2);
			}

			toolStrip.ResumeLayout(false);
			toolStrip.PerformLayout();

			// Add the toolstrips to the ToolStripPanel

			toolStripPanel.SuspendLayout();

			toolStripPanel.Controls.Add(toolStrip);
			if(Common.Config.UseTextToolbar)
			{
				toolStripPanel.Controls.Add(toolStrip2);
			}
			toolStripPanel.ResumeLayout(false);
			toolStripPanel.PerformLayout();
		}

		#endregion

		#region Form Events

		/// <summary>
		/// Handles three cases. With forceClose, the close proceeds and nothing is saved. On the
		/// first pass, with realClose false, the close is always cancelled; if closing is allowed,
		/// background work is stopped, settings and layout are saved, and the waiting form is
		/// queued. On the second pass, with realClose true, the dock contents are closed, the panel
		/// is disposed and the window is allowed to close.
		/// </summary>
		public void OnMainFormFormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
                if (forceClose)
                    return;
				if (!realClose)
				{
                    // ForceDongleClose skips the IsCanClose check. If neither is true, nothing is
                    // torn down and the request is simply cancelled below.
                    if (dongleProcessor.ForceDongleClose || IsCanClose())
                    {
                        // These flags are set before anything is closed, each under its own lock
                        // object, so the steps that follow run with them already raised.
                        lock (syncAppClosed)
                        {
                            appClosed = true;
                        }
                        lock (dockViewEventProcessor.LockOpenView)
                        {
                            dockViewEventProcessor.LockOpenView.Value = true;
                        }
                        dockViewEventProcessor.SetCloseFlag();
                        taskList.SetCloseFlag();
                        commonLog.StopUpdateTimer();

                        if (pipeProcessingThread != null && pipeProcessingThread.IsAlive)
                        {
                            pipeProcessingThread.Abort();
                        }

                        Unhook();
                        // Viewer visibility is taken from the toggle buttons and saved, along with
                        // the window position, before the documents and viewers are closed, so the
                        // saved values reflect what was open.
                        Common.Config.EmailDataVisible = toolStripButtonEmailData.Checked;
                        Common.Config.TextViewerVisible = toolStripButtonText.Checked;
                        Common.Config.HexViewerVisible = toolStripButtonHex.Checked;
                        Common.Config.FileViewerVisible = toolStripButtonFileViewer.Checked;

                        Common.Config.MainFormLocation = parentForm.Location;
                        // The client size is stored rather than the outer size.
                        Common.Config.MainFormSize = parentForm.ClientSize;
                        Common.Config.Save();
                        CloseAllDocuments();
                        CloseBranchedTrees();
                        CloseViewers();

                        // This runs after CloseViewers and CloseBranchedTrees have set their
                        // DockPanel to null, so those controls are no longer on the panel when the
                        // layout is written.
                        SaveDockContents();

                        Common.ExplorerManager.OnClosing();

                        // Disabling the form blocks input. BeginInvoke lets this handler return
                        // and cancel the close before the waiting dialog is shown.
                        parentForm.Enabled = false;
                        parentForm.BeginInvoke(new ThreadStart(ShowWaitingFormClosing));
                    }
					// Every first-pass request is cancelled, whether or not closing was allowed;
					// the window only closes through the later Close in ShowWaitingFormClosing.
					e.Cancel = true;
				}
				else
				{
                    // The contents are iterated over a copy, because closing a content removes it
                    // from dockPanel.Contents during the loop.
                    foreach (WeifenLuo.WinFormsUI.Docking.IDockContent content in new List<WeifenLuo.WinFormsUI.Docking.IDockContent>(dockPanel.Contents))
                    {
                        content.DockHandler.Close();
                    }
					dockPanel.Dispose();
                    System.Diagnostics.Trace.WriteLine("");
                    System.Diagnostics.Trace.WriteLine("-------------------------------------------");
					System.Diagnostics.Trace.WriteLine("E-mail Examiner closed");
					// The listener is removed only after the last trace lines, so the closing
					// message still reaches the log.
					Trace.Listeners.Remove(commonLog.TraceListener);
				}
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke. ShowDialog blocks here while the waiting form
		/// runs ClosingThreadRun, and returns once ClosingThreadRun closes it.
		/// </summary>
		private void ShowWaitingFormClosing()
		{
			try
			{
				waitingForm = new WaitingForm(new ThreadStart(this.ClosingThreadRun));

				waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.CloseApp");
				waitingForm.ShowDialog(parentForm);

				waitingForm = null;

				// The window is closed once the waiting form's loop has ended: under Mono a main
				// form closed inside a modal loop ends no program, and a disabled form does not close.
				parentForm.Enabled = true;
				parentForm.Close();
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		/// <summary>
		/// Uninit failures are only traced and a thread abort is swallowed, so shutdown always
		/// reaches the second Close.
		/// </summary>
		private void ClosingThreadRun()
		{
			try
			{
				// realClose is set before the model is uninitialised. When Close is called again
				// after the waiting form, it takes the second branch of OnMainFormFormClosing.
				realClose = true;
				Common.Model.Uninit();
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
			}
			finally
			{
				// ShowWaitingFormClosing closes the window when the waiting form has closed.
				waitingForm.SafeClose();
			}
		}


		public void OnMainFormFormClosed(object sender, FormClosedEventArgs e)
		{
        }
        		
		#endregion

		#region Subscribe to Explorer manager events

		/// <summary>
		/// The order matters. The trace listener is added first so the startup lines are logged.
		/// Command-line switches are written into Common.Config before Init passes that config to
		/// the model. The layout is loaded only after Init has created fileViewer, because
		/// RestoreDefaultLayout hides it.
		/// </summary>
		public void OnMainFormLoad()
		{
			try
			{
                Trace.Listeners.Add(commonLog.TraceListener);
				string strCaption = CommanderControlLib.Common.GetApplicationTitle();
				Trace.WriteLine(strCaption + " started version " + Application.ProductVersion);
                OperatingSystem os = Environment.OSVersion;
                Trace.WriteLine("Host OS: " + os.VersionString);
                Trace.WriteLine("-------------------------------------------");
                Trace.WriteLine("");

				// The whole process command line is parsed as one string.
				commandParser = new CommandParser(Environment.CommandLine);
                Common.Config.TempFolder = commandParser.TempFolder;
                // Only switches that are present change the config: logging can only be turned on,
                // and the task queue and types tree update can only be turned off. Otherwise the
                // saved values stay.
                if (commandParser.LogIndexing)
                {
                    Common.Config.LogOptions.EnableFullLogging = commandParser.LogIndexing;
                    Trace.WriteLine("Full loggins enabled");
                }
                if (!commandParser.EnableTaskQueue)
                {
                    Common.Config.EnableTaskQueue = false;
                    Trace.WriteLine("Task queue disabled");
                }
                if (!commandParser.EnableTypesTreeUpdate)
                {
                    Common.Config.EnableTypesTreeUpdate = false;
                    Trace.WriteLine("Types tree update disabled");
                }
                commonLog.TraceListener.useExtendedLogs = commandParser.ExtendedLogs;

                // Paired with the Unhook call in OnMainFormFormClosing.
                Hook();

                // Either way, Init ends with parentForm.Invoke, so Inv_EndInit runs on the UI
                // thread.
                if (commandParser.ShowSplash)
                {
                    SplashForm splashForm = new SplashForm(new ThreadStart(Init));
                    splashForm.ShowDialog(parentForm);
                }
                else
                {
                    Init();
                }

                // If forceClose was raised during initialisation, the position, layout and case
                // setup are all skipped.
                if (forceClose)
                    return;

				// A saved location of (0,0) is treated as never saved and centres the window.
				// Negative coordinates are clamped one axis at a time, so (-8, 120) becomes (0,
				// 120).
				if(Common.Config.MainFormLocation.X == 0 && Common.Config.MainFormLocation.Y == 0)
				{
					parentForm.StartPosition = FormStartPosition.CenterScreen;
				}
				else
				{
					Point p = Common.Config.MainFormLocation;
					if (p.X < 0) p.X = 0;
                    if (p.Y < 0) p.Y = 0;
					parentForm.Location = p;
				}

				parentForm.WindowState = FormWindowState.Maximized;

				// At this point no case is open, so the RestoreBranchedURLs call inside a
				// default-layout restore gets a null ActiveCase.
				LoadDockContents();

				// let everyone know that there is no active case
                Common.Model.OnActiveCaseChanged(null);

                // waitForInitialization is set at the end of this method unless a case path was
                // given; in that case it is set only in OpenCase's callback, once the case is
                // ready.
                bool initReady = true;
                bool isCaseOpenned = false;

				if (commandParser.CasePath != "")
				{
                    string caseName = commandParser.CasePath;

                    isCaseOpenned = OpenCase(caseName, delegate(Case newCase)
                                                       {
                                                           waitForInitialization.Set();
                                                           if (commandParser.ToOpen.Count > 0)
                                                           {
                                                               StartAutoWork();
                                                           }
                                                       });
					initReady = false;
				}

                // Listed items without an opened case, including when the given case failed to
                // open, get a new case, and StartAutoWork runs from its callback.
                if (!isCaseOpenned && commandParser.ToOpen.Count > 0)
				{
                    DoNewCase(delegate(Case newCase)
                              {
                                  StartAutoWork();
                              });
				}

                // The welcome page is shown only when no case was opened; StartAutoWork closes it
                // again if it is still visible.
                if (Common.Config.ShowWelcomePage && !isCaseOpenned)
                {
                    welcomePage = new P2CWelcomePage();

                    welcomePage.Show(dockPanel);
                }

				ExplorerManager_UpdateToolButtons(null);

                if (initReady)
                {
                    waitForInitialization.Set();
                }
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

        /// <summary>
        /// Does nothing without an active case. PassiveMode is switched to the command-line value
        /// for the duration of mounting and search, and the finally block restores the previous
        /// value even if mounting throws.
        /// </summary>
        private void StartAutoWork()
        {
            try
            {
                if (Common.Model.ActiveCase == null)
                    return;

                if (welcomePage != null && welcomePage.Visible)
                {
                    welcomePage.DockHandler.Close();
                    welcomePage = null;
                }

                bool passiveMode = contextParamsProcessor.PassiveMode;
                contextParamsProcessor.PassiveMode = commandParser.PassiveMode;
                try
                {
                    EvidenceMounter mounter = new EvidenceMounter();
                    mounter.MountItems(commandParser.ToOpen, commandParser.IsMountFolders);
                    if (commandParser.SearchOptions != null)
                    {
                        bool allowSearch = false;
                        // A search starts only if at least one mount point has child nodes. For
                        // example, with an empty first mount point and a second holding one node,
                        // the loop stops at the second with allowSearch true.
                        foreach (MountPointNode mp in Common.Model.ActiveCase.CaseNode.Nodes)
                        {
                            if (mp.Nodes.Count > 0)
                            {
                                allowSearch = true;
                                break;
                            }
                        }
                        if (allowSearch)
                        {
                            Common.ExplorerManager.OnStartSearch(Common.Model.ActiveCase.CaseNode, commandParser.SearchOptions.SearchInfo);
                        }
                    }
                }
                finally
                {
                    contextParamsProcessor.PassiveMode = passiveMode;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

		/// <summary>
		/// May run on the splash form's thread. The three callback delegates are kept in fields, so
		/// they stay referenced for as long as the form exists after being handed to the model.
		/// Plugins are loaded from a "plugins" folder under the application base directory.
		/// </summary>
		void Init()
		{
            dongleFailCallback = new LanneTra.NativeWrappers.DongleFailDelegate(dongleProcessor.DongleFail);
            dongleForceCloseCallback = new LanneTra.NativeWrappers.DongleForceCloseDelegate(dongleProcessor.DongleForceClose);
            dongleFoundCallback = new LanneTra.NativeWrappers.DongleForceCloseDelegate(dongleProcessor.DongleFound);
            Common.Model.Init(Common.Config, Common.ImageKeeper, dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "plugins"), CommanderControlLib.Common.AppInstanceMutexName, P2CDatabase.DataProviderManager.Self, dongleFailCallback, dongleForceCloseCallback, dongleFoundCallback);
            
            // Invoke is synchronous, so Init returns only after Inv_EndInit has finished on the UI
            // thread.
            parentForm.Invoke(new ThreadStart(Inv_EndInit));
		}

		void Inv_EndInit()
		{
			try
			{
                // A grid with one column is built and disposed at once; nothing from it is kept.
                using (Elegant.Grid.BoundGridControl grid = new Elegant.Grid.BoundGridControl())
                {
                    grid.Columns.Add(new Elegant.Grid.Column());
                }

                // fileViewer is created here, after model initialisation. LoadDockContents, which
                // runs later in OnMainFormLoad, may hide it.
                fileViewer = new FileViewerControl();
                InitFinished();
			}
			catch(Exception ex)
			{
				ProcessException(ex);
			}
		}

		#endregion

		#region Restore Docking

		/// <summary>
		/// Maps a saved type name to the single existing instance of that control, so a restored
		/// layout reuses these seven controls. Any other name, such as a viewer, document or
		/// branched tree, is traced as a warning and gets null.
		/// </summary>
		WeifenLuo.WinFormsUI.Docking.IDockContent GetContentFromPersistString(string persistString)
		{
			if (persistString == typeof(ExplorerTreeViewControl).ToString())
			{
				return treeViewExplorer;
			}
			if (persistString == typeof(HashesTreeViewControl).ToString())
			{
				return treeViewHashes;
			}
            if (persistString == typeof(BookmarksTreeViewControl).ToString())
            {
                return treeViewBookmarks;
            }
            if (persistString == typeof(LogControl).ToString())
            {
                return commonLog;
            }
            if (persistString == typeof(PropertiesControl).ToString())
            {
                return properties;
            }
            if (persistString == typeof(TaskListControl).ToString())
            {
                return taskList;
            }
            if (persistString == typeof(TypesTreeViewControl).ToString())
            {
                return treeViewTypes;
            }

            Trace.WriteLine(String.Format("Wrong saved control : {0}", persistString), Common.ResourceManager.GetHeader("Warning"));

            return null;
		}
		
		/// <summary>
		/// Falls back to the built-in layout when configFile is missing or fails to load. In the
		/// failure case, RestoreDefaultLayout first detaches whatever was partly loaded.
		/// </summary>
		private void LoadDockContents()
		{
			if (File.Exists(configFile))
			{
				try
				{
					dockPanel.LoadFromXml(configFile, deserializeDockContent);
				}
				catch(Exception ex)
				{
                    Trace.WriteLine(ex);
                    RestoreDefaultLayout();
				}
			}
			else
			{
				RestoreDefaultLayout();
			}
		}

        /// <summary>
        /// A failed save is only traced, so shutdown continues.
        /// </summary>
        private void SaveDockContents()
        {
            try
            {
                dockPanel.SaveAsXml(configFile);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

		/// <summary>
		/// Uses the embedded layout resource when present. Otherwise it uses a fixed arrangement:
		/// four trees as tabs in one left pane, properties below the explorer, and the log and task
		/// list tabbed at the bottom.
		/// </summary>
		private void RestoreDefaultLayout()
		{
            // The viewers are hidden and all contents detached first, so loading the default
            // layout starts from an empty dock panel. No node view opens meanwhile: under Mono a
            // tree shown as its pane's active tab takes the focus, which shows its node's view.
            Common.ExplorerManager.OnOpenViewLock(true);
            thumbnails.Hide();
			streamsView.Hide();
			hexViewer.Hide();
			textViewer.Hide();
            hexViewerFileSlack.Hide();
            textViewerFileSlack.Hide();
			fileViewer.Hide();
            emailContent.Hide();
            chatRtf.Hide();
            textInfoControl.Hide();
            regSecurityView.Hide();
            regValueViewer.Hide();
            wetstoneControl.Hide();

			CloseAllContents();

            using (System.IO.Stream s = this.GetType().Assembly.GetManifestResourceStream("P2CGui.default_dock_emx_ed"))
            {
                if (s != null)
                {
                    dockPanel.LoadFromXml(s, deserializeDockContent);
                }
                else
                {
                    treeViewBookmarks.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                    // Each Show(pane, before) inserts the tab ahead of the given content.
                    // Bookmarks goes in first, then Hashes before it, Types before Hashes and
                    // Explorer before Types, so the tab order is Explorer, Types, Hashes,
                    // Bookmarks.
                    treeViewHashes.Show(treeViewBookmarks.Pane, treeViewBookmarks);
                    treeViewTypes.Show(treeViewBookmarks.Pane, treeViewHashes);
                    treeViewExplorer.Show(treeViewBookmarks.Pane, treeViewTypes);

                    // Splits the explorer's pane, giving properties the bottom quarter (0.25) of
                    // it.
                    properties.Show(treeViewExplorer.Pane, WeifenLuo.WinFormsUI.Docking.DockAlignment.Bottom, 0.25);

                    commonLog.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockBottom);
                    // A null before-content appends the task list after the log in the same pane.
                    taskList.Show(commonLog.Pane, null);
                }
            }

            // Under Mono a pane's form whose window exists makes it again when docked anew, and
            // the child windows made again lie in the order they were made, so a control hides
            // the one meant over it (the explorer's column header, the log's category box). Mono
            // stacks them by their order only when a window is shown, so they are stacked here.
            foreach (WeifenLuo.WinFormsUI.Docking.IDockContent content in dockPanel.Contents)
            {
                RestackChildWindows(content.DockHandler.Form);
            }
            Common.ExplorerManager.OnOpenViewLock(false);
            // Branched URLs are restored only after the open-view lock has been released.
            RestoreBranchedURLs(Common.Model.ActiveCase);
		}

        /// <summary>
        /// Stacks the child windows of a control and of all below it in the order of their controls,
        /// through Mono's own method for that; with no such method nothing is done.
        /// </summary>
        private static void RestackChildWindows(Control control)
        {
            // The method is looked up by name on every call. Children are restacked after their
            // parent, depth first.
            System.Reflection.MethodInfo updateChildrenZOrder = typeof(Control).GetMethod("UpdateChildrenZOrder",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (updateChildrenZOrder == null)
            {
                return;
            }
            updateChildrenZOrder.Invoke(control, null);
            foreach (Control child in control.Controls)
            {
                RestackChildWindows(child);
            }
        }

        /// <summary>
        /// Enumerates under the lock on the branchedTrees list. Each tree is only detached from the
        /// panel; the list itself is not changed.
        /// </summary>
        private void CloseBranchedTrees()
        {
            lock (branchedTrees)
            {
                foreach (BranchedTreeViewControl tree in branchedTrees)
                {
                    tree.DockPanel = null;
                }
            }
        }

		/// <summary>
		/// The viewers are detached but not disposed, so the same instances can be docked again.
		/// </summary>
		private void CloseViewers()
		{
			textViewer.DockPanel = null;
			hexViewer.DockPanel = null;
            textViewerFileSlack.DockPanel = null;
            hexViewerFileSlack.DockPanel = null;
			fileViewer.DockPanel = null;
			streamsView.DockPanel = null;
            thumbnails.DockPanel = null;
            emailContent.DockPanel = null;
            chatRtf.DockPanel = null;
            textInfoControl.DockPanel = null;
            regSecurityView.DockPanel = null;
            regValueViewer.DockPanel = null;
            wetstoneControl.DockPanel = null;
		}

		/// <summary>
		/// Detaches in this order: branched trees, the fixed tool windows, the viewers, then the
		/// open documents.
		/// </summary>
		private void CloseAllContents()
		{
            CloseBranchedTrees();

			treeViewBookmarks.DockPanel = null;
			treeViewExplorer.DockPanel = null;
			treeViewHashes.DockPanel = null;
            treeViewTypes.DockPanel = null;

			commonLog.DockPanel = null;
			properties.DockPanel = null;
			taskList.DockPanel = null;

			CloseViewers();
			CloseAllDocuments();
		}

		/// <summary>
		/// Under SystemMdi, documents are MDI child forms of the main form. Otherwise a copy of
		/// dockPanel.Documents is iterated, because closing a document removes it from that
		/// collection.
		/// </summary>
		private void CloseAllDocuments()
		{
			if (dockPanel.DocumentStyle == WeifenLuo.WinFormsUI.Docking.DocumentStyle.SystemMdi)
			{
				foreach (Form form in parentForm.MdiChildren)
				{
					form.Close();
				}
			}
			else
			{
				foreach (WeifenLuo.WinFormsUI.Docking.IDockContent content in new List<WeifenLuo.WinFormsUI.Docking.IDockContent>(dockPanel.Documents))
				{
                    content.DockHandler.Close();
				}
			}
		}

		#endregion

		#region Toolstrip and menu events

		/// <summary>
		/// Click handlers report errors through ExplorerManager.OnProcessException, unlike the form
		/// events, which use ProcessException.
		/// </summary>
		private void OnAddEvidenceClick(object sender, EventArgs e)
		{
			try
			{
				Inv_ExplorerManager_AddNewEvidence();
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Only a DocumentContainer as the active document does anything. It is stored in
		/// ContentToFocus, under that object's lock, before navigating.
		/// </summary>
		private void OnBackClick(object sender, EventArgs e)
		{
			try
			{
				DocumentContainer container = dockPanel.ActiveDocument as DocumentContainer;
				if (container != null)
				{
                    lock (dockViewEventProcessor.ContentToFocus)
                    {
                        dockViewEventProcessor.ContentToFocus.Value = container;
                    }
					container.NavigateBack();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void OnForwardClick(object sender, EventArgs e)
		{
			try
			{
				DocumentContainer container = dockPanel.ActiveDocument as DocumentContainer;
				if (container != null)
				{
                    lock (dockViewEventProcessor.ContentToFocus)
                    {
                        dockViewEventProcessor.ContentToFocus.Value = container;
                    }
					container.NavigateForward();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Reopens the same place. The URL is read first, preferring URLToSelectedNode and falling
		/// back to the active node's URL, because the node is cleared and the view closed before
		/// that URL is opened again.
		/// </summary>
		private void OnRefreshClick(object sender, EventArgs e)
		{
			try
			{
				DocumentContainer container = dockPanel.ActiveDocument as DocumentContainer;
                if ((container != null) && (container.View != null) && (container.View.ActiveNode != null))
				{
                    lock (dockViewEventProcessor.ContentToFocus)
                    {
                        dockViewEventProcessor.ContentToFocus.Value = container;
                    }

                    string url = container.View.URLToSelectedNode;
                    if (url == null)
                        url = container.View.ActiveNode.URL;
                    dockViewEventProcessor.OnNodeSelected(null);
                    container.View.ActiveNode.Clear();
                    container.OpenView(null);
					container.SafeOpenURL(url);
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// The main form stays disabled until StartRefresh's callback re-enables it. The finally
		/// block re-enables the button on every path, including the early return when no case is
		/// open.
		/// </summary>
		private void OnRefreshAllClick(object sender, EventArgs e)
		{
			try
			{
			    toolStripButtonRefreshAll.Enabled = false;
				//do not perform, when no case is open
				if (Common.Model.ActiveCase == null)
				{
					return;
				}
                parentForm.Enabled = false;
                StartRefresh(null, () => { parentForm.Enabled = true; });
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
			    toolStripButtonRefreshAll.Enabled = true;
			}
		}

		/// <summary>
		/// The toolbar button and the menu item are toggled together so they always agree; the menu
		/// item's state is the one passed on.
		/// </summary>
		private void OnHideEmptyFoldersClick(object sender, EventArgs e)
		{
			try
			{
				if (toolStripHideEmptyFolders.Checked)
				{
					toolStripHideEmptyFolders.Checked = false;
					menuItemHideEmptyFolders.Checked = false;
				}
				else
				{
					menuItemHideEmptyFolders.Checked = true;
					toolStripHideEmptyFolders.Checked = true;
				}
                if (Common.Model.ActiveCase != null)
                {
                    UpdateFolderVisibility(Common.Model.ActiveCase.CaseNode, menuItemHideEmptyFolders.Checked);
                }
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

        /// <summary>
        /// Walks depth first, children before their parent, and affects only empty NEMX mailboxes.
        /// Hiding calls OnRemove on the mailbox itself; showing calls OnInsert on its parent. Each
        /// call has its own catch, so a failure is reported and the parent's loop continues with
        /// the next sibling.
        /// </summary>
        private void UpdateFolderVisibility(INode node, bool isHide)
        {
            try
            {
                foreach (INode child in node.Nodes)
                {
                    UpdateFolderVisibility(child, isHide);
                }
                NEMX_MailboxNode nemxMailbox = node as NEMX_MailboxNode;
                if (nemxMailbox != null && nemxMailbox.IsEmpty())
                {
                    if (isHide)
                    {
                        nemxMailbox.OnRemove(nemxMailbox);
                    }
                    else
                    {
                        ((BaseContainerNode)nemxMailbox.Parent).OnInsert(nemxMailbox);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

		/// <summary>
		/// SearchEnabledCheck both decides and fills isMultiTreeSearch through the ObjectRef. When
		/// that is true, the search opens on the group's selected nodes; otherwise it opens on the
		/// last selected node.
		/// </summary>
		private void OnAddToSearchClick(object sender, EventArgs e)
		{
			try
			{
				if(Common.Model.ActiveCase == null)
				{
					return;
				}
				ObjectRef<bool> isMultiTreeSearch = new ObjectRef<bool>(false);
                if (SearchEnabledCheck(isMultiTreeSearch))
                {
                    if (isMultiTreeSearch.Value)
                    {
                        Common.ExplorerManager.OnOpenSearch(dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes);
                    }
                    else
                    {
                        Common.ExplorerManager.OnOpenSearch(dockViewEventProcessor.LastSelectedNode);
                    }
                }

			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Returns the first direct child that is a StorageNode. Null is returned for a null mount
		/// point or when no child matches.
		/// </summary>
		private StorageNode GetStorageChild(MountPointNode mountPoint)
		{
			if (mountPoint == null)
			{
				return null;
			}
			StorageNode node = null;
			foreach (INode child in mountPoint.Nodes)
			{
				node = child as StorageNode;
				if (node != null)
				{
                    return node;
				}
			}
			return null;
		}
		#endregion
	}
	}
} 
