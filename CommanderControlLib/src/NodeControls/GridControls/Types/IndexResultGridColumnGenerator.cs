/*
 * Builds the grid columns for index search results and, when a result row is selected, opens the
 * storage its URL points to on a worker thread. NavigateIndexResult records the row, cancels any
 * open still running, and splits an attachment name off the URL. It then either reuses a storage
 * already cached in forClear or starts NavigatedThreadRun. The thread opens the storage under a
 * stopper and posts the new node to the view's thread; Inv_NavigationFinished caches it by the
 * node's URL and calls OnNavigationSuccess. Cached nodes and their disposables are released when
 * the view stops or closes.
 */
using System;
using System.Collections.Generic;
using Elegant.Grid;
using System.Windows.Forms;
using System.Threading;
using UtilsLib.Generic;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Types;
using LanneTra.Model;
using System.Runtime.CompilerServices;
using System.Data;
using LanneTra.NativeWrappers;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using TarpanNET.Controls;

namespace CommanderControlLib.NodeControls.GridControls.Types
{
    public class IndexResultGridColumnGenerator : BaseGridColumnsGenerator
    {
        /// <summary>
        /// Folder name that marks an attachment URL, as in ".../Attachments/&lt;item&gt;".
        /// </summary>
        private static string attachmentStr = "Attachments";

        /// <summary>
        /// Pairs an opened storage node with the objects that must be disposed along with it. An
        /// entry lives in forClear until it is replaced or until ClearResources runs.
        /// </summary>
        public class NavigatedData
        {
            public readonly StorageNode StorageNode;
            public readonly List<IDisposable> ObjectsToDispose;
            public NavigatedData(StorageNode storageNode, List<IDisposable> objectsToDispose)
            {
                this.StorageNode = storageNode;
                this.ObjectsToDispose = objectsToDispose;
            }
        }
        
        private Thread navigatedThread;
        /// <summary>
        /// Stopper of the open now in progress, or null when none is running; it is read and
        /// written only under syncStopper, so StopNavigation can interrupt a blocking open.
        /// </summary>
        private StopperWrapper stopper;
        /// <summary>
        /// Abort flag of the newest navigation. Each navigation gets a fresh instance, so
        /// StopNavigation marks only the one passed to the running thread.
        /// </summary>
        private ObjectRef<bool> currentAbortHandler = new ObjectRef<bool>(false);
        private object syncStopper = new object();
        /// <summary>
        /// Node and attachment name most recently delivered; OnNavigationSuccess reads attItem to
        /// choose between the attachment page and plain mail content.
        /// </summary>
        private StorageNode navigatedNode;
        private string attItem;

        internal readonly Column columnLink;
        internal readonly Column columnSize = new Column();
        internal readonly Column columnMd5 = new Column();
        internal readonly Column columnSHA1 = new Column();
        internal readonly Column columnCreationTime = new Column();
        internal readonly Column columnLastAccessTime = new Column();
        internal readonly Column columnLastModificationTime = new Column();
        internal readonly DataColumn dataColumnLink;
        internal readonly DataColumn dataColumnSize;
        internal readonly DataColumn dataColumnMd5;
        internal readonly DataColumn dataColumnSHA1;
        internal readonly DataColumn dataColumnCreationTime;
        internal readonly DataColumn dataColumnLastAccessTime;
        internal readonly DataColumn dataColumnLastModificationTime;

        /// <summary>
        /// Opened storages keyed by URL. It is guarded by locking the dictionary itself and owns
        /// its nodes until they are cleared.
        /// </summary>
        private Dictionary<string, NavigatedData> forClear = new Dictionary<string, NavigatedData>();
        
        /// <summary>
        /// Row whose navigation is current. It is wrapped so it can be locked and shared with
        /// UI-thread callbacks and with subclasses.
        /// </summary>
        protected ObjectRef<IndexResultGridItem> navigatingGridItem = new ObjectRef<IndexResultGridItem>(null);

        public IndexResultGridColumnGenerator(INode node)
            :
            base(node)
        {
            // IndexResult
            columnLink = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("external_link"));
            // Link cells draw their value through ExternalLinkContentViewer.
            TextCellStyle cs = columnLink.CellStyles[typeof(TextCellStyle)] as TextCellStyle;
            cs.CustomContentViewerType = typeof(ExternalLinkContentViewer);

