using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib;
using CommanderControlLib.CmdProcessing;
using CommanderControlLib.Controls;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using LanneTra.Utils;
using WeifenLuo.WinFormsUI.Docking;

namespace P2CGui.Constructor
{
	/// <summary>
	/// Builds the main window: the menus, the tool strips, the dock panel with its tool windows
	/// and the status bar that the other parts of Constructor use.
	/// </summary>
	public partial class Constructor : IToolButtonValues
	{
		#region Fields

		private Form parentForm;
		private DockPanel dockPanel;
		private DeserializeDockContent deserializeDockContent;
		/// <summary>
		/// The saved layout, beside the program.
		/// </summary>
		private string configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dock_emx_ed.config");

		private MenuStrip menuStrip;
		private ToolStripPanel toolStripPanel;
		private ToolStrip toolStrip;
		private ToolStrip toolStrip2;
		private StatusStrip statusStrip;
		private ToolStripMenuItem menuItemRecentCasesEmpty;
		private ToolStripMenuItem menuItemFile;
		private ToolStripMenuItem menuItemAcquireEvidenceSource;
		private ToolStripMenuItem menuItemDeleteEvidence;
		private ToolStripMenuItem menuItemExportChecked;
		private ToolStripMenuItem menuItemGenerateReport;
		private ToolStripMenuItem menuItemPrint;
		private ToolStripMenuItem menuItemRecentCases;
		private ToolStripMenuItem menuItemView;
		private ToolStripMenuItem menuItemViewExplorer;
		private ToolStripMenuItem menuItemViewTypes;
		private ToolStripMenuItem menuItemViewHashes;
		private ToolStripMenuItem menuItemViewBookmarks;
		private ToolStripMenuItem menuItemViewProperties;
		private ToolStripMenuItem menuItemViewLog;
		private ToolStripMenuItem menuItemViewTasks;
		private ToolStripMenuItem menuItemViewers;
		private ToolStripMenuItem menuItemViewersText;
		private ToolStripMenuItem menuItemViewersHex;
		private ToolStripMenuItem menuItemViewersFileViewer;
		private ToolStripMenuItem menuItemViewersThumbs;
		private ToolStripMenuItem menuItemViewersEmailData;
		private ToolStripMenuItem menuItemViewersRTF;
		private ToolStripMenuItem menuItemHideEmptyFolders;
		private ToolStripMenuItem menuItemTools;
		private ToolStripMenuItem menuItemToolsSearch;
		private ToolStripMenuItem menuItemToolsIndexing;
		private ToolStripMenuItem menuItemToolsIndexFileSearch;
		private ToolStripMenuItem menuItemToolsClearIndex;
		private ToolStripMenuItem menuItemToolsExport;
		private ToolStripMenuItem menuItemToolsStartCounting;
		private ToolStripMenuItem menuItemToolsSkipList;
		private ToolStripMenuItem menuItemToolsBookmarks;
		private ToolStripMenuItem menuItemAddBookmark;
		private ToolStripMenuItem menuItemEditBookmark;
		private ToolStripMenuItem menuItemDeleteBookmark;
		private ToolStripMenuItem menuItemDeleteAllBookmark;
		private ToolStripMenuItem menuItemToolsLogHistory;
		private ToolStripMenuItem menuItemHash;
		private ToolStripMenuItem menuItemHashCreate;
		private ToolStripMenuItem menuItemHashAttach;
		private ToolStripMenuItem menuItemHashDetach;
		private ToolStripMenuItem menuItemHashRelink;
		private ToolStripMenuItem menuItemHashAddGroup;
		private ToolStripMenuItem menuItemHashDeleteGroup;
		private ToolStripMenuItem menuItemHashDeleteAllGroups;
		private ToolStripMenuItem menuItemHashAddMd5;
		private ToolStripMenuItem menuItemHashAddMd5File;
		private ToolStripMenuItem menuItemHashImportNist;
		private ToolStripMenuItem menuItemHashImportWetstone;
		private ToolStripMenuItem menuItemWindow;
		private ToolStripMenuItem menuItemHelp;
		private ToolStripButton toolStripButtonNewCase;
		private ToolStripButton toolStripButtonOpen;
		private ToolStripButton toolStripButtonAddEvidence;
		private ToolStripButton toolStripButtonBack;
		private ToolStripButton toolStripButtonForward;
		private ToolStripButton toolStripButtonRefresh;
		private ToolStripButton toolStripButtonRefreshAll;
		private ToolStripButton toolStripHideEmptyFolders;
		private ToolStripButton toolStripButtonLogHistory;
		private ToolStripButton toolStripButtonOptions;
		private ToolStripButton toolStripButtonEnableLogging;
		private ToolStripButton toolStripButtonAddToSearch;
		private ToolStripButton toolStripButtonSearchWizard;
		private ToolStripButton toolStripButtonExport;
		private ToolStripButton toolStripButtonStartIndexing;
		private ToolStripButton toolStripButtonIndexReport;
		private ToolStripButton toolStripButtonGenerateReport;
		private ToolStripButton toolStripButtonStartCounting;
		private ToolStripButton toolStripButtonAddBookmark;
		private ToolStripButton toolStripButtonEmailData;
		private ToolStripButton toolStripButtonThumbnails;
		private ToolStripButton toolStripButtonHex;
		private ToolStripButton toolStripButtonText;
		private ToolStripButton toolStripButtonFileViewer;
		private ToolStripButton toolStripButtonNistHash;
		private ToolStripButton toolStripButtonWetstoneHash;
		private ToolStripButton toolStripButtonWetstoneSearch;
		private ToolStripSeparator toolStripSep1;
		private ToolStripSeparator toolStripSep2;
		private ToolStripSeparator toolStripSep3;
		private ToolStripSeparator toolStripSepEmailData;
		private ToolStripSeparator toolStripSepViewers;

