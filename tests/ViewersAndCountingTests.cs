/*
 * Runs the file viewer, the thumbnail feed, the grid's detection updates, the file counters and
 * the list's size column over the storage fixture's evidence folder. Each test instance adds an
 * RTF document and an 8×6 PNG to the src folder first. DetectedSource reads the root folder and
 * runs detection if it has not run yet, so viewer and size tests see typed files. The tests that
 * wait on background work subscribe to a static event, poll with time limits, and unsubscribe in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib;
using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.GridControls;
using dorlafen.Interfaces;
using LanneTra.CounterLogic;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using ViewersLib.Controls;
using ViewersLib.Generic;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// The file viewer, the thumbnails, the counting and the sizes over the evidence folder of the
    /// storage node tests, with a picture and an RTF document beside its text files.
    /// </summary>
    public class ViewersAndCountingTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        /// <summary>
        /// Taken from the class fixture, which all tests in this class share.
        /// </summary>
        private readonly MountPointNode mountPoint;

        public ViewersAndCountingTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            // These files are written again for every test instance; writing the same content each
            // time leaves the folder in the same state.
            string src = Path.Combine(evidence.Folder, "src");
            File.WriteAllText(Path.Combine(src, "doc.rtf"), @"{\rtf1\ansi hello}");
            // The 8 by 6 size is checked later against the thumbnail that is produced.
            using (Bitmap picture = new Bitmap(8, 6))
            {
                picture.Save(Path.Combine(src, "pic.png"), ImageFormat.Png);
            }
            mountPoint = evidence.MountPoint;
        }

        /// <summary>
        /// The evidence's root folder, read, with its files detected as its view detects them.
        /// </summary>
        private StorageNode DetectedSource()
        {
            // The mount point's first child is the evidence root folder.
            StorageNode source = (StorageNode)mountPoint.Nodes[0];
            source.Read();
            // Detection runs only when a.txt is not yet detected. The handler is attached before
            // StartDetection so a fast finish is still caught, and the wait gives up after 10
            // seconds.
            if (!((IDetectingNode)Child(source, "a.txt")).IsDetected)
            {
                IDetectManager detectManager = ((IDetectManagerProvider)source).DetectManager;
                ManualResetEvent finished = new ManualResetEvent(false);
                detectManager.DetectFinished += delegate { finished.Set(); };
                detectManager.StartDetection();
                Assert.True(finished.WaitOne(10000));
            }
            return source;
        }

        private static INode Child(INode folder, string name)
        {
            foreach (INode node in folder.Nodes)
            {
                if (node.Name == name)
                {
                    return node;
                }
            }
            // A missing file fails the test with an exception naming the file it looked for.
            throw new KeyNotFoundException(name);
        }

        [Fact]
        public void EachFileOpensInItsOwnViewer()
        {
            StorageNode source = DetectedSource();
            using (FileViewerControl viewer = new FileViewerControl())
            {
                foreach (KeyValuePair<string, ViewerType> file in new Dictionary<string, ViewerType> {
                    { "a.txt", ViewerType.Txt }, { "pic.png", ViewerType.Image }, { "doc.rtf", ViewerType.Rtf } })
                {
                    // The file name is passed as the assertion message, so a failure shows which
                    // file did not open.
                    Assert.True(viewer.View(Child(source, file.Key)), file.Key);
                    // The viewer's first child control is the UniViewCtl, whose InternalViewerType
                    // reports which inner viewer was chosen.
                    Assert.Equal(file.Value, ((UniViewCtl)viewer.Controls[0]).InternalViewerType);
                }
            }
        }
    
        [Fact]
        public void AFolderViewSendsItsPicturesToTheThumbnails()
        {
            StorageNode source = DetectedSource();
            List<IDetectingNode> sent = new List<IDetectingNode>();
            // The list is locked because thumbnails may be sent from a worker thread while the
            // test reads the count.
            AddThumbnailDelegate onAdd = delegate(IDetectingNode node) { lock (sent) sent.Add(node); };
            CommanderControlLib.Common.ExplorerManager.AddThumbnail += onAdd;
            try
            {
                BaseGridColumnsGenerator generator = new BaseGridColumnsGenerator(source);
                foreach (INode child in source.Nodes)
                {
                    generator.CreateGridItem(child);
                }
                // The test polls for up to 5 seconds (50 × 100 ms) for a first thumbnail, then
                // waits 200 ms more, so a late second thumbnail would still make the single-item
                // assertion fail.
                for (int i = 0; i < 50 && sent.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(200);
                Assert.Equal(new[] { "pic.png" }, sent.ConvertAll(node => node.Name).ToArray());
                Assert.Equal(new Size(8, 6), sent[0].Thumbnail.Size);
            }
            finally
            {
                CommanderControlLib.Common.ExplorerManager.AddThumbnail -= onAdd;
            }
        }

        /// <summary>
        /// Detection runs on its own thread: a bound grid's table takes a row's type on the grid's
        /// thread, not while the grid paints it.
        /// </summary>
        [Fact]
        public void AGridTakesTheDetectionOfItsRowsOnItsOwnThread()
        {
            StorageNode folder = (StorageNode)Child(DetectedSource(), "b-folder");
            // Clearing and then reading again gives the folder a fresh set of children for this
            // grid.
            folder.Clear();
            folder.Read();
            using (Form window = new Form())
            {
                Elegant.Grid.BoundGridControl grid = new Elegant.Grid.BoundGridControl();
                window.Controls.Add(grid);
                // The window is shown so the grid is created on the test thread, which then owns
                // it.
                window.Show();
                BaseGridColumnsGenerator generator = new BaseGridColumnsGenerator(folder);
                generator.Grid = grid;
                foreach (INode child in folder.Nodes)
                {
                    generator.Table.Rows.Add(generator.CreateGridItem(child).Row);
                }
                grid.SetDataBinding(generator.Table, "");
                List<int> threads = new List<int>();
                generator.Table.ColumnChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
                IDetectManager detectManager = ((IDetectManagerProvider)folder).DetectManager;
                ManualResetEvent finished = new ManualResetEvent(false);
                detectManager.DetectFinished += delegate { finished.Set(); };
                detectManager.StartDetection();
                Assert.True(finished.WaitOne(10000));
                // DoEvents runs the messages queued for the grid's thread, which is where the
                // column changes are expected to happen; polling stops after 50 rounds of 20 ms.
                for (int i = 0; i < 50 && threads.Count == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.NotEmpty(threads);
                // Every recorded column change must have run on the test thread, not on the
                // detection thread.
                Assert.All(threads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
            }
        }

        [Fact]
        public void CountingGivesTheFilesOfTheFolderAndOfItsSubFolders()
        {
            StorageNode source = (StorageNode)mountPoint.Nodes[0];
            source.Read();
            List<int[]> counts = new List<int[]>();
            LanneTra.Model.UpdateCountersDelegate onCount = delegate(ICounterContainer counted)
            {
                // Only updates for the root folder are kept, each as a pair: its own file count,
                // then the count for its subfolders.
                if (counted.URL == source.URL) lock (counts) counts.Add(new[] { counted.MessageCount, counted.SubFoldersMessageCount });
            };
            MainModel.MainModel.UpdateCounters += onCount;
            string progress = "";
            try
            {
                ((ICounterManager)source).StartForceCompute();
                // The test polls for up to 10 seconds for a completed computing task; when several
                // match, the last one's progress text wins.
                for (int i = 0; i < 100 && progress == ""; i++)
                {
                    Thread.Sleep(100);
                    MainModel.MainModel.TaskPool.CompletedTasksInterlockedAccess(delegate(IEnumerable<ITask> tasks, ITaskFilter filter)
                    {
                        foreach (ITask task in tasks) if (filter.Validate(task)) progress = task.Info.Progress;
                    }, new ComputingTaskFilter());
                }
            }
            finally
            {
                MainModel.MainModel.UpdateCounters -= onCount;
            }
            // a.txt, c.log, doc.rtf and pic.png, then d.txt in b-folder.
            Assert.Equal(new[] { 4, 1 }, counts[counts.Count - 1]);
            // Four files in the root plus one in b-folder make the five processed files.
            Assert.Equal("5 files processed", progress);
        }

        [Fact]
        public void TheListShowsTheSizeOfADetectedFile()
        {
            StorageNode source = DetectedSource();
            // SubItems[2] holds the size column; a.txt contains a single byte.
            Assert.Equal("1 bytes", MainFactory.CreateListNode(Child(source, "a.txt")).SubItems[2].Text);
        }
    }
}
