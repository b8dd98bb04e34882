/*
 * Shows a dockable grid of thumbnails for nodes that a partial detect manager reports in batches,
 * and keeps its scroll position and selection in step with the explorer manager. Incoming nodes
 * are added under mapLock to an ordered list and a URL dictionary. A UI-thread timer then grows
 * the virtual list size, and the list view pulls each visible item through RetrieveVirtualItem,
 * which reuses a fixed set of image-list slots. Clicks, selection and scrolling are passed on to
 * Common.ExplorerManager. Its NodeSelected and GridControlScrollBarChanged events come back in
 * through InvokeRequired wrappers, and toScrollFlag stops a scroll that started here from being
 * applied back to this view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using CommanderControlLib.Forms;
using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.ContextMenus;

using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.Nodes.Types;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;

using UtilsLib.Utills;
using dorlafen.Framework.File;
using UtilsLib.Generic;

using WeifenLuo.WinFormsUI.Docking;
using System.Diagnostics;

using CaseDB = dorlafen.Interfaces.CaseDB;

namespace CommanderControlLib.Controls
{
    public class ThumbnailsControl : DockContent, IDockViewer, IMultiSelectProvider
    {
        public ThumbnailsControl()
        {
            InitializeComponent();
            // The XOR flips the Document flag. DockContent's default dock areas include that flag,
            // so this takes document docking away from the panel.
            DockAreas ^= WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

            listViewThumbnails.View = System.Windows.Forms.View.LargeIcon;
            listViewThumbnails.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewThumbnails.HideSelection = false;
            listViewThumbnails.MouseClick += new System.Windows.Forms.MouseEventHandler(listViewThumbnails_MouseClick);
            listViewThumbnails.DoubleClick += new System.EventHandler(listViewThumbnails_DoubleClick);
            listViewThumbnails.SelectedIndexChanged += new EventHandler(listViewThumbnails_SelectedIndexChanged);
            listViewThumbnails.ScrollEvent += (listViewThumbnails_ScrollEvent);
            Common.ExplorerManager.GridControlScrollBarChanged += new GridViewScrollBarValueChangedDelegate(ExplorerManager_GridControlScrollBarChanged);
            Common.ExplorerManager.NodeSelected += new INodeDelegate(ExplorerManager_NodeSelected);

            // Fills every cache slot with a 1x1 placeholder first. GetListItem can then replace
            // Images[slot] by index for any slot from 0 to nMaxImagesHash - 1 without adding
            // images.
            for (int i = 0; i < nMaxImagesHash; ++i)
                imageListThumbnails.Images.Add(new Bitmap(1, 1));

            toScrollFlag = true;

            Common.Config.ColorOptionsChanged += new ColorOptionsChangedDelegate(ColorOptions_Changed);
            Common.Config.FontSizeOptionsChanged += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
            
            Common.SetCommonFontSizeAndColorOptions(this);
        }
        /// <summary>
        /// Runs on the UI thread, either directly or through Invoke from FontSizeOptions_Changed.
        /// Any exception is reported to the explorer manager instead of being thrown back to the
        /// config event.
        /// </summary>
        void Inv_FontSizeOptions_Changed() 
        {
            try
            {
                Common.SetCommonFontSizeOptions(this);
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }
        void Inv_ColorOptions_Changed() 
        {
            try
            {
                Common.SetCommonColorOptions(this);
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }



        /// <summary>
        /// Config events may fire on any thread. The synchronous Invoke finishes applying the
        /// colors before the raiser continues.
        /// </summary>
        void ColorOptions_Changed()
        {
            if (InvokeRequired)
            {
                Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
                return;
            }
            Inv_ColorOptions_Changed();
        }
        void FontSizeOptions_Changed()
        {
            if (InvokeRequired)
            {
                Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
                return;
            }
            Inv_FontSizeOptions_Changed();
        }
     
        /// <summary>
        /// Opening the menu with nothing selected is cancelled, so the menu never appears empty.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = (listViewThumbnails.SelectedIndices.Count == 0);
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }
        }

        void ExplorerManager_GridControlScrollBarChanged(INode node)
        {
            if (InvokeRequired)
            {
                Invoke(new INodeDelegate(Inv_ExplorerManager_GridControlScrollBarChanged), new object[] { node});
                return;
            }
            Inv_ExplorerManager_GridControlScrollBarChanged(node);

        }
        /// <summary>
        /// Scrolls this view so the row holding the node the grid scrolled to is at the start.
        /// Example: the image width of 100 plus 43 gives 143 per item, and a width of 600 fits 4
        /// items per row, so index 10 becomes 10 - 10 % 4 = 8.
        /// </summary>
        private void Inv_ExplorerManager_GridControlScrollBarChanged(INode node)
        {
            try
            {
                // The flag is false only while listViewThumbnails_ScrollEvent is running. A grid
                // scroll that the explorer manager raises synchronously in answer to that scroll
                // is therefore dropped here, which avoids a loop between the two views.
                if (!toScrollFlag)
                    return;

                IDetectingNode dNode = node as IDetectingNode;
                if (dNode != null)
                {
                    int index = nodesMap.IndexOf(dNode);

                    // Index 0 and nodes not in nodesMap (IndexOf returns -1) fail this check and
                    // cause no scrolling.
                    if (index > 0 && index <= listViewThumbnails.Items.Count)
                    {
                        int imageWidth = listViewThumbnails.LargeImageList.ImageSize.Width + 43;
                        int itemsPerRow = listViewThumbnails.Width / imageWidth;
                        // With a view narrower than one item, itemsPerRow is 0, so the row
                        // rounding is skipped to avoid a modulo by zero.
                        if (itemsPerRow != 0)
                            index -= index % itemsPerRow;
                        listViewThumbnails.EnsureVisible(index);
                    }
                }
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }
        void ExplorerManager_NodeSelected(INode node)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new INodeDelegate(Inv_ExplorerManager_NodeSelected), new object[] { node });
                return;
            }
            Inv_ExplorerManager_NodeSelected(node);
        }
        /// <summary>
        /// Nodes equal to selectedNode, which Inv_SelectNode sets, are skipped. This stops the
        /// explorer manager's echo of a selection made here from clearing and reselecting it.
        /// </summary>
        void Inv_ExplorerManager_NodeSelected(INode node)
        {
            try
            {
                if (node != null && node != selectedNode)
                {
                    listViewThumbnails.SelectedIndices.Clear();
                    SelectNode(node.URLName);
                }
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }
        /// <summary>
        /// Turns the new scroll offset into the first node of the top visible row and reports it to
        /// the explorer manager. Example: with 4 items per row and a pitch of 143, NewValue 300 is
        /// rounded down to 286, which is 2 rows, so index 8 is sent.
        /// </summary>
        void listViewThumbnails_ScrollEvent(object sender, ScrollEventArgs e)
        {
            try
            {
                // Lowered before notifying, so a grid-scroll event raised back at this control
                // during the call is ignored. The finally block raises it again even if the
                // notification throws.
                toScrollFlag = false;

                int imageWidth = listViewThumbnails.LargeImageList.ImageSize.Width + 43;
                int itemsPerRow = listViewThumbnails.Width / imageWidth;

                int a = e.NewValue;
                a -= a % imageWidth;

                int index = (int) (itemsPerRow * ( (double)a / (double)imageWidth));

                if (index >= 0 && index < nodesMap.Count)
                {
                    INode node = nodesMap[index];
                    if (node != null)
                        Common.ExplorerManager.OnThumbnailScrolBarValueChanged(node);
                }
                
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }
            finally
            {
                toScrollFlag = true;
            }

        }

        /// <summary>
        /// Only a single selection is forwarded. Multi-selections stay local and are read through
        /// SelectedNodes.
        /// </summary>
        void listViewThumbnails_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A change to the node already recorded in selectedNode is not forwarded, so a
                // selection applied from outside is not reported back.
                if (listViewThumbnails.SelectedIndices.Count == 1)
                {
                    INode node = nodesMap[listViewThumbnails.SelectedIndices[0]];
                    if (selectedNode != node)
                       Common.ExplorerManager.OnThumbnailClicked(node);
                }
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }
        }

        /// <summary>
        /// Right click opens the context menu for the current selection. Left click on a single
        /// item takes focus and always reports the click, even for a node that SelectedIndexChanged
        /// has already reported.
        /// </summary>
        void listViewThumbnails_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right && listViewThumbnails.SelectedIndices.Count > 0)
                {
                    ShowContextMenu(e);
                }
                else
                    if (e.Button == MouseButtons.Left && listViewThumbnails.SelectedIndices.Count == 1)
                    {
                        INode node = nodesMap[listViewThumbnails.SelectedIndices[0]];
                        if (!this.Focused) this.Focus();
                        Common.ExplorerManager.OnThumbnailClicked(node);
                    }
             }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }

        }

        void listViewThumbnails_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // A double click made with the right button is ignored, so only left or untyped
                // double clicks open the node.
                MouseEventArgs mouse = e as MouseEventArgs;
                if (mouse != null && mouse.Button == MouseButtons.Right) return;

                if (listViewThumbnails.SelectedIndices.Count == 1)
                {
                    INode node = nodesMap[listViewThumbnails.SelectedIndices[0]];
                    Common.ExplorerManager.OnThumbnailDoubleClicked(node);
                }
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }

        }

        /// <summary>
        /// Acts as a one-shot debounce. The batch handlers start the timer, and the first tick
        /// after ThumbnailsRefreshInterval applies all nodes added so far with one VirtualListSize
        /// update, then stops.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateListSize();
                timer.Stop();
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }
        }

        /// <summary>
        /// Each node needs a thumbnail and a URL not already in nodesMap2, so repeat reports of a
        /// URL are dropped. Both collections change together under mapLock, which keeps their
        /// contents matched for the readers that also take the lock.
        /// </summary>
        void partialDetectManager_DetectResultPart(int pageNumber, List<IDetectingNode> results)
        {
            try
            {
                foreach (IDetectingNode node in results)
                {
                    lock (mapLock)
                    {
                        if (node != null && node.Thumbnail != null && !nodesMap2.ContainsKey(node.URL))
                        {
                            nodesMap.Add(node);
                            nodesMap2.Add(node.URL, node);
                        }
                    }
                }
                
                // Once the window exists, the resize is sent to the UI thread through the timer.
                // Before that, the virtual size is set directly.
                if (IsHandleCreated)
                {
                    BeginInvoke(new ThreadStart(timer.Start));
                }
                else UpdateListSize();
            }
            catch (ThreadAbortException) { }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }

        #region public properties

        public INode RootNode
        {
            get { return rootNode; }
            set { rootNode = value; }
        }

        /// <summary>
        /// Reads the count without taking mapLock.
        /// </summary>
        public bool HasThumbnails
        {
            get { return nodesMap.Count > 0; }
        }

        /// <summary>
        /// Maps each selected virtual index to its node, in SelectedIndices order, skipping nulls.
        /// If an exception is reported, it returns null instead of a collection.
        /// </summary>
        public INodeCollection SelectedNodes
        {
            get
            {
                try
                {
                    INodeCollection nodes = new INodeCollection();
                    foreach (int i in listViewThumbnails.SelectedIndices)
                    {
                        INode node = nodesMap[i];
                        if (node != null) nodes.Add(node);
                    }
                    return nodes;
                }
                catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
                return null;
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The first selected node decides the menu. A single selection gets that node's own
        /// context menu. A multi-selection gets the parent's menu with this control as the
        /// multi-select provider, and only its MultiSelectItems go into a new strip.
        /// </summary>
        protected void ShowContextMenu(MouseEventArgs e)
        {
            ContextMenuStrip contextMenuStrip = null;

            IContextMenu menu;
            INode node = nodesMap[listViewThumbnails.SelectedIndices[0]];
            if (node == null)
                return;

            if (listViewThumbnails.SelectedIndices.Count == 1)
            {           
                menu = MainFactory.CreateContextMenu(node);
                if (menu != null)
                {
                    contextMenuStrip = menu.ContextMenu;
                }
            }
            else
            {
                
                menu = MainFactory.CreateContextMenu(node.Parent);
                    
                if (menu != null)
                {
                    menu.MultiSelectProvider = this;
                    StorageContextMenu stmenu = menu as StorageContextMenu;
                    if (stmenu != null)
                        stmenu.CheckMenus();

                    contextMenuStrip = new ContextMenuStrip();

                    ToolStripItem[] tsItems = menu.MultiSelectItems;
                    if (tsItems != null) contextMenuStrip.Items.AddRange(tsItems);
                }
              
            }
            
            DefaultContextMenu dmenu = menu as DefaultContextMenu;
            if(dmenu != null)
                dmenu.Owner = this;
               
            // When no menu could be built, an empty strip is still shown at the click point.
            if (contextMenuStrip == null)
                contextMenuStrip = new ContextMenuStrip();

            contextMenuStrip.Show(listViewThumbnails.PointToScreen(e.Location));
        }

        #endregion


        #region public methods

        
        /// <summary>
        /// Uses the same filters as the batch handler: non-null, has a thumbnail, URL not yet
        /// stored. The list refresh is scheduled only when a node was actually added.
        /// </summary>
        public void AddThumbnail(IDetectingNode detectingNode)
        {
            try
            {
                bool added = false;
                lock (mapLock)
                {
                    if (detectingNode != null && detectingNode.Thumbnail != null && !nodesMap2.ContainsKey(detectingNode.URL))
                    {
                        nodesMap.Add(detectingNode);
                        nodesMap2.Add(detectingNode.URL, detectingNode);

                        added = true;
                    }
                }

                if (added)
                {
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new ThreadStart(timer.Start));
                    }
                    else UpdateListSize();
                }
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }

        }

        /// <summary>
        /// Clearing goes through SetDetectManager(null), which empties every collection and
        /// detaches the current manager. It then waits for pending finalizers and forces a garbage
        /// collection.
        /// </summary>
        public void ClearThumbnails()
        {
            SetDetectManager(null);

            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        /// <summary>
        /// Drops the pending selection and the slot cache, and sets the virtual size to 0 before
        /// the node lists are emptied. This way the list view never asks RetrieveVirtualItem for an
        /// index past the end of nodesMap.
        /// </summary>
        void Inv_Clear()
        {
            try
            {
                urlNameToSelect.Value = null;
                thumbnailsMap.Clear();
                listViewThumbnails.VirtualListSize = 0; // This is neccessary - because of Virtual mode

                lock (mapLock)
                {
                    nodesMap.Clear();
                    nodesMap2.Clear();
                }
               
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }

        /// <summary>
        /// Stores the name as a pending selection, which stays pending until Inv_SelectNode finds
        /// the node. If the window handle does not exist yet, nothing runs now, and the value waits
        /// for a later call.
        /// </summary>
        public void SelectNode(string URLName)
        {
            urlNameToSelect.Value = URLName;
            if (IsHandleCreated)
                BeginInvoke(new ThreadStart(Inv_SelectNode));
        }
        void Inv_SelectNode()
        {
            try
            {
                // In virtual mode Items.Count is the VirtualListSize. A node already in nodesMap
                // but not yet counted, because the timer has not fired, is not selected, and the
                // name stays pending.
                if (urlNameToSelect.Value != null && listViewThumbnails.Items.Count > 0)
                {
                    IDetectingNode dNode = null;
                    int index = 0;
                    lock (mapLock)
                    {
                        // The pending name is looked up among the nodesMap2 keys. On a miss dNode
                        // stays null and nothing is selected.
                        if (nodesMap2.TryGetValue(urlNameToSelect.Value, out dNode))
                        {
                            index = nodesMap.IndexOf(dNode);
                        }
                    }
                    if (dNode != null && index < listViewThumbnails.Items.Count)
                    {
                        // Recording selectedNode first lets the SelectedIndexChanged raised by the
                        // next line see it as already known and skip reporting it.
                        selectedNode = dNode;
                        listViewThumbnails.Items[index].Selected = true;
                        listViewThumbnails.Items[index].EnsureVisible();
                        urlNameToSelect.Value = null;
                    }
                }
            }
            catch (Exception e) { Common.ExplorerManager.OnProcessException(e); }
        }


        /// <summary>
        /// Changes the size only when it differs, so repeated timer ticks do not reset the list
        /// view.
        /// </summary>
        void UpdateListSize()
        {
            if (listViewThumbnails.VirtualListSize != nodesMap.Count)
            {
                listViewThumbnails.VirtualListSize = nodesMap.Count;
            }
        }

        #endregion
      
        /// <summary>
        /// Removes this control from the long-lived Common.ExplorerManager, Common.Config and
        /// detect manager events so they stop calling into a closed form. The new delegate
        /// instances remove the earlier ones because delegates compare equal by target and method.
        /// </summary>
        void OnCloseForm(object sender, FormClosingEventArgs e)
        {
            try
            {
                listViewThumbnails.RetrieveVirtualItem -= new RetrieveVirtualItemEventHandler(RetrieveVirtualItem);
                listViewThumbnails.DoubleClick -= new EventHandler(listViewThumbnails_DoubleClick);
                Common.ExplorerManager.NodeSelected -= new INodeDelegate(ExplorerManager_NodeSelected);
                Common.ExplorerManager.GridControlScrollBarChanged -= new GridViewScrollBarValueChangedDelegate(ExplorerManager_GridControlScrollBarChanged);

                Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
                Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

                if (partialDetectManager != null)
                    partialDetectManager.DetectResultPart -= new DetectResultPartDelegate(partialDetectManager_DetectResultPart);
            }
            catch (Exception g) { Common.ExplorerManager.OnProcessException(g); }           
        }

        /// <summary>
        /// Building thumbnail url from current url
        /// </summary>
        string BuildThumbnailUrl(INode node)
        {
            string url = node.URL;
            string urlName = node.URLName;

            // Cuts the name and one separator character off the end of the URL and adds the query.
            // Example: URL "a/b/img.jpg" with URLName "img.jpg" gives
            // "a/b?item=img.jpg&thumbnail=img.jpg&image=1". This assumes the URL ends with a
            // separator followed by URLName.
            string thumbnailUrl = String.Format("{0}?item={1}&thumbnail={2}&image=1", url.Substring(0, url.Length - urlName.Length - 1),
                urlName, urlName);

            return thumbnailUrl;

        }


        #region bookmarking
        /// <summary>
        /// Bookmark selected nodes
        /// </summary>
        private void BookmarkSelectedNodes(object sender, EventArgs e)
        {
            // The first selected node names the bookmark. For a multi-selection its parent
            // supplies the name, data and source path.
            try
            {
                INode node = nodesMap[listViewThumbnails.SelectedIndices[0]];
                INodeCollection nodes = new INodeCollection();
                foreach (int i in listViewThumbnails.SelectedIndices)
                    nodes.Add(nodesMap[i]);

                bool multipleSelect = listViewThumbnails.SelectedIndices.Count > 1 ? true : false;

                AddBookmarkForm form = new AddBookmarkForm();
                form.BookmarkName = String.Format("{0}/Thumbnails", multipleSelect ? node.Parent.Name : node.Name);
                StringBuilder sb = new StringBuilder();
                foreach (INode nd in nodes)
                {

                    // The form's URL field gets every selected thumbnail URL, one per line. For a
                    // multi-selection that field is read-only and only shows the list.
                    sb.AppendLine(BuildThumbnailUrl(nd));


                }
                StringBuilder en = new StringBuilder();
                en.Append(Common.ResourceManager.GetHeader("Bookmark.SourceThumbnail"));
                en.Append(": ");
                en.Append(multipleSelect ? node.Parent.NamePath : node.NamePath);

                form.Source = en.ToString();
                form.URL = sb.ToString();
                form.Data = multipleSelect ? node.Parent.Name : node.Name;
                form.NameInputDisabled = false;
                if (multipleSelect)
                {
                    form.UrlInputDisabled = true;
                }
                else
                {
                    form.UrlInputDisabled = false;
                }

                if (form.ShowDialog() == DialogResult.OK)
                {
                    // The cast throws if the form returns a node that is not a BookmarkFolderNode,
                    // and the catch reports it.
                    BookmarkFolderNode bookmarkedFolder = (BookmarkFolderNode)form.SelectedNode;
                    if (multipleSelect)
                    {
                        // A multi-selection makes one bookmark per node, using the node's own name
                        // and thumbnail URL with the shared description, data, source and
                        // properties from the form.
                        foreach (INode nd in nodes)
                        {
                            CaseDB.Bookmark.BookmarkDataType simpleType = CaseDB.Bookmark.BookmarkDataType.SimpleText;
                            // File-backed nodes are stored as image bookmarks, and all other nodes
                            // as simple text.
                            if (nd is StorageFileNode)
                                simpleType = CaseDB.Bookmark.BookmarkDataType.Image;
                            bookmarkedFolder.AddBookmark(nd.Name, BuildThumbnailUrl(nd), form.Description, form.Data, form.Source,
                                simpleType, form.GetPropList());
                        }
                    }
                    else 
                    {
                        CaseDB.Bookmark.BookmarkDataType simpleType = CaseDB.Bookmark.BookmarkDataType.SimpleText;
                        if (node is StorageFileNode)
                            simpleType = CaseDB.Bookmark.BookmarkDataType.Image;
                        bookmarkedFolder.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data, form.Source,
                            simpleType, form.GetPropList());
                    }
                }
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }

        }
        #endregion
      
        
        #region acquiring
        /// <summary>
        /// Acquire selected nodes.
        /// </summary>
        private void AcquireSelectedNodes(object sender, EventArgs e)
        {
            // Index result nodes are marked as not clearable while the folder dialog is open. If
            // the dialog is cancelled the flag is set back to true, but when tasks are queued it
            // is left false here.
            try
            {
                INodeCollection nodes = new INodeCollection();
                foreach (int i in listViewThumbnails.SelectedIndices)
                {
                    INode node = nodesMap[i];
                    nodes.Add(node);
                    IndexResultNode indexNode = node as IndexResultNode;
                    if (indexNode != null)
                        indexNode.CanClearIndexResult = false;
                }
                using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dlg.RootFolder = Environment.SpecialFolder.MyComputer;
                    dlg.SelectedPath = Common.Config.AcquiringFolder;
                    dlg.Description = Common.ResourceManager.GetMessage("SelectFolderForExport");
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        foreach (INode node in nodes)
                        {
                            IndexResultNode indexNode = node as IndexResultNode;
                            if (indexNode != null)
                                indexNode.CanClearIndexResult = true;
                        }
                        
                        return;
                    }
                    // The chosen folder is saved as the default for the next acquire.
                    Common.Config.AcquiringFolder = dlg.SelectedPath;

                    foreach (INode node in nodes)
                    {
                        if (node is IndexResultNode)
                        {
                            // Each index result node gets its own acquiring task, so they are
                            // queued one by one.
                            Common.Model.TaskPool.Add(new ITask[] { new IndexResultsAcquiringTask(dlg.SelectedPath, new INodeCollection(node)) });
                        }
                        else
                        {
                            // Other nodes are written under a Windows-safe version of their name.
                            // Chat thumbnail nodes also get their extension appended, and the node
                            // is passed to StreamAcquiringTask as a StorageFileNode.
                            string filename = NameChecker.FixWinName(node.Name);
                            IChatThumbnailNode cnode = node as IChatThumbnailNode;
                            if (cnode != null)
                                filename += cnode.Extention;

                            string destPath = NameChecker.PathCombine(dlg.SelectedPath, filename);
                            StorageFileNode fnode = node as StorageFileNode;
                            Common.Model.TaskPool.Add(new ITask[] { new StreamAcquiringTask(fnode, fnode.StreamNameForAcquire, destPath) });
                        }
                    }

                }
            }
            catch (Exception exc) { Common.ExplorerManager.OnProcessException(exc); }

        }
        #endregion

        #region List View
        /// <summary>
        /// Called by the list view in virtual mode for each item it draws. Exceptions are only
        /// written to Trace, and e.Item stays unset.
        /// </summary>
        private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            try
            {
                e.Item = GetListItem(e.ItemIndex);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc);
            }
        }



        /// <summary>
        /// Reuses nMaxImagesHash image-list slots for any number of items. The invariant is that
        /// thumbnailsMap[slot] holds the item index whose thumbnail is in that slot. Example: index
        /// 250 uses slot 50. If thumbnailsMap[50] is not 250, the slot is refilled with node 250's
        /// image, and a later request for index 150 would replace it.
        /// </summary>
        private ListViewItem GetListItem(int Index)
        {
            int imageIndex = Index % nMaxImagesHash;
            
            if (!thumbnailsMap.ContainsKey(imageIndex) || thumbnailsMap[imageIndex] != Index)
            {
                Image image = nodesMap[Index].Thumbnail;

                // A node without a thumbnail gets a 1x1 placeholder, so the slot is never left
                // holding an earlier node's image.
                if (image == null) image = new Bitmap(1, 1);

                imageListThumbnails.Images[imageIndex] = image;
                thumbnailsMap[imageIndex] = Index;
            }
            
            ListViewItem lvi = new ListViewItem(nodesMap[Index].ToString(), imageIndex);
            return lvi;
        }
        #endregion

        #region IDockViewer members
        /// <summary>
        /// Number of image-list slots, filled by the constructor and shared by item indexes through
        /// modulo.
        /// </summary>
        const int nMaxImagesHash = 100;

        IPartialDetectManager partialDetectManager;

        /// <summary>
        /// Empties the view synchronously on the UI thread before switching managers, so the old
        /// results are gone before the new manager's batches can arrive. The handler is then moved
        /// from the old manager to the new one, and a null manager just leaves the view empty.
        /// </summary>
        public void SetDetectManager(IPartialDetectManager partialDetectManager)
        {
            if (IsHandleCreated)
            {
                Invoke(new ThreadStart(Inv_Clear));
            }
            else Inv_Clear();

            if (this.partialDetectManager != null)
            {
                this.partialDetectManager.DetectResultPart -= new DetectResultPartDelegate(partialDetectManager_DetectResultPart);
            }
            
            this.partialDetectManager = partialDetectManager;
            listViewThumbnails.VirtualListSize = 0; // This is neccessary - because of Virtual mode
            
            if (this.partialDetectManager != null)
            {
                this.partialDetectManager.DetectResultPart += new DetectResultPartDelegate(partialDetectManager_DetectResultPart);
            }
        }

        #endregion IDockViewer members

        INode rootNode;
        /// <summary>
        /// Last node selected through Inv_SelectNode. Compared against incoming selections to avoid
        /// echoes, and not updated by user clicks.
        /// </summary>
        INode selectedNode;

        /// <summary>
        /// Maps each image-list slot to the item index currently drawn in it, and is reset by
        /// Inv_Clear.
        /// </summary>
        private Dictionary<int, int> thumbnailsMap = new Dictionary<int, int>();
        /// <summary>
        /// Nodes in display order. Each position is the virtual item index the list view uses.
        /// </summary>
        List<IDetectingNode> nodesMap = new List<IDetectingNode>();

        /// <summary>
        /// Guards nodesMap and nodesMap2 together whenever the detection thread adds nodes or the
        /// UI clears or searches them.
        /// </summary>
        object mapLock = new object();
        /// <summary>
        /// Maps URL to node. Used to drop repeat URLs and to find a node's position for selection.
        /// </summary>
        Dictionary<string, IDetectingNode> nodesMap2 = new Dictionary<string, IDetectingNode>();

        ListViewEx listViewThumbnails = new ListViewEx();

        /// <summary>
        /// Name waiting to be selected, or null when nothing is pending.
        /// </summary>
        ObjectRef<string> urlNameToSelect = new ObjectRef<string>(null);

        /// <summary>
        /// Set from Common.Config.ThumbnailsMaxCountToAdd in InitializeComponent.
        /// </summary>
        int thumbnailsMaxCountToAdd = 10;

        /// <summary>
        /// False only while this control is reporting its own scroll. Read by
        /// Inv_ExplorerManager_GridControlScrollBarChanged.
        /// </summary>
        private bool toScrollFlag = true;

        /// <summary>
        /// The components container owns the image list and the timer, so disposing it frees both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a 100x100 32-bit image list, a refresh timer timed from config, a
        /// hidden bottom tool strip of navigation buttons, and a panel holding the list view in
        /// virtual, multi-select mode. The constructor then sets the view style, docking and event
        /// handlers on the list view.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailsControl));
            this.imageListThumbnails = new System.Windows.Forms.ImageList(this.components);
            this.toolStripBottom = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonFirst = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPrev = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLast = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.panelListView = new System.Windows.Forms.Panel();
            this.toolStripBottom.SuspendLayout();
            this.SuspendLayout();
            //
            // imageListThumbnails
            //
            this.imageListThumbnails.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListThumbnails.ImageSize = new System.Drawing.Size(100, 100);
            this.imageListThumbnails.TransparentColor = System.Drawing.Color.Transparent;
            //
            // timer
            //
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.timer.Interval = Common.Config.ThumbnailsRefreshInterval;
            this.timer.Tick += new EventHandler(timer_Tick);
            //
            // toolStripBottom
            //
            this.toolStripBottom.BackColor = System.Drawing.SystemColors.Window;
            this.toolStripBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFirst,
            this.toolStripButtonPrev,
            this.toolStripButtonNext,
            this.toolStripButtonLast,
            this.toolStripLabel});
            this.toolStripBottom.Location = new System.Drawing.Point(0, 357);
            this.toolStripBottom.Name = "toolStripBottom";
            this.toolStripBottom.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripBottom.Size = new System.Drawing.Size(445, 25);
            this.toolStripBottom.TabIndex = 1;
            this.toolStripBottom.Text = "toolStrip1";
            this.toolStripBottom.Visible = false;
            //
            // toolStripButtonFirst
            //
            this.toolStripButtonFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFirst.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFirst.Image")));
            this.toolStripButtonFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFirst.Name = "toolStripButtonFirst";
            this.toolStripButtonFirst.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonFirst.Text = "toolStripButtonFirst";
            //
            // toolStripButtonPrev
            //
            this.toolStripButtonPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPrev.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPrev.Image")));
            this.toolStripButtonPrev.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPrev.Name = "toolStripButtonPrev";
            this.toolStripButtonPrev.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPrev.Text = "toolStripButtonPrev";
            //
            // toolStripButtonNext
            //
            this.toolStripButtonNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNext.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNext.Image")));
            this.toolStripButtonNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNext.Name = "toolStripButtonNext";
            this.toolStripButtonNext.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNext.Text = "toolStripButtonNext";
            //
            // toolStripButtonLast
            //
            this.toolStripButtonLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLast.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLast.Image")));
            this.toolStripButtonLast.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLast.Name = "toolStripButtonLast";
            this.toolStripButtonLast.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLast.Text = "toolStripButtonLast";
            //
            // toolStripLabel
            //
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(0, 22);
            //
            // panelListView
            //
            this.panelListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelListView.Location = new System.Drawing.Point(0, 0);
            this.panelListView.Name = "panelListView";
            this.panelListView.Size = new System.Drawing.Size(445, 382);
            this.panelListView.TabIndex = 2;
            //
            // ThumbnailsControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(445, 382);
            this.CloseButton = false;
            this.Controls.Add(this.panelListView);
            this.Controls.Add(this.toolStripBottom);
            this.Name = "ThumbnailsControl";
            this.FormClosing += new FormClosingEventHandler(OnCloseForm);
            this.toolStripBottom.ResumeLayout(false);
            this.toolStripBottom.PerformLayout();
            //
            // listViewThumbnails
            //
            this.listViewThumbnails.LargeImageList = this.imageListThumbnails;
            this.listViewThumbnails.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(RetrieveVirtualItem);
            this.listViewThumbnails.MultiSelect = true;
            this.listViewThumbnails.VirtualMode = true;
            this.TabText = Common.ResourceManager.GetHeader("Thumbnails.Title");
            this.Icon = Common.ImageKeeper.GetIcon("thumbnails");
            this.toolStripBottom.ImageList = Common.ImageKeeper.SmallIconsList;

            thumbnailsMaxCountToAdd = Common.Config.ThumbnailsMaxCountToAdd;
            this.panelListView.SuspendLayout();
            this.panelListView.Controls.Add(this.listViewThumbnails);
            this.panelListView.ResumeLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ImageList imageListThumbnails;
        /// <summary>
        /// One-shot refresh timer started by the node-adding methods and stopped in timer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolStrip toolStripBottom;
        private System.Windows.Forms.Panel panelListView;
        private System.Windows.Forms.ToolStripButton toolStripButtonFirst;
        private System.Windows.Forms.ToolStripButton toolStripButtonPrev;
        private System.Windows.Forms.ToolStripButton toolStripButtonNext;
        private System.Windows.Forms.ToolStripButton toolStripButtonLast;
        private System.Windows.Forms.ToolStripLabel toolStripLabel;
        private IContainer components;

    }
}
