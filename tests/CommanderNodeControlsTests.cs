/*
 * Checks, against a folder of this machine mounted as evidence in a shared class fixture, which
 * GUI factory and context menu the explorer builds for each node, and then how the command line is
 * parsed. The constructor reads the evidence's first node so that its children are loaded; the
 * tests take child 0 as a folder and child 1 as a file. The command-line test creates a real case
 * file and folder in the temp path and deletes them afterwards. The model is started only where a
 * search filter must be turned into search data.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using CommanderControlLib.CmdProcessing;
using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.StorageFactories.NFS;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.NFS;
using LanneTra.NodesLogic;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// The controls a node of the explorer gets (its factory and context menu) over a folder of
    /// this machine added to a case, and the program's command line.
    /// </summary>
    public class CommanderNodeControlsTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        /// <summary>
        /// The mounted source node, read in each test instance so its children are available.
        /// </summary>
        private INode source;

        public CommanderNodeControlsTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            // Read loads the children that the tests reach by position.
            source = evidence.MountPoint.Nodes[0];
            source.Read();
        }

        /// <summary>
        /// Collects the text of each top-level menu item so the tests can look for command headers
        /// by their wording.
        /// </summary>
        private static List<string> Texts(IContextMenu menu)
        {
            List<string> texts = new List<string>();
            foreach (ToolStripItem item in menu.ContextMenu.Items)
            {
                texts.Add(item.Text);
            }
            return texts;
        }

        [Fact]
        public void MainFactoryPicksTheFactoryOfEachNodeType()
        {
            INode folder = source.Nodes[0];
            INode file = source.Nodes[1];
            Assert.IsType<NFSFolderGuiFactory>(MainFactory.GetGuiFactory(folder));
            Assert.IsType<NFSFileGuiFactory>(MainFactory.GetGuiFactory(file));

            // The factory is chosen from the node's type alone.
            INode message = (INode)FormatterServices.GetUninitializedObject(typeof(NEMX_MessageNode));
            Assert.Equal("NEMX_MessageGuiFactory", MainFactory.GetGuiFactory(message).GetType().Name);

            // Folders and files (which may hold found contents) are shown in the tree.
            Assert.NotNull(MainFactory.CreateTreeNode(folder));
            Assert.NotNull(MainFactory.CreateTreeNode(file));
        }

        [Fact]
        public void ContextMenuOffersTheCommandsItsNodeAllows()
        {
            MainModel model = MainModel.MainModel;
            // The headers come from the resource manager, so the checks follow the program's own
            // wording.
            string addToSearch = model.ResourceManager.GetHeader("toolStripButtonAddToSearch");
            string clearIndexing = model.ResourceManager.GetHeader("menuItemClearIndexing");
            string skipList = model.ResourceManager.GetHeader("AddToSkipList");

            IContextMenu caseMenu = MainFactory.CreateContextMenu(model.ActiveCase.CaseNode);
            IContextMenu fileMenu = MainFactory.CreateContextMenu(source.Nodes[1]);
            Assert.IsType<StorageContextMenu>(fileMenu);

            // Only a node of the evidence may be searched, indexed or skipped.
            Assert.Contains(addToSearch, Texts(fileMenu));
            Assert.Contains(clearIndexing, Texts(fileMenu));
            Assert.Contains(skipList, Texts(fileMenu));
            Assert.DoesNotContain(addToSearch, Texts(caseMenu));
            Assert.DoesNotContain(clearIndexing, Texts(caseMenu));
            Assert.DoesNotContain(skipList, Texts(caseMenu));
        }

        [Fact]
        public void CommandParserReadsTheArgumentsTheProgramAccepts()
        {
            string folder = Path.GetTempPath();
            string casePath = Path.Combine(folder, "Cmd-Test.cemx");
            string evidence = Path.Combine(folder, "Cmd-Evidence");
            File.WriteAllText(casePath, "");
            Directory.CreateDirectory(evidence);
            try
            {
                // Switches, a quoted case path, a source prefixed with +, a plain source, an
                // existing folder and a /f= filter are mixed in one line; the splash and task
                // queue end up off, while passive mode, folder mounting and the types tree update
                // are on.
                CommandParser parser = new CommandParser("P2CGui.exe /ns /noask /notaskqueue /mountfolders /wait /temp=" + folder
                    + " \"" + casePath + "\" +a.cs b.cs " + evidence + " /f=word");

                Assert.False(parser.ShowSplash);
                Assert.True(parser.PassiveMode);
                Assert.False(parser.EnableTaskQueue);
                Assert.True(parser.EnableTypesTreeUpdate);
                Assert.True(parser.IsMountFolders);
                Assert.Equal(folder, parser.TempFolder);
                Assert.Equal(casePath, parser.CasePath);
                // Three sources: +a.cs becomes a.cs read recursively, b.cs is not recursive, and
                // the folder comes third; neither the case path nor the switches are among them.
                Assert.Equal(3, parser.ToOpen.Count);
                Assert.Equal("a.cs", parser.ToOpen[0].SourcePath);
                Assert.True(parser.ToOpen[0].isRecursive);
                Assert.Equal("b.cs", parser.ToOpen[1].SourcePath);
                Assert.False(parser.ToOpen[1].isRecursive);
                // A folder of this machine is a source, not a switch, and is found to be mounted.
                Assert.Equal(evidence, parser.ToOpen[2].SourcePath);
                List<string> folders = new List<string>();
                // Only the existing folder is reported as a directory; the two .cs names are not.
                FileProcessor processor = new FileProcessor();
                processor.DirectoryFound += folders.Add;
                processor.StartProcessing(parser.ToOpen);
                Assert.Equal(new[] { evidence }, folders);
                // The filter is read into the search it starts once the model runs.
                TestModel.Start();
                // SearchData holds the words as UTF-16 bytes, so decoding it with Encoding.Unicode
                // gives back the filter word.
                Assert.Equal("word", System.Text.Encoding.Unicode.GetString(parser.SearchOptions.SearchInfo.SearchData));
            }
            finally
            {
                File.Delete(casePath);
                Directory.Delete(evidence);
            }
        }

        [Fact]
        public void CommandLineWordsAfterAnEmptyQuoteOrADateFilterAreKept()
        {
            // An empty quoted pair is kept as a word of its own, quotes included, and the words
            // after it are not lost.
            Assert.Equal(new[] { "a", "\"\"", "b", "c" }, CommandParser.BreakCommandLine("a \"\" b c"));

            TestModel.Start();
            SearchOptions options = new SearchOptions();
            // The date filter and its date are taken out, leaving only the word as search data.
            options.ParseSearchOptions("{daterange} 2020/01/01 word");
            Assert.Equal("word", System.Text.Encoding.Unicode.GetString(options.SearchInfo.SearchData));

            // A search of the filter alone has no words, and the task still describes it.
            options = new SearchOptions();
            options.ParseSearchOptions("{daterange} 2020/01/01");
            // With no words left SearchData is null rather than empty, and ToString still
            // succeeds.
            Assert.Null(options.SearchInfo.SearchData);
            Assert.NotNull(options.SearchInfo.ToString());
        }
    }
}
