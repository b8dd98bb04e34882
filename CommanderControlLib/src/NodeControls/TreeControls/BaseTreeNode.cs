/*
 * Tree rows mirror a node model in a GlacialTreeList tree: each row copies the model's text,
 * colors, icon and check state, then follows the model through the events it subscribes to in
 * Hook. Model events can arrive on any thread, so each handler marshals the work to the tree's UI
 * thread with Invoke or BeginInvoke, and the Inv_ methods run there and send exceptions to the
 * explorer manager. Container rows add a placeholder child, start reading the model when expanded,
 * and rebuild their rows when the model updates. Append rows instead add children batch by batch
 * between a reset and a read-finished event. SetDisposed ends a row's life once by unhooking the
 * events and leaving the tree map.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GlacialComponents.Controls.GlacialTreeList;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using System.Drawing;
using dorlafen.Interfaces;
using TarpanNET.Controls;
using CommanderControlLib.Controls;
using CommanderControlLib.NodeControls.ContextMenus;
using LanneTra.NodesLogic;
using GTLTreeView = CommanderControlLib.Controls.GTLTreeView;

namespace CommanderControlLib.NodeControls.TreeControls
{
  //----------------------------------------------------------------------------
  public class BaseTreeNode : GTLTreeNode
  {
    /// <summary>
    /// The model this row shows; Hook subscribes to its events and Unhook removes them.
    /// </summary>
    protected INode node;
    protected IGuiFactory factory;

    /// <summary>
    /// Set only by SetDisposed; once true, TreeView returns null and TreeIsActive returns false,
    /// which ends most handlers early.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// When true, a view opens on a double click instead of on selection.
    /// </summary>
    protected bool openDoubleClickMode;
    /// <summary>
    /// When true, selection expands the row and a double click opens no view and doesn't toggle
    /// expansion.
    /// </summary>
    protected bool expandMode;

    /// <summary>
    /// The map this row was added to, kept so that RemoveFromTreeMap can take the row out later.
    /// </summary>
    protected ITreeMap treeMap;

    /// <summary>
    /// Hook is virtual and is called here, so overrides in derived rows run before their own
    /// constructor bodies and can rely only on field initializers and the base state.
    /// </summary>
    public BaseTreeNode(INode node, IGuiFactory factory)
    {
      this.factory = factory;
      this.node = node;

      ForeColor = node.Color;
      BackColor = node.BackgroundColor;

      Font = Common.UpdateFont(Common.Config.DefaultFont);
      ImageIndex = SelectedImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);
      Text = node.Name;

      // Two empty sub items give the row cells beyond its text.
      SubItems.Add("");
      SubItems.Add("");

      // The cast keeps the number, so the model's check values must line up with CheckState
      // (Unchecked 0, Checked 1, Indeterminate 2).
      CheckState = (CheckState)node.CheckState;
      Hook();
    } // constructor

    /// <summary>
    /// Handles removals from this row's children: the removed row loses its own rows and is
    /// disposed, so it leaves the map and stops listening to its model. The cast requires every
    /// child to be a BaseTreeNode.
    /// </summary>
    private void Nodes_ChangedEvent(object source, GTChangedEventArgs e)
    {
      if (e.ChangedType == GTChangedTypes.Remove)
      {
        e.TreeNode.Nodes.Clear();
        ((BaseTreeNode)e.TreeNode).SetDisposed();
      }
    } // Nodes_ChangedEvent

    protected void node_Disposed(ICallDisposable node)
    {
      SetDisposed();
    } // node_Disposed

    /// <summary>
    /// Check changes from the model reach only a ReportCheckedTreeView whose handle exists and
    /// whose ProcessChecks is on. The change is posted asynchronously, so the model's thread
    /// doesn't wait.
    /// </summary>
    private void node_CheckChange(NodeCheckState state)
    {
      ReportCheckedTreeView tree = TreeView as ReportCheckedTreeView;
      if (tree != null)
      {
        if (tree.IsHandleCreated && tree.ProcessChecks)
        {
          tree.BeginInvoke(
            new CheckChangedDelegateInternal(Inv_node_CheckChange), new object[] {tree, state }); 
        }
      }
    } // node_CheckChange

    private void Inv_node_CheckChange(ReportCheckedTreeView checkedTreeView, NodeCheckState state)
    {
      try
      {
        // The flag is raised around the assignment and lowered in finally, so it can't stay raised
        // if the setter throws.
        checkedTreeView.ProcessingCheckEvent = true;
        CheckState = (CheckState)state;
      }
      finally
      {
        checkedTreeView.ProcessingCheckEvent = false;
      }
    } // Inv_node_CheckChange
    
    /// <summary>
    /// Signature used to post a check change with its target tree through BeginInvoke.
    /// </summary>
    private delegate void CheckChangedDelegateInternal(
      ReportCheckedTreeView checkedTreeView, NodeCheckState state);

    /// <summary>
    /// Invoke is synchronous: the thread that raised UpdateColor waits until the UI thread has
    /// applied the colors. Nothing happens once the row is disposed or before the tree has a
    /// handle.
    /// </summary>
    private void node_UpdateColor(INode node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.Invoke(new INodeDelegate(Inv_node_UpdateColor), new object[] {node});
        }
    } // node_UpdateColor

    private void node_UpdateIcon(INode node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.Invoke(new INodeDelegate(Inv_node_UpdateIcon), new object[] { node });
        }
    } // node_UpdateIcon

    /// <summary>
    /// Exceptions are caught here because this runs as a marshaled delegate; uncaught, they would
    /// surface on the UI thread or in the caller of Invoke.
    /// </summary>
    private void Inv_node_UpdateColor(INode node)
    {
      try
      {
        ForeColor = node.Color;
        BackColor = node.BackgroundColor;
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_UpdateColor

    private void Inv_node_UpdateIcon(INode node)
    {
      try
      {
        ImageIndex = SelectedImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_UpdateIcon

    /// <summary>
    /// Each subscription here must have a matching removal in Unhook, or a disposed row keeps
    /// reacting to its model.
    /// </summary>
    protected virtual void Hook()
    {
      Nodes.ChangedEvent += new GTChangedEventHandler(Nodes_ChangedEvent);

      node.Disposed += new ICallDisposableDelegate(node_Disposed);
      node.UpdateIcon += new INodeDelegate(node_UpdateIcon);
      node.UpdateColor += new INodeDelegate(node_UpdateColor);
      node.CheckChange += new CheckChangedDelegate(node_CheckChange);
    } // Hook

    /// <summary>
    /// Removing a new delegate instance works because delegates compare equal by target and method.
    /// </summary>
    protected virtual void Unhook()
    {
      Nodes.ChangedEvent -= new GTChangedEventHandler(Nodes_ChangedEvent);

      node.Disposed -= new ICallDisposableDelegate(node_Disposed);

      node.UpdateIcon -= new INodeDelegate(node_UpdateIcon);
      node.UpdateColor -= new INodeDelegate(node_UpdateColor);
      node.CheckChange -= new CheckChangedDelegate(node_CheckChange);
    } // Unhook

    /// <summary>
    /// Tells the explorer about the selection first, then opens a view only for a viewable model
    /// whose read has finished and isn't running.
    /// </summary>
    public virtual void OnSelect(object sender)
    {
      Common.ExplorerManager.OnNodeSelected(node);
      // Chosen again, the node's updates open its view again.
      if (node is StorageNode)
        ((StorageNode)node).FreedForCleaning = false;
      if (!openDoubleClickMode)
      {
        if (node.CanView && !node.IsReading && node.NodesReaded)
        {
          Common.ExplorerManager.OnOpenView(node);
        }
      }
    } // OnSelect

    public virtual void OnBeforeExpand(object sender, GTLEventArgs args)
    {
    } // OnBeforeExpand

    /// <summary>
    /// Builds a fresh context menu for the model on every mouse up and shows it at the cursor. The
    /// button isn't checked here, and the method always returns true.
    /// </summary>
    public virtual bool OnMouseUp(object sender, MouseEventArgs e)
    {
      IContextMenu cm = factory.CreateContextMenu(node);      
        cm.ContextMenu.Show(TreeView.PointToScreen(e.Location));
        return true;
    } // OnMouseUp

    public virtual void OnKeyDown(object sender, KeyEventArgs e)
    {
    } // OnKeyDown

    /// <summary>
    /// In double-click mode without expand mode, a double click opens the view the same way
    /// OnSelect otherwise would. Without expand mode it then toggles expansion in any case.
    /// </summary>
    public virtual void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (openDoubleClickMode)
      {
        if (!expandMode)
        {
          if (node.CanView && !node.IsReading && node.NodesReaded)
          {
            Common.ExplorerManager.OnOpenView(node);
          }
        }
      }

      if (!expandMode)
        if (IsExpanded)
          Collapse();
        else
          Expand();
    } // OnMouseDoubleClick

    protected virtual void NodeFirstFill(INode node)
    {
    } // NodeFirstFill

    public virtual void NodeRefill(INode node)
    {
    } // NodeRefill

    /// <summary>
    /// Registers this row and, recursively, all its current rows in the tree's map. The map is
    /// stored for RemoveFromTreeMap. The result is true even when the tree or its map is null and
    /// nothing was added.
    /// </summary>
    public virtual bool AddToTreeMap(GTLTreeView treeView)
    {
      if (treeView != null)
      {
        if (treeView.TreeMap != null)
        {
          treeMap = treeView.TreeMap;
          treeMap.AddTreeNodeToMap(this);
          foreach (BaseTreeNode node in Nodes)
          {
            node.AddToTreeMap(treeView);
          }
        }
      }
      return true;
    } // AddToTreeMap

    /// <summary>
    /// Only this row leaves the map; its child rows leave it when they are themselves disposed.
    /// </summary>
    public virtual void RemoveFromTreeMap()
    {
      if (treeMap != null)
        treeMap.RemoveTreeNodeFromMap(this);
    } // RemoveFromTreeMap

    /// <summary>
    /// Pushes this row's check state down to its direct children after they are rebuilt. A
    /// recursive CheckedTreeView marks every child Indeterminate whenever this row is not
    /// Unchecked. A ReportCheckedTreeView gives unchecked models Checked or Unchecked.
    /// </summary>
    protected void CheckIntermediate()
    {
      CheckedTreeView tree = 
        TreeView as CheckedTreeView;
      if (tree != null && tree.Recursive)
      {
        if (CheckState != CheckState.Unchecked)
        {
          foreach (BaseTreeNode node in Nodes)
          {
            node.Intermediate = true;
          }
        }
      }
      else
      {
        // Indeterminate counts as Unchecked here: a row in Indeterminate state sets its unchecked
        // children to Unchecked.
        ReportCheckedTreeView reportTree = TreeView as ReportCheckedTreeView;
        if (reportTree != null)
        {
          CheckState checkState = CheckState.Checked;
          if (CheckState != CheckState.Checked)
          {
            checkState = CheckState.Unchecked;
          }
          // Iterates over a snapshot so that rows changing while check states are set can't break
          // the enumeration.
          foreach (BaseTreeNode node in
            new System.Collections.ArrayList(Nodes))
          {
            if (!node.INode.IsChecked)
            {
              bool needCheck = true;
              CheckableNode parent =
                node.INode.Parent as CheckableNode;
              if (parent != null)
              {
                // TryGetValue overwrites needCheck. With a standard dictionary a missing URL name
                // gives false, so under a CheckableNode parent a child is set only when its entry
                // is true.
                parent.ChecksMap.TryGetValue(node.INode.URLName, out needCheck);
              }
              if (needCheck)
              {
                node.CheckState = checkState;
              }
            }
          }
        }
      }
    } // CheckIntermediate

    /// <summary>
    /// Runs at most once per row: the flag is set first, so TreeView turns null for any code that
    /// runs afterwards. Then the model events are removed, and then the row leaves the map.
    /// </summary>
    internal void SetDisposed()
    {
      if (!disposed)
      {
        disposed = true;

        Unhook();

        RemoveFromTreeMap();
      }
    } // SetDisposed

    public void UpdateFont()
    {
      Font = Common.UpdateFont(Common.Config.DefaultFont);
    } // UpdateFont

    #region Properties
    /// <summary>
    /// Зачем это свойство? Оно определяет, стоит ли обновлять дерево в данный
    /// момент? Если нет, то операции обновления должны завершаться, отказываясь
    /// от физического обновления дерева, поскольку в этом случае компонент Winforms 
    /// все равно будет забирать ресурсы на обновление. Во внешних функциях
    /// должны быть предусмотрены EndInvoke для всех BeginInvoke.
    /// Для чего может понадобиться такое: например, в 
    /// PP2 дерево с договором состоит из множества компонентов. И некоторые
    /// компоненты повторяются в карточке договора. Таким образом, одна операция 
    /// обновления приводит к физическому обновлению в двух местах. 
    /// Однако, во втором случае обновления, которое приводится Delegate-ом в UIThread,
    /// дерево на которое посылается обновление, не активно! Поэтому фактическое
    /// обновление по каждому Delegate-у не происображдит от-за того, что оно не активно.
    /// Соотвественно, появляется желание обновлять активное дерево первым. Для этого
    /// оба дерева (оба раза) получат обновление, но элемент с неактивным деревом завершится,
    /// но не осуществит обновления, позволив это выполнить первому.
    /// </summary>
    public bool TreeIsActive
    {
      get
      {
        if (disposed)
          return false;
        // The tree counts as active unless its direct parent is a DockContent that sits in a pane
        // and is not that pane's active content.
        DockContent content = ((Control)TreeList).Parent as DockContent;
        return ((content == null) ||
          (content.Pane == null) ||
          (content.Pane.ActiveContent == content));
      }
    } // get 

    /// <summary>
    /// Null once disposed, and null when the host list is not a GTLTreeView; callers check for null
    /// before using it.
    /// </summary>
    public GTLTreeView TreeView
    {
      get
      {
        if (disposed)
          return null;
        return TreeList as GTLTreeView;
      }
    } // TreeView

    public INode INode
    {
      get
      {
        return node;
      }
    } // INode

    public bool OpenDoubleClickMode
    {
      get
      {
        return openDoubleClickMode;
      }
      set
      {
        openDoubleClickMode = value;
      }
    } // OpenDoubleClickMode

    /// <summary>
    /// Setting false gives Unchecked, not the state held before Indeterminate.
    /// </summary>
    public bool Intermediate
    {
      get
      {
        return CheckState == CheckState.Indeterminate;
      }
      set
      {
        if (value)
          CheckState = CheckState.Indeterminate;
        else
          CheckState = CheckState.Unchecked;
      }
    } // get set

    public bool Disposed
    {
      get
      {
        return disposed;
      }
    } // disposed
    #endregion

  } // class BaseTreeNode
  //----------------------------------------------------------------------------
  public class ContainerTreeNode : BaseTreeNode
  {
    /// <summary>
    /// Placeholder row that shows read progress. After a refill that builds no new placeholder,
    /// this field can still hold one that is no longer in any tree.
    /// </summary>
    protected ProcessingTreeNode processingTreeNode;
    /// <summary>
    /// Set by the first OnBeforeExpand; nothing here resets it. An update opens a view only after
    /// expansion has started.
    /// </summary>
    protected bool expandStarted;
    /// <summary>
    /// When false, only update events flagged as suppressed reach the UI.
    /// </summary>
    protected bool processUpdate = true;
    
    /// <summary>
    /// Guards progress, which the model's thread writes and the UI thread reads.
    /// </summary>
    private object synProgress = new object();
    private string[] progress;

    /// <summary>
    /// NodeFirstFill runs after the base constructor, so the events are already hooked when the
    /// placeholder is added.
    /// </summary>
    public ContainerTreeNode(INode node, IGuiFactory factory)
      : base(node, factory)
    {
      NodeFirstFill(node);
    }

    private delegate void ProgressSupressedDelegate(string[] progress);

    /// <summary>
    /// With waitForAll, EndInvoke blocks the raising thread until the UI thread has finished
    /// Inv_node_Update.
    /// </summary>
    private void node_Update(ICallUpdatable node, bool supress, bool waitForAll)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          if (processUpdate || supress)
          {
            IAsyncResult result = TreeView.BeginInvoke(new INodeDelegate(
              Inv_node_Update), new object[] { node });
            if (waitForAll)
            {
              TreeView.EndInvoke(result);
            }
          }
        }
    } // node_Update

    private void Inv_node_Update(INode node)
    {
      try
      {
        ForeColor = node.Color;
        BackColor = node.BackgroundColor;
        Font = Common.UpdateFont(Common.Config.DefaultFont);
        Text = node.Name;

        // NodeRefill may replace processingTreeNode, so the progress below is cleared on whichever
        // placeholder it left.
        NodeRefill(node);

        if (processingTreeNode != null)
        {
          processingTreeNode.SetProgress(null);
        }

        if (TreeIsActive)
        {
          if (!openDoubleClickMode)
          {
            if (expandStarted)
            {
              // The read that follows the freeing of a closed view's files opens no view.
              if (Selected && !(node is StorageNode && ((StorageNode)node).FreedForCleaning))
              {
                Common.ExplorerManager.OnOpenView(this.node);
              }
            }
          }
        }
        // TreeView is read again because the work above can dispose this row and make it null.
        if (TreeView != null)
        {
          TreeView.Update();
        }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_Update

    /// <summary>
    /// Inserts are posted asynchronously; Inv_node_Insert checks Disposed because the row may be
    /// disposed before the UI runs it.
    /// </summary>
    private void node_Insert(ICallInsertRemove node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.BeginInvoke(new INodeDelegate(Inv_node_Insert), new object[] { node });
        }
    } // node_Insert

    private void Inv_node_Insert(INode node)
    {
      try
      {
        if (Disposed)
          return;

        // Locking the tree serializes this with refills, progress and removals on the same tree.
        lock (TreeView)
        {
          CommanderControlLib.Controls.BaseTreeViewControl treeViewControl =
            TreeView.Parent as CommanderControlLib.Controls.BaseTreeViewControl;
          if (treeViewControl != null)
          {
            // A row is created only when no row in this tree control already shows the inserted
            // model, so an insert adds no second row.
            List<BaseTreeNode> allNodes = treeViewControl.GetTreeNodes(node);
            if (allNodes == null || allNodes.Count == 0)
            {
              BaseTreeNode childNode = MainFactory.CreateTreeNode(node);
              if (childNode != null)
              {
                Nodes.Add(childNode);
                childNode.AddToTreeMap(TreeView);
                // The new child takes Checked only when this row is Checked; Unchecked and
                // Indeterminate both give Unchecked.
                if (CheckState == CheckState.Unchecked
                  || CheckState == CheckState.Indeterminate)
                {
                  childNode.CheckState = CheckState.Unchecked;
                }
                else
                {
                  childNode.CheckState = CheckState.Checked;
                }
                Expand();
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_Insert

    /// <summary>
    /// Suppressed progress is passed with the call and may create and insert the placeholder. Other
    /// progress only updates an existing placeholder that is still in a tree.
    /// </summary>
    private void ContainerTreeNode_Progress(string[] progress, bool suppress)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          if (suppress)
          {
            TreeView.BeginInvoke(new ProgressSupressedDelegate(
              Inv_ContainerTreeNode_Progress_Supressed), new object[] { progress });
          }
          else
          {
            // Only the latest array is kept: if arrays A then B arrive before the UI runs either
            // post, both posts show B.
            lock (synProgress)
            {
              this.progress = progress;
            }
            TreeView.BeginInvoke(new ThreadStart(
              Inv_ContainerTreeNode_Progress));
          }
        }
    } // ContainerTreeNode_Progress

    private void Inv_ContainerTreeNode_Progress()
    {
      try
      {
        if (TreeView != null)
          lock (TreeView)
          {
            if (processingTreeNode != null)
              if (processingTreeNode.TreeView != null)
              {
                lock (synProgress)
                {
                  processingTreeNode.SetProgress(progress);
                }
              }
          }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_ContainerTreeNode_Progress

    /// <summary>
    /// The placeholder is created if missing and put back at index 0 when it is not in a tree, so
    /// the progress always shows as the first row.
    /// </summary>
    private void Inv_ContainerTreeNode_Progress_Supressed(string[] progress)
    {
      try
      {
        if (TreeView != null)
          lock (TreeView)
          {
            if (processingTreeNode == null)
            {
              processingTreeNode = new ProcessingTreeNode(node);
            }
            if (processingTreeNode.TreeView == null)
            {
              Nodes.Insert(0, processingTreeNode);
            }
            processingTreeNode.SetProgress(progress);
          }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_ContainerTreeNode_Progress_Supressed

    private void node_Remove(ICallInsertRemove node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.Invoke(new INodeDelegate(Inv_node_Remove), new object[] { node });
        }
    } // node_Remove

    /// <summary>
    /// Uses the map to find every row of the removed model, in any part of this tree, and removes
    /// only the rows that belong to this tree. It iterates over a copy because removing rows may
    /// change the lists the map holds.
    /// </summary>
    private void Inv_node_Remove(INode node)
    {
      try
      {
        lock (TreeView)
        {
          List<BaseTreeNode> nodes = null;
          if (treeMap != null)
            if (treeMap.GetTreeNodes(node, out nodes))
              if (nodes != null)
                foreach (BaseTreeNode treeNode in nodes.ToArray())
                {
                  if (treeNode.TreeView == TreeView)
                    treeNode.Remove();
                }
        }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_Remove

    /// <summary>
    /// A select request opens the child's view only if the child is a direct row of this container;
    /// population is requested whether or not it is found.
    /// </summary>
    private void node_Select(INode child)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.BeginInvoke(new INodeDelegate(Inv_node_Select), new object[] { child });
        }
    } // node_Select

    private void Inv_node_Select(INode child)
    {
      try
      {
        if (TreeView != null)
        {
          Common.ExplorerManager.OnPopulateNode(child);
          foreach (BaseTreeNode node in Nodes)
            if (node.INode == child)
            {
              Common.ExplorerManager.OnOpenView(node.INode);
              break;
            }
        }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_Select

    /// <summary>
    /// The casts require the model to be a BaseContainerNode, or construction throws. The base
    /// hooks are attached last.
    /// </summary>
    protected override void Hook()
    {
      node.Update += new ICallUpdatableFlagDelegate(node_Update);
      node.Insert += new ICallInsertRemoveDelegate(node_Insert);
      node.Remove += new ICallInsertRemoveDelegate(node_Remove);

      ((BaseContainerNode)node).Progress += new BaseContainerNode.ProgressDelegate(ContainerTreeNode_Progress);

      ((BaseContainerNode)node).Select += new INodeDelegate(node_Select);
      base.Hook();
    }  // Hook

    protected override void Unhook()
    {
      node.Update -= new ICallUpdatableFlagDelegate(node_Update);
      node.Insert -= new ICallInsertRemoveDelegate(node_Insert);
      node.Remove -= new ICallInsertRemoveDelegate(node_Remove);

      ((BaseContainerNode)node).Progress -= new BaseContainerNode.ProgressDelegate(ContainerTreeNode_Progress);
      ((BaseContainerNode)node).Select -= new INodeDelegate(node_Select);
      base.Unhook();
    } // Unhook

    /// <summary>
    /// Starts a read when the model has neither finished reading nor been partially cleared.
    /// Otherwise it drops a leading placeholder: rows [placeholder] over three model children
    /// become empty, and the refill noted below builds three rows. Rows [placeholder, a, b] are
    /// left as [a, b].
    /// </summary>
    public override void OnBeforeExpand(object sender, GTLEventArgs args)
    {
      expandStarted = true;

      if (!node.IsReading)
      {
        if (!node.NodesReaded && !node.IsPartialyCleared)
          node.StartRead();
        else
        {
          // Removing the placeholder and finding no children left triggers a refill from the model.
          if (Nodes.Count > 0 && Nodes[0] is ProcessingTreeNode)
          {
            if (TreeView != null)
            {
              Nodes.RemoveAt(0);
              if (node.Nodes.Count > 0)
              {
                if (Nodes.Count == 0)
                {
                  NodeRefill(node);
                }
              }
            }
          }
        }
      }
    } // OnBeforeExpand

    /// <summary>
    /// With expand mode, selection expands a collapsed row or reruns OnBeforeExpand on an expanded
    /// one. Without it, OnBeforeExpand runs after the base selection, so selecting a row can start
    /// its read.
    /// </summary>
    public override void OnSelect(object sender)
    {
      if (expandMode)
      {
        if (!IsExpanded)
        {
          Expand();
        }
        else
        {
          OnBeforeExpand(sender, null);
        }
      }

      base.OnSelect(sender);

      if (!expandMode)
      {
        OnBeforeExpand(null, null);
      }
    } // OnSelect

    /// <summary>
    /// Gives the row a single placeholder child before anything is read, and leaves it collapsed
    /// until the user expands it.
    /// </summary>
    protected override void NodeFirstFill(INode node)
    {
      processingTreeNode = new ProcessingTreeNode(node);
      Nodes.Add(processingTreeNode);

      Collapse();
    } // NodeFirstFill

    /// <summary>
    /// Rebuilds all rows from the model under the tree lock, inside a node-list change bracket that
    /// is closed in finally. A model that is still reading with children c1 and c2 gives
    /// [placeholder, c1, c2]. A model that has neither read, nor is reading, nor was partially
    /// cleared gets a lone placeholder and is collapsed.
    /// </summary>
    public override void NodeRefill(INode node)
    {
      try
      {
        GTLTreeView treeView = TreeView;
        if (treeView != null)
        {
          lock (treeView)
          {

            ImageIndex = SelectedImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);

            try
            {

              treeView.BeginNodeListChange();
              // A child that was selected is selected again among the children built anew.
              INode selectedChild = null;
              foreach (GTLTreeNode child in Nodes)
              {
                if (child.Selected && child is BaseTreeNode)
                  selectedChild = ((BaseTreeNode)child).INode;
              }
              Nodes.Clear();

              if (node.NodesReaded || node.IsReading || node.IsPartialyCleared)
              {
                // The model's child collection is locked while it is enumerated.
                lock (this.node.Nodes)
                {
                  List<BaseTreeNode> items = new List<BaseTreeNode>();
                  try
                  {
                    if (node.IsReading)
                    {
                      processingTreeNode = new ProcessingTreeNode(node);
                      items.Add(processingTreeNode);
                    }

                    foreach (INode n in this.node.Nodes)
                    {
                      BaseTreeNode btn =
                        MainFactory.CreateTreeNode(n);
                      if (btn != null)
                      {
                        items.Add(btn);
                        btn.AddToTreeMap(treeView);
                      }
                    }
                  }
                  finally
                  {
                    // Rows are added in finally, so rows built before an exception still appear,
                    // are selected again and get their check states.
                    Nodes.AddRange(items.ToArray());
                    foreach (BaseTreeNode item in items)
                    {
                      if (item.INode == selectedChild)
                        treeView.SafeSelect(item);
                    }
                    CheckIntermediate();
                    Common.ImageKeeper.SyncronizeImageLists();
                  }
                }
              }
              else
              {
                processingTreeNode = new ProcessingTreeNode(node);
                Nodes.Add(processingTreeNode);

                Collapse();
              }

            }
            finally
            {
              treeView.EndNodeListChange();
              // Column sizes are fixed after the change bracket closes, once the new rows are in
              // place.
              treeView.FixColumnsSize();
            }
          }
        }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // NodeRefill
  } // class ContainerTreeNode
  //----------------------------------------------------------------------------
  public class AppendTreeNode : ContainerTreeNode
  {
    /// <summary>
    /// True from a reset until ReadFinished; meanwhile OnBeforeExpand does nothing, so an expand
    /// neither starts a read nor drops the placeholder.
    /// </summary>
    bool appendProcess;

    public AppendTreeNode(INode node, IGuiFactory factory)
      : base(node, factory)
    {
      // Plain updates are ignored, so rows grow through AddedChilds batches rather than full
      // refills.
      processUpdate = false;
    }  // constructor

    protected override void Hook()
    {
      node.AddedChilds += new AddedChildsDelegate(node_AddedChilds);
      node.ResetChilds += new INodeDelegate(node_ResetChilds);
      node.ReadFinished += new INodeDelegate(node_ReadFinished);
      base.Hook();
    } // Hook

    protected override void Unhook()
    {
      node.AddedChilds -= new AddedChildsDelegate(node_AddedChilds);
      node.ResetChilds -= new INodeDelegate(node_ResetChilds);
      node.ReadFinished -= new INodeDelegate(node_ReadFinished);
      base.Unhook();
    } // Unhook

    public override void OnBeforeExpand(object sender, GTLEventArgs args)
    {
      if (!appendProcess)
      {
        base.OnBeforeExpand(sender, args);
      }
    }  // OnBeforeExpand

    private void node_ReadFinished(INode node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.BeginInvoke(new INodeDelegate(Inv_node_ReadFinished),
            new object[] { node });
        }
    } // node_ReadFinished

    /// <summary>
    /// Ends the append phase and clears the progress text. processingTreeNode must be set, which
    /// NodeFirstFill guarantees unless it is overridden.
    /// </summary>
    private void Inv_node_ReadFinished(INode node)
    {
      try
      {
        if (TreeView != null)
          lock (TreeView)
          {
            appendProcess = false;
            processingTreeNode.SetProgress(null);
            OnReadFinished();
            TreeView.FixColumnsSize();
          }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_ReadFinished

    private void node_AddedChilds(INode node, INodeCollection childs)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          // Called on the UI thread, the batch is applied at once; from other threads it is
          // posted.
          if (TreeView.InvokeRequired)
          {
            TreeView.BeginInvoke(new AddedChildsDelegate(Inv_node_AddedChilds),
              new object[] { node, childs });
            return;
          }
          Inv_node_AddedChilds(node, childs);
        }
    } // node_AddedChilds

    private void Inv_node_AddedChilds(INode node, INodeCollection childs)
    {
      try
      {
        if (TreeView != null)
          lock (TreeView)
          {
            OnAddedChilds(node, childs);
          }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_AddedChilds

    /// <summary>
    /// Invoke is synchronous, so the rows are cleared before the raising thread goes on; batches it
    /// posts later land after the reset.
    /// </summary>
    private void node_ResetChilds(INode node)
    {
      if (TreeView != null)
        if (TreeView.IsHandleCreated)
        {
          TreeView.Invoke(new INodeDelegate(Inv_node_ResetChilds),
            new object[] { node });
        }
    } // node_ResetChilds

    private void Inv_node_ResetChilds(INode node)
    {
      try
      {
        if (TreeView != null)
          lock (TreeView)
          {
            appendProcess = true;
            OnResetChilds(node);
          }
      }
      catch (Exception ex)
      {
        Common.ExplorerManager.OnProcessException(ex);
      }
    } // Inv_node_ResetChilds

    /// <summary>
    /// Drops the placeholder once expansion has started or the read is done, then opens a view for
    /// a selected row unless double-click mode is on or the tree is passive.
    /// </summary>
    protected virtual void OnReadFinished()
    {
      if (expandStarted || node.NodesReaded)
      {
        if (Nodes.Count > 0)
        {
          if (Nodes[0] is ProcessingTreeNode)
          {
            Nodes.RemoveAt(0);
          }
        }
      }


      if (!openDoubleClickMode)
      {
        if (Selected)
        {
          if (!TreeView.PasiveMode)
          {
            Common.ExplorerManager.OnOpenView(node);
          }
        }
      }
    } // OnReadFinished

    protected virtual void OnAddedChilds(INode node, INodeCollection childs)
    {
      AddNodes(childs);
    } // OnAddedChilds

    /// <summary>
    /// Replaces every row with a fresh placeholder inside a node-list change bracket that is closed
    /// even on failure.
    /// </summary>
    protected virtual void OnResetChilds(INode node)
    {
      try
      {
        TreeView.BeginNodeListChange();

        Nodes.Clear();
        processingTreeNode = new ProcessingTreeNode(node);
        Nodes.Add(processingTreeNode);
      }
      finally
      {
        TreeView.EndNodeListChange();
      }
    } // OnResetChilds

    /// <summary>
    /// Creates rows for a batch while holding the batch's lock and registers them in the map, then
    /// adds them in one change bracket. With existing rows "a" and "b", a batch of "b" and "c" adds
    /// only "c". The text list isn't extended during the batch, so two new rows with the same text
    /// are both added.
    /// </summary>
    protected void AddNodes(INodeCollection childs)
    {
      lock (TreeView)
      {
        List<BaseTreeNode> items = new List<BaseTreeNode>();
        try
        {
          lock (childs)
            foreach (INode node in childs)
            {
              BaseTreeNode btn = MainFactory.CreateTreeNode(node);
              if (btn != null)
              {
                btn.AddToTreeMap(TreeView);
                items.Add(btn);
              }
            }
        }
        finally
        {
          try
          {
            TreeView.BeginNodeListChange();

            List<string> texts = new List<string>();
            foreach (BaseTreeNode node in Nodes)
              texts.Add(node.Text);

            // A child already shown under the same text is not added again, and leaves the map
            // and the model's events.
            foreach (BaseTreeNode item in items)
              if (!texts.Contains(item.Text))
                Nodes.Add(item);
              else
                item.SetDisposed();

            CheckIntermediate();
          }
          finally
          {
            if (TreeView != null)
            {
              TreeView.EndNodeListChange();
            }
          }

          // Image lists are synchronized after the icons of the new rows have been looked up.
          Common.ImageKeeper.SyncronizeImageLists();
        }
      }
    } // AddNodes
  } // class AppendTreeNode
}
