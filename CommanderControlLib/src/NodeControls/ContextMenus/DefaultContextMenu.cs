/*
 * Builds the right-click menu for a tree node and routes each menu command to the node, the active
 * case or the explorer manager. The constructor picks the visible items from the node's checked
 * state, its category and whether a tree node can be made for it. It then hooks the menu's Opening
 * event and the node's Disposed event, so the menu disposes itself along with the node. Subclasses
 * extend it through the virtual Hook, Unhook, OpeningContextMenu and CheckMenus members and the
 * protected menu items. Bookmarking a multi-selection collects URLs on a worker thread behind a
 * waiting dialog; the urls buffer and the item counter are shared between that thread and the UI
 * thread.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Types;
using LanneTra.Nodes.Storage.NEMX;
using CommanderControlLib.Controls;
using CommanderControlLib.Forms;
using CommanderControlLib.NodeControls.TreeControls;
using UtilsLib.Generic;

namespace CommanderControlLib.NodeControls.ContextMenus
{	
	/// <summary>
	/// Default context menu.
	/// </summary>
	public class DefaultContextMenu : IContextMenu, IDisposable
	{
		/// <summary>
		/// The node that every single-item command acts on; it is set once by the constructor.
		/// </summary>
		protected INode node;
		/// <summary>
		/// Null until the MultiSelectProvider setter runs. The report commands fall back to node
		/// when it is null, but BookmarkSelection and its worker read it directly, so it must be
		/// set before they run.
		/// </summary>
		protected IMultiSelectProvider multiSelectProvider;

		protected ContextMenuStrip contextMenu;
		protected ToolStripMenuItem menuItemOpenInNewWindow;
		protected ToolStripMenuItem menuItemCopyUrl;

		protected ToolStripMenuItem menuItemCreateBookmark;
		protected ToolStripMenuItem menuItemAddToReport;
		protected ToolStripMenuItem menuItemRemoveFromReport;
		protected ToolStripMenuItem menuItemBranchToTree;

		protected ToolStripMenuItem toolStripToNewTree;

		/// <summary>
		/// Not placed in the menu here; subclasses such as the hash-table root menu put it in their
		/// own item lists.
		/// </summary>
		protected ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();

		public DefaultContextMenu(INode node)
		{
			this.node = node;
			bookmarkObjCounter = 0;

			contextMenu = new ContextMenuStrip();
			menuItemOpenInNewWindow = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.OpenInNewWindow"), Common.ImageKeeper.GetImage("newtab"), new EventHandler(OpenInNewWindow));
			menuItemCreateBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.CreateBookmark"), Common.ImageKeeper.GetImage("addbookmark"), new EventHandler(CreateBookmark));
			menuItemAddToReport = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.AddToReport"));
			menuItemRemoveFromReport = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.RemoveFromReport"));
			menuItemAddToReport.Click += new EventHandler(AddToReport);
			menuItemAddToReport.Image = Common.ImageKeeper.GetImage("checkbox_checked");
			menuItemRemoveFromReport.Click += new EventHandler(RemoveFromReport);
			menuItemRemoveFromReport.Image = Common.ImageKeeper.GetImage("checkbox");

			// Only one of the two report items is shown, chosen from the check state at
			// construction; nothing in this class swaps them later.
			if (!node.IsChecked)
				contextMenu.Items.Add(menuItemAddToReport);
			else
				contextMenu.Items.Add(menuItemRemoveFromReport);
			
			toolStripToNewTree = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.BranchToNewTree"), Common.ImageKeeper.GetImage("branch"), new EventHandler(BranchToNewTree));
			// The submenu starts with only the new-tree entry; entries for existing trees are
			// added each time the drop-down opens.
			menuItemBranchToTree = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.BranchToTree"), Common.ImageKeeper.GetImage("branch"),
				new ToolStripMenuItem[] {toolStripToNewTree});
			menuItemBranchToTree.DropDownOpening += new EventHandler(menuItemBranchToTree_DropDownOpening);

			menuItemCopyUrl = new ToolStripMenuItem(Common.ResourceManager.GetHeader("SearchControl.miCopyURL"), Common.ImageKeeper.GetImage("copy"), new EventHandler(CopyURL));

			contextMenu.Items.Add(menuItemOpenInNewWindow);

			// The tree node is only a probe: a non-null result means the node can be shown in a
			// tree, so branching is offered. The probe is marked disposed straight away because it
			// is not kept.
			BaseTreeNode newNode = MainFactory.CreateTreeNode(node);
			if (newNode != null)
			{
				contextMenu.Items.Add(menuItemBranchToTree);
				newNode.SetDisposed();
			}

			// Copy URL and Create Bookmark are offered only for nodes of the Unknown category.
			if (node.Category == NodeCategory.Unknown)
			{
				contextMenu.Items.Add(menuItemCopyUrl);
				contextMenu.Items.Add(menuItemCreateBookmark);
			}

			// Hook is virtual and called from this constructor, so an override runs before a
			// derived constructor's body has executed.
			Hook();
		}

		public object Owner
		{
			get { return owner; }
			set { owner = value; }
		}
		protected object owner;

		public ContextMenuStrip ContextMenu 
		{
			get {return contextMenu;}
		}

		/// <summary>
		/// Null means no extra items for a multi-selection; subclasses may override this to supply
		/// them.
		/// </summary>
		public virtual ToolStripItem[] MultiSelectItems
		{
			get { return null; }
		}

		public virtual IMultiSelectProvider MultiSelectProvider
		{
			set { multiSelectProvider = value; }
		}

		protected virtual void Hook()
		{
			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OpeningContextMenu);
			// This subscription ties the menu's lifetime to the node: node_Disposed calls Dispose.
			node.Disposed += new ICallDisposableDelegate(node_Disposed);
		}

		protected virtual void Unhook()
		{
			// contextMenu is null after a first Dispose, so the Opening handler is removed only
			// while the strip is still held; the node subscription is removed on every call.
			if (contextMenu != null)
				contextMenu.Opening -= new System.ComponentModel.CancelEventHandler(this.OpeningContextMenu);
			node.Disposed -= new ICallDisposableDelegate(node_Disposed);
		}

        protected delegate void ContextMenuDisposeDelegate(ContextMenuStrip contextMenuStrip);
        public virtual void Dispose()
        {
            lock (this)
            {
                Unhook();
                if (contextMenu != null && contextMenu.IsHandleCreated)   
                {
                    // BeginInvoke marshals the disposal to the thread that created the strip's
                    // handle, because Dispose may also be reached from the finalizer thread. The
                    // disposal is queued, so the strip still exists when Dispose returns.
                    contextMenu.BeginInvoke(new ContextMenuDisposeDelegate(Inv_ContextMenuDispose), contextMenu);
                    contextMenu = null;
                }
            }
            // Prevents the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs on the strip's UI thread; any exception goes to the explorer manager instead of
        /// escaping into the message loop.
        /// </summary>
        protected void Inv_ContextMenuDispose(ContextMenuStrip contextMenuStrip)
        {
            try
            {
                contextMenuStrip.Dispose();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }    

		~DefaultContextMenu() 
		{
			Dispose();
		}

		private void node_Disposed(ICallDisposable node)
		{
			Dispose();
		}

		/// <summary>
		/// Maps the node's runtime type to the kind of data a bookmark holds; a node of none of the
		/// listed types gives None.
		/// </summary>
		protected Bookmark.BookmarkDataType GetBookmarkDataType(INode node)
		{
			if (node is StorageFileNode || node is IndexResultNode || node is ReportResultsNode)
				return Bookmark.BookmarkDataType.File;
			
			if (node is StorageFolderNode)
				return Bookmark.BookmarkDataType.btFsFolder;

			if (node is NEMX_FolderNode)
				return Bookmark.BookmarkDataType.btMailStorage;

			if (node is NEMX_MessageNode)
				return Bookmark.BookmarkDataType.btMailMessage;

			return Bookmark.BookmarkDataType.None;
		}

		/// <summary>
		/// An unmatched node type yields an empty name, so a caller's source text becomes ": "
		/// followed by the NamePath.
		/// </summary>
		protected string GetSourceName(INode node)
		{
			if (node is StorageNode)
				return Common.ResourceManager.GetHeader("Bookmark.SourceStorageNode");
			
			if (node is IndexResultNode || node is ReportResultsNode)
				return Common.ResourceManager.GetHeader("Bookmark.SourceIndexResult");

			if (node is MountPointNode)
				return Common.ResourceManager.GetHeader("Bookmark.SourceMountPoint");
			
			return string.Empty;
		}

		protected virtual void OpenInNewWindow(object sender, EventArgs e)
		{
			Common.ExplorerManager.OnOpenView(node, true);
		}

		protected virtual void OpeningContextMenu(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		public virtual void CheckMenus()
		{
		}

		/// <summary>
		/// Create a new bookmark.
		/// </summary>
		/// <param name="sender">Event caller</param>
		/// <param name="e">Event info</param>
		public void CreateBookmark(object sender, EventArgs e)
		{
			try
			{
				// Nothing happens without an active case, since bookmarks are stored in the case.
				if (Common.Model.ActiveCase != null)
				{
					AddBookmarkForm form = new AddBookmarkForm();
					form.BookmarkName = node.Name;

					StringBuilder source = new StringBuilder();
					source.Append(GetSourceName(node));
					source.Append(": ");
					source.Append(node.NamePath);

					form.Source = source.ToString();
					// The URL starts as node.URL, and OnGetNodeURL may replace it through the
					// ObjectRef; the final value is shown in the form.
					ObjectRef<string> url = new ObjectRef<string>(node.URL);
					Common.ExplorerManager.OnGetNodeURL(node, url);
					form.DataNode = node;
					form.URL = url.Value;

					if (form.ShowDialog() == DialogResult.OK)
					{
						// The dialog's selected node must be a BookmarkFolderNode; any other type
						// throws InvalidCastException, which the catch reports.
						BookmarkFolderNode bookmarkNode = (BookmarkFolderNode)form.SelectedNode;
						bookmarkNode.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data, form.Source, form.DataType, form.GetPropList());
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Number of URLs gathered by the worker; BookmarkSelection reads it after the waiting
		/// dialog closes to name the bookmark.
		/// </summary>
		int bookmarkObjCounter;
		/// <summary>
		/// Runs on the waiting form's thread and fills urls with one line per selected node.
		/// </summary>
		private void BookmarkSelectionThreadRun()
		{
			try
			{
				bookmarkObjCounter = 0;

				INodeCollection nodes = multiSelectProvider.SelectedNodes;

				// A single node gets its URL resolved through OnGetNodeURL; with several nodes,
				// each raw node.URL is appended. For example, three selected nodes give three
				// lines and a counter of 3.
				if (nodes.Count == 1)
				{
					INode node = nodes[0] as INode;

					ObjectRef<string> url = new ObjectRef<string>(node.URL);
					Common.ExplorerManager.OnGetNodeURL(node, url);
					urls.AppendLine(url.Value);
					bookmarkObjCounter++;
				}
				else
				{
					foreach(INode node in nodes)
					{
						urls.AppendLine(node.URL);
						bookmarkObjCounter++;
					}
				}
			}
			catch (ThreadAbortException)
			{

			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
				// Closing the form here, on success, error or abort, lets BookmarkSelection's
				// ShowDialog return.
				if (waitingForm != null)
					waitingForm.SafeClose();
			}
		}

		/// <summary>
		/// Set by BookmarkSelection before the dialog is shown and cleared after it closes; the
		/// worker closes it through this field.
		/// </summary>
		private WaitingForm waitingForm;
		private StringBuilder urls;

		/// <summary>
		/// Bookmark group of selected nodes
		/// </summary>
		/// <param name="sender">Event caller</param>
		/// <param name="e">Event data</param>
		public void BookmarkSelection(object sender, EventArgs e)
		{
			try
			{
				if (Common.Model.ActiveCase != null)
				{
					AddBookmarkForm form = new AddBookmarkForm();
					// The URL field is disabled because the stored URL is built from the
					// selection, not typed in.
					form.UrlInputDisabled = true;
					
					StringBuilder source = new StringBuilder();

					// urls must exist before the worker starts appending to it.
					urls = new StringBuilder();
					waitingForm = new WaitingForm(new ThreadStart(BookmarkSelectionThreadRun));
					waitingForm.Message = Common.ResourceManager.GetHeader("DefaultContextMenu.BookmarkSelectionProcessing");
					// Blocks until the form is closed, which the worker does in its finally block.
					waitingForm.ShowDialog();
					waitingForm = null;

					StringBuilder bookmarkName = new StringBuilder();
					// The name comes from the first selected node's parent, so at least one node
					// must be selected. For example, parent "Docs" with 3 items gives "Docs (3
					// items)".
					bookmarkName.Append(multiSelectProvider.SelectedNodes[0].Parent.Name);
					bookmarkName.Append(" (");
					bookmarkName.Append(bookmarkObjCounter);
					bookmarkName.Append(" items)");
					
					form.BookmarkName = bookmarkName.ToString();

					// The source text describes this menu's own node, not the selection.
					source.Append(GetSourceName(node));
					source.Append(": ");
					source.Append(node.NamePath);

					form.Source = source.ToString();
					// The collected URL list, one per line, is only shown in the form; the
					// bookmark stores the query URL built below.
					form.URL = urls.ToString();

					if (form.ShowDialog() == DialogResult.OK)
					{
						BookmarkFolderNode bookmarkNode = (BookmarkFolderNode)form.SelectedNode;
						Bookmark.BookmarkDataType type = GetBookmarkDataType(node);

						// For example, parent URL "p" with selected URLs ".../a" and ".../b"
						// becomes "p?item0=a&item1=b".
						StringBuilder url = new StringBuilder();
						url.Append(multiSelectProvider.SelectedNodes[0].Parent.URL);
						url.Append("?");

						int i = 0;
						foreach(INode n in multiSelectProvider.SelectedNodes)
						{
							string str = n.URL;
							url.Append("item" + i.ToString() + "=");
							i++;
							// Only the part after the last '/' is kept; a URL without '/' is kept
							// whole, since LastIndexOf returns -1 and -1 + 1 is 0.
							url.Append(str.Substring(str.LastIndexOf('/') + 1));
							url.Append("&");
						}

						// Drops the trailing '&' left by the last item.
						url.Remove(url.Length - 1, 1);
						
						bookmarkNode.AddBookmark(form.BookmarkName, url.ToString(), form.Description, form.Data, form.Source, type, form.GetPropList(bookmarkNode));
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Remove from report
		/// </summary>
		/// <param name="sender">Event caller</param>
		/// <param name="e">Event info</param>
		private void RemoveFromReport(object sender, EventArgs e)
		{
			try
			{
				// With a selection every selected node is unchecked; without a provider or with an
				// empty selection only this menu's node is.
				if (multiSelectProvider != null && multiSelectProvider.SelectedNodes != null && multiSelectProvider.SelectedNodes.Count > 0)
				{
					foreach(INode n in multiSelectProvider.SelectedNodes)
						n.UpdateChecks(false);
				}
				else	
					node.UpdateChecks(false);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Add to report
		/// </summary>
		/// <param name="sender">Event caller</param>
		/// <param name="e">Event info</param>
		private void AddToReport(object sender, EventArgs e)
		{
			try
			{
				// Marks the nodes as checked for the report, following the same selection-or-node
				// rule as RemoveFromReport.
				if (multiSelectProvider != null && multiSelectProvider.SelectedNodes != null && multiSelectProvider.SelectedNodes.Count > 0)
				{
					foreach(INode n in multiSelectProvider.SelectedNodes)
						n.UpdateChecks(true);
				}
				else	
					node.UpdateChecks(true);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Branch selected node to new tree
		/// </summary>
		/// <param name="sender">Button sender</param>
		/// <param name="e">Event info</param>
		private void BranchToNewTree(object sender, EventArgs e)
		{
			try
			{
				// -1 means no branch was created, either because there is no active case or
				// because AddBranchedURL returned -1.
				int id = -1;
				Common.Model.ActiveCaseInterlockedAccess(delegate(Case _case)
				{
					if (_case != null)
						id = _case.AddBranchedURL(node.URL, 0);
				});

				// The explorer manager is notified only when the case recorded the branch.
				if (id != -1)
				{
					Common.ExplorerManager.OnBranchTree(node, id, 0);
					Common.ExplorerManager.OnNodeSelected(node);
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Update dropdown list for 'Branch to existing tree' menu item
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		private void menuItemBranchToTree_DropDownOpening(object sender, EventArgs e)
		{
			try
			{
				// The list is rebuilt on every opening so it matches the branched-tree windows
				// open at that moment; the new-tree entry is put back first.
				menuItemBranchToTree.DropDownItems.Clear();

				menuItemBranchToTree.DropDownItems.Add(toolStripToNewTree);
				
				foreach(Form f in Application.OpenForms)
				{
					BranchedTreeViewControl control = f as BranchedTreeViewControl;

					if (control != null)
					{
						ToolStripMenuItem MenuItem = new ToolStripMenuItem(control.TabText, null, new EventHandler(ToBranchItem_Click));
						MenuItem.Tag = control;
						menuItemBranchToTree.DropDownItems.Add(MenuItem);
					}
				}
				
				// A separator goes in at index 1, between the new-tree entry and the existing
				// trees, only when at least one existing tree was found.
				if (menuItemBranchToTree.DropDownItems.Count > 1)
					menuItemBranchToTree.DropDownItems.Insert(1, new ToolStripSeparator());
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Branch selected node to selected tree
		/// </summary>
		/// <param name="sender">Button sender</param>
		/// <param name="e">Event info</param>
		private void ToBranchItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item;

			try
			{
				item = (ToolStripMenuItem)sender;

				// The Tag holds the BranchedTreeViewControl stored when the drop-down was filled.
				BranchedTreeViewControl branch	= (BranchedTreeViewControl)item.Tag;
				
				int id = -1;
				Common.Model.ActiveCaseInterlockedAccess(delegate(Case _case)
				{
					if (_case != null)
						id = _case.AddBranchedURL(node.URL, branch.ID);
				});

				if (id != -1)
				{
					Common.ExplorerManager.OnBranchTree(node, id, branch.ID);
					Common.ExplorerManager.OnNodeSelected(node);
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		protected virtual void CopyURL(object sender, EventArgs e)
		{
			try
			{
				// Copies the raw node.URL, without the OnGetNodeURL resolution that bookmarks use.
				Clipboard.SetDataObject(node.URL);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
