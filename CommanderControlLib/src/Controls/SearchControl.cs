/*
 * Hosts one search as a dockable document panel made of parameter tabs, management buttons and a
 * results view. SetActiveSearch binds an ISearchProcessor: it swaps dispose subscriptions,
 * optionally loads the processor's SearchInfo into every tab, builds a browse form for the base
 * node, and shows only the tabs that FillActiveSearchArea finds relevant for the nodes searched.
 * StartSearch either resumes a processor that stopped at its result limit or, after a finished
 * run, moves the edited parameters onto a fresh processor; it then validates the displayed tabs,
 * copies their data into SearchInfo and starts the task. The closed flag (under syncClosed), the
 * createNewTask flag (under syncNewTask) and the finishedTaskSearchInfo snapshot are shared
 * between UI handlers and notifications raised by the processor. Closing the panel detaches config
 * events and the processor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using UtilsLib.Utills;
using LanneTra.Nodes;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using LanneTra.NodesLogic;
using LanneTra.Parsers;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.FS;
using GlacialComponents.Controls.GlacialTreeList;
using CommanderControlLib.Controls.Search;
using CommanderControlLib.Controls.Search.Nodes;
using CommanderControlLib.Controls.Search.Tabs;
using CommanderControlLib.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
	public class SearchControl: DockContent, IDockView
	{
		#region Members

		/// <summary>
		/// Guards closed. activeSearchTask_Disposed checks it and posts under this lock, and
		/// SearchControl_FormClosing sets it under the same lock, so no close request is queued
		/// once closing has begun.
		/// </summary>
		private object syncClosed					= new object();
		/// <summary>
		/// Guards createNewTask, which the state-change handler and SetActiveSearch write and
		/// StartSearch reads.
		/// </summary>
		private object syncNewTask					= new object();
		/// <summary>
		/// Rebuilt for each bound processor that has a base node, and disposed when replaced or
		/// when the panel closes.
		/// </summary>
		private SearchBrowseForm searchBrowseForm	= null;
		/// <summary>
		/// Owns every parameter tab together with its TabPage and sort order. Pages move in and out
		/// of tabControl, but the tab objects and their values persist for the life of the panel.
		/// </summary>
		private SearchControl.SearchTabsContainer searchTabs
													= new SearchControl.SearchTabsContainer();
		private ISearchProcessor activeSearchProcessor
													= null;
		/// <summary>
		/// Becomes true once, in SearchControl_FormClosing; after that, processor-dispose
		/// notifications no longer post a close.
		/// </summary>
		private bool closed							= false;
		/// <summary>
		/// True once the bound processor has finished. The next Start then creates a new processor
		/// through CreateNewTask instead of restarting the finished one.
		/// </summary>
		private bool createNewTask					= false;
		/// <summary>
		/// Deep copy of SearchInfo taken when the processor finished. CreateNewTask hands it back
		/// to the finished processor, so edits made afterwards go only to the new processor.
		/// </summary>
		private SearchInfo finishedTaskSearchInfo	= null;

		// IDockView
		private DockDblClickCloser closer;

		private System.ComponentModel.IContainer components;

		#endregion Meber variables

		#region Constructor, initalization, destructor

		/// <summary>
		/// InitContainers must run first, because InitSearchTabs and InitControls use tabControl,
		/// managementButtons and the labels it takes from controlsContainer.
		/// </summary>
		public SearchControl()
		{
			InitializeComponent();

			this.DockAreas = DockAreas.Document;

			this.FormClosing += new FormClosingEventHandler(this.SearchControl_FormClosing);

			// init
			InitContainers();
			InitSearchTabs();
			InitControls();

			closer = new DockDblClickCloser(this);
		}

		/// <summary>
		/// Designer-made control whose child controls are borrowed in InitContainers; the control
		/// itself fills the panel.
		/// </summary>
		private SearchDesignTimeControl controlsContainer = new SearchDesignTimeControl();
		private TabControl tabControl;
		private SearchManagementControl managementButtons;
		private SearchResultsControl searchResultsControl;
		private Label labelResultsValue;
		private Label labelResultsCaption;

		/// <summary>
		/// Config option events may arrive off the UI thread; Invoke runs the label update
		/// synchronously on the UI thread. The three handlers below follow the same pattern.
		/// </summary>
		void ResultsCaptionColorOptions_Changed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ColorOptionsChangedDelegate(Inv_ResultsCaptionColorOptions_Changed));
				return;
			}

			Inv_ResultsCaptionColorOptions_Changed();
		}

		void ResultsCaptionFontSizeOptions_Changed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new FontSizeOptionsChangedDelegate(Inv_ResultsCaptionFontSizeOptions_Changed));
				return;
			}

			Inv_ResultsCaptionFontSizeOptions_Changed();
		}

		void ResultsValueColorOptions_Changed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ColorOptionsChangedDelegate(Inv_ResultsValueColorOptions_Changed));
				return;
			}

			Inv_ResultsValueColorOptions_Changed();
		}

		void ResultsValueFontSizeOptions_Changed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new FontSizeOptionsChangedDelegate(Inv_ResultsValueFontSizeOptions_Changed));
				return;
			}

			Inv_ResultsValueFontSizeOptions_Changed();
		}

		/// <summary>
		/// Every tab receives one deep copy of the configured defaults, so tab edits never alter
		/// Common.Config.SearchParameters. Pressing Enter in any tab starts the search. Only the
		/// Common page is shown at first; the others appear through SetupTabsForNodeType.
		/// </summary>
		private void InitSearchTabs()
		{
			SearchInfo searchInfo = DeepCopyUtil<SearchInfo>.DeepCopy(Common.Config.SearchParameters);

			foreach (ISearchTab t in this.searchTabs.SearchTabList)
			{
				t.SetData(searchInfo);

				t.ParamChanged += new ParamChangedDelegate(SearchTab_ParamChanged);
				t.EnterPressed += new EnterPressedDelegate(this.StartSearch);
			}

			ShowSearchTab(SearchTabType.Common);
		}

		/// <summary>
		/// Inserts the page before the first displayed page among Common, SearchArea and
		/// EmailDatabases whose order is greater, and appends it otherwise. Example with orders 1,
		/// 2, 3: if Common and EmailDatabases are shown, showing SearchArea (2) matches
		/// EmailDatabases (3) at index 1, giving Common, SearchArea, EmailDatabases. A type not
		/// registered in SearchTabsContainer has no page, so the call returns without any change.
		/// </summary>
		private void ShowSearchTab(SearchTabType tabType)
		{
			TabPage containerTabPage	= this.searchTabs.GetContainerPage(tabType);
			int pageOrder				= this.searchTabs.GetTabPageOrder(tabType);

			if (containerTabPage == null || this.tabControl.TabPages.Contains(containerTabPage))
				return;

			bool added = false;

			foreach (SearchTabType type in
				new SearchTabType[] { SearchTabType.Common, SearchTabType.SearchArea, SearchTabType.EmailDatabases }
			)
			{
				// i counts every displayed page up to the match, so it is the TabPages index used
				// for Insert.
				int i						= 0;
				TabPage compareContainer	= this.searchTabs.GetContainerPage(type);

				foreach (TabPage tab in this.tabControl.TabPages)
				{
					if (tab == compareContainer && this.searchTabs.GetTabPageOrder(type) > pageOrder)
					{
						this.tabControl.TabPages.Insert(i, containerTabPage);
						added = true;
						break;
					}

					++i;
				}

				if (added)
					break;
			}

			if (!added)
				this.tabControl.TabPages.Add(containerTabPage);
		}

		/// <summary>
		/// Does nothing when the page is unknown or already hidden.
		/// </summary>
		private void HideSearchTab(SearchTabType tabType)
		{
			TabPage containerTabPage	= this.searchTabs.GetContainerPage(tabType);

			if (containerTabPage != null && this.tabControl.TabPages.Contains(containerTabPage))
				this.tabControl.TabPages.Remove(containerTabPage);
		}

		private bool IsSearchTabDisplayed(SearchTabType tabType)
		{
			TabPage containerTabPage	= this.searchTabs.GetContainerPage(tabType);
			return (containerTabPage != null) && this.tabControl.TabPages.Contains(containerTabPage);
		}

		private void SelectSearchTab(SearchTabType tabType)
		{
			if (IsSearchTabDisplayed(tabType))
				this.tabControl.SelectedTab = this.searchTabs.GetContainerPage(tabType);
		}

		/// <summary>
		/// Reacts only while the tab's page is displayed. With a bound processor, the processor's
		/// SearchInfo goes to the tab by ref and the result is stored back. Visibility is then
		/// recomputed, because the search type and the recursive option both feed
		/// SetupTabsForNodeType. The page title gets a " *" suffix when HasChanges reports true.
		/// </summary>
		private void SearchTab_ParamChanged(object caller, OnParamChangedEventArgs e)
		{
			ISearchTab tab = caller as ISearchTab;

			if (tab == null)
				return;

			SearchTabType type	= tab.TabType;
			TabPage container	= this.searchTabs.GetContainerPage(type);

			if (this.tabControl.TabPages.Contains(container))
			{
				bool tabHasChanges = false;

				if (this.activeSearchProcessor != null)
				{
					SearchInfo searchInfo = this.activeSearchProcessor.SearchInfo;
					tabHasChanges = tab.HasChanges(ref searchInfo);
					this.activeSearchProcessor.SearchInfo = searchInfo;

					SetupTabsForNodeType(this.activeSearchProcessor.BaseNode);
				}
				else
					tabHasChanges = tab.HasChanges();

				if (tabHasChanges)
					container.Text = tab.TabName + " *";
				else
					container.Text = tab.TabName;
			}
		}

		/// <summary>
		/// Requires activeSearchProcessor to be set, since its SearchInfo is read unconditionally.
		/// A case node expands to the first child of each mount point in the active case that has
		/// children. Any other node is checked by itself. A null base node leaves the area from
		/// SearchInfo unfilled. Snippet searches hide the chat, browser and registry tabs even when
		/// that data exists.
		/// </summary>
		private void SetupTabsForNodeType(INode baseNode)
		{
			// stored current selected page index for restoration
			TabPage selectedTabPage				= this.tabControl.SelectedTab;

			// Holds the nodes FillActiveSearchArea inspects, filled by the branch below.
			List<INode> nodesToCheck			= new List<INode>();
			ActiveSearchArea searchArea			= activeSearchProcessor.SearchInfo.SearchArea;
			SearchTypesNativeEnum searchingType	= activeSearchProcessor.SearchInfo.SearchTypeNative;

			if (baseNode != null)
			{
				CaseNode cn = baseNode as CaseNode;

				if (cn != null)
				{
					foreach (INode node in Common.Model.ActiveCase.CaseNode.Nodes)
					{
						MountPointNode mpn = node as MountPointNode;

						if (mpn != null && mpn.Nodes.Count > 0)
							nodesToCheck.Add(mpn.Nodes[0]);
					}
				}
				else
					nodesToCheck.Add(baseNode);

				FillActiveSearchArea(nodesToCheck, ref searchArea);
			}

			// file system data
			if (searchArea.hasAnyFS || searchArea.hasArchive)
				ShowSearchTab(SearchTabType.SearchArea);
			else
				HideSearchTab(SearchTabType.SearchArea);

			// file system data
			if (searchArea.hasAnyFS || searchArea.hasArchive)
				ShowSearchTab(SearchTabType.FileSystem);
			else
				HideSearchTab(SearchTabType.FileSystem);

			// email databases
			if (searchArea.hasEmail) {
				// EmailDatabases is one of the three registered tabs, so this call does add or
				// remove a page.
				ShowSearchTab(SearchTabType.EmailDatabases);
				// Email export in the results view follows whether email databases are present.
				this.searchResultsControl.EmailExportEnabled = true;
			}
			else {
				HideSearchTab(SearchTabType.EmailDatabases);
				this.searchResultsControl.EmailExportEnabled = false;
			}

			// chats
			if (searchArea.hasChat && searchingType != SearchTypesNativeEnum.Snippet)
				ShowSearchTab(SearchTabType.Chats);
			else
				HideSearchTab(SearchTabType.Chats);

			// browser data
			if (searchArea.hasBrowser && searchingType != SearchTypesNativeEnum.Snippet)
				ShowSearchTab(SearchTabType.BrowserData);
			else
				HideSearchTab(SearchTabType.BrowserData);

			// registry data
			if (searchArea.hasRegistry && searchingType != SearchTypesNativeEnum.Snippet)
				ShowSearchTab(SearchTabType.RegistryData);
			else
				HideSearchTab(SearchTabType.RegistryData);

			// fill them up
			foreach (ISearchTab t in this.searchTabs.SearchTabList)
				t.Setup(activeSearchProcessor.SearchInfo);

			// restore selected page
			foreach (TabPage tab in this.tabControl.TabPages)
				if (tab == selectedTabPage) {
					// Showing and hiding pages can move the selection, so the page selected before
					// is reselected if it is still displayed.
					this.tabControl.SelectedTab = tab;
					break;
				}
		}

		/// <summary>
		/// Resets the area, then ORs flags over all nodes: a flag that becomes true stays true, and
		/// its node-type query is skipped for later nodes. With the SearchArea tab displayed and
		/// recursion on, every file-system flag becomes true. The plugin-based flags become true
		/// unless their group or plugin is in the tab's skip list. hasFolder and hasFreeSpace
		/// ignore recursion.
		/// </summary>
		public void FillActiveSearchArea(List<INode> nodesToCheck, ref ActiveSearchArea searchArea)
		{
			searchArea.SetDefault();

			// The SearchArea tab is always registered, so this cast finds it even when its page is
			// hidden.
			StSearchArea searchAreaTab = this.searchTabs.GetSearchTab(SearchTabType.SearchArea) as StSearchArea;
			searchArea.recursiveSearchEnabled = IsSearchTabDisplayed(SearchTabType.SearchArea) && searchAreaTab.IsRecursiveSearchEnabled;
			// True when no processor or base node is bound; otherwise false only when the base
			// node carries the ContainsNoBinaryData type.
			searchArea.hasBinaryData = activeSearchProcessor != null && activeSearchProcessor.BaseNode != null ? !NodeTypeAttribute.ContainsNodeType(activeSearchProcessor.BaseNode, "ContainsNoBinaryData") : true;

			foreach (INode node in nodesToCheck)
			{
				// A drive is probed through each of its partition children, and a partition node
				// is probed directly. NodeContainsFileSystems only sets flags to true, so several
				// partitions accumulate.
				if (node is FS_DriveNode)
				{
					foreach (INode pNode in node.Nodes)
					{
						FS_PartitionNode fs = pNode as FS_PartitionNode;

						if (fs != null)
							NodeContainsFileSystems(fs, ref searchArea.hasFAT, ref searchArea.hasNTFS, ref searchArea.hasEXT, ref searchArea.hasHFS);
					}
				}
				else if (node is FS_PartitionNode)
					NodeContainsFileSystems((StorageNode)node, ref searchArea.hasFAT, ref searchArea.hasNTFS, ref searchArea.hasEXT, ref searchArea.hasHFS);

				if (!searchArea.hasFAT)
					searchArea.hasFAT		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "FAT");
				if (!searchArea.hasEXT)
					searchArea.hasEXT		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "EXT");
				if (!searchArea.hasHFS)
					searchArea.hasHFS		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "HFS");
				if (!searchArea.hasNTFS)
					searchArea.hasNTFS		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "NTFS");
				if (!searchArea.hasNFS)
					searchArea.hasNFS		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "NFS");
				if (!searchArea.hasFS)
					searchArea.hasFS		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "FS");
				if (!searchArea.hasDrive)
					searchArea.hasDrive		= searchArea.recursiveSearchEnabled || NodeTypeAttribute.ContainsNodeType(node, "Drive");

				if (!searchArea.hasEmail)
					searchArea.hasEmail		= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains(RecursiveSearchGroups.SearchGroups["E-mail databases"])) || NodeTypeAttribute.ContainsNodeType(node, "NEMX");
				if (!searchArea.hasChat)
					searchArea.hasChat		= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains(RecursiveSearchGroups.SearchGroups["Chat databases"])) || NodeTypeAttribute.ContainsNodeType(node, "CHAT");
				if (!searchArea.hasIECache)
					searchArea.hasIECache	= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains("ie_cache_plugin")) || NodeTypeAttribute.ContainsNodeType(node, "IECache");
				if (!searchArea.hasFirefoxCache)
					searchArea.hasFirefoxCache
											= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains("firefox_plugin")) || NodeTypeAttribute.ContainsNodeType(node, "FirefoxCache");
				if (!searchArea.hasFirefoxHistory)
					searchArea.hasFirefoxHistory
											= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains("firefox_plugin")) || NodeTypeAttribute.ContainsNodeType(node, "FirefoxHistory");
				if (!searchArea.hasChrome)
					searchArea.hasChrome	= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains("chrome_plugin")) || NodeTypeAttribute.ContainsNodeType(node, "Chrome");

				if (!searchArea.hasRegistry)
					searchArea.hasRegistry	= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains(RecursiveSearchGroups.SearchGroups["Registry data"])) || NodeTypeAttribute.ContainsNodeType(node, "Registry") || NodeTypeAttribute.ContainsNodeType(node, "RegistrySA");
				if (!searchArea.hasOle)
					searchArea.hasOle		= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains(RecursiveSearchGroups.SearchGroups["OLE storages"])) || NodeTypeAttribute.ContainsNodeType(node, "OLE");
				if (!searchArea.hasArchive)
					searchArea.hasArchive	= (searchArea.recursiveSearchEnabled && !searchAreaTab.IsSkipPluginListContains(RecursiveSearchGroups.SearchGroups["Archives"])) || NodeTypeAttribute.ContainsNodeType(node, "Archive");

				if (!searchArea.hasFolder)
					searchArea.hasFolder	= NodeTypeAttribute.ContainsNodeType(node, "FSFolder");

				// Free space is detected either by the FreeSpace node type or by a
				// StorageFolderNode whose freeSpaceFolder field is set.
				if (!searchArea.hasFreeSpace) {
					if (NodeTypeAttribute.ContainsNodeType(node, "FreeSpace")) {
						searchArea.hasFreeSpace	= true;
					} else {
						if (node is StorageFolderNode)
							searchArea.hasFreeSpace = ((StorageFolderNode)node).freeSpaceFolder;
					}
				}
			}
		}

		public string ImageName
		{
			get
			{
				return "search";
			}
		}

		/// <summary>
		/// The picture on the panel's tab in place of its icon (progress while running, pause while
		/// pausing); null puts the search icon back.
		/// </summary>
		private Image ToolImage
		{
			set
			{
				// The image is scaled to 16×16 and converted to an icon through its HICON; a null
				// value restores the search icon.
				this.Icon = value != null ? Icon.FromHandle(new Bitmap(value, 16, 16).GetHicon()) : Common.ImageKeeper.GetIcon("search");
			}
		}

		public void ShowSearchResultsPage(int pageNumber)
		{
			this.searchResultsControl.ShowSearchResultsPage(pageNumber);
		}

		/// <summary>
		/// Compares by reference and is false while no processor is bound.
		/// </summary>
		public bool IsMySearchTask(SearchTask searchTask)
		{
			return this.activeSearchProcessor != null && this.activeSearchProcessor == searchTask.SearchProcessor;
		}

		public int ItemsOnPage
		{
			get
			{
				return this.searchResultsControl.ItemsOnPage;
			}
			set
			{
				this.searchResultsControl.ItemsOnPage = value;
			}
		}

		public SelectedGTLTreeNodeCollection SelectedNodes
		{
			get
			{
				return this.searchResultsControl.SelectedNodes;
			}
		}

		public List<SearchResultTreeNode> SelectedResultNodes
		{
			get
			{
				return this.searchResultsControl.SelectedResultNodes;
			}
		}

		/// <summary>
		/// Subscribes to disposal of both the processor and its base node. The base node must
		/// implement ICallDisposable, or the cast throws.
		/// </summary>
		private void HookSearch()
		{
			if (activeSearchProcessor != null) {
				activeSearchProcessor.Disposed += new SearchProcessorDelegate(activeSearchTask_Disposed);

				if (activeSearchProcessor.BaseNode != null)
					((dorlafen.Interfaces.ICallDisposable)activeSearchProcessor.BaseNode).Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(activeSearchTask_BaseNodeDisposed);
			}
		}

		/// <summary>
		/// Must run before activeSearchProcessor is replaced, because it removes the handlers from
		/// the processor the field currently refers to.
		/// </summary>
		private void UnhookSearch()
		{
			if (activeSearchProcessor != null) {
				activeSearchProcessor.Disposed -= new SearchProcessorDelegate(activeSearchTask_Disposed);

				if (activeSearchProcessor.BaseNode != null)
					((dorlafen.Interfaces.ICallDisposable)activeSearchProcessor.BaseNode).Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(activeSearchTask_BaseNodeDisposed);
			}
		}

		/// <summary>
		/// Posts the close to the UI thread without waiting. The check and the post happen under
		/// syncClosed, so nothing is posted after closing has begun.
		/// </summary>
		private void activeSearchTask_Disposed(ISearchProcessor task)
		{
			lock (this.syncClosed) {
				if (!this.closed)
					this.BeginInvoke(new SearchProcessorDelegate(Inv_activeSearchTask_Disposed), new object[] { task });
			}
		}

		/// <summary>
		/// Checks closed again, because the panel may have started closing between the post and
		/// this call.
		/// </summary>
		private void Inv_activeSearchTask_Disposed(ISearchProcessor task)
		{
			try
			{
				lock (this.syncClosed)
				{
					if (closed)
						return;
				}

				Close();
			}
			catch (Exception f)
			{
				Common.ExplorerManager.OnProcessException(f);
			}
		}

		/// <summary>
		/// Posts unconditionally; the posted method itself decides whether the panel can close now.
		/// </summary>
		private void activeSearchTask_BaseNodeDisposed(dorlafen.Interfaces.ICallDisposable node)
		{
			BeginInvoke(new INodeDelegate(Inv_activeSearchTask_BaseNodeDisposed), new object[] { node });
		}

		private void Inv_activeSearchTask_BaseNodeDisposed(INode node)
		{
			try {
				// Under Mono a disabled form does not close, and the search is disabled while a
				// modal form is up, such as the waiting form of a closing case: it closes once it
				// is enabled again.
				if (!this.Enabled) {
					this.EnabledChanged += new EventHandler(SearchControl_EnabledChanged);
					return;
				}

				Close();
			}
			catch (Exception f)
			{
				Common.ExplorerManager.OnProcessException(f);
			}
		}

		/// <summary>
		/// Removes itself on the first re-enable, so the deferred close is posted only once.
		/// </summary>
		private void SearchControl_EnabledChanged(object sender, EventArgs e)
		{
			if (this.Enabled) {
				this.EnabledChanged -= new EventHandler(SearchControl_EnabledChanged);
				this.BeginInvoke(new INodeDelegate(Inv_activeSearchTask_BaseNodeDisposed), new object[] { null });
			}
		}

		/// <summary>
		/// Replaces destination.Text with the LoadWordsParser output for a .txt file, decoded with
		/// the current culture's ANSI code page. Cancelling the dialog leaves the text unchanged.
		/// </summary>
		public static void LoadWords(IWin32Window owner, TextBoxBase destination)
		{
			OpenFileDialog openDlg = new OpenFileDialog();
			openDlg.Filter = "Text file (*.txt)|*.txt";

			if (openDlg.ShowDialog(owner) == DialogResult.OK) {
				using ( StreamReader reader = new StreamReader(openDlg.FileName, Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage)) )
				{
					LoadWordsParser parser	= new LoadWordsParser();
					destination.Text		= parser.Parse(reader.ReadToEnd());
				}
			}
		}

		/// <summary>
		/// The component container is disposed only on an explicit dispose, not from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Hooks Shown, which puts focus on the Common tab's search field.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			this.AutoScaleDimensions	= new SizeF(6F, 13F);
			this.AutoScaleMode			= AutoScaleMode.Font;
			this.BackColor				= SystemColors.Control;
			this.ClientSize				= new Size(383, 192);
			this.Font					= new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.Name					= "SearchControl";
			this.Shown					+= new EventHandler(this.SearchControl_Shown);
			this.ResumeLayout(false);
		}

		#endregion Constructor, initialization, destructor

		#region Functionality

		/// <summary>
		/// Does nothing when the same processor is passed again, and requires a non-null processor
		/// because NodeName is read at once. The steps unhook the old processor, bind the new one
		/// and hook it. CreateNewTask passes false for loadSearchInfoToGui, because the tabs
		/// already hold the values being carried over.
		/// </summary>
		public void SetActiveSearch(ISearchProcessor searchProcessor, bool loadSearchInfoToGui)
		{
			if (this.activeSearchProcessor != searchProcessor)
			{
				UnhookSearch();
				this.activeSearchProcessor = searchProcessor;
				HookSearch();

				this.TabText = String.Format("{0} - {1}",  Common.Model.ResourceManager.GetHeader("SearchControl.Title"), this.activeSearchProcessor.NodeName);

				if (loadSearchInfoToGui) 
					FromTaskToControl(DeepCopyUtil<SearchInfo>.DeepCopy(this.activeSearchProcessor.SearchInfo));

				if (this.searchBrowseForm != null)
					this.searchBrowseForm.Dispose();

				if (this.activeSearchProcessor.BaseNode != null) {
					// An empty search scope defaults to the base node itself.
					if (this.activeSearchProcessor.NodesToSearchIn.Count == 0)
						this.activeSearchProcessor.NodesToSearchIn.Add(this.activeSearchProcessor.BaseNode);

					// The recursive choice carries over from the previous browse form and defaults
					// to true when there was none.
					this.searchBrowseForm			= new SearchBrowseForm( this.activeSearchProcessor.BaseNode, this.searchBrowseForm == null || this.searchBrowseForm.Recursive );
					this.searchBrowseForm.Text		= Common.ResourceManager.GetHeader("SearchBrowseForm.Title");
					this.searchBrowseForm.Icon		= Common.ImageKeeper.GetIcon("search");
				}

				// Update controls 
				this.managementButtons.SetSearchProcessor(activeSearchProcessor);
				this.searchResultsControl.SetSearchProcessor(activeSearchProcessor);

				// Must follow the SetSearchProcessor calls, since it switches email export on the
				// results control.
				SetupTabsForNodeType(activeSearchProcessor.BaseNode);

				lock (this.syncNewTask)
				{
					// Only a finished processor with a base node triggers creation of a new task
					// on the next Start.
					this.createNewTask	= this.activeSearchProcessor.IsFinished && this.activeSearchProcessor.BaseNode != null;
				}

				// The snapshot always belongs to the processor now shown.
				this.finishedTaskSearchInfo	= this.activeSearchProcessor.IsFinished && this.activeSearchProcessor.BaseNode != null
											? DeepCopyUtil<SearchInfo>.DeepCopy(this.activeSearchProcessor.SearchInfo) : null;
			}
		}

		/// <summary>
		/// Requires a bound processor. Example: after a run finishes, the user edits the keywords
		/// and presses Start. createNewTask is true, so CreateNewTask moves the edited SearchInfo
		/// onto a new processor and rebinds the panel. The new processor has not finished, so the
		/// flag drops to false. The tabs are then validated and copied into it, and the task
		/// starts.
		/// </summary>
		public void StartSearch()
		{
			// resume previously finished search
			if (this.activeSearchProcessor.MaxResultsCounterReached) {
				// A run halted by its result limit is resumed in place; no new task is made and no
				// tab is validated.
				this.activeSearchProcessor.SearchStarter.ResumeTask();
				return;
			}

			bool createNewTaskCopy	= false;
			lock (this.syncNewTask) createNewTaskCopy
									= this.createNewTask;
			
			// create new task which is a copy of the current one
			if (createNewTaskCopy)
				CreateNewTask();

			this.searchResultsControl.ExportEnabled	= true;
			
			// Recorded before CanStart, so the list reflects the displayed tabs even when the
			// start is refused.
			GetUsedSearchParametersTypes(this.searchResultsControl.UsedSearchParamsTypes);

			// check if search can be started
			if (!CanStart())
				return;

			// copy parameters to implementation specific search task object
			FromControlToTask();

			// start search
			activeSearchProcessor.SearchStarter.StartTask();
		}

		#endregion Functionality

		private void managementButtons_SearchProcessorStateChanged(object sender, SearchManagementControl.TaskStateEventArgs e)
		{
			// Running states other than Pausing show the progress image, Pausing shows the pause
			// image, and any other state restores the search icon.
			if (LanneTra.Tasks.TaskStates.IsRunning(e.TaskState) && e.TaskState != TaskState.Pausing)
				this.ToolImage		= Common.ImageKeeper.GetImage("progress3.gif");
			else if (e.TaskState == TaskState.Pausing)
				this.ToolImage		= Common.ImageKeeper.GetImage("pause.gif");
			else
				this.ToolImage		= null;

			// Parameters are locked while the task runs or stops. The buttons are disabled only
			// while stopping, so Pause and Stop stay usable during a run.
			this.tabControl.Enabled		= !LanneTra.Tasks.TaskStates.IsRunning(e.TaskState) && e.TaskState != TaskState.Stopping;
			this.managementButtons.Enabled	= e.TaskState != TaskState.Stopping;
	
			// From here on, Start will branch to a new processor, and the parameters as they stood
			// at the finish are kept in a snapshot.
			if (LanneTra.Tasks.TaskStates.IsFinished(e.TaskState))
			{
				lock (this.syncNewTask)
				{
					this.createNewTask = true;
				}

				this.finishedTaskSearchInfo  = DeepCopyUtil<SearchInfo>.DeepCopy(activeSearchProcessor.SearchInfo);
			}
		}

		/// <summary>
		/// Stop, Pause and Resume look the task up in the pool by the processor's Id and do nothing
		/// when it is not found.
		/// </summary>
		private void managementButtons_ButtonPressed(object sender, SearchManagementControl.ButtonPressedEventArgs e)
		{
			switch (e.ButtonType)
			{
				case SearchManagementControl.ButtonType.Start:
					StartSearch();
					break;
				case SearchManagementControl.ButtonType.Stop:
					{
						ITask task		= Common.Model.TaskPool.FindTaskByID(activeSearchProcessor.Id);

						if (task != null)
							task.Stop();

						break;
					}
				case SearchManagementControl.ButtonType.Pause:
					{
						ITask task		= Common.Model.TaskPool.FindTaskByID(activeSearchProcessor.Id);
						if (task != null)
							task.Pause();

						break;
					}
				case SearchManagementControl.ButtonType.Resume:
					{
						ITask task		= Common.Model.TaskPool.FindTaskByID(activeSearchProcessor.Id);
						if (task != null)
							task.Resume();

						break;
					}
				case SearchManagementControl.ButtonType.Default:
					// Saves the bound processor's parameters as the new defaults. Each page title
					// is then reset to the plain tab name, dropping any " *" marker.
					Common.Config.SearchParameters = DeepCopyUtil<SearchInfo>.DeepCopy(activeSearchProcessor.SearchInfo);

					foreach (ISearchTab t in this.searchTabs.SearchTabList)
					{
						SearchTabType type		= t.TabType;
						TabPage tabPage			= this.searchTabs.GetContainerPage(type);

						tabPage.Text			= t.TabName;
					}

					break;
				case SearchManagementControl.ButtonType.Reset:
					// Reloads the defaults into the tabs only; the processor receives them when
					// the next Start runs FromControlToTask.
					SetDefaults();
					break;
				case SearchManagementControl.ButtonType.Browse:
				{
					DialogResult result		= DialogResult.None;

					// The view lock is released in finally, even if the dialog throws.
					try
					{
						Common.ExplorerManager.OnOpenViewLock(true);
						result				= this.searchBrowseForm.ShowDialog(this);
					}
					finally
					{
						Common.ExplorerManager.OnOpenViewLock(false);
					}

					// On OK, the recursive flag and the whole node list replace the processor's
					// search scope.
					if (result == DialogResult.OK)
					{
						this.activeSearchProcessor.SearchInfo.SearchRecursive	= searchBrowseForm.Recursive;
						this.activeSearchProcessor.NodesToSearchIn.Clear();
						this.activeSearchProcessor.NodesToSearchIn.AddRange(searchBrowseForm.SelectedNodes);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Only displayed tabs are validated, and the first invalid one refuses the start.
		/// </summary>
		private bool CanStart()
		{
			foreach (ISearchTab t in this.searchTabs.SearchTabList)
				if (IsSearchTabDisplayed(t.TabType) && !t.IsDataValid(false))
					return false;

			return true;
		}

		/// <summary>
		/// Every tab, displayed or not, writes its values into the bound processor's own SearchInfo
		/// object.
		/// </summary>
		private void FromControlToTask()
		{
			SearchInfo searchInfo		= this.activeSearchProcessor.SearchInfo;

			foreach (ISearchTab t in this.searchTabs.SearchTabList)
				t.GetData(ref searchInfo);
		}

		/// <summary>
		/// All tabs receive the same SearchInfo instance.
		/// </summary>
		private void FromTaskToControl(SearchInfo searchInfo)
		{
			foreach (ISearchTab t in this.searchTabs.SearchTabList)
				t.SetData(searchInfo);
		}

		/// <summary>
		/// Any failure is reported through the explorer manager and is not rethrown.
		/// </summary>
		private void SetDefaults()
		{
			try	{
				FromTaskToControl(DeepCopyUtil<SearchInfo>.DeepCopy(Common.Config.SearchParameters));
			}
			catch (Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			};
		}

		/// <summary>
		/// Detaches the four option handlers so later option changes no longer reach this panel.
		/// closed is set and the processor is detached under syncClosed, matching the check in
		/// activeSearchTask_Disposed. Errors are reported, not rethrown, so closing proceeds.
		/// </summary>
		private void SearchControl_FormClosing(object sender, FormClosingEventArgs e)
		{
			try {
				Common.Config.ColorOptionsChanged	-= ResultsCaptionColorOptions_Changed;
				Common.Config.ColorOptionsChanged	-= ResultsValueColorOptions_Changed;

				Common.Config.FontSizeOptionsChanged	-= ResultsCaptionFontSizeOptions_Changed;
				Common.Config.FontSizeOptionsChanged	-= ResultsValueFontSizeOptions_Changed;

				lock ( this.syncClosed ) {
					this.closed = true;

					UnhookSearch();
					this.searchResultsControl.SetSearchProcessor(null);
					this.managementButtons.SetSearchProcessor(null);
				}

				if (this.searchBrowseForm != null)
					this.searchBrowseForm.Dispose();

				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
			catch (Exception ex) {
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Mirrors the hit-count text from the results view into the value label.
		/// </summary>
		void searchResultsControl_HitsCountChanged(object sender, SearchResultsControl.HitsCountChangedEventArgs e)
		{
			this.labelResultsValue.Text		= e.Text;
		}

		#region Init controls

		/// <summary>
		/// Wires the management buttons, applies the configured colour and font to both result
		/// labels, and subscribes to option changes; SearchControl_FormClosing removes those
		/// subscriptions.
		/// </summary>
		private void InitControls()
		{
			this.managementButtons.ButtonPressed += new EventHandler<SearchManagementControl.ButtonPressedEventArgs>(this.managementButtons_ButtonPressed);
			this.managementButtons.SearchProcessorStateChanged += new EventHandler<SearchManagementControl.TaskStateEventArgs>(managementButtons_SearchProcessorStateChanged);

			this.TabText				= Common.Model.ResourceManager.GetHeader("SearchControl.Title");
			this.Icon					= Common.ImageKeeper.GetIcon("search");

			
			this.labelResultsCaption.Text		= Common.Model.ResourceManager.GetHeader("SearchControl.labelResults");
			this.labelResultsCaption.ForeColor	= Common.Config.DefaultItemColor;
			this.labelResultsValue.ForeColor	= Common.Config.DefaultItemColor;
			Common.SetCommonFontSizeOptions(this.labelResultsCaption);
			Common.SetCommonFontSizeOptions(this.labelResultsValue);

			// subscribe to options events
			Common.Config.ColorOptionsChanged	+= ResultsCaptionColorOptions_Changed;
			Common.Config.ColorOptionsChanged	+= ResultsValueColorOptions_Changed;

			Common.Config.FontSizeOptionsChanged	+= ResultsCaptionFontSizeOptions_Changed;
			Common.Config.FontSizeOptionsChanged	+= ResultsValueFontSizeOptions_Changed;


			// subscribe to search control for setting up ResultsHitsCountLabel
			this.searchResultsControl.HitsCountChanged += new EventHandler<SearchResultsControl.HitsCountChangedEventArgs>(this.searchResultsControl_HitsCountChanged);

			Common.SetCommonFormOptions(this);
		}

		#endregion Init controls

		#region Init containers

		/// <summary>
		/// The fields refer to controls owned by controlsContainer; the container itself is then
		/// docked to fill the panel.
		/// </summary>
		void InitContainers()
		{
			this.tabControl				= this.controlsContainer.tabControl;
			this.managementButtons		= this.controlsContainer.managementButtons;
			this.searchResultsControl	= this.controlsContainer.searchResultsControl;
			this.labelResultsValue		= this.controlsContainer.labSearchResultsValue;
			this.labelResultsCaption	= this.controlsContainer.labSearchResultsCaption;

			this.SuspendLayout();

			this.Controls.Add(this.controlsContainer);
			this.controlsContainer.Dock	= DockStyle.Fill;

			this.ResumeLayout();
		}

		#endregion Init containers

		#region Event handlers

		/// <summary>
		/// Moves focus into the Common tab's search field when the panel first appears.
		/// </summary>
		private void SearchControl_Shown(object sender, EventArgs e)
		{
			try
			{
				foreach (ISearchTab tab in this.searchTabs.SearchTabList)
				{
					if (tab is StCommon)
						((StCommon)tab).SetSearchWhatInFocus();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		#endregion Event handlers

		#region Options events

		void Inv_ResultsCaptionFontSizeOptions_Changed()
		{
			try
			{
				Common.SetCommonFontSizeOptions(this.labelResultsCaption);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void Inv_ResultsCaptionColorOptions_Changed()
		{
			try
			{
				this.labelResultsCaption.ForeColor = Common.Config.DefaultItemColor;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void Inv_ResultsValueFontSizeOptions_Changed()
		{
			try
			{
				Common.SetCommonFontSizeOptions(this.labelResultsValue);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void Inv_ResultsValueColorOptions_Changed()
		{
			try
			{
				this.labelResultsValue.ForeColor = Common.Config.DefaultItemColor;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		#endregion Options events

		#region Utilities

		/// <summary>
		/// Detects the signatures found in the node's binary_file stream and maps known detector
		/// codes to the file-system flags. Flags are only ever set to true, and unknown codes are
		/// ignored. A node without that stream raises NotFoundException, which leaves the flags as
		/// they were.
		/// </summary>
		private void NodeContainsFileSystems(StorageNode node, ref bool FAT, ref bool NTFS, ref bool EXT, ref bool HFS)
		{
			try
			{
				using ( RandomStreamWrapper rStr = (RandomStreamWrapper)node.Storage.OpenStream("binary_file") )
				{
					int[] info			= node.Connection.StreamDetectorManager.DetectStream(rStr);

					foreach (int sig in info)
					{
						switch (sig)
						{
							case 1778:
								NTFS = true;
								continue;
							case 1779:
							case 1780:
							case 1781:
								FAT = true;
								continue;
							case 1807:
							case 1808:
								EXT = true;
								continue;
							case 1831:
							case 1039:
								HFS = true;
								continue;
						}
					}
				}
			}
			catch (NotFoundException) {}
		}

		/// <summary>
		/// Acts only while a finish snapshot exists. The new processor comes from
		/// SearchStarter.CreateNew, and it takes the current scope when that scope is non-empty. It
		/// also takes the SearchInfo object the user has been editing. The finished processor gets
		/// its snapshot back, so its stored parameters match the run it performed. Clearing the
		/// snapshot stops a second Start from repeating this.
		/// </summary>
		private void CreateNewTask()
		{
			if (this.finishedTaskSearchInfo != null)
			{
				ISearchProcessor task						= this.activeSearchProcessor.SearchStarter.CreateNew();

				if ( this.activeSearchProcessor.NodesToSearchIn.Count > 0 ) {
					task.NodesToSearchIn.Clear();
					task.NodesToSearchIn.AddRange( this.activeSearchProcessor.NodesToSearchIn );
				}

				task.SearchInfo								= this.activeSearchProcessor.SearchInfo;
				this.activeSearchProcessor.SearchInfo		= this.finishedTaskSearchInfo;

				this.finishedTaskSearchInfo					= null;
				
				// Since the new processor differs from the old one, SetActiveSearch rebinds
				// everything and recomputes createNewTask for it.
				this.SetActiveSearch(task, false);
			}
		}

		/// <summary>
		/// Clears the caller's list in place and refills it with the parameter types of the
		/// displayed tabs.
		/// </summary>
		private void GetUsedSearchParametersTypes(List<Type> types)
		{
			types.Clear();
			
			foreach (ISearchTab t in this.searchTabs.SearchTabList)
				if (IsSearchTabDisplayed(t.TabType))
					types.Add(t.SearchParamType);
		}

		#endregion Utilities

		#region Inner classes

		/// <summary>
		/// Registers the Common, SearchArea and EmailDatabases tabs with their pages and orders.
		/// Lookups for any other type get an empty meta object, so GetSearchTab and
		/// GetContainerPage return null instead of throwing.
		/// </summary>
		private class SearchTabsContainer
		{
			private class SearchTabMeta
			{
				public Control SearchTabControl { get { return this.searchTabControl; } }
				public ISearchTab SearchTab { get { return this.searchTabControl as ISearchTab; } }
				public int TabPageOrder { get { return this.tabPageOrder; } }
				public TabPage TabPageContainer { get { return this.tabPageContainer; } set { this.tabPageContainer = value; } }

				/// <summary>
				/// A null control leaves the meta empty, with no page and order 0. Otherwise the
				/// control must implement ISearchTab; it is docked to fill a new TabPage titled
				/// with its TabName.
				/// </summary>
				public SearchTabMeta(Control searchTab, int tabPageOrder)
				{
					if (searchTab == null)
						return;

					this.tabPageOrder						= tabPageOrder;

					this.searchTabControl					= searchTab;

					this.tabPageContainer					= new TabPage((searchTab as ISearchTab).TabName);
					this.tabPageContainer.SuspendLayout();
					this.tabPageContainer.Controls.Add(searchTab);
					
					searchTab.Dock							= DockStyle.Fill;

					this.tabPageContainer.ResumeLayout();
				}

				private Control searchTabControl			= null;// Use SearchTab property of this object to get ISearchTab
				private TabPage tabPageContainer			= null;
				private int tabPageOrder						= 0;
			};

			public ISearchTab GetSearchTab(SearchTabType tabType) { return getTabMeta(tabType).SearchTab; }
			public Control GetSearchTabControl(SearchTabType tabType) { return getTabMeta(tabType).SearchTabControl; }
			public TabPage GetContainerPage(SearchTabType tabType) { return getTabMeta(tabType).TabPageContainer; }
			public void SetContainerPage(SearchTabType tabType, TabPage tabPage) { getTabMeta(tabType).TabPageContainer = tabPage; }
			public List<ISearchTab> SearchTabList { get { return this.tabList; } }
			public List<Control> SearchTabControlList { get { return this.tabListControl; } }
			public int GetTabPageOrder(SearchTabType tabType) { return getTabMeta(tabType).TabPageOrder; }

			/// <summary>
			/// An unknown type yields a fresh empty meta object; SetContainerPage on one changes
			/// nothing stored.
			/// </summary>
			private SearchTabMeta getTabMeta(SearchTabType tabType) { SearchTabMeta stm; if (!this.searchTabs.TryGetValue(tabType, out stm)) stm = new SearchTabMeta(null, 0); return stm; }

			private Dictionary<SearchTabType, SearchTabMeta> searchTabs = new Dictionary<SearchTabType,SearchTabMeta>();
			private List<ISearchTab> tabList = new List<ISearchTab>();
			private List<Control> tabListControl = new List<Control>();

			/// <summary>
			/// Orders 1, 2 and 3 follow registration order and are the values ShowSearchTab
			/// compares when it inserts a page.
			/// </summary>
			public SearchTabsContainer()
			{
					// refer to ShowSearchTab( SearchTabType tabType ) for actual sorting criteria
					int order = 1;
					this.searchTabs.Add(SearchTabType.Common,					new SearchTabMeta(new StCommon(),				order++));
					this.searchTabs.Add(SearchTabType.SearchArea,				new SearchTabMeta(new StSearchArea(),			order++));
					this.searchTabs.Add(SearchTabType.EmailDatabases,			new SearchTabMeta(new StEmailDatabases(),		order++));

					foreach (SearchTabMeta tab in this.searchTabs.Values)
					{
						this.tabList.Add(tab.SearchTab);
						this.tabListControl.Add(tab.SearchTabControl);
					}
			}
		}

		#endregion Inner classes
	}
}
