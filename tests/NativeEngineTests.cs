/*
 * Engine starts the model once for the whole run and keeps its local connection. Evidence builds a
 * temporary folder of two text files and an empty subfolder, then mounts it on that connection.
 * The tests list and read the mounted files, check ClonableWrapper ownership, run a text search
 * through a FindSession, and check the licence status. Errors collected by TestModel are asserted
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.PluginContexts;
using LanneTra.Sessions;
using LanneTra.Tasks.Helpers;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The model started as the program starts it, once for the test run, and its local connection.
    /// </summary>
    internal static class Engine
    {
        private static Connection connection;
        public static List<Exception> Errors { get { return TestModel.Errors; } }

        public static Connection Connection
        {
            get
            {
                // Every caller locks the same Errors list, so concurrent first uses start the
                // model only once. The Assert.Empty fails the first caller if starting logged
                // errors.
                lock (Errors)
                {
                    if (connection == null)
                    {
                        TestModel.Start();
                        Assert.Empty(Errors);
                        connection = Model.MainModel.ConnectionManager.LocalConnection;
                    }
                    return connection;
                }
            }
        }
    }

    /// <summary>
    /// A temporary evidence folder: has.txt holds the text, not.txt does not, and an empty
    /// subfolder; mounted as the program mounts a folder.
    /// </summary>
    internal class Evidence : IDisposable
    {
        public const string Text = "needle";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "evidence-" + Guid.NewGuid().ToString("N"));
        public readonly MountPointNode MountPoint;

        public Evidence()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "sub"));
            File.WriteAllText(Path.Combine(Folder, "has.txt"), "a haystack with a needle in it");
            File.WriteAllText(Path.Combine(Folder, "not.txt"), "only hay here");
            MountPoint = new MountPointNode(null, "Evidence", Engine.Connection, null);
            // The folder is mounted as a FolderDrive source. Its storage tree is then the mount
            // point's first node, which Root returns.
            MountPoint.Mount(Folder, MountSourceType.FolderDrive, null);
        }

        public StorageNode Root
        {
            get { return (StorageNode)MountPoint.Nodes[0]; }
        }

        public void Dispose()
        {
            // The mount point is disposed before its folder is deleted.
            MountPoint.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The native engine's stand-in, reached through LanneTra's wrappers as the program reaches it.
    /// </summary>
    public class NativeEngineTests
    {
        [Fact]
        public void AMountedFolderListsItsFilesAndSubfoldersAndAStreamReadsAFile()
        {
            using (Evidence evidence = new Evidence())
            {
                StorageNode root = evidence.Root;
                root.Read();
                // Sorting by name makes the order independent of how the engine lists entries:
                // has.txt, not.txt, sub.
                List<StorageNode> children = root.Nodes.Cast<StorageNode>().OrderBy(n => n.Name).ToList();

                Assert.Equal(new[] { "has.txt", "not.txt", "sub" }, children.Select(n => n.Name));
                Assert.Equal(new[] { "NFS/File", "NFS/File", "NFS/Folder" }, children.Select(n => n.StorageType));
                using (StreamWrapper stream = children[0].Storage.OpenStream("binary_file"))
                {
                    Assert.Equal(File.ReadAllBytes(Path.Combine(evidence.Folder, "has.txt")), stream.ReadBufferToEnd());
                }
                // A character split between two 1024-byte chunks is read whole.
                string text = new string('a', 1023) + "\u00e9b";
                File.WriteAllText(Path.Combine(evidence.Folder, "sub", "split.txt"), text);
                // The subfolder is read after the file is written, so split.txt is its only child.
                children[2].Read();
                using (StreamWrapper stream = ((StorageNode)children[2].Nodes[0]).Storage.OpenStream("binary_file"))
                {
                    Assert.Equal(text, stream.ReadToEnd(Encoding.UTF8));
                }
                // A second Dispose of an owner leaves its child's hold on it.
                ClonableWrapper grand = new ClonableWrapper(IntPtr.Zero, null);
                ClonableWrapper owner = new ClonableWrapper(IntPtr.Zero, grand);
                ClonableWrapper child = new ClonableWrapper(IntPtr.Zero, owner);
                owner.Dispose();
                owner.Dispose();
                Assert.Same(grand, owner.Owner);
                child.Dispose();
                Assert.Null(owner.Owner);
                grand.Dispose();
                Assert.Empty(Engine.Errors);
            }
        }

        [Fact]
        public void AFindSessionReportsTheFileThatHoldsTheTextOnly()
        {
            using (Evidence evidence = new Evidence())
            {
                // A fake task provider is passed. Found results and errors are collected through
                // the helper's events.
                SearchHelper search = new SearchHelper(null, evidence.Root, new Fake<ITasksProvider>().Object);
                search.NodesToSearchIn.Add(evidence.Root);
                search.SearchInfo.SearchData = Encoding.Unicode.GetBytes(Evidence.Text);
                List<SearchResultData> found = new List<SearchResultData>();
                List<Exception> errors = new List<Exception>();
                search.SearchResultsAdded += found.AddRange;
                search.Error += errors.Add;
                ManualResetEvent finished = new ManualResetEvent(false);
                FindSession session = null;

                // Start hands this delegate the connection, storages, user contexts and request
                // buffer. The delegate runs the FindSession and signals the event when the session
                // finishes.
                search.Start(delegate(Connection connection, List<StorageWrapper> storages, List<UserContext> contexts, byte[] buffer)
                {
                    session = new FindSession(connection);
                    session.SessionObserver.AsyncMod = false;
                    session.SessionObserver.Progress += search.OnProgress;
                    session.SessionObserver.Finished += delegate { finished.Set(); };
                    session.Start(storages, contexts, buffer);
                });
                // Waits up to 30 seconds. A timeout fails the assert on ended below.
                bool ended = finished.WaitOne(30000);
                search.ProcessProgressQueue();

                Assert.Empty(errors);
                Assert.Empty(Engine.Errors);
                Assert.True(ended);
                session.Dispose();
                // Only has.txt holds "needle", so not.txt and the empty subfolder give no result,
                // and one file gives one hit.
                Assert.Equal(new[] { "has.txt" }, found.Select(r => r.Name));
                Assert.Equal(1, search.Count);
                Assert.Equal(1, search.FilesCount);
                Assert.Equal(1UL, search.HitsCount);
            }
        }

        [Fact]
        public void TheLicenceStatusIsNotAValidLicenceNorATrial()
        {
            Assert.False(LicenseInfo.LicenseValid);
            Assert.NotEqual(RegistrationStatus.Trial, LicenseInfo.RegistrationStatus);
        }
    }
}