            columnLink.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnLink");
            columnSize.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnSize");
            columnMd5.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnMd5");
            columnSHA1.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnSHA1");
            columnCreationTime.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnCreationTime");
            columnLastAccessTime.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnLastAccessTime");
            columnLastModificationTime.HeaderText = Common.ResourceManager.GetHeader("IndexResult.columnLastModificationTime");

            columnType.HeaderText = Common.ResourceManager.GetHeader("BaseListNode.Columns.Type");

            // The three time columns are not put in this list, although they get widths and data
            // columns below.
            this.columns.AddRange(new Column[] { this.columnType, this.columnLink, this.columnSize, this.columnMd5, this.columnSHA1 });

            this.columnLink.Visible = false;

            RestoreColumnsSizes();

            // The data columns below are named after each grid column's DataPropertyName, so those
            // names must be set first.
            SetColumnsDataProperties();

            this.dataColumnType = table.Columns.Add(this.columnType.DataPropertyName, typeof(DataValue));
            this.dataColumnLink = table.Columns.Add(this.columnLink.DataPropertyName, typeof(DataValue));
            this.dataColumnSize = table.Columns.Add(this.columnSize.DataPropertyName, typeof(DataValue));
            this.dataColumnMd5 = table.Columns.Add(this.columnMd5.DataPropertyName, typeof(DataValue));
            this.dataColumnSHA1 = table.Columns.Add(this.columnSHA1.DataPropertyName, typeof(DataValue));
            this.dataColumnCreationTime = table.Columns.Add(this.columnCreationTime.DataPropertyName, typeof(DataValue));
            this.dataColumnLastAccessTime = table.Columns.Add(this.columnLastAccessTime.DataPropertyName, typeof(DataValue));
            this.dataColumnLastModificationTime = table.Columns.Add(this.columnLastModificationTime.DataPropertyName, typeof(DataValue));

            // The check and storage-folder columns are removed from both the grid list and the
            // table, which keeps the two matched.
            this.columns.Remove(this.columnCheck);
            table.Columns.Remove(this.dataColumnCheck);

            this.columns.Remove(this.columnStorageFolder);
            table.Columns.Remove(this.dataColumnStorageFolder);
        }

        public override BaseGridItem CreateGridItem(INode node)
        {
            return new IndexResultGridItem(node, this);
        }

        /// <summary>
        /// Fixed default widths. The constructor also calls this before the data columns exist.
        /// </summary>
        public override void RestoreColumnsSizes()
        {
            this.columnLink.Width = 54;
            this.columnName.Width = 150;
            this.columnType.Width = 200;
            this.columnSize.Width = 100;
            this.columnMd5.Width = 200;
            this.columnSHA1.Width = 250;
            this.columnCreationTime.Width = 150;
            this.columnLastAccessTime.Width = 150;
            this.columnLastModificationTime.Width = 150;
        }

        public override void ViewClosed()
        {
            base.ViewClosed();
            StopNavigation();
            ClearResources();
        }

        public override void ViewStop()
        {
            base.ViewStop();
            StopNavigation();
            ClearResources();
        }

        /// <summary>
        /// Stops a live worker, then disposes every cached node with its objects and empties the
        /// cache, all under the cache lock.
        /// </summary>
        private void ClearResources()
        {
            if (navigatedThread != null && navigatedThread.IsAlive)
            {
                StopNavigation();
            }
            lock (forClear)
            {
                foreach (NavigatedData navigatedData in forClear.Values)
                {
                    ClearNavigatedResults(navigatedData.StorageNode, navigatedData.ObjectsToDispose);
                }
                forClear.Clear();
            }
        }

