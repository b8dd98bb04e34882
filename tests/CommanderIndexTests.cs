/*
 * Runs a real indexing of a folder evidence through the explorer's entry points and waits on the
 * background work by pumping the Windows Forms message loop. A hooked IndexEventProcessor bound to
 * a shown window with a DockPanel stays in place while the test indexes the folder, runs the index
 * file search with a name mask, and clears the index. The folder is then indexed again after its
 * files have been read, to check that each file node gains its index properties. The processor is
 * always unhooked in the finally block.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib.EventProcessors;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Storage;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// Indexing a folder of the evidence from the explorer, finding its files by name in the index
    /// file search, and clearing its index.
    /// </summary>
    public class CommanderIndexTests
    {
        private static T Field<T>(object owner, string name)
        {
            // Reads a private field declared on the owner's own runtime type; fields declared on a
            // base class are not found this way.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 600 times at 50 ms, about 30 seconds, pumping messages on each pass so
            // work posted to the UI thread can finish; the closing Assert fails the test if the
            // condition never holds.
            for (int i = 0; i < 600 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        [Fact]
        public void AnIndexedFolderIsFoundByNameInTheIndexFileSearchUntilItsIndexIsCleared()
        {
            using (LanneTraStorageNodesTests.Evidence evidence = new LanneTraStorageNodesTests.Evidence())
            using (Form window = new Form())
            {
                IndexEventProcessor processor = new IndexEventProcessor(window);
                // Hooked for the whole test and undone in the finally block, even when an assert
                // throws.
                processor.Hook();
                try
                {
                    DockPanel dockPanel = new DockPanel();
                    dockPanel.Theme = new VS2005Theme();
                    dockPanel.Dock = DockStyle.Fill;
                    window.Controls.Add(dockPanel);
                    window.Show();
                    // The folder is not expanded; its menu has asked whether it is indexed.
                    StorageNode source = (StorageNode)evidence.MountPoint.Nodes[0];
                    Assert.False(source.Indexed);
                    INodeCollection nodes = new INodeCollection(source);

                    // Indexing runs in the background, so the test waits on the node's Indexed
                    // flag rather than on this call.
                    CommanderControlLib.Common.ExplorerManager.OnStartIndexing(nodes, new IndexTask.IndexingOptions());
                    WaitFor(() => source.Indexed);

                    // Tools > Index file search, a mask of the name, no type group chosen.
                    IndexReportControl search = new IndexReportControl();
                    search.Show(dockPanel);
                    Field<HintTextBox>(search, "textBoxFilename").Text = "*.txt";
                    IndexQueryControl query = Field<IndexQueryControl>(search, "indexQueryControl");
                    bool finished = false;
                    // EnableControls(true) marks the query as finished, and |= keeps it true once
                    // set, whatever later calls pass.
                    query.EnableControls += delegate(bool enable) { finished |= enable; };
                    query.QueryClick();
                    WaitFor(() => finished);
                    CommonQueryControl.PageKeeper pages = Field<CommonQueryControl.PageKeeper>(query, "pageKeeper");
                    // Only a.txt and d.txt match *.txt; the names are sorted before comparing, so
                    // the order of the results does not matter.
                    Assert.Equal(new[] { "a.txt", "d.txt" },
                        ((ReportResultsNode)pages.Pages[0].Data).Nodes.Cast<INode>().Select(n => n.Name).OrderBy(n => n));
                    search.Close();

                    CommanderControlLib.Common.ExplorerManager.OnClearIndexing(nodes);
                    // Clearing takes effect at once, with no wait, and leaves no rows stored under
                    // the folder's URL.
                    Assert.False(source.Indexed);
                    Assert.Empty(MainModel.MainModel.ActiveCase.Provider.SelectByFolder(source.URL));

                    // Indexed again while its files are shown, each file gets its index properties.
                    source.Read();
                    // Taken before reindexing so the test watches this same node object gain its
                    // MD5 property.
                    INode file = source.Nodes.Cast<INode>().First(n => n.Name == "a.txt");
                    string md5 = MainModel.MainModel.ResourceManager.GetHeader("Nodes.IndexResultNode.Properties.MD5");
                    CommanderControlLib.Common.ExplorerManager.OnStartIndexing(nodes, new IndexTask.IndexingOptions());
                    WaitFor(() => source.Indexed);
                    WaitFor(() => file.PropertyBag.Properties.ToArray().Any(p => p.Name == md5));
                    // The evidence reported no errors through the whole run.
                    Assert.Empty(evidence.Errors);
                }
                finally
                {
                    processor.Unhook();
                }
            }
        }
    }
}
