/*
 * Tests the rules a user meets in the WinForms controls. Three small nested types supply what the
 * controls need: FolderNode is a minimal container node, CountingPages is a page creator that
 * records every page it disposes, and UrlView is a view with a fixed URL that can be closed on
 * demand. The tests close a docked document while its window is disabled, build grid columns and
 * pages query results, check how the log copies categories, look up icons with a fallback, step
 * through a document's history, and fill the e-mail pane from a mounted folder of .eml files. A
 * handler added to the static ExplorerManager event is removed in finally, so it cannot count
 * events raised by other tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommanderControlLib;
using CommanderControlLib.Controls;
using CommanderControlLib.Images;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.Views;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The rules of the program's windows that a user meets: the grid's columns and the pages of
    /// a query, the log's categories, the icons by name and type, the history of a document and the
    /// e-mail pane.
    /// </summary>
    public class CommanderControlsTests
    {
        /// <summary>
        /// A folder of the model with the least a node needs.
        /// </summary>
        private class FolderNode : BaseContainerNode
        {
            /// <summary>
            /// Name returns the name given to the constructor, and PropertyBag returns this empty
            /// bag.
            /// </summary>
            private string name;
            private PropertyBag bag = new PropertyBag();

            public FolderNode(INode parent, string name) : base(parent)
            {
                this.name = name;
            }

            /// <summary>
            /// The node returns no reader. The tests use only its name, URL and place in the tree.
            /// </summary>
            protected override IReader CreateReader() { return null; }
            public override string Name { get { return name; } }
            public override string IconName { get { return "folder"; } }
            public override PropertyBag PropertyBag { get { return bag; } }
            public override NodeCategory Category { get { return NodeCategory.Unknown; } }
        }

        private class CountingPages : CommonQueryControl.IPageDataCreator
        {
            /// <summary>
            /// The items of each page are added here in the order the pages are disposed, so the
            /// length of the list is the number of disposed pages.
            /// </summary>
            public List<ArrayList> Disposed = new List<ArrayList>();

            public IDisposable CreatePageData(ArrayList results, CommonQueryControl.PageKeeper pageKeeper)
            {
                // The results are copied so that later changes to the caller's list cannot alter
                // what a page recorded.
                ArrayList copy = new ArrayList(results);
                return new Page(this, copy);
            }

            private class Page : IDisposable
            {
                private CountingPages owner;
                private ArrayList items;
                public Page(CountingPages owner, ArrayList items) { this.owner = owner; this.items = items; }
                public void Dispose() { owner.Disposed.Add(items); }
            }
        }

        private class UrlView : BaseView
        {
            private string url;
            public UrlView(string url) { this.url = url; }
            public override string URL { get { return url; } }
            /// <summary>
            /// This exposes the protected OnClose, so a test can close the view the way the view
            /// itself would.
            /// </summary>
            public void CloseDocument() { OnClose(); }
        }

        /// <summary>
        /// Under Mono a disabled window does not close: a document whose view closes while a modal
        /// form disables the main window (the waiting form of a closing case) closes once the
        /// window is enabled again.
        /// </summary>
        [Fact]
        public void ADocumentClosedUnderAModalFormClosesWhenTheWindowIsEnabledAgain()
        {
            using (Form window = new Form())
            {
                // The shown window holds a themed DockPanel that fills it, so the document
                // container has somewhere to dock.
                DockPanel dockPanel = new DockPanel();
                dockPanel.Theme = new VS2005Theme();
                dockPanel.Dock = DockStyle.Fill;
                window.Controls.Add(dockPanel);
                window.Show();
                DocumentContainer document = new DocumentContainer();
                document.Show(dockPanel);
                UrlView view = new UrlView("emx://case/a");
                document.OpenView(view);

                // The close is requested while the window is disabled. After one round of message
                // pumping, the document must still exist.
                window.Enabled = false;
                view.CloseDocument();
                Application.DoEvents();
                Assert.False(document.IsDisposed);
                window.Enabled = true;
                // The loop pumps messages for at most 50 rounds of 20 ms each, about one second.
                // It stops as soon as the document has been disposed.
                for (int i = 0; i < 50 && !document.IsDisposed; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.True(document.IsDisposed);
            }
        }

        [Fact]
        public void GridColumnsComeFromTheNodeAndQueryResultsArePaged()
        {
            FolderNode folder = new FolderNode(null, "folder");
            FolderNode child = new FolderNode(folder, "child");
            // The generator is built for the parent folder. The child is only turned into a row
            // below.
            BaseGridColumnsGenerator generator = new BaseGridColumnsGenerator(folder);

            // Check box, storage mark and name, numbered as the table's columns.
            Assert.Equal(3, generator.Columns.Count);
            // Each column's DataPropertyName is its index as a string, so the three columns bind
            // to "0", "1" and "2".
            Assert.Equal(new[] { "0", "1", "2" }, generator.Columns.ConvertAll(c => c.DataPropertyName).ToArray());
            Assert.Equal(3, generator.Table.Columns.Count);

            BaseGridItem item = generator.CreateGridItem(child);
            // The cell named by DataColumnName holds a DataValue, and its Data is the node's name.
            Assert.Equal("child", ((DataValue)item.Row[generator.DataColumnName]).Data);
            BaseGridItem found;
            // Looking up the child's URL must return the same object CreateGridItem made, not a
            // new item.
            Assert.True(generator.GetItemByUrl(child.URL, out found));
            Assert.Same(item, found);

            CountingPages creator = new CountingPages();
            // The first argument is left null. The creator supplies the data behind every page the
            // keeper adds.
            CommonQueryControl.PageKeeper keeper = new CommonQueryControl.PageKeeper(null, creator);
            CommonQueryControl.PageKeeper.Page first = keeper.AddPage(new ArrayList { 1, 2, 3 });
            CommonQueryControl.PageKeeper.Page second = keeper.AddPage(new ArrayList { 4, 5 });
            // Pages are numbered from 0. A page's start item is the number of items on the pages
            // before it: the first page holds 3 items, so the second page starts at 3.
            Assert.Equal(new[] { 0, 1 }, new[] { first.Number, second.Number });
            Assert.Equal(new[] { 0, 3 }, new[] { first.StartItem, second.StartItem });
            // Total is the sum of all pages' items, 3 + 2 = 5.
            Assert.Equal(5, keeper.Total);

            // Clear empties the list, resets Total to 0 and disposes the data of both pages, which
            // the creator has recorded.
            keeper.Clear();
            Assert.Empty(keeper.Pages);
            Assert.Equal(0, keeper.Total);
            Assert.Equal(2, creator.Disposed.Count);
        }

        [Fact]
        public void LogKeepsEachCategoryAndCopiesAllButNativeToTheCommonOne()
        {
            using (LogControl log = new LogControl())
            {
                // The update timer is stopped before anything is written, and the text is read
                // only after SetCommonCategory.
                log.StopUpdateTimer();
                log.WriteCategory("x;", "Error");
                log.WriteCategory("n;", "Native");
                log.WriteCategory("c;", log.commonCategory);
                // The expected text holds the Error line with its category prefix and the common
                // category's own text with no prefix. The Native line "n;" is left out.
                log.SetCommonCategory();

                TextBox text = null;
                // The text box is searched for among the log's direct child controls only. If
                // there were several, the last one would be used.
                foreach (Control control in log.Controls)
                    if (control is TextBox)
                        text = (TextBox)control;
                Assert.Equal("[Error] x;c;", text.Text);
            }
        }

        [Fact]
        public void ImageKeeperFindsIconsByNameAndTypeAndFallsBackToUnknown()
        {
            ImageKeeper keeper = new ImageKeeper();
            // The index of "unknown" is the value every name without an icon falls back to.
            int unknown = keeper.GetIconIndex("unknown");

            Assert.NotEqual(unknown, keeper.GetIconIndex("folder"));
            Assert.NotEqual(unknown, keeper.GetIconIndex("text"));
            Assert.NotEqual(keeper.GetIconIndex("folder"), keeper.GetIconIndex("text"));
            // An unknown name is handled differently by each call: GetIconIndex gives the fallback
            // index, GetIcon gives null, and GetImage gives the very same image as "unknown".
            Assert.Equal(unknown, keeper.GetIconIndex("no such icon"));
            Assert.NotNull(keeper.GetIcon("folder"));
            Assert.Null(keeper.GetIcon("no such icon"));
            Assert.NotNull(keeper.GetImage("P2CBig.jpg"));
            Assert.Same(keeper.GetImage("unknown"), keeper.GetImage("no such image"));
        }

        [Fact]
        public void DocumentHistoryAllowsBackAfterASecondViewAndTellsTheExplorerManager()
        {
            using (DocumentContainer document = new DocumentContainer())
            {
                int updates = 0;
                // The event is static and may be raised for other documents too, so only calls for
                // this document are counted.
                UpdateNavigateButtonsDelegate counter = delegate(DocumentContainer doc) { if (doc == document) updates++; };
                CommanderControlLib.Common.ExplorerManager.UpdateNavigateButtons += counter;
                try
                {
                    bool back = false, forward = false, levelUp = false;
                    document.OpenView(new UrlView("emx://case/a"));
                    // The flags are passed by ref and set by the call. Back is false after the
                    // first view because there is nothing yet to go back to.
                    document.ChechNavigateButtons(ref back, ref forward, ref levelUp);
                    Assert.False(back);

                    document.OpenView(new UrlView("emx://case/b"));
                    document.ChechNavigateButtons(ref back, ref forward, ref levelUp);
                    Assert.True(back);
                    Assert.False(forward);
                    Assert.Equal("emx://case/b", document.View.URL);

                    // The same URL again changes neither the view nor the history.
                    document.OpenView(new UrlView("emx://case/b"));
                    // Only the two real navigations raise the event. Opening the same URL again
                    // adds nothing.
                    Assert.Equal(2, updates);
                }
                finally
                {
                    CommanderControlLib.Common.ExplorerManager.UpdateNavigateButtons -= counter;
                }
            }
        }

        [Fact]
        public void EmailPaneShowsTheHeadersAndBodyOfAMessageAddedAsAnEmailDatabase()
        {
            string folder = Path.Combine(Path.GetTempPath(), "eml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The message has headers and a body, separated by the empty line that CRLF CRLF
            // forms.
            File.WriteAllText(Path.Combine(folder, "lunch.eml"), "From: Alice <alice@example.org>\r\nTo: bob@example.net\r\n"
                + "Subject: Lunch\r\nDate: Tue, 4 Mar 2025 09:00:00 +0100\r\n\r\nthe walrus soup is good\r\n");
            // The mount point has no parent and uses the local connection of the model that
            // TestModel.Start returns.
            MountPointNode mountPoint = new MountPointNode(null, "Mail", TestModel.Start().ConnectionManager.LocalConnection, null);
            try
            {
                // As File > Add evidence mounts it: E-mail database, .eml messages, a folder
                mountPoint.Mount(folder, MountSourceType.FilePath, "eml_plugin");
                // The tree runs mount point, then database, then folder, then message. Each Read
                // fills a node's children before they are indexed.
                INode database = mountPoint.Nodes[0];
                database.Read();
                database.Nodes[0].Read();
                NEMX_MessageNode message = (NEMX_MessageNode)database.Nodes[0].Nodes[0];
                Assert.Equal("Alice <alice@example.org>", message.From);

                using (EmailContentControl pane = new EmailContentControl())
                {
                    pane.ShowEmail(message);
                    // The pane's first child control carries the rendered headers and body as its
                    // text.
                    string text = pane.Controls[0].Text;
                    Assert.Contains("Subject: Lunch", text);
                    Assert.Contains("the walrus soup is good", text);
                }
            }
            finally
            {
                // The mount point is disposed before its source folder is deleted.
                mountPoint.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
