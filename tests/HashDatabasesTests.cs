using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;
using LanneTra.Parsers;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// Hash databases of the evidence's case: a NIST import, and the marking of an indexed file
    /// whose MD5 an attached database holds.
    /// </summary>
    public class HashDatabasesTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        /// <summary>
        /// MD5 of a.txt, whose text is "a".
        /// </summary>
        private const string Md5OfA = "0CC175B9C0F1B6A831C399E269772661";

        private LanneTraStorageNodesTests.Evidence evidence;

        public HashDatabasesTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            this.evidence = evidence;
        }

        [Fact]
        public void NistImportOfAnNsrlFileMakesADatabaseHoldingItsMd5s()
        {
            string nsrl = Path.Combine(evidence.Folder, "NSRLFile.txt");
            File.WriteAllText(nsrl, "\"SHA-1\",\"MD5\",\"CRC32\",\"FileName\",\"FileSize\",\"ProductCode\",\"OpSystemCode\",\"SpecialCode\"\r\n" +
                "\"86F7E437FAA5A7FCE15D1DDCB9EAEAEA377667B8\",\"" + Md5OfA + "\",\"E8B7BE43\",\"a.txt\",1,1,\"358\",\"\"\r\n");
            Assert.True(new NISTParser().CheckNISTFile(nsrl));

            // As the NIST menu item does: the database is created, its node found, the file
            // imported into it.
            HashesRootNode hashes = MainModel.MainModel.ActiveCase.HashesRootNode;
            string path = Path.Combine(evidence.Folder, "nist.pdh");
            hashes.CreateDatabase(path, DatabaseType.NIST);
            TablesRootNode nist = (TablesRootNode)hashes.Nodes[hashes.Nodes.Count - 1];
            Assert.Equal(path, nist.AttachedHash.Path);
            Assert.Equal(DatabaseType.NIST, nist.DatabaseType);

            Assert.Equal(1, nist.DataProvider.ImportFromNIST(nsrl, 0, 1000));
            Assert.Equal(1, nist.CheckMd5(Md5OfA.ToLower()));
            Assert.Equal("a.txt", Assert.Single(nist.GetMD5Info(Md5OfA)).Description);
            hashes.DetachDatabase(path);
            // With no connected database left, the add-MD5 form still opens.
            new IndexedMD5Form(new INodeCollection()).Dispose();
            Assert.Empty(evidence.Errors);
        }

        [Fact]
        public void AfterIndexingAFileWhoseMd5IsInAnAttachedDatabaseIsMarkedKnown()
        {
            HashesRootNode hashes = MainModel.MainModel.ActiveCase.HashesRootNode;
            string path = Path.Combine(evidence.Folder, "known.pdh");
            hashes.CreateDatabase(path, DatabaseType.User);
            TablesRootNode known = (TablesRootNode)hashes.Nodes[hashes.Nodes.Count - 1];
            known.AddGroupMD5("Known", Md5OfA, "a");
            known.WaitEndReading();

            StorageNode source = (StorageNode)evidence.MountPoint.Nodes[0];
            source.Read();
            IDataProvider provider = MainModel.MainModel.ActiveCase.Provider;
            using (Form main = new Form())
            {
                // The interface starts the linking that the end of the indexing hands it.
                Assert.NotEqual(IntPtr.Zero, main.Handle);
                ModelProcessor processor = new ModelProcessor(main, new DockPanel(), null, null);
                processor.Hook();
                try
                {
                    IndexTask task = new IndexTask(source, new IndexTask.IndexingOptions());
                    task.Sources.Add(source);
                    MainModel.MainModel.TaskPool.Add(new ITask[] { task });
                    for (int i = 0; i < 400 && (Links(provider, Md5OfA) <= 0 || MainModel.MainModel.TaskPool.CheckRunningIndexLinkingTask()); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    processor.Unhook();
                }
            }

            Assert.Equal(1 << known.AttachedHash.Id, Links(provider, Md5OfA));
            // c.log, whose text is "c", is in no database.
            Assert.Equal(0, Links(provider, "4A8A08F09D37B73795649038408B5F33"));
            hashes.DetachDatabase(path);
            Assert.Empty(evidence.Errors);
        }

        /// <summary>
        /// The hash database bits of the indexed files with this MD5; -1 while none is indexed.
        /// </summary>
        private static int Links(IDataProvider provider, string md5)
        {
            int link = -1;
            provider.GetIndexMD5(delegate(IndexMd5 record, ref bool _continue)
            {
                if (record.Md5 == md5)
                    link = record.ExternalLink;
            }, 0, 1000);
            return link;
        }
    }
}