		private ExplorerTreeViewControl treeViewExplorer;
		private HashesTreeViewControl treeViewHashes;
		private BookmarksTreeViewControl treeViewBookmarks;
		private TypesTreeViewControl treeViewTypes;
		private LogControl commonLog;
		private PropertiesControl properties;
		private TaskListControl taskList;
		private HexViewerControl hexViewer;
		private TextViewerControl textViewer;
		private HexViewerControl hexViewerFileSlack;
		private TextViewerControl textViewerFileSlack;
		private FileViewerControl fileViewer;
		private StreamsViewControl streamsView;
		private ThumbnailsControl thumbnails;
		private EmailContentControl emailContent;
		private ChatRTFControl chatRtf;
		private TextInfoControl textInfoControl;
		private CommanderControlLib.Controls.Registry.RegSecurityViewer regSecurityView;
		private CommanderControlLib.Controls.Registry.RegValueViewer regValueViewer;
		private WetstoneControl wetstoneControl;
		private P2CWelcomePage welcomePage;
		private WaitingForm waitingForm;

		private DockViewEventProcessor dockViewEventProcessor;
		/// <summary>
		/// The processors of the explorer manager's and the model's events, hooked while the window is open.
		/// </summary>
		private List<IEventProcessor> eventProcessors = new List<IEventProcessor>();
		private CustomTextWriterTraceListener traceListener;
		private ContextParamsProcessor contextParamsProcessor;
		private DongleProcessor dongleProcessor;
		private CommandParser commandParser;
		private LanneTra.NativeWrappers.DongleFailDelegate dongleFailCallback;
		private LanneTra.NativeWrappers.DongleForceCloseDelegate dongleForceCloseCallback;
		private LanneTra.NativeWrappers.DongleForceCloseDelegate dongleFoundCallback;

