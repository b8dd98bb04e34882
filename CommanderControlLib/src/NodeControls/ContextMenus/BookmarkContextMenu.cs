/*
 * Builds the context menu for a bookmark node and routes each action to the node or to
 * ExplorerManager. The constructor swaps the inherited items for Open, a separator and the edit,
 * delete and acquire items. On each opening the menu decides whether to offer Acquire, based on
 * the bookmark's data type and, for search bookmarks, on the state of the search task. Every
 * handler casts the stored node to BookmarkNode and sends any exception to OnProcessException
 * instead of letting it escape the UI event. For a search bookmark, Acquire reads the task id from
 * the URL and exports that search's full results on a pool thread; for any other type it exports
 * the node itself.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CommanderControlLib.Forms;
using LanneTra.Nodes;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using System.Windows.Forms;
using System.Threading;
using dorlafen.Interfaces.CaseDB;


namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// Menu for a bookmark: open, edit, delete and acquire the bookmarked data. Inherited items are
    /// cleared to keep only this set.
    /// </summary>
    public class BookmarkContextMenu : DefaultContextMenu
    {
        private ToolStripMenuItem menuItemEditBookmark;
        private ToolStripMenuItem menuItemDeleteBookmark;
        private ToolStripMenuItem menuItemAcquire;

        /// <summary>
        /// Matches search-result URLs; group 1 is the search task id used to look up the task.
        /// </summary>
        private static Regex searchUrlRegex = new Regex("^emx://\\*search&id=(\\d+)&page=(\\d+)&items=(\\d+)$");


        /// <summary>
        /// The base constructor receives the node first, so contextMenu and the inherited Open item
        /// and separator already exist when the items below are built.
        /// </summary>
        public BookmarkContextMenu(INode node)
            : base(node)
        {
            menuItemEditBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.EditBookmark"),
                Common.ImageKeeper.GetImage("editbookmark"), new EventHandler(EditBookmark));
            menuItemDeleteBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.DeleteBookmark"),
                Common.ImageKeeper.GetImage("removebookmark"), new EventHandler(DeleteBookmark));
            menuItemAcquire = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"),
                Common.ImageKeeper.GetImage("export"), new EventHandler(DataAcquiring));
            
            contextMenu.Items.Clear();
            // The order of this array is the display order: Open, separator, Edit, Delete,
            // Acquire.
            contextMenu.Items.AddRange(new ToolStripItem[] {menuItemOpenInNewWindow, toolStripSeparator1,
                menuItemEditBookmark, menuItemDeleteBookmark, menuItemAcquire});
        }

        protected override void OpeningContextMenu(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                base.OpeningContextMenu(sender, e);
                BookmarkNode node = (BookmarkNode)this.node;
                // Search bookmarks keep Acquire only while their task is live, and bookmarks with
                // no data type lose it. Every other data type keeps it without further checks.
                if (node.Datatype == Bookmark.BookmarkDataType.btSearch)
                {
                    Match m = searchUrlRegex.Match(node.URL);
                    if (m.Success)
                    {
                        // The pattern allows any number of digits, so an id too large for an int
                        // makes Convert.ToInt32 throw OverflowException, which the outer catch
                        // reports.
                        int id = Convert.ToInt32(m.Groups[1].ToString());
                        ITask task = Common.Model.TaskPool.FindTaskByID(id);
                        // Acquire is removed when the search task is gone, finished or failed. The
                        // item is removed from the shared menu rather than disabled, so it stays
                        // absent on later openings.
                        if (task == null || task.TaskState == TaskState.tsFinished || task.TaskState == TaskState.tsError)
                            contextMenu.Items.Remove(menuItemAcquire);
                    }
                }
                else if (node.Datatype == Bookmark.BookmarkDataType.None)
                {
                    contextMenu.Items.Remove(menuItemAcquire);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        public void EditBookmark(object sender, EventArgs e)
        {
            try
            {
                // Without an active case the edit request is ignored and no dialog opens.
                if (Common.Model.ActiveCase != null)
                {
                    BookmarkNode node = (BookmarkNode)this.node;
                    AddBookmarkForm addBookmarkForm = new AddBookmarkForm();
                    addBookmarkForm.Text = Common.ResourceManager.GetHeader("AddBookmarkForm.EditTitle");
                    addBookmarkForm.Icon = Common.ImageKeeper.GetIcon("editbookmark");
                    addBookmarkForm.BookmarkName = node.Name;
                    addBookmarkForm.URL = node.URL;
                    addBookmarkForm.Description = node.Description;
                    addBookmarkForm.Data = node.Data;
                    addBookmarkForm.Source = node.Source;
                    // The current parent is preselected, so confirming without changes leaves the
                    // bookmark in its folder.
                    addBookmarkForm.SelectedNode = node.Parent;

                    // The old parent is captured before the dialog so MoveNode can detach the
                    // bookmark from it if the folder changed.
                    BookmarkFolderNode oldNode = (BookmarkFolderNode)node.Parent;
                    if (addBookmarkForm.ShowDialog() == DialogResult.OK)
                    {
                        // The cast expects the dialog to return a folder node; any other selection
                        // throws InvalidCastException, which goes to the catch, and the bookmark
                        // is not updated.
                        BookmarkFolderNode newNode = (BookmarkFolderNode)addBookmarkForm.SelectedNode;
                        // The bookmark record is updated before the node is moved in the tree.
                        node.UpdateBookmark(newNode.Id, addBookmarkForm.BookmarkName, addBookmarkForm.URL, addBookmarkForm.Description, addBookmarkForm.Source);
                        // The target folder performs the move and also receives the previous
                        // folder, so it can detach the node even when both are the same folder.
                        newNode.MoveNode(node, oldNode);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        public void DeleteBookmark(object sender, EventArgs e)
        {
            try
            {
                // Only an OK answer deletes; Cancel or closing the box leaves the bookmark
                // untouched.
                if (MessageBox.Show(
                            Common.ResourceManager.GetMessage("DeleteBookmark"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    BookmarkNode node = (BookmarkNode)this.node;                    
                    node.DeleteSelf();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        protected override void OpenInNewWindow(object sender, EventArgs e)
        {
            try
            {
                // Replaces the base behaviour by handing the bookmark's stored URL straight to
                // ExplorerManager.
                Common.ExplorerManager.OnOpenURL(node.URL);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void DataAcquiring(object sender, EventArgs e)
        {
            try
            {
                BookmarkNode node = (BookmarkNode)this.node;
                // A search bookmark whose URL does not match does nothing. Every other type goes
                // to OnExportData, including None, although OpeningContextMenu removes the item
                // for that type.
                if (node.Datatype == Bookmark.BookmarkDataType.btSearch)
                {
                    Match m = searchUrlRegex.Match(node.URL);
                    if (m.Success)
                    {
                        int id = Convert.ToInt32(m.Groups[1].ToString());
                        // Collecting all search results may take long, so it runs on a pool
                        // thread; exceptions are caught inside because none would reach the outer
                        // catch.
                        WaitCallback wc =
                            new WaitCallback(
                                delegate(object arg)
                                {
                                    try
                                    {
                                        // The lambda captures id from the enclosing call. The full
                                        // result set is collected and handed to
                                        // OnExportSearchResults on the pool thread, not on the UI
                                        // thread.
                                        Common.ExplorerManager.OnExportSearchResults(SearchHelper.GetAllResults(id));
                                    }
                                    catch(Exception ex)
                                    {
                                        Common.ExplorerManager.OnProcessException(ex);
                                    }
                                });
                            
                            ThreadPool.QueueUserWorkItem(wc);
                    }
                }
                else
                {
                    // Non-search data is exported synchronously on the thread that raised the
                    // click.
                    Common.ExplorerManager.OnExportData(node);
                }
            }
            catch(Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
