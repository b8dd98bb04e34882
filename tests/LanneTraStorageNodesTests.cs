/*
 * One fixture is shared by all tests in the class: a started model, and a case file with a folder
 * mounted as evidence that is then reopened as the active case. The tests browse that mount
 * point's node tree. They check child order and file paths, URL building and URL navigation,
 * extension filtering, reopening a case whose source is missing, and skip lists over mail evidence
 * mounted on its own. Because the fixture is shared, a test that changes the evidence folder puts
 * it back in a finally block, and a test that mounts mail disposes that mount point itself. Source
 * reads the evidence node each time it is used, so every test sees the folder's contents as they
 * are on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NFS;
using LanneTra.NodesLogic;
using LanneTra.Parsers;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// The storage node rules a user's browsing rests on, over a folder of this machine added to a
    /// case as evidence and read through the native engine's stand-in.
    /// </summary>
    public class LanneTraStorageNodesTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        /// <summary>
        /// The model started as the program starts it, and a case holding the folder "src" (a.txt,
        /// c.log, b-folder/d.txt) as the evidence "Evidence" opened as the active case.
        /// </summary>
        public class Evidence : IDisposable
        {
            /// <summary>
            /// One folder holds both the evidence source and every case file the tests make, so
            /// Dispose removes them all at once.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "p2c-evidence-" + Guid.NewGuid().ToString("N"));
            public readonly MountPointNode MountPoint;
            /// <summary>
            /// Shared by every test in the class; it is only asserted empty, so an error from any
            /// earlier test fails the later checks too.
            /// </summary>
            public readonly List<Exception> Errors = new List<Exception>();

            public Evidence()
            {
                string src = Path.Combine(Folder, "src");
                Directory.CreateDirectory(Path.Combine(src, "b-folder"));
                File.WriteAllText(Path.Combine(src, "a.txt"), "a");
                File.WriteAllText(Path.Combine(src, "c.log"), "c");
                File.WriteAllText(Path.Combine(src, "b-folder", "d.txt"), "d");

                MainModel model = TestModel.Start();
                model.ProcessException += Errors.Add;
                CaseInfo info = new CaseInfo();
                info.CaseName = "Case";
                string path = Path.Combine(Folder, "case.emx");
                // The case is created and disposed before it is reopened, so the mount point is
                // saved to the file and the reopened case builds its node tree from what was
                // saved.
                using (Case created = Case.Create(path, info))
                {
                    created.Provider.AddMountPoint("Evidence", src, (int)MountSourceType.FolderStandAlone, "", "localhost", 0, "");
                    created.Provider.SaveAllMountPoints();
                }
                model.ActiveCase = new Case(path);
                // The case node's first child is the mount point node for "Evidence"; its own
                // first child is the "src" folder node.
                MountPoint = (MountPointNode)model.ActiveCase.CaseNode.Nodes[0];
            }

            /// <summary>
            /// Mounts a new folder of two messages as e-mail evidence and reads the database and its
            /// folder. The caller disposes the mount point.
            /// </summary>
            public MountPointNode MountMail(string name, out StorageNode folder)
            {
                string mail = Path.Combine(Folder, name);
                Directory.CreateDirectory(mail);
                File.WriteAllText(Path.Combine(mail, "one.eml"), "Subject: One\r\n\r\none\r\n");
                File.WriteAllText(Path.Combine(mail, "two.eml"), "Subject: Two\r\n\r\ntwo\r\n");
                // This mount point has no parent node and is not added to the active case; it
                // works over the model's local connection.
                MountPointNode mountPoint = new MountPointNode(null, "Mail", TestModel.Start().ConnectionManager.LocalConnection, null);
                mountPoint.Mount(mail, MountSourceType.FilePath, "eml_plugin");
                // Nested read: the mount point's first child is the mail database and that node's
                // first child is the folder holding the two messages. Each node is read before its
                // Nodes are used.
                INode database = mountPoint.Nodes[0];
                database.Read();
                folder = (StorageNode)database.Nodes[0];
                folder.Read();
                return mountPoint;
            }

            public void Dispose()
            {
                // The active case is cleared before the folder that holds its file is deleted.
                MainModel.MainModel.ActiveCase = null;
                MainModel.MainModel.ProcessException -= Errors.Add;
                Directory.Delete(Folder, true);
            }
        }

        private Evidence evidence;

        public LanneTraStorageNodesTests(Evidence evidence)
        {
            this.evidence = evidence;
        }

        private INode Source
        {
            get
            {
                // Read is called on every access, so the returned node always reflects files added
                // or removed since the last test.
                INode source = evidence.MountPoint.Nodes[0];
                source.Read();
                return source;
            }
        }

        /// <summary>
        /// Collects names in the collection's order, so the tests can assert sort order.
        /// </summary>
        private static List<string> Names(INodeCollection nodes)
        {
            List<string> names = new List<string>();
            foreach (INode node in nodes)
            {
                names.Add(node.Name);
            }
            return names;
        }

        [Fact]
        public void ACaseWhoseMailFolderIsGoneOpensWithTheEvidenceToRelink()
        {
            string path = Path.Combine(evidence.Folder, "gone.emx");
            CaseInfo info = new CaseInfo();
            info.CaseName = "Gone";
            using (Case created = Case.Create(path, info))
            {
                // The source path does not exist, so the reopened case has to handle a mount point
                // it cannot read.
                created.Provider.AddMountPoint("Gone", Path.Combine(evidence.Folder, "no-such-folder"), (int)MountSourceType.FilePath, "eml_plugin", "localhost", 0, "");
                created.Provider.SaveAllMountPoints();
            }
            using (Case reopened = new Case(path))
            {
                // Even with its folder missing, the case still opens and shows the mount point
                // under its saved name, leaving it there to relink.
                Assert.Equal("Gone", Assert.IsType<MountPointNode>(reopened.CaseNode.Nodes[0]).Name);
            }
        }

        [Fact]
        public void ChildrenAreBuiltFromTheStoragesStreamsAndSortedFoldersFirst()
        {
            Assert.Single(evidence.MountPoint.Nodes);
            NFSFolderNode source = Assert.IsType<NFSFolderNode>(Source);
            Assert.Equal("src", source.URLName);

            // "b-folder" comes before "a.txt": folders are placed first, then files in name order.
            Assert.Equal(new[] { "b-folder", "a.txt", "c.log" }, Names(source.Nodes));
            Assert.IsType<NFSFolderNode>(source.Nodes[0]);
            NFSFileNode file = Assert.IsType<NFSFileNode>(source.Nodes[1]);
            // An NFS file node keeps the full path on disk of the file it shows.
            Assert.Equal(Path.Combine(evidence.Folder, "src", "a.txt"), file.FilePath);
            Assert.Empty(evidence.Errors);
        }

        [Fact]
        public void UrlOfANodeLeadsBackToThatNode()
        {
            INode folder = Source.Nodes[0];
            folder.Read();
            INode file = folder.Nodes[0];
            // The URL is built from the case name, the mount point name and the path segments
            // below the mount point.
            Assert.Equal("emx://Case/Evidence/src/b-folder/d.txt", file.URL);

            INode found = null;
            ManualResetEvent done = new ManualResetEvent(false);
            URLNavigator navigator = new URLNavigator();
            // Navigation finishes on another thread, so the handler stores the node and signals
            // the event the test waits on for up to 30 seconds.
            navigator.NavigationComplete += delegate(URLNavigator n, INode node) { found = node; done.Set(); };
            // Text after "?" does not change which node is found; it is parsed into Parameters, so
            // "item=x" yields "x".
            navigator.OpenURL(file.URL + "?item=x");
            Assert.True(done.WaitOne(30000));
            Assert.Same(file, found);
            Assert.Equal("x", navigator.Parameters["item"]);

            // A name the folder does not hold, even after a read, makes NavigateURLEnding return
            // null rather than throw.
            Assert.Null(navigator.NavigateURLEnding("src/missing", evidence.MountPoint));
        }

        [Fact]
        public void NavigationReadsAFolderOnThePathAgainOnlyForANameItDoesNotHoldYet()
        {
            BaseContainerNode source = (BaseContainerNode)Source;
            int updates = 0;
            ICallUpdatableFlagDelegate counted = delegate { updates++; };
            string added = Path.Combine(evidence.Folder, "src", "e.txt");
            source.Update += counted;
            try
            {
                // A read raises the Update on which the tree reopens the view of its selected folder.
                URLNavigator navigator = new URLNavigator();
                // "b-folder" is already among the source's children, so navigation finds it
                // without reading again and no Update is raised.
                Assert.Same(source.Nodes[0], navigator.NavigateURLEnding("src/b-folder", evidence.MountPoint));
                Assert.Equal(0, updates);

                // The file is created after the source was last read, so navigation has to read
                // the folder once more to find it, which raises exactly one Update.
                File.WriteAllText(added, "e");
                Assert.Equal("e.txt", navigator.NavigateURLEnding("src/e.txt", evidence.MountPoint).Name);
                Assert.Equal(1, updates);
            }
            finally
            {
                source.Update -= counted;
                File.Delete(added);
                // Deleting the file and reading again restores the children the other tests of
                // this shared fixture expect.
                source.Read();
            }
        }

        [Fact]
        public void FilterKeepsFoldersAndFilesOfItsExtension()
        {
            // The pattern "*.TXT" still keeps "a.txt", so matching ignores letter case; folders
            // are always kept and "c.log" is dropped.
            INodeCollection kept = new NFSNodesFilter(new FileFilter("Text", "*.TXT")).FilterNodes(Source.Nodes);
            Assert.Equal(new[] { "b-folder", "a.txt" }, Names(kept));
        }

        [Fact]
        public void MessagesAddedToTheSkipListOneAfterTheOtherAreAllLeftOut()
        {
            StorageNode folder;
            MountPointNode mountPoint = evidence.MountMail("skipped", out folder);
            try
            {
                // As Add to skip list sends the message chosen, one and then the other.
                foreach (StorageNode message in folder.Nodes)
                {
                    SkipInfoBuilder skipInfoBuilder = new SkipInfoBuilder();
                    skipInfoBuilder.AddToSkipInfo(message);
                    // Each call sends a list holding one message. Both messages being absent
                    // afterwards shows that a later list adds to the earlier one instead of
                    // replacing it.
                    mountPoint.Connection.AgentInfoProcessor.SetSkipList(false, skipInfoBuilder.BuildSkipInfo());
                }

                // BeginReRead only starts the read; WaitEndReading blocks until it ends, so Nodes
                // is final before it is checked.
                folder.BeginReRead();
                folder.WaitEndReading();
                Assert.Empty(folder.Nodes);
            }
            finally
            {
                // MountMail leaves disposal to its caller, and this mount point is not part of the
                // fixture's case.
                mountPoint.Dispose();
            }
        }
    }
}