		private List<BranchedTreeViewControl> branchedTrees = new List<BranchedTreeViewControl>();
		private List<BranchesRestorer> branchRestorers = new List<BranchesRestorer>();
		private Thread pipeProcessingThread;
		/// <summary>
		/// The command line a second start handed over the pipe.
		/// </summary>
		private string pipeCommandLine;
		/// <summary>
		/// Set once the start has finished, or once the case from the command line is open.
		/// </summary>
		private ManualResetEvent waitForInitialization = new ManualResetEvent(false);

		private object syncAppClosed = new object();
		private bool appClosed;
		private bool realClose;
		private bool forceClose;

		#endregion

		private static LanneTra.Model.Model Model
		{
			get { return Common.Model; }
		}

		private static CommanderControlLib.Managers.ExplorerManager ExplorerManager
		{
			get { return Common.ExplorerManager; }
		}

		public Constructor(Form parentForm, CustomTextWriterTraceListener traceListener)
		{
			this.parentForm = parentForm;
			this.traceListener = traceListener;
			deserializeDockContent = new DeserializeDockContent(GetContentFromPersistString);
			dongleProcessor = new DongleProcessor(parentForm, ref appClosed);
		}

		/// <summary>
		/// Creates the items of the main window and lays them out on the parent form.
		/// </summary>
		public void Build()
		{
			parentForm.SuspendLayout();

			BuildMenu();
			BuildButtons();
			BuildToolbar();

			dockPanel = new DockPanel();
			dockPanel.Theme = new VS2005Theme();
			dockPanel.Dock = DockStyle.Fill;
			dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
			dockPanel.ContentAdded += new EventHandler<DockContentEventArgs>(OnDockPanelContentAdded);

			treeViewExplorer = new ExplorerTreeViewControl();
			treeViewHashes = new HashesTreeViewControl();
			treeViewBookmarks = new BookmarksTreeViewControl();
			treeViewTypes = new TypesTreeViewControl();
			commonLog = new LogControl();
			properties = new PropertiesControl();
			taskList = new TaskListControl();
			hexViewer = new HexViewerControl();
			textViewer = new TextViewerControl();
			hexViewerFileSlack = new HexViewerControl();
			textViewerFileSlack = new TextViewerControl();
			fileViewer = new FileViewerControl();
			streamsView = new StreamsViewControl();
			thumbnails = new ThumbnailsControl();
			emailContent = new EmailContentControl();
			chatRtf = new ChatRTFControl();
			textInfoControl = new TextInfoControl();
			regSecurityView = new CommanderControlLib.Controls.Registry.RegSecurityViewer();
			regValueViewer = new CommanderControlLib.Controls.Registry.RegValueViewer();
			wetstoneControl = new WetstoneControl();

			contextParamsProcessor = new ContextParamsProcessor(parentForm);
			// One view manager keeps each pair of hex and text viewers on the same stream.
			TarpanViewManager.ViewManager viewManager = new TarpanViewManager.ViewManager(hexViewer.StreamHexView, textViewer.StreamTextView);
			TarpanViewManager.ViewManager viewManagerFileSlack = new TarpanViewManager.ViewManager(hexViewerFileSlack.StreamHexView, textViewerFileSlack.StreamTextView);
			hexViewer.SetViewManager(viewManager);
			textViewer.SetViewManager(viewManager);
			hexViewerFileSlack.SetViewManager(viewManagerFileSlack);
			textViewerFileSlack.SetViewManager(viewManagerFileSlack);
			// The base content is the log: the viewers open first as its tabs.
			dockViewEventProcessor = new DockViewEventProcessor(parentForm, dockPanel, this, commonLog, treeViewExplorer, properties,
				hexViewer, textViewer, hexViewerFileSlack, textViewerFileSlack, textInfoControl, fileViewer, streamsView, regSecurityView,
				regValueViewer, thumbnails, emailContent, chatRtf, viewManager, viewManagerFileSlack, new LanneTra.Tasks.Storage.SearchCreator());
			eventProcessors.Add(dockViewEventProcessor);
			eventProcessors.Add(contextParamsProcessor);
			eventProcessors.Add(new ModelProcessor(parentForm, dockPanel, ProcessException, traceListener));
			eventProcessors.Add(new IndexEventProcessor(parentForm));
			eventProcessors.Add(new ExportEventProcessor(parentForm, dockPanel));

			statusStrip = new StatusStrip();

			// The dock panel is added first so that the strips docked after it take their edges.
			parentForm.Controls.Add(dockPanel);
			parentForm.Controls.Add(toolStripPanel);
			parentForm.Controls.Add(menuStrip);
			parentForm.Controls.Add(statusStrip);
			// The documents are docked in the dock panel, not in the MDI client of the form, which would cover them.
			foreach (Control control in parentForm.Controls)
			{
				if (control is MdiClient)
				{
					control.Visible = false;
				}
			}
			parentForm.MainMenuStrip = menuStrip;

			parentForm.ResumeLayout(false);
			parentForm.PerformLayout();
		}

