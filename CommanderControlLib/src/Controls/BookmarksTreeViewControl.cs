/*
 * Shows the active case's bookmark folders and bookmarks as a tree, lets the user add folders and
 * bookmarks or delete them all from a context menu, and lets the user drag nodes between folders.
 * ActiveCaseChanged clears the tree, attaches the menu and subscribes to the case root folder's
 * Update, Disposed and Remove events before calling BeginReRead. Update events are marshalled to
 * the UI thread and rebuild the whole tree from the root, while Remove events take out only the
 * matching tree nodes. Dragging is a MouseDown, MouseMove, DragDrop sequence tied together by the
 * isDragging flag, which MouseUp and every drop reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using System.Windows.Forms;
using LanneTra.Nodes;
using LanneTra.Model;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// The treeView field, TabText, Icon, AddRootNode, GetTreeNodes and RestoreColumnsWidth used
    /// below all come from BaseTreeViewControl.
    /// </summary>
    public class BookmarksTreeViewControl : BaseTreeViewControl
    {
        private ContextMenuStrip contextMenu = new ContextMenuStrip();
        private ToolStripMenuItem menuItemAddBookmarkFolder;
        private ToolStripMenuItem menuItemAddBookmark;
        private ToolStripMenuItem menuDeleteAllBookmarks;
        /// <summary>
        /// Set only by MouseDown and cleared by MouseUp and by DragDrop's finally; MouseMove reads
        /// it to choose between a Move drag and a drag offering no effect.
        /// </summary>
        private bool isDragging = false;
        
        /// <summary>
        /// Reassigned to the active case's root folder on every rebuild, just before it is handed
        /// to AddRootNode.
        /// </summary>
        private LanneTra.NodesLogic.INode rootNode;

        public BookmarksTreeViewControl()
        {
            TabText = Common.ResourceManager.GetHeader("Bookmarks.Title");
            Icon = Common.ImageKeeper.GetIcon("bookmarks");
            
            menuItemAddBookmarkFolder = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmarkFolder"), Common.ImageKeeper.GetImage("addbookmarkfolder"), new EventHandler(AddBookmarkFolder));
            menuItemAddBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"), Common.ImageKeeper.GetImage("addbookmark"), new EventHandler(AddBookmark));
            menuDeleteAllBookmarks = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.DeleteAll"), Common.ImageKeeper.GetImage("delete"), new EventHandler(DeleteAllBookmarks));
            
            contextMenu.Items.AddRange(new ToolStripItem[]
            {
                menuItemAddBookmarkFolder,
                menuItemAddBookmark,
                menuDeleteAllBookmarks
            });
            // The menu is attached to the tree only while a case is loaded (see
            // ActiveCaseChanged), so this handler runs only then.
            contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);



            // Without AllowDrop the DragOver and DragDrop handlers wired below would never be
            // raised.
            treeView.AllowDrop = true;

            treeView.MouseMove += new System.Windows.Forms.MouseEventHandler(treeView_MouseMove);
            treeView.DragOver += new System.Windows.Forms.DragEventHandler(treeView_DragOver);
            treeView.DragDrop += new System.Windows.Forms.DragEventHandler(treeView_DragDrop);
            treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(treeView_MouseDown);
            treeView.MouseUp += new MouseEventHandler(treeView_MouseUp);

            Common.SetCommonFormOptions(this);
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Delete All is shown only when the tree holds at least one node.
            this.menuDeleteAllBookmarks.Visible = this.treeView.Nodes.Count > 0;
            // Over a node the node's own menu opens; under Mono this one opened too and stayed open
            // behind it.
            Point position = this.treeView.PointToClient(Control.MousePosition);
            e.Cancel = this.treeView.GetNodeAt(position.X, position.Y) != null;
        }

        void treeView_MouseUp(object sender, MouseEventArgs e)
        {
            isDragging = false;
        }

        void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (LanneTra.Model.Model.MainModel.ActiveCase != null)
                {
                    // The hit test does not depend on item, so the loop only asks whether the root
                    // has at least one folder directly under it and the press landed on a tree
                    // node; with a root holding only bookmarks the flag stays false.
                    foreach (LanneTra.NodesLogic.INode item in LanneTra.Model.Model.MainModel.ActiveCase.RootBookmarkFolderNode.Nodes)
                    {
                        if (item is BookmarkFolderNode)
                        {
                            if (this.treeView.GetNodeAt(e.X, e.Y) is BaseTreeNode)
                            {
                                isDragging = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception x)
            {
                // Exceptions are passed to the model's handler instead of escaping the mouse
                // event.
                Common.Model.OnProcessException(x);
            }
        }

        void treeView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Where did the drop occur?
                int posX = treeView.PointToClient(new Point(e.X, e.Y)).X;
                // DragEventArgs reports screen coordinates, so both values are converted to
                // tree-view client coordinates before the hit test.
                int posY = treeView.PointToClient(new Point(e.X, e.Y)).Y;

                // GetNodeAt returns null for a drop on empty space, which the branch below turns
                // into a move to the root folder.
                BaseTreeNode destinationNode = (BaseTreeNode)treeView.GetNodeAt(posX, posY);
                // The dragged node is taken from the current selection, not from the drag data.
                BaseTreeNode sourceNode = treeView.SelectedNodes[0] as BaseTreeNode;
                BookmarkFolderNode oldParent = (BookmarkFolderNode)sourceNode.INode.Parent;
                BookmarkFolderNode newParent = null;
                // Three outcomes: empty space gives the root, a folder gives that folder, and a
                // bookmark gives no parent, so nothing moves and only the refresh below runs.
                if (destinationNode == null)
                {
                    newParent = Common.Model.ActiveCase.RootBookmarkFolderNode;
                }
                else
                {
                    if (destinationNode.INode is BookmarkFolderNode)
                    {
                        newParent = ((BookmarkFolderNode)destinationNode.INode);
                    }
                }
                if (newParent != null)
                {
                    if (sourceNode.INode is BookmarkNode)
                    {
                        BookmarkNode bn = sourceNode.INode as BookmarkNode;
                        // The model record is rewritten with the new parent id and all other
                        // fields unchanged; MoveNode then moves the in-memory node only when the
                        // folder path actually differs, so dropping on the current folder changes
                        // nothing visible.
                        bn.UpdateBookmark(newParent.Id, bn.Name, bn.URL, bn.Description, bn.Source);
                        if (newParent.Path != oldParent.Path)
                        {
                            newParent.MoveNode(bn, oldParent);
                        }
                    }
                    else
                    {
                        BookmarkFolderNode bfn = (BookmarkFolderNode)sourceNode.INode;
                        // A folder cannot become its own parent or the parent of any folder below
                        // it, at any depth.
                        bool isOwnDescendant = false;
                        // Walks from the target up through Parent links; for example, dragging
                        // folder A onto A/B visits B, then A, finds a match and skips the move,
                        // and dropping A onto itself matches on the first step.
                        for (LanneTra.NodesLogic.INode p = newParent; p != null; p = p.Parent)
                        {
                            if (p == bfn)
                            {
                                isOwnDescendant = true;
                                break;
                            }
                        }
                        if (!isOwnDescendant)
                        {
                            bfn.UpdateBookmarkFolder(newParent.Id, bfn.Name);
                            if (newParent.Path != oldParent.Path)
                            {
                                newParent.MoveNode(bfn, oldParent);
                            }
                        }
                    }
                }
                // Runs whether or not a move happened.
                treeView.Refresh();
            }
            catch (System.Exception x)
            {
                Common.Model.OnProcessException(x);
            }
            finally
            {
                // Clearing the flag here means the next drag needs a fresh MouseDown to be a Move
                // drag.
                isDragging = false;
            }
        }

        void treeView_DragOver(object sender, DragEventArgs e)
        {
            // Every position accepts a move; whether the drop is valid is decided only in
            // DragDrop.
            e.Effect = DragDropEffects.Move;
        }

        void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            // DoDragDrop is started from any move with the left button held while something is
            // selected, and it blocks until the drag ends.
            if(e.Button == MouseButtons.Left && 
                treeView.SelectedNodes.Count>0)
            {
                if (isDragging)
                {
                    DoDragDrop(treeView.SelectedNodes[0], DragDropEffects.Move);
                }
                else
                {
                    // The drag still starts but offers no allowed effect, so a drop cannot
                    // complete as a move.
                    DoDragDrop(treeView.SelectedNodes[0], DragDropEffects.None);
                }
            }
        }

        public void ActiveCaseChanged(Case _case)
        {
            try
            {
                // The tree is emptied and the menu detached first, so with a null case the panel
                // ends up blank and without a menu.
                this.treeView.Nodes.Clear();
                this.treeView.ContextMenuStrip = null;
                if (_case != null)
                {
                    this.treeView.ContextMenuStrip = contextMenu;
                    // These three subscriptions are undone together by the Disposed handler when
                    // the root folder is disposed.
                    _case.RootBookmarkFolderNode.Update += new dorlafen.Interfaces.ICallUpdatableFlagDelegate(RootBookmarkFolderNode_Update);
                    _case.RootBookmarkFolderNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(RootBookmarkFolderNode_Disposed);
                    _case.RootBookmarkFolderNode.Remove += new dorlafen.Interfaces.ICallInsertRemoveDelegate(RootBookmarkFolderNode_Remove);
                    // No tree nodes are added in this method; they appear only when the Update
                    // handler rebuilds the tree.
                    _case.RootBookmarkFolderNode.BeginReRead();
                }
                // Runs for a null case too.
                RestoreColumnsWidth();
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);   
            }
 
        }

        /// <summary>
        /// The casts assume the disposed root also implements ICallUpdatable and is a
        /// BaseContainerNode, as the subscriptions in ActiveCaseChanged require.
        /// </summary>
        void RootBookmarkFolderNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
        {
            ((dorlafen.Interfaces.ICallUpdatable)node).Update -= new dorlafen.Interfaces.ICallUpdatableFlagDelegate(this.RootBookmarkFolderNode_Update);
            node.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(this.RootBookmarkFolderNode_Disposed);
            ((BaseContainerNode)node).Remove -= new dorlafen.Interfaces.ICallInsertRemoveDelegate(this.RootBookmarkFolderNode_Remove);
        }

        void RootBookmarkFolderNode_Update(dorlafen.Interfaces.ICallUpdatable node, bool supress, bool waitForAll)
        {
            // Invoke runs the rebuild synchronously on the UI thread; an update arriving before
            // the window handle exists is dropped, not queued.
            if (this.IsHandleCreated)
            {
                this.Invoke(new INodeDelegate(Inv_RootBookmarkFolderNode_Update), node);
            }
        }

        /// <summary>
        /// The node argument is used only for locking; the tree is rebuilt from the active case's
        /// root folder, not from the node that raised the event.
        /// </summary>
        void Inv_RootBookmarkFolderNode_Update(INode node)
        {
            try
            {
                lock (this.treeView)
                {
                    this.treeView.Nodes.Clear();
                    // Holding the child collection's lock while the tree is built keeps other code
                    // that locks it from changing it mid-rebuild.
                    lock (node.Nodes)
                    {
                        if (LanneTra.Model.Model.MainModel.ActiveCase != null)
                        {
                            rootNode = LanneTra.Model.Model.MainModel.ActiveCase.RootBookmarkFolderNode;
                            AddRootNode(this.rootNode);

                            // AddRootNode leaves the root at index 0; expanding it shows the first
                            // level of folders and bookmarks.
                            this.treeView.Nodes[0].Expand();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        void AddBookmarkFolder(object sender, EventArgs e)
        {
            try
            {
                if (Common.Model.ActiveCase != null)
                {
                    // The dialog starts with the root preselected; whichever node the user
                    // confirms is cast to a folder and receives the new folder.
                    Forms.AddBookmarkFolderForm form = new Forms.AddBookmarkFolderForm();
                    form.FolderName = Common.ResourceManager.GetHeader("Bookmarks.NewFolderName");
                    form.SelectedNode = Common.Model.ActiveCase.RootBookmarkFolderNode;
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        BookmarkFolderNode selNode = (BookmarkFolderNode)form.SelectedNode;
                        selNode.AddBookmarkFolder(form.FolderName);
                    }
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        void AddBookmark(object sender, EventArgs e)
        {
            try
            {
                if (Common.Model.ActiveCase != null)
                {
                    Forms.AddBookmarkForm form = new Forms.AddBookmarkForm();
                    form.BookmarkName = Common.ResourceManager.GetHeader("Bookmarks.NewBookmarkName");
                    // The source text records that the bookmark was created from this tree view.
                    form.Source = Common.ResourceManager.GetHeader("Bookmark.SourceTreeView");
                    form.SelectedNode = Common.Model.ActiveCase.RootBookmarkFolderNode;
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        BookmarkFolderNode selNode = (BookmarkFolderNode)form.SelectedNode;
                        selNode.AddBookmark(form.BookmarkName, form.URL,form.Description, form.Data, form.Source);
                    }
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        public void DeleteAllBookmarks(object sender, EventArgs e)
        {
            // The confirmation box appears only when the root has children, and deletion happens
            // only on OK.
            if (Common.Model.ActiveCase.RootBookmarkFolderNode.Nodes.Count > 0 && MessageBox.Show(Common.ResourceManager.GetMessage("DeleteAllBookmarks"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                Common.Model.ActiveCase.RootBookmarkFolderNode.DeleteChilds(true);
            }
        }

        void RootBookmarkFolderNode_Remove(dorlafen.Interfaces.ICallInsertRemove node)
        {
            if (this.IsHandleCreated)
            {
                // The sender is cast to INode to match the delegate's parameter type.
                this.Invoke(new INodeDelegate(Inv_RootBookmarkFolderNode_Remove), (INode)node);
            }
        }

        void Inv_RootBookmarkFolderNode_Remove(INode node)
        {
            try
            {
                // GetTreeNodes may return null when no tree nodes are known for the removed model
                // node.
                List<BaseTreeNode> nodes = GetTreeNodes(node);
                if (nodes != null)
                {
                    // Iterating over an array copy keeps Remove from changing the collection being
                    // looped over.
                    foreach (var n in nodes.ToArray())
                    {
                        // Only tree nodes belonging to this control's tree view are removed.
                        if (n.TreeView == this.treeView)
                        {
                            n.Remove();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }
    }
}
