using System;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using LanneTra.Nodes;
using LanneTra.NodesLogic;


namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// Menu for a bookmark folder: add a folder into it, delete it. The root folder has no record
    /// and is emptied with the pane's "Delete all" instead, so it is offered no delete. Inherited
    /// items are cleared to keep only this set.
    /// </summary>
    public class BookmarkFolderContextMenu : DefaultContextMenu
    {
        private ToolStripMenuItem menuItemAddBookmarkFolder;
        private ToolStripMenuItem menuItemDeleteBookmarkFolder;

        public BookmarkFolderContextMenu(INode node)
            : base(node)
        {
            menuItemAddBookmarkFolder = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmarkFolder"),
                Common.ImageKeeper.GetImage("addbookmarkfolder"), new EventHandler(AddBookmarkFolder));
            menuItemDeleteBookmarkFolder = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.DeleteBookmarkFolder"),
                Common.ImageKeeper.GetImage("removebookmark"), new EventHandler(DeleteBookmarkFolder));

            contextMenu.Items.Clear();
            contextMenu.Items.Add(menuItemAddBookmarkFolder);
            if (((BookmarkFolderNode)node).BookmarkFolder != null)
                contextMenu.Items.Add(menuItemDeleteBookmarkFolder);
        }

        public void AddBookmarkFolder(object sender, EventArgs e)
        {
            try
            {
                if (Common.Model.ActiveCase != null)
                {
                    AddBookmarkFolderForm form = new AddBookmarkFolderForm();
                    form.FolderName = Common.ResourceManager.GetHeader("Bookmarks.NewFolderName");
                    // The dialog starts with this folder chosen; the user may choose another.
                    form.SelectedNode = node;
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        ((BookmarkFolderNode)form.SelectedNode).AddBookmarkFolder(form.FolderName);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Deletes the folder with its subfolders and bookmarks, once the user agrees.
        /// </summary>
        public void DeleteBookmarkFolder(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(
                            Common.ResourceManager.GetMessage("DeleteBookmarkFolder"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    ((BookmarkFolderNode)node).DeleteSelf();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