		/// <summary>
		/// Tool windows are added again after Restore layout has taken them off the panel; each is hooked once.
		/// </summary>
		private void OnDockPanelContentAdded(object sender, DockContentEventArgs e)
		{
			e.Content.DockHandler.Form.VisibleChanged -= new EventHandler(OnDockContentVisibleChanged);
			e.Content.DockHandler.Form.VisibleChanged += new EventHandler(OnDockContentVisibleChanged);
		}

		/// <summary>
		/// A content is shown or hidden whenever the tab in front of its pane changes. Under Mono the dock panel
		/// has no focus hook and works out its ActiveDocument again only where its layout resumes, so that is
		/// done here.
		/// </summary>
		private void OnDockContentVisibleChanged(object sender, EventArgs e)
		{
			dockPanel.SuspendLayout(false);
			dockPanel.ResumeLayout(false, false);
		}

		private ToolStripMenuItem NewMenuItem(string name, EventHandler onClick)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(Common.ResourceManager.GetHeader("MainMenu." + name));
			item.Name = "menuItem" + name;
			if (onClick != null)
			{
				item.Click += onClick;
			}
			return item;
		}

		private ToolStripButton NewButton(string name, string image, EventHandler onClick)
		{
			ToolStripButton button = new ToolStripButton(Common.ResourceManager.GetHeader("Toolbar." + name));
			button.Name = "toolStripButton" + name;
			button.ToolTipText = button.Text;
			button.Image = Common.ImageKeeper.GetImage(image);
			if (onClick != null)
			{
				button.Click += onClick;
			}
			return button;
		}

