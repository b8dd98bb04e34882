/*
 * Each test gets a fresh case database in its own temporary folder. The test adds bookmarks,
 * bookmark folders or hash databases through the case's provider and root nodes, then checks the
 * child nodes those roots build. The constructor starts the model and subscribes to its exception
 * event, so each test can end by asserting that no background error was reported; Dispose closes
 * the case, detaches the handler and deletes the folder. Provider changes show in a bookmark node
 * only after Read, and in a hash database node only after WaitEndReading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;
using P2CDatabase;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The bookmark and hash node trees of a case, over a case database made by the provider
    /// manager the program hands to its model.
    /// </summary>
    public class LanneTraNodeTreesTests : IDisposable
    {
        /// <summary>
        /// A new folder name per instance; xUnit builds a new instance for every test, so no two
        /// tests share a case file.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-trees-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by the model's ProcessException event, so failures raised off the test thread
        /// still reach the final Assert.Empty.
        /// </summary>
        private List<Exception> errors = new List<Exception>();
        private Case _case;

        public LanneTraNodeTreesTests()
        {
            Directory.CreateDirectory(folder);
            Model model = TestModel.Start();
            model.ProcessException += errors.Add;
            _case = Case.Create(Path.Combine(folder, "case.emx"), new CaseInfo());
        }

        public void Dispose()
        {
            _case.Dispose();
            // Without this the shared model would keep adding later tests' exceptions to the list
            // of a finished instance.
            Model.MainModel.ProcessException -= errors.Add;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Reads nothing itself: it lists whatever Nodes holds now, in collection order, so the
        /// caller must Read the node first.
        /// </summary>
        private static string[] Names(INode node)
        {
            List<string> names = new List<string>();
            foreach (INode child in node.Nodes)
                names.Add(child.Name);
            return names.ToArray();
        }

        [Fact]
        public void BookmarkFolderChildrenAreTheCaseFoldersThenBookmarks()
        {
            IDataProvider provider = _case.Provider;
            // Parent id 0 puts the bookmark at the root; AddBookmarkFolder returns the new
            // folder's id, which is then used as the parent of "Reply".
            provider.AddBookmark(0, "Letter", "emx://mail/1", "", "", "Evidence", Bookmark.BookmarkDataType.None, new List<KeyPair>());
            int mailId = provider.AddBookmarkFolder(0, "Mail");
            provider.AddBookmark(mailId, "Reply", "emx://mail/2", "", "", "Evidence", Bookmark.BookmarkDataType.None, new List<KeyPair>());

            BookmarkFolderNode root = _case.RootBookmarkFolderNode;
            root.Read();
            // The folder comes first although "Letter" was added before it: folders are listed
            // ahead of bookmarks.
            Assert.Equal(new[] { "Mail", "Letter" }, Names(root));
            BookmarkFolderNode mail = (BookmarkFolderNode)root.Nodes[0];
            mail.Read();
            Assert.Equal(new[] { "Reply" }, Names(mail));
            Assert.Equal("emx://mail/2", ((BookmarkNode)mail.Nodes[0]).URL);

            // Added through the node rather than the provider, the folder shows at once with no
            // Read, and it still goes ahead of the existing bookmark.
            mail.AddBookmarkFolder("Old");
            Assert.Equal(new[] { "Old", "Reply" }, Names(mail));
            Assert.Empty(errors);
        }

        [Fact]
        public void HashDatabaseRootListsItsGroupsAndTheirHashes()
        {
            // The program takes the database name after the last slash (or backslash) of its path.
            string path = Path.Combine(folder, "user.emx");
            HashesRootNode hashes = _case.HashesRootNode;
            // Creating the database also attaches it to the root, so the root lists it with no
            // separate attach call.
            hashes.CreateDatabase(path, DatabaseType.User);

            // The root's reader builds a node for each attached database.
            TablesRootNode database = Assert.IsType<TablesRootNode>(Assert.Single(hashes.Nodes));
            Assert.Equal(DatabaseType.User, database.DatabaseType);
            Assert.True(database.IsConnected);
            Assert.Equal("user.emx", database.Name);
            Assert.Equal("storage", database.IconName);
            database.AddGroupMD5("Known", "d41d8cd98f00b204e9800998ecf8427e", "empty file");
            // Each group change starts a re-read of the node; without the wait, Names could see
            // the list from before the change.
            database.WaitEndReading();
            database.AddGroup("Bad");
            database.WaitEndReading();

            // "Bad" was added after "Known" but is listed first, so groups are kept in name order.
            Assert.Equal(new[] { "Bad", "Known" }, Names(database));
            TableNode known = (TableNode)database.Nodes[1];
            // With empty strings, false and 10, GetItems returns the group's stored hashes; here
            // there is exactly one.
            List<Md5Item> items = known.GetItems("", "", "", false, 10);
            // The hash was given in lower case and comes back upper-cased, so stored values are
            // normalised.
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", Assert.Single(items).Value);
            // The lower-case form still matches one entry, so the lookup does not depend on letter
            // case.
            Assert.Equal(1, database.CheckMd5("d41d8cd98f00b204e9800998ecf8427e"));

            database.DeleteGroup("Known");
            database.WaitEndReading();
            Assert.Equal(new[] { "Bad" }, Names(database));
            database.DeleteAllGroups();
            database.WaitEndReading();
            Assert.Empty(database.Nodes);

            // A database whose file is gone is shown by the wrong-database node.
            database.Dispose();
            File.Delete(path);
            string other = Path.Combine(folder, "other.emx");
            // Attaching another database rebuilds the root's list: user.emx, whose file is now
            // deleted, stays first as a WrongDatabase node, and the new database follows it.
            hashes.CreateDatabase(other, DatabaseType.User);
            Assert.IsType<WrongDatabase>(hashes.Nodes[0]);
            Assert.Equal("other.emx", hashes.Nodes[1].Name);
            Assert.Empty(errors);
        }
    }
}
