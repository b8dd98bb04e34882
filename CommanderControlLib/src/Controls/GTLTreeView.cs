/*
 * Tree-list control built on GlacialTreeList that shows nodes in three columns (items plus two
 * counter columns) and keeps the item column stretched to the free width. It forwards selection,
 * expansion, key, mouse-up and double-click events to the BaseTreeNode involved, passing the
 * parent control. A lock flag guarded by a shared monitor lets code change the selection without
 * the handlers reacting. PasiveMode stops select, key and mouse-up forwarding, and a double-click
 * then only toggles expansion. Keyboard selection is forwarded only after PreviewKeyDown has
 * marked a navigation key, while mouse selection is driven from MouseUp, and each handler passes
 * caught exceptions to the explorer manager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialTreeList;
using GlacialComponents.Controls.GTLCommon;
using CommanderControlLib.NodeControls.TreeControls;
namespace CommanderControlLib.Controls
{
    public class GTLTreeView : GlacialTreeList
    {
        /// Декларации.
        protected GTLColumn columnItems = new GTLColumn();
        protected GTLColumn columnCount = new GTLColumn();
        protected GTLColumn columnTotal = new GTLColumn();

        /// <summary>
        /// When true, FixColumnsSize gives both counter columns a minimum width of 35 pixels; it
        /// does not hide them.
        /// </summary>
        public bool CountersColumnsEnabled = true;

        /// <summary>
        /// Set by Lock and cleared by Unlock; while true, the select, expand, key, mouse-up and
        /// double-click handlers return without forwarding anything to the node.
        /// </summary>
        private bool lockProcessing;
        private ITreeMap treeMap;
        private object sync = new object();
        /// <summary>
        /// Set by PreviewKeyDown for navigation keys and cleared after every BeforeSelect, so only
        /// a selection caused by one of those keys reaches the node through BeforeSelect.
        /// </summary>
        private bool acceptSelect = false;
        /// <summary>
        /// When true, select, key and mouse-up events are not forwarded, and a double-click only
        /// expands or collapses the node.
        /// </summary>
        public bool PasiveMode = false;


        /// <summary>
        /// Hook runs inside this constructor, before any derived constructor body, so an overriding
        /// Hook sees derived field initializers but not values assigned in the derived constructor.
        /// </summary>
        public GTLTreeView(ITreeMap treeMap)
        {
            this.treeMap = treeMap;
            Dock = DockStyle.Fill;

            Columns.Add(columnItems);
            Columns.Add(columnCount);
            Columns.Add(columnTotal);

            // Grid lines take the background colour, so they do not show.
            GridColor = BackColor;
            HideSelection = false;
            FullRowSelect = false;
            columnItems.SortType = SortTypes.None;
            columnCount.SortType = SortTypes.None;
            columnTotal.SortType = SortTypes.None;

            columnItems.Text = Common.ResourceManager.GetHeader("GTLTreeView.columnItems");
            columnCount.Text = Common.ResourceManager.GetHeader("GTLTreeView.columnCount");
            columnTotal.Text = Common.ResourceManager.GetHeader("GTLTreeView.columnTotal");
            OptimizeForHighNodeCount = true;
            FixColumnsSize();
            Hook();
            Common.SetCommonFormOptions(this);
        }
        public ITreeMap TreeMap
        {
            get
            {
                return treeMap;
            }
        }

        public bool CheckBoxes
        {
            get
            {
                return columnItems.CheckBoxes;
            }
            set
            {
                if (columnItems.CheckBoxes != value)
                {
                    columnItems.CheckBoxes = value;
                    FixColumnsSize();
                }
            }
        }
        protected virtual void Hook()
        {
            // Each subscription here needs a matching removal in Unhook; removing a freshly
            // created delegate works because delegates with the same target and method compare
            // equal.
            Nodes.ChangedEvent += new GTChangedEventHandler(Nodes_ChangedEvent);
            VerticalScrollbar.VisibleChanged += new EventHandler(VerticalScrollbar_VisibleChanged);
            PreviewKeyDown += new PreviewKeyDownEventHandler(GTLTreeView_PreviewKeyDown);
            
            BeforeSelect += new GTLBeforeSelectDelegate(GTLTreeView_BeforeSelect);
            BeforeExpand += new GTLEventHandler(GTLTreeView_BeforeExpand);
            KeyDown += new KeyEventHandler(GTLTreeView_KeyDown);
            MouseUp += new MouseEventHandler(GTLTreeView_MouseUp);
        }
        protected virtual void Unhook()
        {
            Nodes.ChangedEvent -= new GTChangedEventHandler(Nodes_ChangedEvent);
            VerticalScrollbar.VisibleChanged -= new EventHandler(VerticalScrollbar_VisibleChanged);
            PreviewKeyDown -= new PreviewKeyDownEventHandler(GTLTreeView_PreviewKeyDown);

            BeforeSelect -= new GTLBeforeSelectDelegate(GTLTreeView_BeforeSelect);
            BeforeExpand -= new GTLEventHandler(GTLTreeView_BeforeExpand);
            KeyDown -= new KeyEventHandler(GTLTreeView_KeyDown);
            MouseUp -= new MouseEventHandler(GTLTreeView_MouseUp);
        }
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed only on explicit disposal, not when called from a finalizer.
            if (disposing)
            {
                Unhook();
            }
            base.Dispose(disposing);
        }
        public void Lock()
        {
            // The monitor on sync is reentrant, so Lock may be called by a handler that already
            // holds sync, as GTLTreeView_MouseUp does.
            lock (sync)
            {
                lockProcessing = true;
            }
        }
        public void Unlock()
        {
            lock (sync)
            {
                lockProcessing = false;
            }
        }

        /// <summary>
        /// Selecting while locked makes GTLTreeView_BeforeSelect return early, so the node's
        /// OnSelect is not called; Unlock in finally clears the flag even if setting Selected
        /// throws.
        /// </summary>
        public void SafeSelect(BaseTreeNode treeNode)
        {
            try
            {
                Lock();
                treeNode.Selected = true;
            }
            finally
            {
                Unlock();
            }
        }
        public void ShowNode(BaseTreeNode treeNode)
        {
            FixColumnsSize();
        }

        public void FixColumnsSize()
        {
            // Each column is first snapped to its content; then the counters get their minimum and
            // the items column takes what is left.
            SnapColumnToMaxWidth(0);
            SnapColumnToMaxWidth(1);
            SnapColumnToMaxWidth(2);

            if (CountersColumnsEnabled == true) 
            {
                if (columnCount.Width < 35)
                {
                    columnCount.Width = 35;
                }
                if (columnTotal.Width < 35)
                {
                    columnTotal.Width = 35;
                }
            }

            // Free width for the items column after the counters and 7 more pixels; e.g. client
            // width 400 with counters of 35 and 50 gives 308, so an items column of 200 is widened
            // to 308.
            int widthLeft = ClientSize.Width - columnCount.Width - columnTotal.Width - 7;

            if (HorizontalScrollbar.Visible)
            {
                // When the view is scrolled horizontally, the scroll offset is subtracted as well.
                widthLeft = widthLeft - HorizontalScrollbar.Value;
            }
            if (columnItems.Width < widthLeft)
            {
                columnItems.Width = widthLeft;
            }
            else
            {
                // Content already at least as wide as the free space gets 10 extra pixels instead
                // of being cut.
                columnItems.Width += 10;
            }
        }
        internal void RestoreColumnsWidth()
        {
            FixColumnsSize();
        }
        protected virtual bool ValidateTreeNodeSelect(Rectangle clientRec, Point mouseLocation)
        {
            // A click selects only inside the item cell rectangle; derived views can narrow it.
            return clientRec.Contains(mouseLocation);
        }

        private void Nodes_ChangedEvent(object source, GTChangedEventArgs e)
        {
            try
            {
                // A removed node has its children cleared and is marked disposed; a node that is
                // not a BaseTreeNode makes the cast throw, which ends in the catch.
                if (e.ChangedType == GTChangedTypes.Remove)
                {
                    e.TreeNode.Nodes.Clear();
                    ((BaseTreeNode)e.TreeNode).SetDisposed();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        private void VerticalScrollbar_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // A vertical scrollbar appearing or vanishing changes the client width, so the
                // columns are refitted.
                FixColumnsSize();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void GTLTreeView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                // Left, Up, Right and Down are consecutive Keys values, so the range test covers
                // the four arrows; PageUp and PageDown are tested separately.
                if ((e.KeyValue >= (int)Keys.Left && e.KeyValue <= (int)Keys.Down) || (e.KeyValue == (int)Keys.PageUp || e.KeyValue == (int)Keys.PageDown))
                {
					acceptSelect = true;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void GTLTreeView_BeforeSelect(object source, GTLBeforeSelectEventArgs args)
        {
            try
            {
                lock (sync)
                {
                    // Selections with no navigation key before them, such as mouse clicks, stop
                    // here; those are handled in GTLTreeView_MouseUp.
                    if (!Focused || !acceptSelect)
					{
						return;
					}
                    if (lockProcessing)
                    {
                        return;
                    }
                    if (PasiveMode)
                    {
                        return;
                    }
                    // A node that is already selected is not sent OnSelect again.
                    if (!args.TreeNode.Selected)
                    {
                        ((BaseTreeNode)args.TreeNode).OnSelect(Parent);
                    }
                }
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
				// Cleared even on the early returns, so one key press lets at most one selection
				// through.
				acceptSelect = false;
}
		}

        private void GTLTreeView_BeforeExpand(object source, GTLEventArgs args)
        {
            try
            {
                lock (sync)
                {
                    // Expansion is forwarded even in PasiveMode; only the lock suppresses it.
                    if (lockProcessing)
                    {
                        return;
                    }
                    ((BaseTreeNode)args.TreeNode).OnBeforeExpand(Parent, args);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void GTLTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                lock (sync)
                {
                    if (lockProcessing)
                    {
                        return;
                    }
                    if (PasiveMode)
                    {
                        return;
                    }
                    // Keys go only to the first selected node; with nothing selected they are
                    // dropped.
                    if (SelectedNodes.Count > 0)
                    {
                        ((BaseTreeNode)SelectedNodes[0]).OnKeyDown(Parent, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void GTLTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                lock (sync)
                {
                    if (lockProcessing)
                    {
                        return;
                    }
                    if (PasiveMode)
                    {
                        return;
                    }
                    BaseTreeNode node = GetNodeAt(e.X, e.Y) as BaseTreeNode;
                    if (node != null)
                    {
                        // The hit test uses the node's cell in column 0, which
                        // ValidateTreeNodeSelect may narrow.
                        Rectangle recToClick = GetSubItemClientRect(0, node);
                        if (ValidateTreeNodeSelect(recToClick, e.Location))
                        {
                            try
                            {
                                // The lock makes the BeforeSelect raised by setting Selected
                                // return early; the node is notified explicitly below instead.
                                Lock();
                                if (!node.Selected)
                                {
                                    node.Selected = true;
                                }
                            }
                            finally
                            {
                                Unlock();
                            }
                            if (e.Button == MouseButtons.Right)
                            {//Processing right button click because of this isn't processed on the BeforeSelect event.
                                node.OnMouseUp(Parent, e);
                            }
                            else
                            {
                                // Unlike the keyboard path, OnSelect is called on every valid
                                // click, even when the node was already selected.
                                node.OnSelect(Parent);
                            }
                        }
                    }
                    // Focus is taken after every mouse-up that passes the lock and PasiveMode
                    // checks, even when the click hits no node.
                    Focus();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            try
            {
                Rectangle headerRect = HeaderRect;
                // A double-click on the header only refits the columns and skips the base
                // handling.
                if (headerRect.Contains(e.Location))
                {
                    FixColumnsSize();
                    return;
                }
                base.OnMouseDoubleClick(e);
                lock (sync)
                {
                    // These checks come after base.OnMouseDoubleClick, so the base behaviour runs
                    // even when the view is unfocused or locked.
                    if (!Focused)
                    {
                        return;
                    }
                    if (lockProcessing)
                    {
                        return;
                    }
                    BaseTreeNode node = GetNodeAt(e.X, e.Y) as BaseTreeNode;
                    if (node != null)
                    {
                        // In PasiveMode the node is not notified; the double-click just toggles
                        // its expansion.
                        if (PasiveMode)
                        {
                            if (node.IsExpanded)
                            {
                                node.Collapse();
                            }
                            else
                            {
                                node.Expand();
                            }
                        }
                        else
                        {
                            node.OnMouseDoubleClick(Parent, e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
