/*
 * Tests the task queue and pool, a search's request buffer, export tasks and the CSV, HTML and
 * text reports against a real case database. xUnit makes a new instance for each test, so each
 * test gets its own temporary folder and a new case created there and set as the model's active
 * case. Dispose clears the active case and then deletes the folder. The helpers WaitFor, Queued
 * and Indexed poll a condition, copy the pool's queue and read an index task's progress.
 * WriteBookmarksReport adds two bookmarks and writes one report, which several report tests then
 * check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using dorlafen.Interfaces.CaseDB;
using dorlafen.Interfaces.Gui;
using LanneTra.Model;
using LanneTra.Nodes.Types;
using LanneTra.Reports;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using P2CDatabase;
using UtilsLib.Utills;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The rules of the jobs LanneTra's tasks carry: the task queue and pool, a search's places,
    /// mask and date ranges, export formats, and the CSV and HTML reports, over a case database
    /// made by the provider manager the program hands to its model.
    /// </summary>
    public class LanneTraTasksTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no hyphens, so each test instance's folder
        /// name is unique and instances never share files.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-tasks-" + Guid.NewGuid().ToString("N"));
        private Case _case;

        public LanneTraTasksTests()
        {
            Directory.CreateDirectory(folder);
            Model model = TestModel.Start();
            CaseInfo info = new CaseInfo();
            info.CaseName = "Tasks";
            // The embedded quotes are checked verbatim in the CSV report, so any escaping of this
            // name would show up there.
            info.InvestigatorName = "Jane \"JD\" Doe";
            info.VfsDetected = new SerializableList();
            // The case file lies inside the test folder, so the recursive delete in Dispose
            // removes it along with everything else.
            _case = Case.Create(Path.Combine(folder, "case.emx"), info);
            model.ActiveCase = _case;
        }

        public void Dispose()
        {
            // Closing the active case disposes it.
            Model.MainModel.ActiveCase = null;
            // This runs after the active case is cleared, and the delete is recursive, so it also
            // removes report folders and indexed source files.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Polls up to 300 times at 50 ms, about 15 seconds. The final assert checks the condition
        /// once more, so a timeout fails the test instead of letting it go on unnoticed.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        private static List<ITask> Queued(TaskPool pool)
        {
            List<ITask> tasks = new List<ITask>();
            // The queued tasks are copied inside the callback that QueuedTasksInterlockedAccess
            // runs, so the returned list can be compared after the call. No filter is passed.
            pool.QueuedTasksInterlockedAccess(delegate(IEnumerable<ITask> list, ITaskFilter filter) { tasks.AddRange(list); }, null);
            return tasks;
        }

        [Fact]
        public void TaskQueueRunsJobsInTurnAndTakesNoneAfterStop()
        {
            TaskQueue queue = new TaskQueue();
            List<int> done = new List<int>();
            for (int i = 0; i < 3; i++)
                queue.QueueTask(delegate(object data) { done.Add(((byte[])data).Length); }, new byte[i]);
            queue.WaitForFinish();
            Assert.Equal(new[] { 0, 1, 2 }, done);

            // After Stop, the job queued next must not run. The 100 ms wait gives it time to run
            // if it were taken, and the count stays at 3.
            queue.Stop();
            queue.QueueTask(delegate(object data) { done.Add(9); });
            Thread.Sleep(100);
            Assert.Equal(3, done.Count);
            queue.Dispose();
        }

        [Fact]
        public void TaskPoolRanksItsQueueAndMovesTasksBetweenQueueAndSuspended()
        {
            // With 0 here, Add leaves every task queued, as the states below show. The next test's
            // pool of 1 starts one task at once.
            TaskPool pool = new TaskPool(0);
            TestTask a = new TestTask("a", 0), b = new TestTask("b", 0), c = new TestTask("c", 0);
            pool.Add(new ITask[] { a, b, c });
            Assert.Equal(new ITask[] { a, b, c }, Queued(pool));
            Assert.Equal(TaskState.tsQueuedToRun, a.TaskState);
            // Ranks count down from the queue's length minus one, so the first of three tasks gets
            // 2 and the last gets 0.
            Assert.Equal(new[] { 2, 1, 0 }, new[] { a.Rank, b.Rank, c.Rank });
            // Adding to the pool also stores the three tasks in the case's provider.
            Assert.Equal(3, _case.Provider.GetTasks().Count);

            // Down swaps a with the task after it and swaps their ranks too, so b takes 2 and a
            // takes 1.
            pool.Down(a);
            Assert.Equal(new ITask[] { b, a, c }, Queued(pool));
            Assert.Equal(new[] { 2, 1 }, new[] { b.Rank, a.Rank });

            // Stopping a queued task suspends it and removes it from the queue. Start puts it back
            // at the end, after c.
            pool.Stop(b);
            Assert.Equal(TaskState.tsSuspended, b.TaskState);
            Assert.Equal(new ITask[] { a, c }, Queued(pool));

            pool.Start(b);
            Assert.Equal(TaskState.tsQueuedToRun, b.TaskState);
            Assert.Equal(new ITask[] { a, c, b }, Queued(pool));
            pool.Dispose();
        }

        [Fact]
        public void TaskPoolStartsTheNextQueuedTaskWhenTheRunningOneStops()
        {
            TaskPool pool = new TaskPool(1);
            TestTask first = new TestTask("first", 0), second = new TestTask("second", 0);
            pool.Add(new ITask[] { first, second });
            // With a limit of 1, first starts right away and second waits queued.
            Assert.Equal(1, pool.RunningTasksCount);
            Assert.Equal(TaskState.tsQueuedToRun, second.TaskState);

            WaitFor(() => first.TaskState == TaskState.tsRunning);
            // Stopping the running task frees its place, so the pool takes second from the queue
            // and the queue is left empty.
            pool.Stop(first);
            WaitFor(() => second.TaskState == TaskState.tsRunning);
            Assert.Equal(TaskState.tsStopped, first.TaskState);
            Assert.Empty(Queued(pool));
            pool.Dispose();
        }

        private static int Indexed(IndexTask task)
        {
            // Reads the Counter from the task's serialized state. This test uses it as the number
            // of files indexed so far.
            return dorlafen.Interfaces.Serializer<IndexTask.IndexTaskSerInfo>.Deserialize(task.TaskSerializationInfo).Counter;
        }

        [Fact]
        public void IndexingOfAFolderPausesResumesAndStopsFromThePool()
        {
            string src = Path.Combine(folder, "src");
            Directory.CreateDirectory(src);
            // 2000 files give the indexing enough work to be caught part-way, which the asserts
            // below check as fewer than 2000.
            for (int i = 0; i < 2000; i++)
                File.WriteAllText(Path.Combine(src, i + ".txt"), "file " + i);
            _case.Provider.AddMountPoint("Evidence", src, (int)LanneTra.Nodes.Storage.MountSourceType.FolderStandAlone, "", "localhost", 0, "");
            _case.Provider.SaveAllMountPoints();
            string path = _case.Path;
            // The case is closed and opened again from its file. The storage node below is then
            // taken from the reopened case's node tree.
            Model.MainModel.ActiveCase = null;
            _case = new Case(path);
            Model.MainModel.ActiveCase = _case;

            // As the indexing processor starts it on the evidence's folder.
            LanneTra.NodesLogic.StorageNode storage = (LanneTra.NodesLogic.StorageNode)_case.CaseNode.Nodes[0].Nodes[0];
            IndexTask task = new IndexTask(storage, new IndexTask.IndexingOptions());
            task.Sources.Add(storage);
            TaskPool pool = Model.MainModel.TaskPool;
            pool.Add(new ITask[] { task });
            WaitFor(() => task.TaskState == TaskState.tsRunning);

            pool.Pause(task);
            WaitFor(() => task.TaskState == TaskState.tsPaused);
            // The counter is read once paused and again after 500 ms. An equal value shows that no
            // files were indexed during the pause.
            int indexed = Indexed(task);
            Thread.Sleep(500);
            Assert.Equal(indexed, Indexed(task));
            Assert.True(indexed < 2000);

            pool.Resume(task);
            WaitFor(() => task.TaskState == TaskState.tsRunning);
            // Stopping a resumed task ends it with the counter still below 2000.
            pool.Stop(task);
            WaitFor(() => task.TaskState == TaskState.tsStopped);
            Assert.True(Indexed(task) < 2000);
        }

        [Fact]
        public void SearchBufferCarriesItsPlacesMaskAndDateRanges()
        {
            SearchInfo info = new SearchInfo();
            info.SearchData = Encoding.Unicode.GetBytes("secret");
            info.FileMask = "*.eml";
            DateTimeFilter sent = new DateTimeFilter();
            sent.OperatorID = 0;
            sent.TypeOfDateID = (int)DateType.Sent;
            sent.From = new DateTime(2020, 1, 1);
            sent.To = new DateTime(2020, 12, 31, 23, 59, 0);
            info.NEMXParams.NEMX_dateTimeFilters.Add(sent);

            string format = Model.MainModel.Config.DateTimeFormat;
            // With OperatorID 0 the text begins with "And". The two dates use the configured
            // format and are joined by two spaces.
            Assert.Equal("And Sent between: " + sent.From.ToString(format) + "  " + sent.To.ToString(format), sent.ToString());

            List<string> places = new List<string> { "emx://1/Root/Inbox/letter" }, paths = new List<string> { "/Mail/Inbox/letter" };
            byte[] buffer = info.CreateBuffer(places, paths);
            BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
            Assert.Equal(1, reader.ReadInt32());
            // Each place is sent as its parent.
            Assert.Equal("emx://1/Root/Inbox", ParseHelper.ReadWString(reader));
            Assert.Equal("/Mail/Inbox", ParseHelper.ReadWString(reader));
            // The request is read back field by field. Strings and buffers are length-prefixed and
            // read through ParseHelper.
            Assert.True(reader.ReadBoolean());
            Assert.Equal("secret", Encoding.Unicode.GetString(ParseHelper.ReadBuffer(reader)));
            Assert.Equal((int)SearchTypesNativeEnum.BooleanSearch, reader.ReadInt32());
            // These fields are skipped without checks: 2 bytes, two buffers, then 13 bytes (one
            // byte and three Int32 values).
            reader.ReadBytes(2);
            ParseHelper.ReadBuffer(reader);
            ParseHelper.ReadBuffer(reader);
            reader.ReadBytes(1 + 3 * 4);
            Assert.Equal("*.eml", Encoding.Unicode.GetString(ParseHelper.ReadBuffer(reader)));
            Assert.Equal(1, reader.ReadInt32());
            Assert.Equal(1, reader.ReadInt32());

            // The date range closes the mail block, before the total length.
            reader.BaseStream.Position = buffer.Length - 32;
            Assert.Equal(0, reader.ReadInt32());
            Assert.Equal((int)DateType.Sent, reader.ReadInt32());
            Assert.Equal(sent.From, DateTime.FromFileTime(reader.ReadInt64()));
            Assert.Equal(sent.To, DateTime.FromFileTime(reader.ReadInt64()));
            Assert.Equal(buffer.Length, reader.ReadInt64());

            // Any file, "*.*", is sent as no mask.
            info.FileMask = "*.*";
            // The buffer shrinks by exactly the 10 bytes of "*.eml" in UTF-16 (5 characters × 2),
            // so the rest of the layout keeps its size.
            Assert.Equal(buffer.Length - Encoding.Unicode.GetByteCount("*.eml"), info.CreateBuffer(places, paths).Length);
        }

        [Fact]
        public void ExportTaskNamesItsFormatAndSavesItsParts()
        {
            Dictionary<ExportOutputFormat, string> names = new Dictionary<ExportOutputFormat, string>
            {
                { ExportOutputFormat.AttachOnly, "Attachments only" }, { ExportOutputFormat.EML, "EML" }, { ExportOutputFormat.EMX, "EMX" },
                { ExportOutputFormat.MSG, "MSG" }, { ExportOutputFormat.PST, "PST" }, { ExportOutputFormat.MHT, "MHT" }
            };
            ExportTask.ExportTaskParams part = new ExportTask.ExportTaskParams();
            part.urls = new List<string> { "emx://1/Root/Inbox" };
            part.paths = new List<string> { "/Mail/Inbox" };
            foreach (KeyValuePair<ExportOutputFormat, string> name in names)
            {
                // A task is built for each format, and its StrFormat must equal that format's
                // display name.
                ExportTask task = new ExportTask(name.Key, new List<ExportTask.ExportTaskParams> { part }, new ExportTask.ExportOptions(), folder);
                Assert.Equal(name.Value, task.StrFormat);
                Assert.Equal(TaskState.tsQueuedToRun, task.TaskState);

                ExportTask.ExportTaskSerializationInfo saved = dorlafen.Interfaces.Serializer<ExportTask.ExportTaskSerializationInfo>.Deserialize(task.TaskSerializationInfo);
                Assert.Equal(name.Key, saved.OutputFormat);
                Assert.Equal(folder, saved.PathToExport);
                // The saved TaskParams is Base64 of compressed binary data. It holds two Int32
                // values, both 1 for this single part with one URL and one path, then the URL and
                // path as length-prefixed strings.
                BinaryReader parts = new BinaryReader(new MemoryStream(Compressor.Decompress(Convert.FromBase64String(saved.TaskParams))));
                Assert.Equal(new object[] { 1, 1, "emx://1/Root/Inbox", "/Mail/Inbox" },
                    new object[] { parts.ReadInt32(), parts.ReadInt32(), parts.ReadString(), parts.ReadString() });
            }
            // A value outside the enum, 99, is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new ExportTask((ExportOutputFormat)99, new List<ExportTask.ExportTaskParams> { part }, new ExportTask.ExportOptions(), folder));
        }

        private static string Header(string name)
        {
            // Gets the display label of a property key. Reports print these labels, so the asserts
            // build the expected text from them.
            return Model.MainModel.ResourceManager.GetHeader(name);
        }

        /// <summary>
        /// Writes the report of the given type for the case's bookmarks and returns its text.
        /// </summary>
        private string WriteBookmarksReport(ReportTypes type)
        {
            // The folder is added under parent 0, and its returned id is the parent of both
            // bookmarks.
            int mail = _case.Provider.AddBookmarkFolder(0, "Mail");
            // The quoted description is checked verbatim in the HTML report.
            _case.Provider.AddBookmark(mail, "Letter", "emx://1/Root/Inbox/letter", "from \"Bob\"", "", "Evidence",
                Bookmark.BookmarkDataType.None, new List<KeyPair>());
            // Because its data type is File, the HTML report exports this bookmark's thumbnail to
            // the report's files folder.
            _case.Provider.AddBookmark(mail, "pic.png", "emx://1/Root/Inbox/pic.png", "", "", "Evidence",
                Bookmark.BookmarkDataType.File, new List<KeyPair>());

            ReportBase report = ReportBase.CreateReport(type);
            // FilePath starts as a folder ending in a separator. GenerateReport turns it into that
            // folder plus the case name "Tasks" plus the report's extension.
            report.FilePath = Path.Combine(folder, type.ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(report.FilePath);
            report.InvestigatorInfo = _case.Info;
            report.P2cVersion = "P2C v.1.0";
            // With sorted files left out, the report holds only the case details and the
            // bookmarks.
            report.NewReportSettings.IncludeSortedFiles = Including.No;
            foreach (string property in new[] { "Bookmark.Name", "Bookmark.URL", "Bookmark.Description", "Bookmark.Data" })
                report.NewReportSettings.BookmarksPropertiesToAdd.Add(Header(property));
            report.NewReportSettings.BookmarksInsertThumbnails = true;
            report.NewReportSettings.BookmarksAllToExternal = false;
            report.GenerateReport();

            Assert.Equal(Path.Combine(folder, type.ToString()) + Path.DirectorySeparatorChar + "Tasks" + Path.GetExtension(report.FilePath), report.FilePath);
            // Next to the report, a file with ".MD5" appended holds the report's hash exactly as
            // CalcFileMD5 computes it.
            Assert.Equal(XSLTProcessor.CalcFileMD5(report.FilePath), File.ReadAllText(report.FilePath + ".MD5"));
            return File.ReadAllText(report.FilePath);
        }

        [Fact]
        public void CsvReportListsTheCaseAndItsBookmarks()
        {
            string csv = WriteBookmarksReport(ReportTypes.CSV_Text);
            string line = Environment.NewLine;
            Assert.StartsWith("P2C  Report \r\n=====", csv);
            Assert.Contains("Case name:\tTasks" + line + "Case description:\t" + line + "Investigator:\tJane \"JD\" Doe" + line, csv);
            Assert.Contains("BOOKMARKS" + line, csv);
            // The folder path "/Mail" comes first, then each property as its label, a colon, a
            // tab, a space and the value.
            Assert.Contains("/Mail" + line + Header("Bookmark.Name") + ":\t Letter\r\n", csv);
            Assert.Contains(Header("Bookmark.URL") + ":\t emx://1/Root/Inbox/letter\r\n", csv);
        }

        [Fact]
        public void HtmlReportRendersTheCaseAndItsBookmarks()
        {
            string html = WriteBookmarksReport(ReportTypes.HTML_Investigator);
            // The HTML title is the case file's path.
            Assert.StartsWith("<html><head><title>" + _case.Path + "</title>", html);
            Assert.Contains("<th colspan=\"2\" align=\"left\" bgcolor=\"#326E69\">ArrayOfBookmark</th>", html);
            Assert.Contains("<td>CaseName</td><td>Tasks</td>", html);
            Assert.Contains("<td>FolderHierarchi</td><td>/Mail</td>", html);
            Assert.Contains("<b>" + Header("Bookmark.Description") + "</b>: from \"Bob\"", html);
            // A picture's thumbnail is exported to the case's files folder and shown from there.
            Assert.Contains("<td>Image</td><td>Tasks_files\\pic.png</td>", html);
        }

        [Fact]
        public void CsvReportListsASortedFileWithItsSizeUnderAParentTypeHeadedOnce()
        {
            // Two files of two types, whose groups stand under one parent group.
            TypesGroupNode parent = new TypesGroupNode(_case.TypesRootNode, 1, 2);
            foreach (int type in new[] { 3, 7 })
            {
                _case.Provider.AddIndexResult(new IndexResultData { Name = "file" + type, URLName = "file" + type, StorageType = "NFS/File",
                    URL = "emx://1/Root/file" + type, Path = "/file" + type, SHA1 = "ABCD", Size = 1234, TypesToAdd = new byte[] { (byte)type } });
                parent.Nodes.Add(new TypesGroupNode(parent, type, 1));
            }
            _case.TypesRootNode.Nodes.Add(parent);

            ReportBase report = ReportBase.CreateReport(ReportTypes.CSV_Text);
            report.FilePath = Path.Combine(folder, "sorted") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(report.FilePath);
            report.InvestigatorInfo = _case.Info;
            report.P2cVersion = "P2C v.1.0";
            // Sorted files are included in full here, so the type groups appear in the report.
            report.NewReportSettings.IncludeSortedFiles = Including.All;
            report.GenerateReport();

            string csv = File.ReadAllText(report.FilePath);
            string heading = Environment.NewLine + parent.NameOnly + Environment.NewLine;
            // Equal first and last positions show that the parent's heading is never written
            // twice, although two child groups stand under it.
            Assert.Equal(csv.IndexOf(heading), csv.LastIndexOf(heading));
            Assert.Contains("\tfile3\t", csv);
            Assert.Contains("\t1234\t", csv);
        }

        [Fact]
        public void CsvFileListHeadsEachPropertyThatItsRowsWrite()
        {
            ReportBase report = ReportBase.CreateReport(ReportTypes.CSV_Text);
            // The common properties are cut down to "Created", so the header lists only Name,
            // Type, Created and the file system's own "Short name".
            report.NewReportSettings.CommonFSPropertiesToAdd.Clear();
            report.NewReportSettings.CommonFSPropertiesToAdd.Add("Created");
            // The rows of a file-system file: the common row, then the file system's own rows.
            HTMLReportClasses.File file = new HTMLReportClasses.File { Name = "a", Type = new Item("Type", "T") };
            file.Prop.Add(new HTMLReportClasses.MultiRow(new[] { new Item("Created", "2020") }));
            // The two null items add no cells, as the row ending "A~1\t" shows.
            file.Prop.Add(new HTMLReportClasses.MultiRow(new[] { new Item("Short name", "A~1"), null, null }));
            MemoryStream stream = new MemoryStream();
            new CsvReportWriter(stream, Encoding.UTF8, report).SerializeObject(new List<HTMLReportClasses.File> { file });

            Assert.Contains("\nName\tType\tCreated\tShort name\t\r\n\"a\"\tT\t2020\tA~1\t\r\n", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void TextReportWritesAValueALineIndentedByDepth()
        {
            string text = WriteBookmarksReport(ReportTypes.SimpleText);
            // Each nesting level adds two spaces of indent: ProductName at 2, CaseName at 4,
            // FolderHierarchi at 6 and a bookmark's URL at 8.
            Assert.Contains("ReportKeeper\r\n  ProductName: P2C \r\n", text);
            Assert.Contains("\r\n    CaseName: Tasks\r\n", text);
            Assert.Contains("\r\n      FolderHierarchi: /Mail\r\n", text);
            Assert.Contains("\r\n        " + Header("Bookmark.URL") + ": emx://1/Root/Inbox/letter\r\n", text);
        }
    }
}
