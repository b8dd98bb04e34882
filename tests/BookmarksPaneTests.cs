/*
 * Builds a case file holding the bookmark Letter and the folder Mail, which holds the bookmark
 * Reply, then reopens it and checks three things: the bookmarks tree shows what was stored, the
 * context menus of the root and of Mail are right, and deleting a folder or a bookmark removes it
 * from both the tree nodes and the case's provider. The constructor writes the case through one
 * Case, disposes it and opens the file again with a second Case whose root folder is read, so
 * every test starts from stored data. Dispose closes that case and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.TreeControls;
using dorlafen.Interfaces.CaseDB;
using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.NodesLogic;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The bookmarks pane over a case reopened from its file: a bookmark "Letter" and a folder
    /// "Mail" that holds the bookmark "Reply".
    /// </summary>
    public class BookmarksPaneTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test class instance its own folder, because xUnit makes a new
        /// instance for every test, so no two tests share a case file.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-bookmarks-" + Guid.NewGuid().ToString("N"));
        private Case _case;
        private BookmarkFolderNode root;

        public BookmarksPaneTests()
        {
            Directory.CreateDirectory(folder);
            TestModel.Start();
            string path = Path.Combine(folder, "case.emx");
            using (Case created = Case.Create(path, new CaseInfo()))
            {
                // Parent id 0 puts Letter at the root, which the last test reads back with
                // GetBookmarks(0). The id returned for Mail on the next line becomes Reply's
                // parent.
                created.Provider.AddBookmark(0, "Letter", "emx://mail/1", "", "", "Evidence", Bookmark.BookmarkDataType.None, new List<KeyPair>());
                int mailId = created.Provider.AddBookmarkFolder(0, "Mail");
                created.Provider.AddBookmark(mailId, "Reply", "emx://mail/2", "", "", "Evidence", Bookmark.BookmarkDataType.None, new List<KeyPair>());
            }
            _case = new Case(path);
            root = _case.RootBookmarkFolderNode;
            // Reading fills root.Nodes with folders first: Nodes[0] is Mail and Nodes[1] is
            // Letter, and the tests below index them that way.
            root.Read();
        }

        public void Dispose()
        {
            _case.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Only direct children are listed, in tree order; grandchildren need their own call.
        /// </summary>
        private static List<string> Texts(GTLTreeNode node)
        {
            List<string> texts = new List<string>();
            foreach (GTLTreeNode child in node.Nodes)
                texts.Add(child.Text);
            return texts;
        }

        [Fact]
        public void AReopenedCaseShowsItsFoldersAndTheirBookmarksInThePane()
        {
            using (BookmarksTreeViewControl pane = new BookmarksTreeViewControl())
            {
                // As the pane does once the case's root folder is read.
                BaseTreeNode rootNode = pane.AddRootNode(root);
                rootNode.Expand();
                // Mail comes before Letter even though Letter was added first, so folders are
                // listed ahead of bookmarks.
                Assert.Equal(new[] { "Mail", "Letter" }, Texts(rootNode));
                // Expanding Mail shows its own bookmark, one level down.
                rootNode.Nodes[0].Expand();
                Assert.Equal(new[] { "Reply" }, Texts(rootNode.Nodes[0]));
            }
        }

        [Fact]
        public void ABookmarkFolderOffersToAddAFolderAndToDeleteItselfWithItsBookmarks()
        {
            BookmarkFolderNode mail = (BookmarkFolderNode)root.Nodes[0];
            string add = Model.MainModel.ResourceManager.GetHeader("Bookmarks.AddBookmarkFolder");
            string delete = Model.MainModel.ResourceManager.GetHeader("Bookmarks.DeleteBookmarkFolder");
            List<string> rootItems = new List<string>(), mailItems = new List<string>();
            foreach (ToolStripItem item in MainFactory.CreateContextMenu(root).ContextMenu.Items)
                rootItems.Add(item.Text);
            foreach (ToolStripItem item in MainFactory.CreateContextMenu(mail).ContextMenu.Items)
                mailItems.Add(item.Text);
            // The root folder only offers Add; Mail also offers Delete, in that order.
            Assert.Equal(new[] { add }, rootItems);
            Assert.Equal(new[] { add, delete }, mailItems);

            // What the folder's Delete runs once the user agrees.
            mail.DeleteSelf();
            // Before the delete there is 1 folder and 2 bookmarks; removing Mail also removes
            // Reply, which leaves 0 folders and 1 bookmark.
            Assert.Equal(0, _case.Provider.GetBookmarkFolderCount());
            Assert.Equal(1, _case.Provider.GetBookmarkCount());
            // The folder's node also leaves root.Nodes, so Letter is the only node left.
            Assert.Equal("Letter", ((INode)Assert.Single(root.Nodes)).Name);
        }

        [Fact]
        public void ASingleBookmarkIsDeletedFromItsFolderAndTheCase()
        {
            // What the bookmark's Delete runs once the user agrees.
            ((BookmarkNode)root.Nodes[1]).DeleteSelf();
            // Nodes[1] was Letter, so only Mail remains. Reply stays in Mail, which brings the
            // count from 2 to 1, and the root folder (id 0) has no bookmarks left.
            Assert.Equal("Mail", ((INode)Assert.Single(root.Nodes)).Name);
            Assert.Equal(1, _case.Provider.GetBookmarkCount());
            Assert.Empty(_case.Provider.GetBookmarks(0));
        }
    }
}