        /// <summary>
        /// Called when a result row is selected. A URL with no '/' throws ArgumentException.
        /// </summary>
        public void NavigateIndexResult(IndexResultGridItem item)
        {
            if (IsViewClosed)
            {
                return;
            }
            // The row is recorded before the older navigation is stopped, so later callbacks and
            // OnNavigationSuccess act on this row.
            lock (this.navigatingGridItem)
            {
                this.navigatingGridItem.Value = item;
            }
            StopNavigation();

            string url = item.IndexResultNode.URLfromDB;

            string itemURL = null;
            int index = url.LastIndexOf('/');
            if (index == -1)
            {
                throw new ArgumentException("Bad url : " + url);
            }
            // There must be room for "Attachments" plus the slash before it, ahead of the last
            // '/'. Shorter URLs are used whole.
            string SubStr = null;
            // Example: for "a/b/Attachments/x.txt", index is 15 and 15-11-1 = 3, so the check
            // passes. The 11 characters before the slash are "Attachments", so itemURL becomes
            // "x.txt" and url becomes "a/b".
            if (index - attachmentStr.Length - 1 >= 0)
            {
                SubStr = url.Substring(index - attachmentStr.Length, attachmentStr.Length);
            }
            if (SubStr == attachmentStr)
            {
                itemURL = url.Substring(index + 1);
                url = url.Substring(0, index - attachmentStr.Length - 1);
            }

            NavigatedData navigatedData;
            // On a cache hit the cached node is reused at once on this thread: no worker starts,
            // no progress is shown, and OnShowProperties is not called.
            lock (this.forClear)
            {
                navigatedData = null;
                if (this.forClear.TryGetValue(url, out navigatedData))
                {
                    navigatedNode = navigatedData.StorageNode;
                    attItem = itemURL;
                    OnNavigationSuccess(navigatedNode);
                    return;
                }
            }
            // Progress is turned off again in Inv_NavigationFinished.
            view.Value.OnEnableProgress(true);
            // A fresh flag is created after StopNavigation, so the new thread starts not aborted
            // while the old thread still holds its own flag, now set.
            currentAbortHandler = new ObjectRef<bool>(false);
            navigatedThread = new Thread(NavigatedThreadRun);
            // The worker unpacks this array in this order: url, abort flag, attachment name.
            navigatedThread.Start(new object[] { url, currentAbortHandler, itemURL });

            // Properties for the index result are shown straight away while the open runs.
            Common.ExplorerManager.OnShowProperties(item.IndexResultNode);
        }

        /// <summary>
        /// Marks the current navigation aborted and interrupts an open in progress. It does not
        /// wait for the thread to end.
        /// </summary>
        private void StopNavigation()
        {
            if (currentAbortHandler != null)
            {
                lock (currentAbortHandler)
                {
                    currentAbortHandler.Value = true;
                }
            }
            lock (syncStopper)
            {
                if (stopper != null)
                {
                    stopper.Stop();
                }
            }
        }

        private void NavigatedThreadRun(object obj)
        {
            StorageNode storageNode = null;
            List<IDisposable> objectsToDispose = null;
            StorageWrapper storageWrapper = null;
            try
            {
                object[] parameters = (object[])obj;
                string url = (string)parameters[0];
                ObjectRef<bool> currentAbortHandler = (ObjectRef<bool>)parameters[1];
                string itemURL = (string)parameters[2];

                // Each thread has its own stopper, which is published under syncStopper only while
                // OpenStorageByURL runs. It is cleared in the finally block before the using block
                // disposes it.
                using (StopperWrapper threadStopper = Model.MainModel.ConnectionManager.
                    LocalConnection.StorageProcessor.CreateStopper())
                {
                    try
                    {
                        lock (syncStopper)
                        {
                            stopper = threadStopper;
                        }
                        storageWrapper = URLNavigator.OpenStorageByURL(
                            url, out objectsToDispose, threadStopper);
                    }
                    finally
                    {
                        lock (syncStopper)
                        {
                            stopper = null;
                        }
                    }
                }
                // An abort is checked only after the open returns. storageNode is still null here,
                // so only the opened objects are released, and the finally block disposes the
                // wrapper.
                lock (currentAbortHandler)
                {
                    if (currentAbortHandler.Value)
                    {
                        ClearNavigatedResults(storageNode, objectsToDispose);
                        return;
                    }
                }
                // A null wrapper moves on as a null node, which Inv_NavigationFinished treats as a
                // missing item and marks the row deleted.
                if (storageWrapper != null)
                {
                    storageNode = Model.MainModel.StorageNodeFactory.CreateNode(
                        storageWrapper.StorageType, null, storageWrapper);
                    storageNode.InjectionInit(Model.MainModel.ConnectionManager.LocalConnection, url);
                    // The node now holds the wrapper, so the local is cleared to keep the finally
                    // block from disposing it.
                    storageWrapper = null;
                }
                // The view is locked while checking and posting, so it cannot be closed between
                // those steps. After posting, the locals are cleared so the finally block does not
                // release what the UI thread now owns.
                lock (this.view)
                {
                    if (IsViewClosed || this.view.Value == null)
                    {
                        return;
                    }
                    view.Value.BeginInvoke(new NavigationFinishedDelegate(this.Inv_NavigationFinished),
                        new object[] { storageNode, objectsToDispose, itemURL });
                    storageNode = null;
                    objectsToDispose = null;
                }
            }
            catch (InterruptedException)
            {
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
                if (storageWrapper != null)
                {
                    storageWrapper.Dispose();
                }
                // Whatever was not handed to the UI thread is released here, whether the thread
                // returned, was stopped, or failed.
                ClearNavigatedResults(storageNode, objectsToDispose);
            }
        }

