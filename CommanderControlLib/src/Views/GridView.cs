/*
 * Shows the child nodes of one node as rows of a data-bound grid, and keeps the grid, the
 * explorer's selection and thumbnails, and the document URL in step. A refill runs in three
 * stages. FillNodes on the UI thread swaps in a new columns generator. PrepareGrid on a worker
 * thread adds one row per (optionally filtered) child. FinishFillNodes, posted back to the UI
 * thread, binds the table, restores the saved layout, hooks the grid events, starts detection and
 * replays any parameters that arrived mid-fill. The closed flag, the fill-progress flags and the
 * generator are shared between threads under their own locks. Column widths, visibility, sorting
 * and grouping are saved per node type in the shared config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using Elegant.Grid;
using System.Xml.Serialization;

using dorlafen.Interfaces;

using LanneTra;
using LanneTra.Model;
using LanneTra.NodesLogic;
using P2CDatabase;
using LanneTra.Nodes.Storage.IECache;

using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using CommanderControlLib.NodeControls;
using CommanderControlLib.Forms;

using UtilsLib.Generic;

namespace CommanderControlLib.Views
{
public class GridView : BaseView
{
    /// <summary>
    /// Node whose children are listed; its Update, Remove, CheckChange and Disposed events drive
    /// refills and closing, and PostDisposedClean sets it to null.
    /// </summary>
    INode activeNode;
    /// <summary>
    /// Builds the columns and the DataTable that the grid binds to; FillNodes replaces it on every
    /// refill, and the fill paths touch it under columnsGeneratorSync.
    /// </summary>
    IGridColumnsGenerator columnsGenerator;
    /// <summary>
    /// Set only when the node is an IDetectManagerProvider; every use checks for null.
    /// </summary>
    IDetectManager detectManager;
    object columnsGeneratorSync = new object();
    ContextMenuStrip contextMenu;
    ToolStripMenuItem menuItemColumns;
    ToolStripMenuItem menuItemFitGrid;
    ToolStripMenuItem menuItemAllowColumnGroup;
    /// <summary>
    /// False while code changes the selection itself, so gridControl_SelectionChanged swallows the
    /// next event and sets it back to true instead of announcing a selection.
    /// </summary>
    bool enableSelection = true;
    /// <summary>
    /// Set by MouseDown so the next single-row selection change runs DoSelection at once rather
    /// than after the pause delay; each SelectionChanged clears it.
    /// </summary>
    bool directSelection = false;
    /// <summary>
    /// Item most recently announced by DoSelection; OnActiveDocumentChanged re-announces it, and
    /// Dispose_ removes its node's selection from the explorer.
    /// </summary>
    BaseGridItem lastSelected = null;
    /// <summary>
    /// Delay thread started for keyboard-driven selection; restarting it aborts the previous one,
    /// so only the last move in a quick series gets announced.
    /// </summary>
    Thread threadPause = null;
    /// <summary>
    /// Set once by Dispose_ under synClosed; worker threads and marshalled callbacks check it
    /// before touching the grid.
    /// </summary>
    bool closed = false;
    object synClosed = new object();
    Thread threadPrepareGrid = null;
    /// <summary>
    /// False from FillNodes until FinishFillNodes completes, and while it is false
    /// ProcessParameters only stores its parameters; the ObjectRef instance also serves as the
    /// lock.
    /// </summary>
    ObjectRef<bool> processingFinished = new ObjectRef<bool>(false);
    /// <summary>
    /// True while a fill is in flight, from FillNodes until FinishFillNodes, or until PrepareGrid's
    /// finally when no finish is posted; FillNodes returns at once while it is set.
    /// </summary>
    ObjectRef<bool> processingStarted = new ObjectRef<bool>(false);
    /// <summary>
    /// Parameters held back by ProcessParameters during a fill; FillNodes discards them, and
    /// FinishFillNodes replays whatever is still stored.
    /// </summary>
    Dictionary<string, string> parametersToProcess = null;
    /// <summary>
    /// Stays false until a settings load has run, so gridControl_SaveGridSeettings does not write
    /// the layout of a grid that has not been set up yet over the stored entry.
    /// </summary>
    bool settingsLoaded = false;
    /// <summary>
    /// True at start and whenever FillNodes replaces a generator; FinishFillNodes then rebuilds the
    /// columns and reloads the saved layout instead of only rebinding.
    /// </summary>
    bool refillColumns = true;
    /// <summary>
    /// Starts true because InitializeComponent already attaches the grid handlers;
    /// Hook/UnhookGridControl check it so handlers are never added twice or removed when absent.
    /// </summary>
    ObjectRef<bool> hooked = new ObjectRef<bool>(true);
    string title;
    System.ComponentModel.IContainer components;
    Elegant.Grid.BoundGridControl gridControl;
    Elegant.Grid.CellStyle cellStyle1;

    /// <summary>
    /// Wires the view to its node, to the node's detect manager, to the shared explorer and config
    /// events, and to its context menu. Dispose_ removes the global subscriptions; otherwise those
    /// long-lived publishers would keep the view reachable.
    /// </summary>
    public GridView(INode node)
    {
        InitializeComponent();

        activeNode = node;
        title = node.Name;
        activeNode.Update += new ICallUpdatableFlagDelegate(activeNode_Update);
        activeNode.CheckChange += new CheckChangedDelegate(activeNode_CheckChange);
        activeNode.Remove          += new ICallInsertRemoveDelegate(activeNode_Remove);
        activeNode.Disposed        += new ICallDisposableDelegate(activeNode_Disposed);

        // The detect manager is taken from the node once; DetectFinished later refreshes the
        // grid's bindings.
        if (activeNode is IDetectManagerProvider)
            detectManager = ((IDetectManagerProvider)activeNode).DetectManager;
        if (detectManager != null)
            detectManager.DetectFinished += new DetectFinishedDelegate(DetectFinished);

        // Captions and icons come from the shared resource and image stores; each item toggles one
        // grid feature through its handler.
        menuItemColumns = new ToolStripMenuItem(Common.ResourceManager.GetHeader("GridView.menuItemColumns"), 
                                                    Common.ImageKeeper.GetImage("columns"),
                                                    new EventHandler(OnColumns));
        menuItemFitGrid = new ToolStripMenuItem(Common.ResourceManager.GetHeader("GridView.menuItemFitGrid"),
                                                    null,
                                                    new EventHandler(OnFitGrid));
        menuItemAllowColumnGroup = new ToolStripMenuItem(Common.ResourceManager.GetHeader("GridView.menuItemAllowColumnGroup"),
                                                            null,
                                                            new EventHandler(OnAllowColumnGroup));
        contextMenu.Items.AddRange(new ToolStripItem[] { menuItemColumns, menuItemFitGrid, menuItemAllowColumnGroup });
        contextMenu.Opening += new System.ComponentModel.CancelEventHandler(contextMenu_Opening);
        
        // Scrolling the grid tells the explorer which node is at the top, so the thumbnail strip
        // can follow.
        gridControl.VerticalScrollBarValueChanged += new EventHandler(gridControl_VerticalScrollBarValueChanged);

        // Font, colours and image list are applied between BeginInit and EndInit so the grid lays
        // itself out once.
        gridControl.BeginInit();
        gridControl.ImageList = Common.ImageKeeper.SmallIconsList;
        gridControl.ContextMenuStrip = contextMenu;
        Common.SetCommonFontSizeAndColorOptions(this);
        gridControl.BackColor = Common.Config.DefaultBackgroundColor;
        gridControl.Font = Common.UpdateFont(gridControl.Font);
        gridControl.EndInit();

        // Thumbnail and config events are shared by all views; each handler checks closed or
        // marshals to the UI thread.
        Common.ExplorerManager.ThumbnailScrollBarChanged += new GridViewScrollBarValueChangedDelegate(ExplorerManager_ThumbnailScrollBarChanged);
        Common.ExplorerManager.ThumbnailClicked          += new INodeDelegate(ExplorerManager_ThumbnailClicked);
        Common.Config.ColorOptionsChanged                += new ColorOptionsChangedDelegate(ColorOptions_Changed);
        Common.Config.FontSizeOptionsChanged             += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
    }
    /// <summary>
    /// Same as the single-argument constructor, but the tab title is the caller's text instead of
    /// the node name.
    /// </summary>
    public GridView(INode node, string title):
        this(node)
    {
        this.title = title;
    }
    
    /// <summary>
    /// Runs on the UI thread through FontSizeOptions_Changed and rescales the grid font; a closed
    /// view returns early, though that return still passes through the finally block.
    /// </summary>
    private void Inv_FontSizeOptions_Changed()
    {
        try
        {
            lock (synClosed)
                if (closed)
                    return;
            gridControl.BeginUpdate();
            gridControl.Font = Common.UpdateFont(gridControl.Font);
            gridControl.Refresh();
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
        finally
        {
            gridControl.EndUpdate();
        }
    }
    /// <summary>
    /// Common colour options go to the whole view first; the grid's background is changed only
    /// while the view is open.
    /// </summary>
    private void Inv_ColorOptions_Changed()
    {
        try
        {
            Common.SetCommonColorOptions(this);
            lock (synClosed)
                if (closed)
                    return;
            gridControl.BeginUpdate();
            gridControl.BackColor = Common.Config.DefaultBackgroundColor;
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
        finally
        {
            gridControl.EndUpdate();
        }
    }
    /// <summary>
    /// Config events may fire on any thread; Invoke runs the change on the UI thread and blocks the
    /// caller until it is done.
    /// </summary>
    private void ColorOptions_Changed()
    {
        if (InvokeRequired)
            Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
        else
            Inv_ColorOptions_Changed();
    }
    private void FontSizeOptions_Changed()
    {
        if (InvokeRequired)
            Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
        else
            Inv_FontSizeOptions_Changed();
    }

    /// <summary>
    /// This view always reports a total, which ItemCount supplies.
    /// </summary>
    public override bool IsShowTotal
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Counts rows in the generator's table, which includes rows that NodeFilter let through;
    /// before the first fill there is no generator, so it is 0.
    /// </summary>
    public override int ItemCount
    {
        get
        {
            if (columnsGenerator != null)
                return columnsGenerator.Table.Rows.Count;
            return 0;
        }
    }
    public override INode ActiveNode
    {
        get
        {
            return activeNode;
        }
    }
    public override string URL
    {
        get
        {
            return activeNode.URL;
        }
    }
    public override NodeCategory Category
    {
        get
        {
            return activeNode.Category;
        }
    }
    public override string ImageName
    {
        get
        {
            return activeNode.IconName;
        }
    }
    public override string Title
    {
        get
        {
            return title;
        }
    }
    /// <summary>
    /// The first selected row's first cell holds a DataValue whose GridItem links back to the node;
    /// with no selection or an empty row the result is null.
    /// </summary>
    public override INode SelectedNode
    {
        get
        {
            if (gridControl.SelectedDataSourceItems != null && gridControl.SelectedDataSourceItems.Length > 0)
            {
                DataRowView drv = gridControl.SelectedDataSourceItems[0] as DataRowView;
                if (drv != null && drv.Row.ItemArray.Length > 0)
                {
                    DataValue dv = (DataValue)drv.Row.ItemArray[0];
                    return dv.GridItem.Node;
                }
            }
            return null;
        }
        set
        {
            // Selects the row whose item has the same URLName; a node not shown in the grid leaves
            // the selection as it was.
            SelectNodeByURLName(value.URLName);
        }
    }
    /// <summary>
    /// Joins the view's node URL and the selected node's URLName; for example, base "root/dir" and
    /// URLName "a" give "root/dir?item=a". With no selection it returns null.
    /// </summary>
    public override string URLToSelectedNode
    {
        get
        {
            INode node = SelectedNode;
            if (node != null)
                return String.Format("{0}?item={1}", this.activeNode.URL, node.URLName);
            return null;
        }
    }

    /// <summary>
    /// Handles "item" (select one child and optionally a property) and "item0", "item1", … (select
    /// several). Until the current fill has finished, the parameters are only stored;
    /// FinishFillNodes calls this again while holding the processingFinished lock, which the same
    /// thread can take again.
    /// </summary>
    public override void ProcessParameters(INode node, Dictionary<string, string> parameters)
    {
        lock (processingFinished)
            if (!processingFinished.Value)
            {
                parametersToProcess = parameters;
                return;
            }
        string url;
        INode selectedNode;
        string target;
        string name;

        // An empty "item" value is ignored; the generator gets the parameters only when a row
        // matched.
        if (parameters.TryGetValue("item", out url) && url != "")
        {
            selectedNode = SelectNodeByURLName(url);
            if (selectedNode != null)
            {
                columnsGenerator.OnProcessParameters(selectedNode, parameters);

                // A property is selected only when target is exactly "property" and a name is
                // given.
                if (parameters.TryGetValue("target", out target) &&
                    target == "property" &&
                    parameters.TryGetValue("name", out name))
                    Common.ExplorerManager.OnPropertiesSelectItem(name);
            }
        }
        // Indices are read from 0 up to the first gap, so item0, item1 and item3 select only the
        // first two; each value is joined to the passed node's URL with '/'.
        if (parameters.ContainsKey("item0"))
        {
            List<string> urls = new List<string>();

            for (int i = 0; parameters.TryGetValue("item"+i.ToString(), out url); i++)
                urls.Add(node.URL+'/'+url);
            OpenMultipleURL(urls);
            parametersToProcess = null;
        }
    }

    /// <summary>
    /// Until the node has read its children the grid stays hidden and a read is started if none is
    /// running; a later Update event from the node goes through activeNode_Update to FillNodes.
    /// </summary>
    public override void LoadContent()
    {
        if (!activeNode.NodesReaded)
        {
            gridControl.Visible = false;
            if (!activeNode.IsReading)
                activeNode.StartRead();
        }
        else
            FillNodes();
    }

    /// <summary>
    /// Removes the node handlers added in the constructor; a fresh delegate over the same method
    /// matches the one that was added, so removal works.
    /// </summary>
    public override void UnhookNode()
    {
        if (activeNode != null)
        {
            activeNode.CheckChange     -= new CheckChangedDelegate(activeNode_CheckChange);
            activeNode.Remove          -= new ICallInsertRemoveDelegate(activeNode_Remove);
            activeNode.Update          -= new ICallUpdatableFlagDelegate(activeNode_Update);
            activeNode.Disposed        -= new ICallDisposableDelegate(activeNode_Disposed);
        }
    }
    /// <summary>
    /// Attaches the grid's interaction handlers; FinishFillNodes calls this after each fill, which
    /// also restores them after PrepareForUndock.
    /// </summary>
    private void HookGridControl()
    {
        lock (hooked)
        {
            if (hooked.Value)
                return;
            gridControl.SelectionChanged   += new EventHandler(gridControl_SelectionChanged);
            gridControl.DoubleClick        += new EventHandler(gridControl_DoubleClick);
            gridControl.ModifyCellDisplayValue += new CellDataEventHandler(gridControl_ModifyCellDisplayValue);
            gridControl.KeyUp              += new KeyEventHandler(gridControl_KeyUp);
            gridControl.MouseDown          += new MouseEventHandler(gridControl_MouseDown);
            gridControl.MouseUp            += new MouseEventHandler(gridControl_MouseUp);
            gridControl.ColumnWidthChanged += new ColumnEventHandler(gridControl_ColumnWidthChanged);
            gridControl.ModifyCellStyle += new ModifyCellStyleEventHandler(gridControl_ModifyCellStyle);
            hooked.Value = true;
        }
    }

    /// <summary>
    /// Detaches the same handlers, so that rebinding or undocking does not run selection and mouse
    /// logic against a grid that is being rebuilt.
    /// </summary>
    private void UnhookGridControl()
    {
        lock (hooked)
        {
            if (!hooked.Value)
                return;
            gridControl.SelectionChanged   -= new EventHandler(gridControl_SelectionChanged);
            gridControl.DoubleClick        -= new EventHandler(gridControl_DoubleClick);
            gridControl.ModifyCellDisplayValue -= new CellDataEventHandler(gridControl_ModifyCellDisplayValue);
            gridControl.KeyUp              -= new KeyEventHandler(gridControl_KeyUp);
            gridControl.MouseDown          -= new MouseEventHandler(gridControl_MouseDown);
            gridControl.MouseUp            -= new MouseEventHandler(gridControl_MouseUp);
            gridControl.ColumnWidthChanged -= new ColumnEventHandler(gridControl_ColumnWidthChanged);
            gridControl.ModifyCellStyle -= new ModifyCellStyleEventHandler(gridControl_ModifyCellStyle);
            hooked.Value = false;
        }
    }
    /// <summary>
    /// Frees the generator's resources and drops the node; Dispose_ leaves the generator alive, and
    /// this method does the final release.
    /// </summary>
    public override void PostDisposedClean()
    {
        lock (columnsGeneratorSync)
        {
            if (columnsGenerator != null)
            {
                columnsGenerator.FreeResources();
                columnsGenerator = null;
            }
        }
        activeNode = null;
    }

    /// <summary>
    /// Closes the view once: the first call sets closed, and later calls return at once, though
    /// base.Dispose_ still runs through the finally block.
    /// </summary>
    public override void Dispose_(bool stopDetectSession)
    {
        try
        {
            lock (synClosed)
            {
                if (closed)
                    return;
                closed = true;
            }

            // The pause thread is stopped first so no delayed DoSelection is posted, and the
            // layout is saved while the grid and its columns still exist.
            StopPauseThread();
            gridControl_SaveGridSeettings();
            UnhookGridControl();
            gridControl.Dispose();

            // The generator is detached from the grid and told the view closed, but its resources
            // are freed later in PostDisposedClean.
            lock (columnsGeneratorSync)
            {
                if (columnsGenerator != null)
                {
                    columnsGenerator.Grid = null;
                    columnsGenerator.ViewClosed();
                }
            }

            UnhookNode();

            Common.ExplorerManager.ThumbnailClicked -= new INodeDelegate(ExplorerManager_ThumbnailClicked);
            Common.ExplorerManager.ThumbnailScrollBarChanged -= new GridViewScrollBarValueChangedDelegate(ExplorerManager_ThumbnailScrollBarChanged);
            Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
            Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

            // The DetectFinished handler is removed only when detection is stopped as well;
            // otherwise it stays subscribed and returns early because closed is set.
            if (detectManager != null)
            {
                if (stopDetectSession)
                {
                    detectManager.StopDetection();
                    detectManager.DetectFinished -= new DetectFinishedDelegate(DetectFinished);
                }
            }
            Common.ExplorerManager.OnHideThumbnails();
            if (lastSelected != null)
                Common.ExplorerManager.OnRemoveNodeSelection(lastSelected.Node);
        }
        catch (Exception ex)
        {
            Common.Model.OnProcessException(ex);
        }
        finally
        {
            base.Dispose_(stopDetectSession);
        }
    }
    /// <summary>
    /// When the document becomes active again, its last selected node is re-announced to the
    /// explorer, unless that node has been disposed.
    /// </summary>
    public override void OnActiveDocumentChanged(bool needPopulate)
    {
        if (lastSelected != null && lastSelected.Node != null && !lastSelected.Node.IsDisposed)
            Common.ExplorerManager.OnNodeSelected(lastSelected.Node);

        base.OnActiveDocumentChanged(needPopulate);
    }
    /// <summary>
    /// A full refresh: thumbnails are hidden and the grid is rebuilt from the node's current
    /// children.
    /// </summary>
    public override void Update()
    {
        base.Update();
        Common.ExplorerManager.OnHideThumbnails();
        FillNodes();
    }

    /// <summary>
    /// The generator is told to stop before the base view stops.
    /// </summary>
    public override void Stop()
    {
        if (columnsGenerator != null)
            columnsGenerator.ViewStop();
        base.Stop();
    }

    /// <summary>
    /// Detaches the grid handlers while the view is moved; the next FinishFillNodes re-attaches
    /// them.
    /// </summary>
    public override void PrepareForUndock()
    {
        UnhookGridControl();
    }

    /// <summary>
    /// Starts a refill on the UI thread: it unbinds the grid, swaps in a new generator and hands
    /// the row building to PrepareGrid on a new thread. A request made while a fill is running is
    /// dropped, not queued.
    /// </summary>
    protected void FillNodes()
    {
        IGridColumnsGenerator oldColumnsGenerator = null;

        try
        {
            lock (processingStarted)
                if (processingStarted.Value)
                    return;
            // Selection is suppressed and handlers are detached so that clearing the binding does
            // not raise selection or mouse logic; the grid stays hidden until FinishFillNodes.
            enableSelection = false;
            UnhookGridControl();
            gridControl.Visible = false;
            gridControl.BeginUpdate();
            try
            {
                // The current layout is saved before unbinding, because the columns are about to
                // be replaced.
                gridControl_SaveGridSeettings();

                gridControl.SetDataBinding(null, "");
                gridControl.DataSource = null;
                // The old generator is passed on to be freed after the new rows are shown, and
                // refillColumns makes FinishFillNodes rebuild the columns for the new generator.
                lock (columnsGeneratorSync)
                {
                    if (columnsGenerator != null)
                    {
                        oldColumnsGenerator = columnsGenerator;
                        columnsGenerator.Grid = null;
                        columnsGenerator.ViewClosed();
                        columnsGenerator = null;
                        refillColumns = true;
                    }
                    columnsGenerator = MainFactory.CreateGridColumnsGenerator(activeNode);
                    columnsGenerator.Grid = gridControl;
                }
            }
            finally
            {
                gridControl.EndUpdate();
            }
            // New parameters from now on are deferred, and parameters left over from an earlier
            // fill are dropped.
            lock (processingFinished)
            {
                parametersToProcess = null;
                processingFinished.Value = false;
            }
            lock (processingStarted)
                processingStarted.Value = true;


            // The old generator travels with the thread start so that FinishFillNodes can free it
            // later.
            threadPrepareGrid = new Thread(new ParameterizedThreadStart(PrepareGrid));
            threadPrepareGrid.Start(oldColumnsGenerator);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Aborts a running fill thread and waits for it to end; PrepareGrid treats the abort as a stop
    /// and posts no finish.
    /// </summary>
    private void StopPrepareGridThread(bool setEvent)
    {
        if (threadPrepareGrid != null && threadPrepareGrid.IsAlive)
        { 
            threadPrepareGrid.Abort();
            threadPrepareGrid.Join();
        }
    }
    /// <summary>
    /// Worker thread that adds a row for each child node into the new generator's table. It holds
    /// columnsGeneratorSync for the whole loop, so UI-thread code that takes that lock waits until
    /// all rows are in.
    /// </summary>
    private void PrepareGrid(object obj)
    {
        IGridColumnsGenerator oldColumnsGenerator = null;
        bool stopped = false;

        lock (synClosed)
            if (closed)
                return;
        try
        {
            lock (synClosed)
                if (closed)
                    return;
            oldColumnsGenerator = (IGridColumnsGenerator)obj;
            lock (columnsGeneratorSync)
            {
                // Locking the child collection keeps other code that locks it from changing it
                // while the loop enumerates it.
                lock (activeNode.Nodes)
                {
                    INodeCollection nodes = activeNode.Nodes;
                    if (NodeFilter != null)
                        nodes = NodeFilter.FilterNodes(nodes); 
                    
                    foreach (INode node in nodes)
                    {
                        // Checked per node so a view closed mid-fill stops adding rows at once.
                        lock (synClosed)
                            if (closed)
                                return;

                        // Nodes for which the factory returns no grid item get no row.
                        BaseGridItem gi = MainFactory.CreateGridItem(node, columnsGenerator);
                        if (gi != null)
                            columnsGenerator.Table.Rows.Add(gi.Row);
                    }
                }
            }
        }
        catch (ThreadAbortException)
        {
            stopped = true;
        }
        catch (Exception ex)
        {
            Common.Model.OnProcessException(ex);
        }
        finally
        {
            // flag records whether FinishFillNodes was posted; it will clear processingStarted.
            // Otherwise the flag is cleared here, so a later FillNodes is not blocked for good.
            // Other exceptions still post the finish with the rows added so far.
            bool flag = false;

            if (!stopped)
            {
                lock (synClosed)
                    if (!closed)
                    {
                        // Posted while holding synClosed, so Dispose_ cannot mark the view closed
                        // between the check and the post.
                        this.BeginInvoke(new CleanUpDelegate(FinishFillNodes), oldColumnsGenerator);
                        flag = true;
                    }
            }
            if (!flag)
            {
                lock (processingStarted)
                    processingStarted.Value = false;
            }
        }
    }
    

    /// <summary>
    /// Runs on the UI thread after PrepareGrid: it binds the filled table, restores the layout,
    /// hooks events, shows the grid, starts detection and replays deferred parameters, then frees
    /// the old generator off the UI thread.
    /// </summary>
    private void FinishFillNodes(IGridColumnsGenerator oldColumnsGenerator)
    {
        try
        {
            // processingStarted is cleared before the closed check, so the fill counts as finished
            // even when the view has closed.
            lock (processingStarted)
                processingStarted.Value = false;
            lock (synClosed)
                if (closed)
                    return;

            gridControl.BeginUpdate();
            try
            {
                lock (columnsGeneratorSync)
                {
                    // A new generator brings new column objects, so the grid's columns are
                    // replaced and the saved widths, visibility and sorting are loaded; otherwise
                    // only the table is rebound.
                    if (refillColumns)
                    {
                        gridControl.DataBindings.Clear();
                        gridControl.Columns.Clear();
                        gridControl.Columns.AddRange(columnsGenerator.Columns.ToArray());
                        gridControl.SetDataBinding(columnsGenerator.Table, "");
                        gridControl_LoadGridSettings();
                        refillColumns = false;
                    }
                    else
                    {
                        gridControl.DataBindings.Clear();
                        gridControl.SetDataBinding(columnsGenerator.Table, "");
                    }
                }
                // Brings the header check box in line with the node's current check state.
                UpdateColumnCheck(activeNode.CheckState);                
            }
            finally
            {
                // Runs even if binding fails, so the grid is never left hidden, unhooked or with
                // selection disabled.
                HookGridControl();
                enableSelection = true;
                gridControl.Visible = true;
                gridControl.EndUpdate();
            }

            // Detection starts only after the rows are bound, and deferred parameters are replayed
            // last, when rows exist to select.
            columnsGenerator.LoadFinished(this);
            if (detectManager != null)
                detectManager.StartDetection();
            OnFinished();
            lock (processingFinished)
            {
                processingFinished.Value = true;
                if (parametersToProcess != null)
                    ProcessParameters(activeNode, parametersToProcess);
            }
        }
        catch (Exception ex)
        {
            Common.Model.OnProcessException(ex);
        }
        finally
        {
            // The old generator is freed through an asynchronous delegate call, on a pool thread,
            // so a slow release does not hold up the UI.
            if (oldColumnsGenerator != null)
            {
                ParameterizedThreadStart ts = new ParameterizedThreadStart(OldColumnsGeneratorFreeThread);
                ts.BeginInvoke(oldColumnsGenerator, null, null);
            }
        }
    }
    /// <summary>
    /// Pool-thread body that releases a replaced generator; errors go to the explorer's exception
    /// handler.
    /// </summary>
    private void OldColumnsGeneratorFreeThread(object ob)
    {
        try
        {
            IGridColumnsGenerator old = ob as IGridColumnsGenerator;
            if (old != null)
                old.FreeResources();
        }
        catch (System.Threading.ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Updates the header check-box column from a node check state. EnableCheck is off while it
    /// does so and is restored in the finally block, and the grid is redrawn only when the column
    /// reports a change. Generators of other kinds are skipped.
    /// </summary>
    void UpdateColumnCheck(NodeCheckState state)
    {
        bool changed = false;

        BaseGridColumnsGenerator generator = columnsGenerator as BaseGridColumnsGenerator;
        if (generator != null)
        {
            try
            {
                generator.EnableCheck = false;
                CheckBoxHeaderColumn columnCheck = generator.ColumnCheck as CheckBoxHeaderColumn;
                changed = columnCheck.UpdateCheckState(state);
            }
            finally
            {
                generator.EnableCheck = true;
            }
        }
        if (changed)
            gridControl.Refresh();
    }

    /// <summary>
    /// Finds a row by the item's URLName, makes it the only selection, scrolls it into view and
    /// calls the item's OnSelected directly, without the pause delay. Returns null when the grid is
    /// unbound or no item matches.
    /// </summary>
    INode SelectNodeByURLName(string URLName)
    {
        if (gridControl.DataSource == null)
            return null;
        INode ret = null;
        BaseGridItem gi = null;

        if (columnsGenerator.GetItem(URLName, out gi))
        {
            try
            {
                // enableSelection is false so the SelectionChanged raised by this change is not
                // treated as a user selection.
                enableSelection = false;
                gridControl.BeginUpdate();
                gridControl.ClearSelection();
                gridControl.SetDataSourceItemSelection(gi.Row, true);
            }
            finally
            {
                enableSelection = true;
                gridControl.EndUpdate();
                gridControl.EnsureVisibleVerticallyByDataSourceItem(gi.Row);
                gi.OnSelected(this, null);
                ret = gi.Node;
            }
        }
        return ret;
    }

    /// <summary>
    /// Same as SelectNodeByURLName, but the lookup uses the node's full URL.
    /// </summary>
    INode SelectNodeByURL(string url)
    {
        if (gridControl.DataSource == null)
            return null;
        INode ret = null;
        BaseGridItem gi = null;

        if (columnsGenerator.GetItemByUrl(url, out gi))
        {
            try
            {
                enableSelection = false;
                gridControl.BeginUpdate();
                gridControl.ClearSelection();
                gridControl.SetDataSourceItemSelection(gi.Row, true);
            }
            finally
            {
                enableSelection = true;
                gridControl.EndUpdate();
                gridControl.EnsureVisibleVerticallyByDataSourceItem(gi.Row);
                gi.OnSelected(this, null);
                ret = gi.Node;
            }
        }
        return ret;
    }

    /// <summary>
    /// Selects every row whose URL matches and skips the rest; the grid is scrolled to whatever
    /// item the final lookup returned, if it is not null.
    /// </summary>
    private void OpenMultipleURL(List<string> urls)
    {
        if (gridControl.DataSource == null)
            return;
        BaseGridItem last = null;

        try
        {
            enableSelection = false;
            gridControl.BeginUpdate();
            gridControl.ClearSelection();
            foreach (string url in urls)
            {
                if (columnsGenerator.GetItemByUrl(url, out last))
                {
                    gridControl.SetDataSourceItemSelection(last.Row, true);
                }
            }
        }
        finally
        {
            enableSelection = true;
            gridControl.EndUpdate();
            if (last != null)
                gridControl.EnsureVisibleVerticallyByDataSourceItem(last.Row);
        }
    }
    
    /// <summary>
    /// The view closes when its node is disposed, but only once it has a window handle.
    /// </summary>
    private void activeNode_Disposed(ICallDisposable node)
    {
        if (IsHandleCreated)
            OnClose();
    }

    /// <summary>
    /// A child removal is handled as a node update, which leads to a full refill.
    /// </summary>
    private void activeNode_Remove(ICallInsertRemove item)
    {
        activeNode_Update((ICallUpdatable)item, false, false);
    }
    /// <summary>
    /// May be raised off the UI thread; BeginInvoke queues the refill without waiting and needs a
    /// created handle, hence that check. The suppress and wait flags play no part here.
    /// </summary>
    private void activeNode_Update(ICallUpdatable node, bool supress, bool waitForAll)
    {
        lock (synClosed)
            if (closed || !IsHandleCreated)
                return;
        this.BeginInvoke(new INodeDelegate(Inv_activeNode_Update), node);
    }
    /// <summary>
    /// Unlike updates, check changes are applied synchronously through Invoke, so the caller
    /// returns after the header is in step.
    /// </summary>
    private void activeNode_CheckChange(NodeCheckState state)
    {
        lock (synClosed)
            if (closed || !IsHandleCreated)
                return;
        if (InvokeRequired)
            Invoke(new CheckChangedDelegate(Inv_activeNode_CheckChange), state);
        else
            Inv_activeNode_CheckChange(state);
    }
    private void Inv_activeNode_CheckChange(NodeCheckState state)
    {
        try
        {
            lock (synClosed)
                if (closed)
                    return;
            UpdateColumnCheck(state);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Stops detection and clears the thumbnails; views without a detect manager do nothing.
    /// </summary>
    public override void StopReadingNode()
    {
        if (detectManager != null)
        { 
            detectManager.StopDetection();
            Common.ExplorerManager.OnHideThumbnails();
        }
    }
    /// <summary>
    /// Re-adds thumbnails for children that are already detected, then restarts detection for the
    /// rest.
    /// </summary>
    public override void ReadNode()
    {
        if (ActiveNode == null)
            return;
        IDetectingNode idn;

        foreach (INode node in ActiveNode.Nodes)
        {
            idn = node as IDetectingNode;
            if (idn != null && idn.IsDetected)
                Common.ExplorerManager.OnAddThumbnail(idn);
        }
        if (detectManager != null)
            detectManager.StartDetection();
    }

    /// <summary>
    /// Detection is stopped before the rows are rebuilt; FinishFillNodes starts it again.
    /// </summary>
    private void Inv_activeNode_Update(INode node)
    {
        try
        {
            lock (synClosed)
                if (closed)
                    return;
            if (detectManager != null)
                detectManager.StopDetection();

            FillNodes();
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Aborts the pending delayed selection and waits for the thread to end.
    /// </summary>
    private void StopPauseThread()
    {
        if (threadPause != null && threadPause.IsAlive)
        {
            threadPause.Abort();
            threadPause.Join();
        }
    }
    /// <summary>
    /// Restarts the selection delay: a running delay thread is aborted without waiting, and a new
    /// one counts the full SelectionDelay again.
    /// </summary>
    private void StartPauseThread()
    {
        if (threadPause != null && threadPause.IsAlive)
            threadPause.Abort();
        threadPause = new Thread(new ThreadStart(PauseThreadRun));
        threadPause.Start();
    }
    /// <summary>
    /// Sleeps for SelectionDelay, in Thread.Sleep units, then posts DoSelection to the UI thread
    /// unless the view closed or has no handle.
    /// </summary>
    private void PauseThreadRun()
    {
        try
        {
            Thread.Sleep(Common.Config.SelectionDelay);
            lock (synClosed)
                if (!closed && IsHandleCreated)
                    BeginInvoke(new ThreadStart(DoSelection));
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Announces the focused row as the selection. It records it as lastSelected, sets the document
    /// URL to the "?item=" form and tells the item it was selected. With no focused data row, or
    /// while selection is suppressed, the document URL falls back to the node's own URL.
    /// </summary>
    private void DoSelection()
    {
        try
        {
            // Any group selection is cleared first, since a single row or nothing is about to be
            // selected.
            Common.ExplorerManager.OnNodeGroupSelected(null);
            lock (synClosed)
                if (closed)
                    return;
            if (enableSelection &&
                !(gridControl.FocusedCell is GroupRowCell) &&
                    gridControl.FocusedCell != null)
            {
                BaseGridItem bgi = ((DataValue)gridControl.FocusedCell.DataValue).GridItem;
                lastSelected = bgi;
                OnChangeDocumentURL(URLToSelectedNode);
                lastSelected.OnSelected(this, null);
            }
            else
                OnChangeDocumentURL(activeNode.URL);
            // Focus returns to the grid so keyboard navigation continues after a selection.
            if (!gridControl.Focused)
                gridControl.Focus();
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Each cell asks its row's grid item for the text to show; group header rows have no item and
    /// are skipped.
    /// </summary>
    private void gridControl_ModifyCellDisplayValue(object sender, CellDataEventArgs e)
    {
        try
        {
            if (!(e.Cell is GroupRowCell) && e.Cell.DataValue != null)
                ((DataValue)e.Cell.DataValue).GridItem.OnModifyCellDisplayValue(this, e);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Each cell asks its row's grid item for its style; group header rows are skipped.
    /// </summary>
    private void gridControl_ModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
    {
        try
        {
            if (!(e.Cell is GroupRowCell) && e.Cell.DataValue != null)
                ((DataValue)e.Cell.DataValue).GridItem.OnModifyCellStyle(this, e);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// A suppressed event is swallowed and re-arms selection. With exactly one row selected, a
    /// mouse-driven change is announced at once, while a keyboard change waits for the pause
    /// thread. With more than one row, the pending single selection is cancelled and the focused
    /// item is announced as a group selection.
    /// </summary>
    private void gridControl_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            if (enableSelection)
            {
                if (!(gridControl.FocusedCell is GroupRowCell) && gridControl.FocusedCell != null)
                {
                    if (gridControl.SelectedDataSourceItems.Length == 1)
                    {//one item selected
                        if (directSelection)
                        {
                            DoSelection();
                        }
                        else
                            StartPauseThread();
                    }
                    else
                    {//multiple item selection
                        StopPauseThread();
                        Common.ExplorerManager.OnNodeSelected(null);
                        Common.ExplorerManager.OnNodeGroupSelected(((DataValue)gridControl.FocusedCell.DataValue).GridItem);
                    }
                }
            }
            else
                enableSelection = true;
            // Cleared after every event so that a later keyboard move uses the delay again.
            directSelection = false;
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// The row is announced first, so the item's double-click handler runs with the selection
    /// already up to date.
    /// </summary>
    private void gridControl_DoubleClick(object sender, EventArgs e)
    {
        try
        {
            if (!(gridControl.FocusedCell is GroupRowCell) && gridControl.FocusedCell != null)
            {
                DoSelection();
                ((DataValue)gridControl.FocusedCell.DataValue).GridItem.OnDoubleClick(this, e);
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Key releases go to the focused row's item; group header rows get none.
    /// </summary>
    private void gridControl_KeyUp(object sender, KeyEventArgs e)
    {
        try
        {
            if (!(gridControl.FocusedCell is GroupRowCell) && gridControl.FocusedCell != null)
            {
                ((DataValue)gridControl.FocusedCell.DataValue).GridItem.OnKeyUp(this, e);
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// The hit test goes through the generator's grid, which is null once the generator is
    /// detached, so mouse presses are ignored during refills and after closing.
    /// </summary>
    private void gridControl_MouseDown(object sender, MouseEventArgs e)
    {
        try
        {
            directSelection = true;
            if (columnsGenerator != null && columnsGenerator.Grid != null)
            {
                Cell cell = columnsGenerator.Grid.GetRenderableFromPoint(e.Location) as Cell;

                if (cell != null && !(cell is GroupRowCell))
                {
                    DataValue dv = (DataValue)cell.DataValue;

                    dv.GridItem.OnMouseDown(cell, e);
                    gridControl.Invalidate();
                }
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// With exactly one row selected, the clicked row is re-selected and announced at once, with
    /// enableSelection off so the resulting SelectionChanged is swallowed. The item's mouse-up
    /// handler runs in every case.
    /// </summary>
    private void gridControl_MouseUp(object sender, MouseEventArgs e)
    {
        try
        {
            if (columnsGenerator != null && columnsGenerator.Grid != null)
            {
                Cell cell = columnsGenerator.Grid.GetRenderableFromPoint(e.Location) as Cell;

                if (cell != null && !(cell is GroupRowCell))
                {
                    DataValue dv = (DataValue)cell.DataValue;
                    if (gridControl.SelectedItemIndices.Length == 1)
                    {
                        enableSelection = false;
                        cell.Focus();
                        gridControl.ClearSelection();
                        gridControl.SetDataSourceItemSelection(dv.GridItem.Row, true);
                        DoSelection();
                        gridControl.Invalidate();
                    }
                    dv.GridItem.OnMouseUp(cell, e);
                }
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Width changes go to the generator, which keeps the sizes that OnFitGrid restores.
    /// </summary>
    private void gridControl_ColumnWidthChanged(object sender, ColumnEventArgs e)
    {
        try
        {
        	columnsGenerator.OnColumnWidthChanged(this, e);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    
    /// <summary>
    /// The scroll value is used as a row index, and the node in that row is sent to the explorer so
    /// the thumbnail strip scrolls with the grid.
    /// </summary>
    private void gridControl_VerticalScrollBarValueChanged(object sender, EventArgs e)
    {
        try
        {
	        int rowIndex = gridControl.VerticalScrollBarValue;
	        DataRowView drv = (DataRowView)gridControl.GetDataSourceItemByRowIndex(rowIndex);
	        
	        if (drv != null)
	        {
	            INode node = ((DataValue)drv.Row.ItemArray[0]).GridItem.Node;
                if (node != null)
                    Common.ExplorerManager.OnGridControlScrollBarValueChanged(node);
	        }
		}
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    
    /// <summary>
    /// The reverse direction: the grid scrolls to the thumbnail's node, and the scroll bar is set
    /// to that row's index in the table when it lies within the bar's range.
    /// </summary>
    private void ExplorerManager_ThumbnailScrollBarChanged(INode node)
    {
        try
        {
	        BaseGridItem gi;
	        
	        columnsGenerator.GetItemByUrl(node.URL, out gi);
	        if (gi != null)
	        {
	            gridControl.EnsureVisibleVerticallyByDataSourceItem(gi.Row);
	            int rindex = columnsGenerator.Table.Rows.IndexOf(gi.Row);
	            if (rindex >= gridControl.VerticalScrollBar.Minimum && rindex <= gridControl.VerticalScrollBar.Maximum)
		            gridControl.VerticalScrollBar.Value = rindex;
	        }
		}
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    
    /// <summary>
    /// Thumbnail clicks may come from another thread; Invoke applies them on the UI thread and
    /// waits.
    /// </summary>
    private void ExplorerManager_ThumbnailClicked(INode node)
    {
        lock (synClosed)
            if (closed)
                return;
        if (IsHandleCreated)
            Invoke(new INodeDelegate(Inv_ExplorerManager_ThumbnailClicked), node);
    }
    /// <summary>
    /// Index result nodes are looked up by full URL. Other nodes are looked up by URLName, then by
    /// their IECacheRecordNode parent's row. Nodes not found and not typed "Index" are handed to
    /// the explorer as the selection.
    /// </summary>
    private void Inv_ExplorerManager_ThumbnailClicked(INode node)
    {
        try
        {
            lock (synClosed)
                if (closed)
                    return;
            if (node is LanneTra.Nodes.Types.IndexResultNode)
            {
                this.SelectNodeByURL(node.URL);
                return;
            }
            if (SelectNodeByURLName(node.URLName) != null)
                return;
            if (node.Parent != null && node.Parent is IECacheRecordNode)
                SelectNodeByURLName(node.Parent.URLName);
            else if (!NodeTypeAttribute.ContainsNodeType(node, "Index"))
                Common.ExplorerManager.OnNodeSelected(node);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Only ever sets the check here; OnAllowColumnGroup clears it when grouping is turned off.
        if (gridControl.GroupByBoxVisible)
            menuItemAllowColumnGroup.Checked = true;
        // Over a row the row's own menu opens (gridControl_MouseUp); under Mono this one opened too
        // and stayed open behind it.
        object item = gridControl.GetRenderableFromPoint(gridControl.PointToClient(Control.MousePosition));
        e.Cancel = item is Cell && !(item is GroupRowCell);
    }
    /// <summary>
    /// Opens the column chooser as a modal dialog over this view, acting on the grid's columns.
    /// </summary>
    private void OnColumns(object sender, EventArgs e)
    {
        try
        {
            GridColumnsForm form = new GridColumnsForm(gridControl);

            form.ShowDialog(this);
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Toggles fill mode: leaving it restores the column widths kept by the generator, and entering
    /// it stretches the columns to the grid width.
    /// </summary>
    private void OnFitGrid(object sender, EventArgs e)
    {
        try
        {
            if (menuItemFitGrid.Checked)
            {
                gridControl.ColumnsAutoSizeMode = ColumnAutoSizeMode.None;
                columnsGenerator.RestoreColumnsSizes();
                menuItemFitGrid.Checked = false;
            }
            else
            {
                gridControl.ColumnsAutoSizeMode = ColumnAutoSizeMode.Fill;
                menuItemFitGrid.Checked = true;
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Turning grouping off also sets SortGroupCount to 0, so existing groups are removed along
    /// with the group-by box.
    /// </summary>
    private void OnAllowColumnGroup(object sender, EventArgs e)
    {
        try
        {
            if (menuItemAllowColumnGroup.Checked)
            {
                gridControl.GroupByBoxVisible = false;
                menuItemAllowColumnGroup.Checked = false;
                gridControl.SortGroupCount = 0;
            }
            else
            {
                gridControl.GroupByBoxVisible = true;
                menuItemAllowColumnGroup.Checked = true;
            } 
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary>
    /// Key for saved layouts: the node's "GridOptions" type data when present, otherwise the
    /// runtime type name of ActiveNode, so views of the same kind share a layout.
    /// </summary>
    string GetNodeType(INode node)
    {
        object type = NodeTypeAttribute.FindNodeTypeData(node, "GridOptions");
        
        if (type != null)
            return type.ToString();
        return ActiveNode.GetType().ToString();
    }

    #region Saving Grid Settings
    /// <summary>
    /// Layout record for one node type, written by gridControl_SaveGridSeettings and applied by
    /// gridControl_LoadGridSettings.
    /// </summary>
    [Serializable()]
    [XmlType("GridSettings")]
    public class GridSortingRules
    {
        public int                          SortGroupCount = 0;
        public bool                         GroupByBoxVisible = false;
        /// <summary>
        /// Keyed by the column's DataPropertyName, which is how load matches saved entries to the
        /// new generator's columns.
        /// </summary>
        public Dictionary<string, ColumnInfo> Columns = new Dictionary<string, ColumnInfo>();
        /// <summary>
        /// Holds the GetNodeType key under which the record is stored.
        /// </summary>
        public string                       NodeType = "";

        /// <summary>
        /// Per-column width and visibility; SortOrder holds the SortDirection name, or "" when the
        /// column is not in the sort rules.
        /// </summary>
        public class ColumnInfo
        {
            public bool    Visible = false;
            public int     Width = 0;
            public string  DataPropertyName = "";
            public string  SortOrder = "";
            public ColumnInfo()
            {
            }
        }
    } 
    /// <summary>
    /// Builds a GridSortingRules from the grid and stores it under the node type. Sort rules are
    /// read first and every column afterwards; for example, sorting by "Name" descending with
    /// columns Name and Size gives Name {Descending, width, visible} and Size {"", width, visible}.
    /// </summary>
    private void gridControl_SaveGridSeettings()
    {
        try
        {
            if (Common.Config.RecentGridSettings == null)
                return;

            // The shared settings dictionary is the lock, so several views saving or loading at
            // once do not interleave.
            lock (Common.Config.RecentGridSettings)
            {
                // Nothing is saved before the first load, so a grid that was never set up cannot
                // overwrite a stored layout.
                if (!settingsLoaded)
                    return;
                GridSortingRules rules = new GridSortingRules();
                for (int i = 0; i < gridControl.SortRules.Count; i++)
                {
                    string name = gridControl.SortRules[i].Column.DataPropertyName;
                    // A column that appears in more than one sort rule keeps the direction of its
                    // first rule.
                    if (!rules.Columns.ContainsKey(name))
                    {
                        GridSortingRules.ColumnInfo dc = new GridSortingRules.ColumnInfo();

                        dc.DataPropertyName = name;
                        dc.SortOrder = gridControl.SortRules[i].Direction.ToString();
                        rules.Columns.Add(dc.DataPropertyName, dc);
                    }
                }
                foreach (Column col in gridControl.Columns)
                {
                    GridSortingRules.ColumnInfo dc;

                    if (!rules.Columns.TryGetValue(col.DataPropertyName, out dc))
                    {
                        dc = new GridSortingRules.ColumnInfo();
                        dc.DataPropertyName = col.DataPropertyName;
                        rules.Columns.Add(dc.DataPropertyName, dc);
                    }
                    dc.Visible = col.Visible;
                    dc.Width = col.Width;
                }
                rules.NodeType = GetNodeType(ActiveNode);
                rules.SortGroupCount = gridControl.SortGroupCount;
                rules.GroupByBoxVisible = gridControl.GroupByBoxVisible;
                Common.Config.addTypeGridSettings(rules);
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    /// <summary>
    /// Applies the stored layout for this node type to the freshly built columns. settingsLoaded is
    /// set even when no entry exists, so later saves go ahead; columns with no stored entry keep
    /// the generator's settings.
    /// </summary>
    private void gridControl_LoadGridSettings()
    {
        try
        {
            if (Common.Config.RecentGridSettings == null)
                return;
            lock (Common.Config.RecentGridSettings)
            {
                settingsLoaded = true;
                string type = GetNodeType(ActiveNode);
                GridSortingRules rules;
                GridSortingRules.ColumnInfo dci;
                
                if (!Common.Config.RecentGridSettings.TryGetValue(type, out rules))
                    return;
                // The sort rules are rebuilt in column order, not in the order they were saved.
                gridControl.SortRules.Clear();
                foreach (Column gc in gridControl.Columns)
                {
                    if (rules.Columns.TryGetValue(gc.DataPropertyName, out dci))
                    {
                        gc.Width = dci.Width;
                        gc.Visible = dci.Visible;
                        if (dci.SortOrder != "")
                        {
                            SortRule sr = new SortRule();
                            sr.Column = gc;
                            // Only "Ascending" maps to ascending; any other non-empty value sorts
                            // descending.
                            sr.Direction = dci.SortOrder == "Ascending" ? SortDirection.Ascending : SortDirection.Descending;
                            gridControl.SortRules.Add(sr);
                        }
                    }
                }
                gridControl.GroupByBoxVisible = rules.GroupByBoxVisible;
                gridControl.SortGroupCount = rules.SortGroupCount;
                // After the layout is applied the selection is reset and the grid scrolls back to
                // the top.
                gridControl.ClearSelection();
                if (gridControl.VisibleRowCount != 0)
                    gridControl.SetItemSelection(0, false);
                gridControl.VerticalScrollBar.Value = 0;
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }
    #endregion

    /// <summary>
    /// Raised when detection completes, possibly off the UI thread; the refresh is posted only
    /// while the view is open and has a handle.
    /// </summary>
    private void DetectFinished()
    {
        lock (synClosed)
        {
            if (closed)
                return;
            if (IsHandleCreated)
                BeginInvoke(new ThreadStart(Inv_DetectFinished));
        }
    }

    /// <summary>
    /// Rebinds the grid so detected values show, keeping the user's place: both scroll positions
    /// and the selected rows are captured before UpdateBinding and restored afterwards, with
    /// selection events suppressed.
    /// </summary>
    private void Inv_DetectFinished()
    {
        try
        {
            lock (synClosed)
                if (closed)
                    return;

            int verticalValue = gridControl.VerticalScrollBar.Value;
            int horizontalValue = gridControl.HorizontalScrollBar.Value;
            try
            {
                enableSelection = false;
                gridControl.BeginUpdate();
                object[] selectedObjects = null;

                if (gridControl.SelectedDataSourceItems != null && gridControl.SelectedDataSourceItems.Length > 0)
                    selectedObjects = gridControl.SelectedDataSourceItems;

                // Rebinding can reset selection and scrolling, which is why they were captured
                // above.
                gridControl.UpdateBinding();

                if (selectedObjects != null)
                {
                    gridControl.ClearSelection();
                    foreach (DataRowView drv in selectedObjects)
                        gridControl.SetDataSourceItemSelection(drv.Row, true);
                }
                gridControl.VerticalScrollBar.Value = verticalValue;
                gridControl.HorizontalScrollBar.Value = horizontalValue;
            }
            finally
            {
                gridControl.EndUpdate();
                enableSelection = true;
            }
        }
        catch (Exception ex)
        {
            Common.ExplorerManager.OnProcessException(ex);
        }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.gridControl = new Elegant.Grid.BoundGridControl();
        this.cellStyle1 = new Elegant.Grid.CellStyle();
        ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
        this.SuspendLayout();
        // 
        // contextMenu
        // 
        this.contextMenu.Name = "contextMenu";
        this.contextMenu.Size = new System.Drawing.Size(61, 4);
        // 
        // gridControl
        // 
        this.gridControl.CellHorizontalBorderColor = System.Drawing.SystemColors.Window;
        this.gridControl.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.cellStyle1});
        this.gridControl.CellVerticalBorderColor = System.Drawing.SystemColors.Window;
        this.gridControl.DataMember = null;
        this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridControl.DockRepositionExpected = false;
        this.gridControl.FocusedCell = null;
        this.gridControl.FullRowFocus = true;
        this.gridControl.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        this.gridControl.HeaderLeftHoveredCustomGlyphName = null;
        this.gridControl.HeaderLeftNormalCustomGlyphName = null;
        this.gridControl.HeaderRightHoveredCustomGlyphName = null;
        this.gridControl.HeaderRightNormalCustomGlyphName = null;
        this.gridControl.HorizontalScrollBarEnabled = false;
        this.gridControl.HorizontalScrollBarHeight = -1;
        this.gridControl.HorizontalScrollBarLargeChange = 595;
        this.gridControl.HorizontalScrollBarMaximum = 0;
        this.gridControl.HorizontalScrollBarSmallChange = 1;
        this.gridControl.HorizontalScrollBarValue = 0;
        this.gridControl.HorizontalScrollBarVisible = false;
        this.gridControl.Location = new System.Drawing.Point(0, 0);
        this.gridControl.Name = "gridControl";
        this.gridControl.ShowFocusRectangle = false;
        this.gridControl.ShowHorizontalScrollBarButtons = true;
        this.gridControl.ShowSelectionAlways = true;
        this.gridControl.ShowVerticalScrollBarButtons = true;
        this.gridControl.Size = new System.Drawing.Size(599, 248);
        this.gridControl.TabIndex = 1;
        this.gridControl.VerticalScrollBarEnabled = false;
        this.gridControl.VerticalScrollBarLargeChange = 1;
        this.gridControl.VerticalScrollBarMaximum = 0;
        this.gridControl.VerticalScrollBarSmallChange = 1;
        this.gridControl.VerticalScrollBarValue = 0;
        this.gridControl.VerticalScrollBarVisible = false;
        this.gridControl.VerticalScrollBarWidth = -1;
        this.gridControl.SelectionChanged += new System.EventHandler(this.gridControl_SelectionChanged);
        this.gridControl.DoubleClick += new System.EventHandler(this.gridControl_DoubleClick);
        this.gridControl.ModifyCellDisplayValue += new Elegant.Grid.CellDataEventHandler(this.gridControl_ModifyCellDisplayValue);
        this.gridControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.gridControl_KeyUp);
        this.gridControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseDown);
        this.gridControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridControl_MouseUp);
        this.gridControl.ColumnWidthChanged += new Elegant.Grid.ColumnEventHandler(this.gridControl_ColumnWidthChanged);
        this.gridControl.ModifyCellStyle += new Elegant.Grid.ModifyCellStyleEventHandler(this.gridControl_ModifyCellStyle);
        // 
        // cellStyle1
        // 
        this.cellStyle1.AllowEdit = false;
        // 
        // GridView
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.gridControl);
        this.Name = "GridView";
        this.Size = new System.Drawing.Size(599, 248);
        ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// Signature used to post FinishFillNodes to the UI thread with the replaced generator as its
    /// argument.
    /// </summary>
    private delegate void CleanUpDelegate(IGridColumnsGenerator oldColumnsGenerator);

}
}
