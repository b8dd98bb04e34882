/*
 * Shows the children of one active node as a sortable list view and passes list activity on to the
 * list items and to subscribers. HookToNode subscribes to the node's Update and Disposed events.
 * LoadContent either fills the list at once or starts a read, and the node's later Update event
 * marshals FillNodes onto the UI thread. FillNodes rebuilds columns and items through MainFactory,
 * records each node's item in itemsMap, then starts the node's detect manager if it has one.
 * ChangeActiveNode and Dispose undo the hook, and thumbnail double-clicks select the matching item
 * through itemsMap.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using dorlafen.Interfaces;
using static CommanderControlLib.Common;
using DORLAFENControlLib.Controls;
using DORLAFENControlLib.Controls.ListViewSorted;

using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.ListControls;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Views
{
    public class ExplorerView : BaseView
    {
        #region Events
        /// <summary>
        /// Raised by HookToNode with the node just hooked. During construction no handler can be
        /// attached yet, so subscribers only see later ChangeActiveNode switches.
        /// </summary>
        public event INodeDelegate ActiveNodeChanged;
        /// <summary>
        /// Raised only when exactly one item is selected, after the item's own OnSelected handler
        /// has run.
        /// </summary>
        public event INodeDelegate NodeSelected;
        /// <summary>
        /// Raised after the item's own OnDoubleClick handler, and only for a single selected item.
        /// </summary>
        public event INodeDelegate NodeDoubleClicked;
        #endregion
        #region Interface Methods
        /// <summary>
        /// Thumbnails are on by default, so this view subscribes to thumbnail double-clicks.
        /// </summary>
        public ExplorerView(INode node):this(node,true)
        {
        }
        #endregion
        #region Variables
        private ListViewSortedEx listView = new ListViewSortedEx();
        /// <summary>
        /// Serialises hooking, unhooking and refilling. UnhookFromNode takes it twice, which works
        /// because a C# lock can be re-entered by the thread that holds it.
        /// </summary>
        private Object sync = new Object();
        /// <summary>
        /// Maps each shown node to its list item, so a node from a thumbnail double-click is found
        /// without scanning the list. Cleared and rebuilt by every FillNodes.
        /// </summary>
        private Dictionary<INode, BaseListNode> itemsMap = new Dictionary<INode, BaseListNode>();
        private INode activeNode;
        /// <summary>
        /// Set only when the active node provides one. It is started after each fill and stopped by
        /// UnhookFromNode or StopReadingNode.
        /// </summary>
        private IDetectManager detectManager;
        /// <summary>
        /// The collection last shown: the active node's children, or the filtered result when
        /// NodeFilter is set.
        /// </summary>
        private INodeCollection itemsNodes;
        #endregion
        #region IView Implementation
        /// <summary>
        /// When false the view neither subscribes to thumbnail double-clicks nor hides thumbnails
        /// on Dispose.
        /// </summary>
        private bool _thumbnailsEnabled = true;
        public ExplorerView(INode node, bool thumbnailsEnabled)
        {
            this._thumbnailsEnabled = thumbnailsEnabled;
            InitializeComponent();

            listView.AllowColumnReorder = true;
            listView.CanHideFirstColumn = false;
            listView.Dock = System.Windows.Forms.DockStyle.Fill;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.Location = new System.Drawing.Point(0, 0);
            listView.Name = "listView";
            listView.Size = new System.Drawing.Size(200, 200);
            listView.TabIndex = 0;
            listView.UseCompatibleStateImageBehavior = false;
            listView.View = System.Windows.Forms.View.Details;

            listView.DoubleClick += new System.EventHandler(listView_DoubleClick);
            listView.SelectedIndexChanged += new System.EventHandler(listView_SelectedIndexChanged);
            listView.MouseUp += new System.Windows.Forms.MouseEventHandler(listView_MouseUp);
            listView.KeyUp += new System.Windows.Forms.KeyEventHandler(listView_KeyUp);
            
            // Headers start hidden; FillNodes and the ListView setter make them clickable only in
            // Details view.
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.SmallImageList = Common.ImageKeeper.SmallIconsList;
            this.listView.LargeImageList = Common.ImageKeeper.LargeIconsList;

            this.SuspendLayout();
            this.Controls.Add(this.listView);
            this.ResumeLayout(false);

            // Hooking happens once the list exists; content is loaded only by a later LoadContent
            // call, not here.
            this.HookToNode(node);           

            if (_thumbnailsEnabled)
            {
                ExplorerManager.ThumbnailDoubleClicked += new INodeDelegate(ExplorerManager_ThumbnailDoubleClicked);
            }
        }

        public override NodeCategory Category
        {
            // These properties read activeNode, which HookToNode sets, so they describe whichever
            // node is hooked at the moment.
            get { return activeNode.Category; }
        }
        public override string Title
        {
            get { return activeNode.Name; }
        }
        public override string ImageName
        {
            get { return activeNode.IconName; }
        }
        public override string URL
        {
            get{ return activeNode.URL; }
        }
        public override INode ActiveNode
        {
            get{return activeNode; }
        }
        public override INode SelectedNode
        {
            get
            {
                if (this.listView.SelectedIndices.Count > 0)
                {
                    // With several items selected, only the first selected item's node is
                    // returned.
                    return ((BaseListNode)this.listView.SelectedItems[0]).INode;
                }
                else
                {
                    return null;
                }
            }
            set
            {
            }
        }
        public override string URLToSelectedNode
        {
            get 
            {
                if (activeNode != null && this.listView.SelectedIndices.Count > 0)
                {
                    // Pairs with ProcessParameters. For an active URL "view" and an item URLName
                    // "a" this gives "view?item=a", and the "item" value is later matched back
                    // against URLName.
                    return String.Format( "{0}?item={1}", activeNode.URL, ((BaseListNode)this.listView.SelectedItems[0]).INode.URLName );
                }
                else
                {
                    return null;
                }
            }
        }

        public System.Windows.Forms.View ListView
        {
            get { return this.listView.View; }
            set
            {
                if (this.listView.View != value)
                {
                    // Large icons apply to every view other than Details and List, for example
                    // LargeIcon or Tile. Item images are switched before the view itself changes.
                    Boolean useLargeIcons = value != System.Windows.Forms.View.Details && value != System.Windows.Forms.View.List;

                    foreach (BaseListNode item in listView.Items)
                    {
                        item.UpdateImageIndex(useLargeIcons);
                    }

                    this.listView.View = value;
                    if (this.listView.View == System.Windows.Forms.View.Details)
                    {
                        this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
                    }
                    else
                    {
                        this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
                    }
                }
            }
        }

        public INodeCollection ItemsNodes
        {
            get
            {
                return this.itemsNodes;
            }
        }

        public override void ProcessParameters(INode node, Dictionary<string, string> parameters)
        {
            String value;
            // A missing or empty "item" value leaves the selection as it is. Otherwise the first
            // item whose URLName matches is selected and scrolled into view, and later matches are
            // ignored.
            if( parameters.TryGetValue( "item", out value ) && value != "" )
            {
                foreach( BaseListNode listNode in this.listView.Items )
                {
                    if( listNode.INode.URLName == value )
                    {
                        listNode.Selected = true;
                        listNode.EnsureVisible();
                        break;
                    }
                }
            }
        }
        public override void Dispose()
        {
            // Detection, list item hooks and node handlers are released before the base disposal
            // runs.
            this.UnhookFromNode();

            if (_thumbnailsEnabled)
            {
                // Removing a new delegate instance works because delegates compare equal by target
                // and method, so this detaches the handler added in the constructor.
                ExplorerManager.ThumbnailDoubleClicked -= new INodeDelegate(ExplorerManager_ThumbnailDoubleClicked);
                ExplorerManager.OnHideThumbnails();
            }

            base.Dispose();
        }
        public override void LoadContent()
        {
            // Unread children report progress 0 and start a read unless one is already running.
            // The list fills later, when the node raises Update.
            if (!activeNode.NodesReaded)
            {
                this.OnProgress(0);

                if (!activeNode.IsReading)
                {
                    activeNode.StartRead();
                }
            }
            else
            {
                // Already-read children are shown at once, and the view reports that it has
                // finished.
                this.FillNodes();
                OnFinished();
            }
        }
        #endregion
        #region Methods
        private void HookToNode(INode node)
        {
            // Changing activeNode and its subscriptions under sync keeps them from interleaving
            // with fills and unhooks that take the same lock.
            lock (sync)
            {
                this.activeNode = node;
                activeNode.Update += new ICallUpdatableFlagDelegate(activeNode_Update);
                activeNode.Disposed += new ICallDisposableDelegate(activeNode_Disposed);
                if (activeNode is IDetectManagerProvider)
                {
                    this.detectManager = ((IDetectManagerProvider)activeNode).DetectManager;
                }
            }

            if (ActiveNodeChanged != null)
            {
                // Raised after the lock is released, with the node that was just hooked.
                ActiveNodeChanged(this.activeNode);
            }

        }
        public override void UnhookNode()
        {
            // Detaches only the node's own handlers; detection and list items are released by
            // UnhookFromNode.
            if (activeNode != null)
            {
                activeNode.Update -= new ICallUpdatableFlagDelegate(activeNode_Update);
                activeNode.Disposed -= new ICallDisposableDelegate(activeNode_Disposed);
            }
        }
        public override void StopReadingNode()
        {
            if (detectManager != null)
            {
                this.detectManager.StopDetection();
            }
        }
        public override void ReadNode()
        {
            // Takes the same path as a node Update: FillNodes on the UI thread, then OnFinished.
            // The null node argument is not read along that path.
            this.activeNode_Update(null, false, false);
        }
        private void UnhookFromNode()
        {
            lock (sync)
            {
                if (this.detectManager != null)
                {
                    this.detectManager.StopDetection();
                }

                lock (sync)
                {
                    // Each list item is unhooked before the active node's handlers are removed.
                    foreach (BaseListNode item in listView.Items)
                    {
                        item.Unhook();
                    }
                }
                this.UnhookNode();
            }
        }
        public void ChangeActiveNode(INode node)
        {
            // The old node is released first, so its Update events no longer refill the list.
            // Content is loaded only after the new node is hooked.
            UnhookFromNode();
            HookToNode(node);
            LoadContent();            
        }


        private void FillNodes()
        {
            lock (sync)
            {
                // Image lists are synchronised before list items take their image indices.
                ImageKeeper.SyncronizeImageLists();

                lock (itemsMap)
                {
                    // The map and the list are emptied together, so itemsMap matches the list
                    // rebuilt below.
                    itemsMap.Clear();
                }

                this.listView.Items.Clear();
                this.listView.Columns.Clear();
                
                // Columns create
                foreach (ColumnHeaderSorter columnHeader in CommanderControlLib.NodeControls.MainFactory.GetColumnsGenerator(activeNode).Headers)
                {
                    // Column headers come from the generator MainFactory returns for the active
                    // node.
                    this.listView.Columns.Add(columnHeader);
                }
                
                // Items fill
                Boolean useLargeIcons = this.listView.View != System.Windows.Forms.View.Details && this.listView.View != System.Windows.Forms.View.List;

                // Items are collected first and added with one AddRange call instead of one Add
                // per item.
                List<ListViewItem> items = new List<ListViewItem>();
                // The child collection stays locked while it is filtered and walked, so code that
                // locks it cannot change it meanwhile.
                lock (activeNode.Nodes)
                {
                    itemsNodes = activeNode.Nodes;

                    if (base.NodeFilter != null)
                    {
                        itemsNodes = base.NodeFilter.FilterNodes(itemsNodes);
                    }

                    foreach (INode node in itemsNodes)
                    {
                        BaseListNode listNode = CommanderControlLib.NodeControls.MainFactory.CreateListNode(node);

                        // Nodes for which MainFactory returns no list item are neither shown nor
                        // mapped.
                        if (listNode != null)
                        {
                            listNode.UpdateImageIndex(useLargeIcons);
                            items.Add(listNode);
                            lock (itemsMap)
                            {
                                // Dictionary.Add throws ArgumentException if the same node appears
                                // twice in itemsNodes, which aborts the fill.
                                this.itemsMap.Add(node, listNode);
                            }
                        }
                    }
                }

                this.listView.Items.AddRange(items.ToArray());
                if (this.listView.View == System.Windows.Forms.View.Details)
                {
                    this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
                }
                else
                {
                    this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
                }
                // Detection starts only after the list is filled, and again on every refill.
                if (this.detectManager != null)
                {
                    detectManager.StartDetection();
                }
            }
        }
        private void activeNode_Disposed(ICallDisposable node)
        {
            // Closes the view when its node is disposed; before the window handle exists, only a
            // warning is traced.
            if (this.IsHandleCreated)
            {
                OnClose();
            }
            else
            {
                Trace.WriteLine("Handle is not created : ExplorerView.activeNode_Disposed", ResourceManager.GetHeader("Warning"));
            }
        }
        private void activeNode_Update(ICallUpdatable node, bool supress, bool waitForAll )
        {
            if (this.IsHandleCreated)
            {
                // Control.Invoke runs the fill on the UI thread and blocks until it completes, so
                // OnFinished is raised after the list is rebuilt.
                this.Invoke(new INodeDelegate(Inv_activeNode_Update), new object[]{node});
                OnFinished();
            }
            else
            {
                Trace.WriteLine("Handle is not created : ExplorerView.activeNode_Update", ResourceManager.GetHeader("Warning"));
            }
        }
        private void Inv_activeNode_Update(INode node)
        {
            try
            {
                // Errors from an Update-driven fill are reported through ExplorerManager instead
                // of propagating out of Invoke.
                this.FillNodes();
            }
            catch( Exception exc )
            {
                ExplorerManager.OnProcessException( exc );
            }
        }
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Changes that leave several items selected are ignored. A single selection
                // updates the document URL, runs the item's OnSelected and raises NodeSelected, in
                // that order.
                if (this.listView.SelectedIndices.Count == 1)
                {
                    this.OnChangeDocumentURL(this.URLToSelectedNode);
                    ((BaseListNode)this.listView.SelectedItems[0]).OnSelected(this, e);
                    if (NodeSelected != null)
                    {
                        NodeSelected(((BaseListNode)this.listView.SelectedItems[0]).INode);
                    }
                    // Focus returns to the list after the handlers have run.
                    this.listView.Focus();
                }
            }
            catch( Exception exc )
            {
                ExplorerManager.OnProcessException( exc );
            }
        }
        private void listView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    // The hit test uses client coordinates; a right-click on empty space gives
                    // null and does nothing.
                    BaseListNode node = this.listView.GetItemAt(e.X, e.Y) as BaseListNode;
                    if (node != null)
                    {
                        Point location = this.listView.PointToScreen(e.Location);
                        // The item receives the click position in screen coordinates, with button,
                        // click count and wheel delta unchanged.
                        node.OnMouseUp(this, new MouseEventArgs(e.Button, e.Clicks, location.X, location.Y, e.Delta));
                    }
                }
            }
            catch( Exception exc )
            {
                ExplorerManager.OnProcessException( exc );
            }
        }
        private void listView_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Double-clicks with no selected item or with several selected items are ignored.
                if (this.listView.SelectedIndices.Count == 1)
                {
                    BaseListNode node = (BaseListNode)this.listView.SelectedItems[0];
                    node.OnDoubleClick(this, e);
                    if( this.NodeDoubleClicked != null )
                    {
                        NodeDoubleClicked( node.INode );
                    }
                }
            }
            catch( Exception exc )
            {
                ExplorerManager.OnProcessException( exc );
            }
        }
        private void listView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (this.listView.SelectedIndices.Count == 1)
                {
                    ((BaseListNode)this.listView.SelectedItems[0]).OnKeyUp(this, e);
                }
            }
            catch( Exception exc )
            {
                ExplorerManager.OnProcessException( exc );
            }
        }
        private void ExplorerManager_ThumbnailDoubleClicked(INode node)
        {
            if (this.IsHandleCreated)
            {
                // Invoke moves the selection change onto the thread that owns the list.
                this.Invoke(new INodeDelegate(Inv_ExplorerManager_ThumbnailDoubleClicked), new object[] { node });
            }
            else
            {
                Trace.WriteLine("Handle is not created : ExplorerView.ExplorerManager_ThumbnailDoubleClicked", ResourceManager.GetHeader("Warning"));
            }

        }
        private void Inv_ExplorerManager_ThumbnailDoubleClicked(INode node)
        {
            try
            {            
                BaseListNode item;

                lock (itemsMap)
                {
                    item = null;
                    // Nodes not in itemsMap, such as ones removed by NodeFilter, leave the
                    // selection unchanged.
                    if (itemsMap.TryGetValue(node, out item))
                    {
                        // The selection is copied into an ArrayList first because deselecting
                        // items changes SelectedItems while it is enumerated.
                        foreach (BaseListNode selectedItem in new ArrayList(listView.SelectedItems))
                        {
                            selectedItem.Selected = false;
                        }

                        item.Selected = true;
                        item.EnsureVisible();
                    }
                }
            }
            catch (Exception exc)
            {
                ExplorerManager.OnProcessException(exc);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent creates no components, so components stays null and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExplorerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ExplorerView";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