        /// <summary>
        /// Disposes the node if there is one, then passes the list to
        /// URLNavigator.ClearObjectsToDispose even when the list is null.
        /// </summary>
        private void ClearNavigatedResults(INode node, List<IDisposable> objectsToDispose)
        {
            if (node != null)
            {
                node.Dispose();
                node = null;
            }
            URLNavigator.ClearObjectsToDispose(objectsToDispose);
        }

        private delegate void NavigationFinishedDelegate(
            StorageNode navigatedNode, List<IDisposable> objectsToDispose, string attItem);
        /// <summary>
        /// Runs on the view's thread through BeginInvoke and takes ownership of the node and its
        /// objects.
        /// </summary>
        private void Inv_NavigationFinished(StorageNode navigatedNode_,
            List<IDisposable> objectsToDispose_, string attItem_)
        {
            try
            {
                // If the view closed while the open ran, the result is released and not shown.
                if (IsViewClosed)
                {
                    ClearNavigatedResults(navigatedNode_, objectsToDispose_);
                    return;
                }
                this.navigatedNode = navigatedNode_;
                if (this.navigatedNode != null)
                {
                    lock (this.forClear)
                    {
                        // An older entry for the same URL is disposed and removed first. This
                        // keeps one node per key and stops Add from throwing on a duplicate key.
                        if (this.forClear.ContainsKey(navigatedNode_.URL))
                        {
                            NavigatedData navigatedData = this.forClear[navigatedNode_.URL];
                            this.forClear.Remove(navigatedNode_.URL);
                            ClearNavigatedResults(navigatedData.StorageNode, navigatedData.ObjectsToDispose);
                        }
                        forClear.Add(navigatedNode_.URL, new NavigatedData(navigatedNode_, objectsToDispose_));
                    }
                }
                this.attItem = attItem_;
                view.Value.OnEnableProgress(false);
                // A null node means the URL opened to no storage, so the current row is marked
                // deleted and repainted.
                if (this.navigatedNode == null)
                {
                    lock (this.navigatingGridItem)
                    {
                        if (this.navigatingGridItem.Value != null && this.grid != null)
                        {
                            grid.Invoke(new ThreadStart(this.Inv_SetDeletedColor));
                        }
                    }
                    return;
                }
                OnNavigationSuccess(navigatedNode);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Null or disposed nodes are ignored. A mail message opens its attachment page when an
        /// attachment name was split off, or its content otherwise; any other node gets the current
        /// row's index result and is then selected.
        /// </summary>
        protected virtual void OnNavigationSuccess(INode node)
        {
            if (node == null || node.IsDisposed)
            {
                return;
            }
            if (node is NEMX_MessageNode)
            {
                if (attItem != null)
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("page", "attach");
                    parameters.Add("att", attItem);
                    Common.ExplorerManager.OnParseMailContentParameters((NEMX_MessageNode)node, parameters);
                }
                else
                {
                    Common.ExplorerManager.OnShowMailContent(this, (NEMX_MessageNode)node);
                }
            }
            else
            {
                lock (this.navigatingGridItem)
                {
                    StorageNode storageNode = node as StorageNode;
                    if (this.navigatingGridItem.Value != null && storageNode != null)
                    {
                        // The index result of the selected row is copied into the storage node
                        // before it is selected.
                        storageNode.DoSetIndexResult(this.navigatingGridItem.Value.IndexResultNode.IndexResult);
                    }
                }
                Common.ExplorerManager.OnNodeSelected(node);
            }
        }

        /// <summary>
        /// Marks the current row deleted and repaints the grid, so OnModifyCellStyle recolors its
        /// cells.
        /// </summary>
        private void Inv_SetDeletedColor()
        {
            try
            {
                this.navigatingGridItem.Value.SetDeletedColor();
                this.grid.Update();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