		private void BuildMenu()
		{
			menuStrip = new MenuStrip();
			menuStrip.Dock = DockStyle.Top;
			menuItemFile = NewMenuItem("File", null);
			menuItemFile.DropDownOpening += new EventHandler(menuItemFile_DropDownOpening);
			menuItemFile.DropDownItems.Add(NewMenuItem("NewCase", new EventHandler(OnNewCaseClick)));
			menuItemFile.DropDownItems.Add(NewMenuItem("Open", new EventHandler(OnOpenClick)));
			menuItemFile.DropDownItems.Add(NewMenuItem("Save", new EventHandler(OnSaveClick)));
			menuItemFile.DropDownItems.Add(NewMenuItem("SaveAs", new EventHandler(OnSaveAsClick)));
			menuItemFile.DropDownItems.Add(NewMenuItem("Close", new EventHandler(OnCloseClick)));
			menuItemFile.DropDownItems.Add(new ToolStripSeparator());
			menuItemFile.DropDownItems.Add(NewMenuItem("AddEvidence", new EventHandler(OnAddEvidenceClick)));
			menuItemAcquireEvidenceSource = NewMenuItem("AcquireEvidenceSource", new EventHandler(OnAcquireEvidenceSourceClick));
			menuItemFile.DropDownItems.Add(menuItemAcquireEvidenceSource);
			menuItemDeleteEvidence = NewMenuItem("DeleteEvidence", new EventHandler(OnDeleteEvidenceClick));
			menuItemFile.DropDownItems.Add(menuItemDeleteEvidence);
			menuItemFile.DropDownItems.Add(new ToolStripSeparator());
			menuItemExportChecked = NewMenuItem("ExportChecked", new EventHandler(OnExportCheckedClick));
			menuItemFile.DropDownItems.Add(menuItemExportChecked);
			menuItemGenerateReport = NewMenuItem("GenerateReport", new EventHandler(OnGenerateReportClick));
			menuItemFile.DropDownItems.Add(menuItemGenerateReport);
			menuItemPrint = NewMenuItem("Print", new EventHandler(OnPrintClick));
			menuItemFile.DropDownItems.Add(menuItemPrint);
			menuItemFile.DropDownItems.Add(new ToolStripSeparator());
			menuItemRecentCases = NewMenuItem("RecentCases", null);
			menuItemFile.DropDownItems.Add(menuItemRecentCases);
			menuItemFile.DropDownItems.Add(new ToolStripSeparator());
			menuItemFile.DropDownItems.Add(NewMenuItem("Exit", delegate { parentForm.Close(); }));
			menuStrip.Items.Add(menuItemFile);
			menuItemView = NewMenuItem("View", null);
			menuItemView.DropDownOpening += new EventHandler(OnViewDropDownOpening);
			menuItemViewExplorer = NewMenuItem("ViewExplorer", new EventHandler(OnViewExplorerClick));
			menuItemView.DropDownItems.Add(menuItemViewExplorer);
			menuItemViewTypes = NewMenuItem("ViewTypes", new EventHandler(OnViewTypesClick));
			menuItemView.DropDownItems.Add(menuItemViewTypes);
			menuItemViewHashes = NewMenuItem("ViewHashes", new EventHandler(OnViewHashesClick));
			menuItemView.DropDownItems.Add(menuItemViewHashes);
			menuItemViewBookmarks = NewMenuItem("ViewBookmarks", new EventHandler(OnViewBookmarksClick));
			menuItemView.DropDownItems.Add(menuItemViewBookmarks);
			menuItemViewProperties = NewMenuItem("ViewProperties", new EventHandler(OnViewPropertiesClick));
			menuItemView.DropDownItems.Add(menuItemViewProperties);
			menuItemViewLog = NewMenuItem("ViewLog", new EventHandler(OnViewLogClick));
			menuItemView.DropDownItems.Add(menuItemViewLog);
			menuItemViewTasks = NewMenuItem("ViewTasks", new EventHandler(OnViewTasksClick));
			menuItemView.DropDownItems.Add(menuItemViewTasks);
			menuItemView.DropDownItems.Add(new ToolStripSeparator());
			menuItemViewers = NewMenuItem("Viewers", null);
			menuItemViewersText = NewMenuItem("ViewersText", new EventHandler(OnViewTextClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersText);
			menuItemViewersHex = NewMenuItem("ViewersHex", new EventHandler(OnViewHexClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersHex);
			menuItemViewersFileViewer = NewMenuItem("ViewersFileViewer", new EventHandler(OnViewFileViewerClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersFileViewer);
			menuItemViewersThumbs = NewMenuItem("ViewersThumbs", new EventHandler(OnThumbnailsClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersThumbs);
			menuItemViewersEmailData = NewMenuItem("ViewersEmailData", new EventHandler(OnButtonEmailDataClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersEmailData);
			menuItemViewersRTF = NewMenuItem("ViewersRTF", new EventHandler(OnViewersRTFClick));
			menuItemViewers.DropDownItems.Add(menuItemViewersRTF);
			menuItemView.DropDownItems.Add(menuItemViewers);
			menuItemHideEmptyFolders = NewMenuItem("HideEmptyFolders", new EventHandler(OnHideEmptyFoldersClick));
			menuItemView.DropDownItems.Add(menuItemHideEmptyFolders);
			menuItemView.DropDownItems.Add(new ToolStripSeparator());
			menuItemView.DropDownItems.Add(NewMenuItem("NewTab", new EventHandler(OnNewTabClick)));
			menuItemView.DropDownItems.Add(NewMenuItem("RestoreLayout", new EventHandler(OnRestoreLayoutClick)));
			menuItemView.DropDownItems.Add(new ToolStripSeparator());
			menuItemView.DropDownItems.Add(NewMenuItem("Options", new EventHandler(OnViewOptionsClick)));
			menuStrip.Items.Add(menuItemView);
			menuItemTools = NewMenuItem("Tools", null);
			menuItemTools.DropDownOpening += new EventHandler(menuItemTools_DropDownOpening);
			menuItemToolsSearch = NewMenuItem("ToolsSearch", new EventHandler(OnToolsSearchClick));
			menuItemTools.DropDownItems.Add(menuItemToolsSearch);
			menuItemTools.DropDownItems.Add(NewMenuItem("SearchWizard", new EventHandler(OnSearchWizardClick)));
			menuItemToolsIndexing = NewMenuItem("ToolsIndexing", new EventHandler(OnToolsIndexingClick));
			menuItemTools.DropDownItems.Add(menuItemToolsIndexing);
			menuItemToolsIndexFileSearch = NewMenuItem("ToolsIndexFileSearch", new EventHandler(OnIndexReportClick));
			menuItemTools.DropDownItems.Add(menuItemToolsIndexFileSearch);
			menuItemToolsClearIndex = NewMenuItem("ToolsClearIndex", new EventHandler(OnToolsClearIndexClick));
			menuItemTools.DropDownItems.Add(menuItemToolsClearIndex);
			menuItemTools.DropDownItems.Add(new ToolStripSeparator());
			menuItemToolsExport = NewMenuItem("ToolsExport", new EventHandler(OnToolsExportClick));
			menuItemTools.DropDownItems.Add(menuItemToolsExport);
			menuItemToolsStartCounting = NewMenuItem("ToolsStartCounting", new EventHandler(OnStartCountingClick));
			menuItemTools.DropDownItems.Add(menuItemToolsStartCounting);
			menuItemToolsSkipList = NewMenuItem("ToolsSkipList", new EventHandler(OnToolsSkipListClick));
			menuItemTools.DropDownItems.Add(menuItemToolsSkipList);
			menuItemTools.DropDownItems.Add(new ToolStripSeparator());
			menuItemToolsBookmarks = NewMenuItem("ToolsBookmarks", null);
			menuItemToolsBookmarks.DropDownOpening += new EventHandler(menuItemToolsBookmarks_DropDownOpening);
			menuItemAddBookmark = NewMenuItem("AddBookmark", new EventHandler(OnAddBookmarkClick));
			menuItemToolsBookmarks.DropDownItems.Add(menuItemAddBookmark);
			menuItemEditBookmark = NewMenuItem("EditBookmark", new EventHandler(OnEditBookmarkClick));
			menuItemToolsBookmarks.DropDownItems.Add(menuItemEditBookmark);
			menuItemDeleteBookmark = NewMenuItem("DeleteBookmark", new EventHandler(OnDeleteBookmarkClick));
			menuItemToolsBookmarks.DropDownItems.Add(menuItemDeleteBookmark);
			menuItemDeleteAllBookmark = NewMenuItem("DeleteAllBookmark", new EventHandler(OnDeleteAllBookmarkClick));
			menuItemToolsBookmarks.DropDownItems.Add(menuItemDeleteAllBookmark);
			menuItemTools.DropDownItems.Add(menuItemToolsBookmarks);
			menuItemTools.DropDownItems.Add(new ToolStripSeparator());
			menuItemToolsLogHistory = NewMenuItem("ToolsLogHistory", new EventHandler(OnLogHistoryClick));
			menuItemTools.DropDownItems.Add(menuItemToolsLogHistory);
			menuItemTools.DropDownItems.Add(NewMenuItem("LogProcessMemory", new EventHandler(OnLogProcessMemoryClick)));
			menuStrip.Items.Add(menuItemTools);
			menuItemHash = NewMenuItem("Hash", null);
			menuItemHash.DropDownOpening += new EventHandler(menuItemHash_DropDownOpening);
			menuItemHashCreate = NewMenuItem("HashCreate", new EventHandler(OnCreateHashClick));
			menuItemHash.DropDownItems.Add(menuItemHashCreate);
			menuItemHashAttach = NewMenuItem("HashAttach", new EventHandler(OnAttachHashDatabase));
			menuItemHash.DropDownItems.Add(menuItemHashAttach);
			menuItemHashDetach = NewMenuItem("HashDetach", new EventHandler(OnDetachHashDatabaseClick));
			menuItemHash.DropDownItems.Add(menuItemHashDetach);
			menuItemHashRelink = NewMenuItem("HashRelink", new EventHandler(OnRelinkClick));
			menuItemHash.DropDownItems.Add(menuItemHashRelink);
			menuItemHash.DropDownItems.Add(new ToolStripSeparator());
			menuItemHashAddGroup = NewMenuItem("HashAddGroup", new EventHandler(OnHashesAddNewGroup));
			menuItemHash.DropDownItems.Add(menuItemHashAddGroup);
			menuItemHashDeleteGroup = NewMenuItem("HashDeleteGroup", new EventHandler(OnHashesDeleteGroup));
			menuItemHash.DropDownItems.Add(menuItemHashDeleteGroup);
			menuItemHashDeleteAllGroups = NewMenuItem("HashDeleteAllGroups", new EventHandler(OnHashesDeleteAllGroups));
			menuItemHash.DropDownItems.Add(menuItemHashDeleteAllGroups);
			menuItemHashAddMd5 = NewMenuItem("HashAddMd5", new EventHandler(OnHashAddMd5));
			menuItemHash.DropDownItems.Add(menuItemHashAddMd5);
			menuItemHashAddMd5File = NewMenuItem("HashAddMd5File", new EventHandler(OnHashAddMd5File));
			menuItemHash.DropDownItems.Add(menuItemHashAddMd5File);
			menuItemHash.DropDownItems.Add(new ToolStripSeparator());
			menuItemHashImportNist = NewMenuItem("HashImportNist", new EventHandler(OnHashesImportMd5));
			menuItemHash.DropDownItems.Add(menuItemHashImportNist);
			menuItemHashImportWetstone = NewMenuItem("HashImportWetstone", new EventHandler(OnHashesImportWetstone));
			menuItemHash.DropDownItems.Add(menuItemHashImportWetstone);
			menuStrip.Items.Add(menuItemHash);
			menuItemWindow = NewMenuItem("Window", null);
			menuItemWindow.DropDownItems.Add(NewMenuItem("WindowWindows", new EventHandler(OnWindowWindowsClick)));
			menuItemWindow.DropDownItems.Add(NewMenuItem("WindowCloseAll", new EventHandler(OnWindowCloseAllClick)));
			menuStrip.Items.Add(menuItemWindow);
			menuItemHelp = NewMenuItem("Help", null);
			menuItemHelp.DropDownItems.Add(NewMenuItem("Help", new EventHandler(OnHelpClick)));
			menuItemHelp.DropDownItems.Add(NewMenuItem("HowTo", new EventHandler(OnHowToClick)));
			menuItemHelp.DropDownItems.Add(NewMenuItem("Register", new EventHandler(menuItemRegisterClick)));
			menuItemHelp.DropDownItems.Add(new ToolStripSeparator());
			menuItemHelp.DropDownItems.Add(NewMenuItem("About", new EventHandler(OnAboutClick)));
			menuStrip.Items.Add(menuItemHelp);

			menuItemRecentCasesEmpty = NewMenuItem("RecentCasesEmpty", null);
			menuItemRecentCasesEmpty.Enabled = false;
			menuItemRecentCases.DropDownOpening += new EventHandler(OnMenuItemRecentCasesOpening);
			menuItemRecentCases.DropDownItems.Add(menuItemRecentCasesEmpty);
		}

		private void BuildButtons()
		{
			toolStripPanel = new ToolStripPanel();
			toolStripPanel.Dock = DockStyle.Top;
			toolStrip = new ToolStrip();
			toolStrip2 = new ToolStrip();

			toolStripButtonNewCase = NewButton("NewCase", "new", new EventHandler(OnNewCaseClick));
			toolStripButtonOpen = NewButton("Open", "open", new EventHandler(OnOpenClick));
			toolStripButtonAddEvidence = NewButton("AddEvidence", "addmountpoint", new EventHandler(OnAddEvidenceClick));
			toolStripButtonBack = NewButton("Back", "button_prev", new EventHandler(OnBackClick));
			toolStripButtonForward = NewButton("Forward", "button_next", new EventHandler(OnForwardClick));
			toolStripButtonRefresh = NewButton("Refresh", "reloadmountpoint", new EventHandler(OnRefreshClick));
			toolStripButtonRefreshAll = NewButton("RefreshAll", "reloadmountpoint", new EventHandler(OnRefreshAllClick));
			toolStripHideEmptyFolders = NewButton("HideEmptyFolders", "folder", new EventHandler(OnHideEmptyFoldersClick));
			toolStripButtonLogHistory = NewButton("LogHistory", "log", new EventHandler(OnLogHistoryClick));
			toolStripButtonOptions = NewButton("Options", "options", new EventHandler(OnViewOptionsClick));
			toolStripButtonEnableLogging = NewButton("EnableLogging", "log", new EventHandler(OnEnableLogging));
			toolStripButtonAddToSearch = NewButton("AddToSearch", "addtosearch", new EventHandler(OnAddToSearchClick));
			toolStripButtonSearchWizard = NewButton("SearchWizard", "search", new EventHandler(OnSearchWizardClick));
			toolStripButtonExport = NewButton("Export", "export", new EventHandler(OnToolsExportClick));
			toolStripButtonStartIndexing = NewButton("StartIndexing", "indexing", new EventHandler(OnStartIndexingClick));
			toolStripButtonIndexReport = NewButton("IndexReport", "indexreport", new EventHandler(OnIndexReportClick));
			toolStripButtonGenerateReport = NewButton("GenerateReport", "reports", new EventHandler(OnGenerateReportClick));
			toolStripButtonStartCounting = NewButton("StartCounting", "counting", new EventHandler(OnStartCountingClick));
			toolStripButtonAddBookmark = NewButton("AddBookmark", "addbookmark", new EventHandler(OnAddBookmarkClick));
			toolStripButtonEmailData = NewButton("EmailData", "mail", new EventHandler(OnButtonEmailDataClick));
			toolStripButtonThumbnails = NewButton("Thumbnails", "thumbnails", new EventHandler(OnThumbnailsClick));
			toolStripButtonHex = NewButton("Hex", "hex", new EventHandler(OnViewHexClick));
			toolStripButtonText = NewButton("Text", "text", new EventHandler(OnViewTextClick));
			toolStripButtonFileViewer = NewButton("FileViewer", "fileviewer", new EventHandler(OnViewFileViewerClick));
			toolStripButtonNistHash = NewButton("NistHash", "storage_nist", new EventHandler(OnHashesImportMd5));
			toolStripButtonWetstoneHash = NewButton("WetstoneHash", "storage_wetstone", new EventHandler(OnHashesImportWetstone));
			toolStripButtonWetstoneSearch = NewButton("WetstoneSearch", "search", null);
			toolStripSep1 = new ToolStripSeparator();
			toolStripSep2 = new ToolStripSeparator();
			toolStripSep3 = new ToolStripSeparator();
			toolStripSepEmailData = new ToolStripSeparator();
			toolStripSepViewers = new ToolStripSeparator();
		}
	}
}
