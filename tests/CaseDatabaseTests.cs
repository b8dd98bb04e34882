/*
 * Checks the case database reached through DataProviderManager.Self. xUnit builds a new instance
 * for every test, so the constructor gives each test its own temporary folder and Dispose deletes
 * it afterwards. CreateCase creates a database file in that folder, opens it and starts a new
 * case; the test owns the returned provider and must dispose it. The tests store and read back
 * mount points, bookmarks, tasks, log records and attached hashes. They also check that log
 * records written from several threads are all kept, and that opening a file that is not a
 * database throws a DbException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using dorlafen.Interfaces.CaseDB;
using P2CDatabase;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The case database through the provider manager the program hands to its model.
    /// </summary>
    public class CaseDatabaseTests : IDisposable
    {
        /// <summary>
        /// The "N" format prints the Guid as 32 hex digits with no dashes, so every test instance
        /// gets a folder name no other instance uses.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-db-" + Guid.NewGuid().ToString("N"));

        public CaseDatabaseTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The delete is recursive because the folder still holds the case file and any other
            // files the test wrote.
            Directory.Delete(folder, true);
        }

        private IDataProvider CreateCase()
        {
            // The file name is fixed, so calling CreateCase twice in one test would point at the
            // same file again.
            string path = Path.Combine(folder, "case.emx");
            DataProviderManager.Self.CreateDatabase(path);
            IDataProvider provider = DataProviderManager.Self.Open(path);
            // The steps run in a set order: create the database file, open a provider on it, then
            // start the case the tests write into.
            provider.CreateNewCase();
            return provider;
        }

        [Fact]
        public void CaseKeepsEvidenceBookmarksTasksLogAndAttachedHashes()
        {
            using (IDataProvider provider = CreateCase())
            {
                // A second mount point is added and then deleted, so the assertions that follow
                // show that deleting one id removes that point alone.
                int mountId = provider.AddMountPoint("Evidence", "/evidence", 1, null, "localhost", 0, "");
                int otherId = provider.AddMountPoint("Other", "/other", 1, null, "localhost", 0, "");
                provider.DeleteMountPoint(otherId);
                List<MountPoint> points = provider.GetMountPoints();
                Assert.Single(points);
                Assert.Equal(mountId, points[0].Id);
                Assert.Equal("/evidence", points[0].Source);

                // The folder is added under parent 0, and the same parent 0 is used below to list
                // the folders in which it must be found.
                int folderId = provider.AddBookmarkFolder(0, "Mail");
                provider.AddBookmark(folderId, "Letter", "emx://mail/1", "found", "", "Evidence",
                    Bookmark.BookmarkDataType.SingleMail, new List<KeyPair>());
                List<Bookmark> bookmarks = provider.GetBookmarks(folderId);
                Assert.Single(bookmarks);
                Assert.Equal("emx://mail/1", bookmarks[0].URL);
                Assert.Equal("Mail", provider.GetBookmarkFolders(0).Find(f => f.Id == folderId).Name);

                int taskId = provider.AddTask(Guid.NewGuid().ToString(), "Search", "<task/>");
                provider.AddTaskData(taskId, new byte[] { 1, 2, 3 });
                List<byte[]> data = new List<byte[]>();
                // Task data arrives through a callback that takes an object, so each item is cast
                // to TaskData. Assert.Equal then compares the byte arrays element by element.
                provider.GetTaskData(taskId, delegate(object o) { data.Add(((TaskData)o).Data); });
                Assert.Equal(new byte[] { 1, 2, 3 }, data[0]);
                Assert.Equal(taskId, provider.GetTasks()[0].Id);

                // Log text is stored as raw bytes, so the test encodes and decodes with UTF-8 on
                // both sides.
                provider.AddLogRecord(DateTime.Now, "Common", Encoding.UTF8.GetBytes("opened"));
                List<LogRecord> logs = new List<LogRecord>();
                provider.GetLogs(delegate(object o) { logs.Add((LogRecord)o); });
                Assert.Equal("opened", Encoding.UTF8.GetString(logs[0].Text));

                AttachedHash hash = new AttachedHash();
                hash.Path = Path.Combine(folder, "hashes.emx");
                hash.Guid = Guid.NewGuid().ToString();
                // LastModified is a string, so the current time is stored in the current culture's
                // format. Only the Guid is checked afterwards.
                hash.LastModified = DateTime.Now.ToString();
                provider.AddAttachedHash(hash);
                Assert.Equal(hash.Guid, provider.GetAttachedHashes()[0].Guid);
            }
        }

        [Fact]
        public void CaseLogWrittenFromSeveralThreadsAtOnceKeepsEveryRecord()
        {
            using (IDataProvider provider = CreateCase())
            {
                // Any thread that fails writes its exception here without a lock, so the last
                // failure overwrites earlier ones. The value is read only after every thread has
                // been joined.
                Exception error = null;
                Thread[] threads = new Thread[4];
                for (int i = 0; i < threads.Length; i++)
                {
                    threads[i] = new Thread(delegate()
                    {
                        try
                        {
                            for (int n = 0; n < 200; n++)
                            {
                                provider.AddLogRecord(DateTime.Now, "Common", new byte[] { 1, 2 });
                                // Reads on the same provider are mixed in with the writes, so the
                                // log writes are tested while other queries run at the same time.
                                provider.GetMountPoints();
                            }
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    });
                    threads[i].Start();
                }
                foreach (Thread thread in threads)
                {
                    // Joining every thread ensures that all writes are done and that error is
                    // final before anything is asserted.
                    thread.Join();
                }
                Assert.Null(error);
                int count = 0;
                provider.GetLogs(delegate(object o) { count++; });
                // 4 threads times 200 records each gives 800. A smaller count means some records
                // were lost.
                Assert.Equal(800, count);
            }
        }

        [Fact]
        public void OpeningAFileThatIsNotADatabaseFails()
        {
            string path = Path.Combine(folder, "notes.txt");
            File.WriteAllText(path, "not a case");
            // ThrowsAny also passes for any subclass of DbException, whichever one the provider
            // raises. Dispose removes the text file together with the folder.
            Assert.ThrowsAny<DbException>(() => DataProviderManager.Self.Open(path));
        }
    }
}
