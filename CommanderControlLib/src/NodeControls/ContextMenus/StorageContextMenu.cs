/*
 * Builds the shared context menu for storage nodes, with items for search, skip list, indexing,
 * sorted-file report, force computing, acquisition and MD5 hash sets. The constructor picks which
 * items appear from the node's capabilities and registers items for multi-selection.
 * OpeningContextMenu sets item state for a single node from its index state, mount plugin and
 * active case, and CheckMenus does the same for a multi-selection. Click handlers use the
 * selection, falling back to the menu's own node, and pass the work to Common.ExplorerManager, the
 * mount point connection or the counter manager. Virtual folder mounting runs on a WaitingForm
 * worker thread that shares waitingFormActive under a lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

using UtilsLib.Generic;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.CounterLogic;
using LanneTra.NativeWrappers;
using LanneTra.Tasks;
using static LanneTra.Tasks.Storage.IndexTask;
using LanneTra.Nodes.Types;
using LanneTra.Nodes.Hashes;
using LanneTra.Nodes.Storage.FS;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.IECache;
using CommanderControlLib.Forms;
using UtilsLib;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    public class StorageContextMenu : CsvExportableContextMenu
    {
        #region Private
        /// <summary>
        /// Holds the WaitingForm shown during a mount, or null when none is shown; the UI thread
        /// sets and clears it, and the worker thread closes it, both under a lock on this object.
        /// </summary>
        private readonly ObjectRef<WaitingForm> waitingFormActive = new ObjectRef<WaitingForm>(null);

        #endregion Private

		#region Static
		/// <summary>
		/// Plugins whose items can be added to the skip list
		/// </summary>
		private static readonly string[] SkipListPlugins = new string[] { "aol_import", 
																		  "edb_import", 
																		  "gw_import", 
																		  "nsf_import", 
																		  "pst_import", 
																		  "eml_plugin",
																		  "emx_plugin", 
																		  "maildir_plugin", 
																		  "windows_mail_plugin"
		};

		// Node types that can be acquired
		private static readonly List<string> acquirableTypes = new List<string> { "FS", "Acquirable", "IECache" };

		/// <summary>
		/// Copies each plugin id into SkipablePlugins as both key and value so OpeningContextMenu
		/// can test a mount point's plugin with ContainsKey; a duplicate id in the array would make
		/// Add throw during type initialization.
		/// </summary>
		static StorageContextMenu()
		{
			SkipablePlugins = new Dictionary<string, string>();
			foreach (string value in SkipListPlugins)
			{
				SkipablePlugins.Add(value, value);
			}
		}

		private static Dictionary<string, string> SkipablePlugins;
		#endregion Static

		#region Protected
		protected ToolStripMenuItem menuItemMountVirtualFolder;
        protected ToolStripMenuItem menuItemRemoveVirtualFolder;

        protected ToolStripMenuItem menuItemStartIndexing;
        protected ToolStripMenuItem menuItemClearIndexing;
        protected ToolStripMenuItem menuItemShowSortedFiles;

        protected ToolStripMenuItem menuItemAddMD5;

        protected ToolStripSeparator menuItemSeparator1 = new ToolStripSeparator();
		protected ToolStripSeparator menuItemSeparatorAq = new ToolStripSeparator();

		protected ToolStripMenuItem menuItemAddToSkipList;
		protected ToolStripMenuItem menuItemBookmarkSelection;
		protected ToolStripMenuItem menuItemForceComputing;

        protected StorageFolderNode storageFolderNode;
        protected ICounterManager counterManager;
		protected ToolStripMenuItem menuItemAddToSearch;
		protected ToolStripMenuItem menuItemAcquire;
		#endregion Protected

		#region Constructors
		public StorageContextMenu(INode node)
          :base(node)
        {
            this.menuItemAddMD5 = new ToolStripMenuItem(Common.ResourceManager.GetHeader("IndexResultContextMenu.AddMd5File"), Common.ImageKeeper.GetImage("addmd5"), new EventHandler(AddMd5));
            // Starts hidden, but it is still appended to the menu and to multiSelectItems at the
            // end of the constructor.
            this.menuItemAddMD5.Visible = false;

			this.menuItemAcquire = new ToolStripMenuItem(
				Common.ResourceManager.GetHeader("Acquiring.AcquireStream"),
				Common.ImageKeeper.GetImage("export"),
				DataAcquiring);

			this.menuItemAddToSearch = new ToolStripMenuItem(
				Common.ResourceManager.GetHeader("toolStripButtonAddToSearch"),
				Common.ImageKeeper.GetImage("addtosearch"),
				this.AddToSearch);

			// Null when the node does not implement ICounterManager; the force-computing item is
			// added only when this is non-null, and OpeningContextMenu checks it again before use.
			counterManager = node as ICounterManager;
			this.menuItemBookmarkSelection = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemBookmarkSelection"), Common.ImageKeeper.GetImage("addbookmark"), new EventHandler(BookmarkSelection));
			this.menuItemStartIndexing = new ToolStripMenuItem(Common.ResourceManager.GetHeaderExt("menuItemStartIndexing"), Common.ImageKeeper.GetImage("indexing"), new EventHandler(StartIndexing));
            this.menuItemClearIndexing = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemClearIndexing"), Common.ImageKeeper.GetImage("indexclear"), new EventHandler(ClearIndexing));
            this.menuItemShowSortedFiles = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemShowSortedFiles"), Common.ImageKeeper.GetImage("indexreport"), new EventHandler(ShowSortedFiles));

            this.menuItemAddToSkipList = new ToolStripMenuItem(Common.ResourceManager.GetHeader("AddToSkipList"), Common.ImageKeeper.GetImage("skiplist"), new EventHandler(AddToSkipListClick));
            this.contextMenu.Items.Add(this.menuItemAddToSkipList);


            // Text and image are left empty here because OpeningContextMenu sets them to start or
            // stop each time the menu opens.
            this.menuItemForceComputing = new ToolStripMenuItem(String.Empty, null, new EventHandler(ForceComputingClick));

            this.contextMenu.Items.Add(this.menuItemAddToSearch);
			this.multiSelectItems.Add(this.menuItemBookmarkSelection);
			this.contextMenu.Items.Add(this.menuItemSeparator1);
            this.contextMenu.Items.Add(this.menuItemStartIndexing);
            this.contextMenu.Items.Add(this.menuItemClearIndexing);
            this.contextMenu.Items.Add(this.menuItemShowSortedFiles);
			this.multiSelectItems.Add(this.menuItemStartIndexing);
			this.multiSelectItems.Add(this.menuItemClearIndexing);
            this.contextMenu.Items.Add(this.menuItemExportInfo);


            // Records whether force computing already added a separator, so the acquire item does
            // not get a second one directly after it.
            bool forceComputingExist = false;
            if (counterManager != null)
            {
                ContextMenu.Items.Add(new ToolStripSeparator());
                this.contextMenu.Items.Add(this.menuItemForceComputing);
                forceComputingExist = true;
            }

			// The acquire item enters the single-node menu only for nodes of type FS, Acquirable
			// or IECache whose parent is a StorageNode or which are themselves FS drives; it is
			// registered for multi-selection whenever the type matches, even if the parent check
			// fails.
			if (NodeTypeAttribute.ContainsNodeTypes(this.node, acquirableTypes))
			{
				if (this.node.Parent is StorageNode || this.node is FS_DriveNode)
				{
					if (!forceComputingExist)
						this.contextMenu.Items.Add(this.menuItemSeparatorAq);

					this.contextMenu.Items.Add(this.menuItemAcquire);
				}
				this.multiSelectItems.Add(this.menuItemAcquire);
			}
			
			this.contextMenu.Items.Add(this.menuItemAddMD5);
            this.multiSelectItems.Add(this.menuItemAddMD5);
        }
		#endregion Constructors

		#region Menu
		protected override void OpeningContextMenu(object sender, CancelEventArgs e)
        {
            base.OpeningContextMenu(sender, e);
            // The explorer manager reports through the ObjectRef; it starts as false, so the
            // search item stays disabled unless a handler sets it to true.
            ObjectRef<bool> canOpenSearch = new ObjectRef<bool>(false);
			Common.ExplorerManager.OnCanOpenSearch(this.node, canOpenSearch);
            this.menuItemAddToSearch.Enabled = canOpenSearch.Value;

			// When the menu's owner is not a grid item, the export-info item and the separator
			// before it are taken out of the menu.
			if (!(this.Owner is CommanderControlLib.NodeControls.GridControls.BaseGridItem))
			{
				this.contextMenu.Items.Remove(this.menuItemExportInfo);
				this.contextMenu.Items.Remove(this.menuItemSeparator1);
			}

			// Assumes the menu's node is a StorageNode; any other node type makes this cast throw.
			StorageNode storageNode = (StorageNode)this.node;
			bool hasIndexedChild = false;
			// Only direct children are checked, non-storage children are skipped, and the loop
			// stops at the first indexed one.
			foreach (INode n in storageNode.Nodes)
			{
				StorageNode st = n as StorageNode;
				if (st != null)
				{
					if (st.Indexed)
					{
						hasIndexedChild = true;
						break;
					}
				}
			}


			{
				bool canSkipping = false;
				// Skipping needs a mount point whose plugin id is in SkipablePlugins, and the node
				// itself must also carry the SkipItem type; a node without a mount point can never
				// be skipped.
				if (storageNode.MountPointNode != null &&
					SkipablePlugins.ContainsKey(storageNode.MountPointNode.PluginId))
				{
                    canSkipping = true;
				}
                this.menuItemAddToSkipList.Enabled = canSkipping && NodeTypeAttribute.ContainsNodeType(node, "SkipItem");
			}

			// Both items require CanBeIndexed. For example, a node with no indexed child that
			// belongs to an index checkpoint and was not added later gets clear enabled and also
			// start enabled, because it has no indexed child. A node with one indexed child and
			// other children not indexed gets both enabled as well.
			this.menuItemClearIndexing.Enabled = (hasIndexedChild || (storageNode.BelongsToIndexCheckpoint && !storageNode.AddedLater)) && storageNode.CanBeIndexed;
			this.menuItemStartIndexing.Enabled = (!hasIndexedChild || storageNode.HasNotIndexedChilds) && storageNode.CanBeIndexed;
            // Shown only when the node can hold sorted items and has a positive index folder id.
            this.menuItemShowSortedFiles.Visible = storageNode.CanContainSortedItems && storageNode.GetIndexFolderId() > 0;
			
			// The mount and remove items are handled only when storageFolderNode is set. Until the
			// folder's nodes have been read both are disabled; after that, exactly one of them is
			// enabled, depending on VTFAdded.
			if (this.storageFolderNode != null)
			{
				if (this.storageFolderNode.NodesReaded)
				{
					bool visible = this.storageFolderNode.VTFAdded;
					this.menuItemMountVirtualFolder.Enabled = !visible;
					this.menuItemRemoveVirtualFolder.Enabled = visible;
				}
				else
				{
					this.menuItemMountVirtualFolder.Enabled = false;
					this.menuItemRemoveVirtualFolder.Enabled = false;
				}
			}

            // Needs an index result on this node and at least one hash set under the active case's
            // hashes root.
            this.menuItemAddMD5.Enabled = storageNode.IndexResult != null && LanneTra.Model.Model.MainModel.ActiveCase.HashesRootNode.Nodes.Count > 0;

            // For folders, the value set above is overwritten: the item is enabled when any direct
            // child storage node has an index result, whatever the folder's own result.
            if (this.node is StorageFolderNode)
            {
                bool flag = false;
                foreach (INode n in this.node.Nodes)
                {
                    StorageNode node = n as StorageNode;
                    if ((node != null) && (node.IndexResult != null))
                    {
                        flag = true;
                        break;
                    }
                }
                this.menuItemAddMD5.Enabled = flag && (LanneTra.Model.Model.MainModel.ActiveCase.HashesRootNode.Nodes.Count > 0);
            }

            // Swaps the text and icon between stop and start to match whether force computing is
            // currently running.
            if (this.counterManager != null)
            {
                if (counterManager.ForceComputingRunning)
                {
                    menuItemForceComputing.Text = Common.ResourceManager.GetHeader("NEMX_DatabaseContextMenu.StopForceComputing");
                    menuItemForceComputing.Image = Common.ImageKeeper.GetImage("taskstop");
                }
                else
                {
                    menuItemForceComputing.Text = Common.ResourceManager.GetHeader("NEMX_DatabaseContextMenu.StartForceComputing");
                    menuItemForceComputing.Image = Common.ImageKeeper.GetImage("counting");
                }
            }
        }
		#endregion Menu

		#region Menu Actions
		private void AddToSearch(object sender, EventArgs e)
		{
			try
			{
				Common.ExplorerManager.OnOpenSearch((StorageNode)node);
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void StartIndexing(object sender, EventArgs e)
        {
            try
            {
				// Starts as true; if the save-case handler sets it to false, indexing is abandoned
				// before anything starts.
				ObjectRef<bool> caseCreated = new ObjectRef<bool>(true);
				Common.ExplorerManager.OnSaveCaseAs(caseCreated);

				if (!(bool)caseCreated)
					return;

				// Uses the selection when it is non-empty; otherwise it falls back to a collection
				// holding just this node.
				INodeCollection collection = null;
				if (multiSelectProvider != null)
				{
					collection = multiSelectProvider.SelectedNodes;
				}

				if (collection == null || collection.Count <= 0)
				{
					collection = new INodeCollection(node);
				}

				// With several nodes the first node's parent must be a StorageNode, and with one
				// node the node itself must be; otherwise the thrown exception goes to
				// OnProcessException and indexing does not start.
				StorageNode storageNode = collection.Count > 1 ? collection[0].Parent as StorageNode : collection[0] as StorageNode;
				if (storageNode == null)
					throw new Exception("Wrong parent node type.");

				// Indexing is always started with default IndexingOptions.
				IndexingOptions options = new IndexingOptions();
				Common.ExplorerManager.OnStartIndexing(collection, options);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        public void ClearIndexing(object sender, EventArgs e)
        {
            try
            {
                INodeCollection collection = null;
                if (multiSelectProvider != null)
                {
                    collection = multiSelectProvider.SelectedNodes;
                }

                if (collection == null || collection.Count <= 0)
                {
                    collection = new INodeCollection(node);
                }

                // Uses the same fallback as StartIndexing, so clearing acts on the selection or,
                // when it is empty, on this node alone.
                Common.ExplorerManager.OnClearIndexing(collection);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        public void ShowSortedFiles(object sender, EventArgs e)
        {
            try
            {
                Common.ExplorerManager.OnShowSortedFiles(node);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
		#endregion Menu Actions

		#region Check Menu
		/// <summary>
		/// Sets item state for a multi-selection, overriding the single-node results for the
		/// indexing, report, MD5, acquire and skip-list items.
		/// </summary>
		public override void CheckMenus()
        {
            if (multiSelectProvider != null)
            {
				bool hasNotIndexed = false;
                bool hasIndexed = false;
                // The foreach casts every selected node to StorageNode. Clear is enabled if any
                // node is indexed and start if any is not, so a mixed selection enables both.
                foreach (StorageNode node in multiSelectProvider.SelectedNodes)
                {
                    if (node.Indexed)
                        hasIndexed = true;
                    else
                        hasNotIndexed = true;
                }

                menuItemClearIndexing.Enabled = hasIndexed;
                menuItemStartIndexing.Enabled = hasNotIndexed;

				// Adds remove-from-report at the first checked node and add-to-report at the first
				// unchecked node, each at most once per pass, and stops scanning once both have
				// been found.
				bool hasIsChecked = false;
				bool hasNotIsChecked = false;
				foreach (INode z in multiSelectProvider.SelectedNodes)
				{
					if (z.IsChecked)
					{
						if (!hasIsChecked)
						{
							hasIsChecked = true;
							multiSelectItems.Add(this.menuItemRemoveFromReport);
						}
					}
					else if (!hasNotIsChecked)
					{
						hasNotIsChecked = true;
						multiSelectItems.Add(this.menuItemAddToReport);
					}

					if (hasNotIsChecked)
					{
						if (hasIsChecked)
						{
							break;
						}
					}
				}

				bool hasMD5 = false;
				foreach (INode n in multiSelectProvider.SelectedNodes)
				{
					StorageNode node = n as StorageNode;
					if (node != null && node.IndexResult != null)
					{
						hasMD5 = true;
						break;
					}
				}
				// The enable decision runs inside the interlocked case access; a null case
				// disables the item, and otherwise the item needs a selected index result and at
				// least one hash set.
				LanneTra.Model.Model.MainModel.ActiveCaseInterlockedAccess((LanneTra.Model.CaseDelegate)
				((Case _case) =>
				{
					if (_case == null)
					{
						this.menuItemAddMD5.Enabled = false;
						return;
					}

					this.menuItemAddMD5.Enabled = hasMD5 && _case.HashesRootNode.Nodes.Count > 0;
				}));
			}

            // For an IECache root node, acquisition is withdrawn from the multi-selection items
            // even though the constructor may have added it.
            if (this.node is IECacheRootNode)
				multiSelectItems.Remove(this.menuItemAcquire);

			// The skip-list item joins the multi-selection items as soon as any selected node
			// carries the SkipItem type.
			foreach (INode n in this.multiSelectProvider.SelectedNodes)
			{
				if (NodeTypeAttribute.ContainsNodeType(n, "SkipItem"))
				{
					this.multiSelectItems.Add(this.menuItemAddToSkipList);
					break;
				}
			}
		}
		#endregion Check Menu

		#region Internal
		/// <summary>
		/// Add file to skiplist
		/// </summary>
		private void AddToSkipListClick(object sender, System.EventArgs e)
		{
			try
			{
				// Nothing is built or sent unless the user confirms the warning with OK.
				if (MessageBox.Show(Common.ResourceManager.GetMessage("AddToSkipListMessage"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning) == DialogResult.OK)
				{
					SkipInfoBuilder skipInfoBuilder = new SkipInfoBuilder();

					// A non-empty selection is used, with each node cast to StorageNode; otherwise
					// only this node is added, and only if it is a storage node.
					if (multiSelectProvider != null && multiSelectProvider.SelectedNodes != null && multiSelectProvider.SelectedNodes.Count > 0)
					{
						foreach (StorageNode storageNode in multiSelectProvider.SelectedNodes)
						{

							skipInfoBuilder.AddToSkipInfo(storageNode);
						}
					}
					else
					{
						StorageNode selectedNode = node as StorageNode;
						if (selectedNode != null)
						{
							skipInfoBuilder.AddToSkipInfo(selectedNode);
						}
					}
					// The finished skip list is sent through this menu node's mount point
					// connection, even when the entries came from a multi-selection; nothing is
					// sent if this node has no mount point.
					StorageNode node1 = this.node as StorageNode;
                    if (node1 != null && node1.MountPointNode != null)
                    {
                        node1.MountPointNode.Connection.AgentInfoProcessor.SetSkipList(false, skipInfoBuilder.BuildSkipInfo());
                    }
				}
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Start computing or stop
		/// </summary>
        private void ForceComputingClick(object sender, EventArgs e)
        {
            try
            {
                // Toggles on the current state; the item exists only when counterManager was
                // non-null in the constructor.
                if (counterManager.ForceComputingRunning)
                {
                    counterManager.StopForceCompute();
                }
                else
                {
                    counterManager.StartForceCompute();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


		/// <summary>
		/// Collects index results as IndexResultNode wrappers, shows IndexedMD5Form, and on OK adds
		/// their MD5 values to the chosen group in the hash table node.
		/// </summary>
		public void AddMd5(object sender, EventArgs e)
		{
			try
			{
				INodeCollection nodeCollection = new INodeCollection();

				IndexedMD5Form md5form = null;


				// Several nodes are selected
				if (multiSelectProvider != null && multiSelectProvider.SelectedNodes != null && multiSelectProvider.SelectedNodes.Count > 0)
				{
					// Storage nodes with index results are wrapped, and nodes that are already
					// IndexResultNode are added as they are.
					foreach (INode n in multiSelectProvider.SelectedNodes)
					{
						StorageNode storageNode = n as StorageNode;
						if (storageNode != null && storageNode.IndexResult != null)
						{
							IndexResultNode indexResultNode = new IndexResultNode(null, storageNode.IndexResult, LanneTra.Model.Model.MainModel.ActiveCase.Provider);
							nodeCollection.Add(indexResultNode);
						}

						if (n is IndexResultNode)
							nodeCollection.Add(n);
					}
					md5form = new IndexedMD5Form(nodeCollection);
				}
				else
				{
					// The node is file
					StorageNode storageNode = node as StorageNode;
					if (storageNode != null && storageNode.IndexResult != null)
					{
						IndexResultNode indexResultNode = new IndexResultNode(null, storageNode.IndexResult, LanneTra.Model.Model.MainModel.ActiveCase.Provider);
						md5form = new IndexedMD5Form(indexResultNode);
						nodeCollection.Add(indexResultNode);
					}

					// Each direct child with an index result is wrapped too; if any child is
					// found, the form is rebuilt over the whole collection in place of the
					// single-node form.
					bool gotAnyItem = false;
					// The node is a storage
					foreach (INode n in storageNode.Nodes)
					{
						StorageNode childStrNode = n as StorageNode;
						if (childStrNode != null && childStrNode.IndexResult != null)
						{
							IndexResultNode childResultNode = new IndexResultNode(null, childStrNode.IndexResult, LanneTra.Model.Model.MainModel.ActiveCase.Provider);
							nodeCollection.Add(childResultNode);
							gotAnyItem = true;
						}
					}
					if (gotAnyItem)
						md5form = new IndexedMD5Form(nodeCollection);
				}

				if (md5form.ShowDialog() == DialogResult.OK)
				{

					string grouppName = md5form.Group;
					// With several items, each one gets a description such as "name from folder
					// Docs was added by investigator". The folder is the second-to-last URL
					// segment with everything from its last underscore removed, so
					// "a/Docs_12/f.txt" gives "Docs_12" and then "Docs". The "was added by" part
					// is left out when the investigator name is empty.
					if (nodeCollection.Count > 1)
					{
						Dictionary<string, string> nodesDict = new Dictionary<string, string>();

						foreach (INode n in nodeCollection)
						{
							IndexResultNode inNode = n as IndexResultNode;
							if (node != null)
							{
								StringBuilder descriptionText = new StringBuilder();
								descriptionText.Append(inNode.IndexResult.Name);
								descriptionText.Append(" from folder ");
								string[] folderUrl = inNode.URLfromDB.Split(new char[] { '/' });
								string folderName = folderUrl[folderUrl.GetLength(0)-2];
                                int indexedFolder = folderName.LastIndexOf('_');
                                if (indexedFolder > -1)
                                    folderName = folderName.Remove(folderName.LastIndexOf('_'));
								descriptionText.Append(folderName);
								string userName = LanneTra.Model.Model.MainModel.ActiveCase.Info.InvestigatorName;
								if (userName.Length > 0)
								{
									descriptionText.Append(" was added by ");
									descriptionText.Append(userName);

								}
								// A repeated MD5 keeps the description of the first item with
								// that hash.
								if (!nodesDict.ContainsKey(inNode.IndexResult.MD5))
									nodesDict.Add(inNode.IndexResult.MD5, descriptionText.ToString());
							}
                                
						}
						// All collected MD5 values go into the group chosen in the form, each with
						// its generated description.
						md5form.tablenode.AddGroupMD5(grouppName,nodesDict);                    
                    }
					else
					{
						// A single item uses the description the user typed in the form instead of
						// a generated one.
						md5form.tablenode.AddGroupMD5(md5form.Group, ((IndexResultNode)nodeCollection[0]).IndexResult.MD5, md5form.Description);
					}
				    
					// The last-modified property is updated after either path adds hashes.
					md5form.tablenode.UpdateLastModifiedProperty();

                }
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}

        /// <summary>
        /// Virtual, so subclasses can change acquisition; it exports the selection, or this node
        /// alone, with a null first argument.
        /// </summary>
        protected virtual void DataAcquiring(object sender, EventArgs e)
        {
            INodeCollection nodes = null;
            if (multiSelectProvider != null)
            {
                nodes = multiSelectProvider.SelectedNodes;
            }

            if (nodes == null || nodes.Count <= 0)
            {
                nodes = new INodeCollection(node);
            }

            Common.ExplorerManager.OnExportData(null, nodes);
        }

		#region VirtualFolderMount

		/// <summary>
		/// Mounts Virtual folder
		/// </summary>
		private void MountVirtualFolder(object sender, EventArgs e)
        {
            try
            {

                // The form runs MountVirtualFolderThreadRun as its worker, and ShowDialog blocks
                // the UI thread until the form is closed.
                WaitingForm waitingForm = new WaitingForm(new ThreadStart(MountVirtualFolderThreadRun));
                waitingForm.Message = Common.ResourceManager.GetMessage("TryMountVirtualFolder");

                // The form is published before ShowDialog so the worker's finally block can close
                // it, and it is cleared once the dialog returns.
                lock (waitingFormActive)
                {
                    waitingFormActive.Value = waitingForm;
                }

                waitingForm.ShowDialog();

                lock (waitingFormActive)
                {
                    waitingFormActive.Value = null;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void MountVirtualFolderThreadRun()
        {
            try
            {
                storageFolderNode.MountVirtualFolder();
            }
            catch (ThreadAbortException)
            {
                // User cancel mounting procedure
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            finally
            {
                // Runs after success, cancellation or failure alike, closing the form through
                // SafeClose if one is still registered.
                lock (waitingFormActive)
                {
                    if (waitingFormActive.Value != null)
                    {
                        waitingFormActive.Value.SafeClose();
                    }
                }
            }
        }

        /// <summary>
        /// Removes Virtual folder
        /// </summary>
        private void RemoveVirtualFolder(object sender, EventArgs e)
        {
            try
            {
				// The folder is re-read after removal so its children reflect the removed virtual
				// folder.
				storageFolderNode.RemoveVirtualFolder();
				storageFolderNode.BeginReRead();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
		#endregion VirtualFolderMount
		#endregion Internal
	}
}
