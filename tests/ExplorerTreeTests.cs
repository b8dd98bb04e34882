using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib;
using CommanderControlLib.Controls;
using CommanderControlLib.NodeControls.TreeControls;
using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using Xunit;
using MainModel = LanneTra.Model.Model;

namespace Security.Tests
{
    /// <summary>
    /// The explorer tree's reading of a case: the case and its evidence, which have no reader of
    /// their own, then the evidence's folders and files, over a folder of this machine.
    /// </summary>
    public class ExplorerTreeTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        private LanneTraStorageNodesTests.Evidence evidence;

        public ExplorerTreeTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            this.evidence = evidence;
        }

        /// <summary>
        /// Starts a read as the tree does when a node is expanded, and waits for the update the
        /// tree refills the node on.
        /// </summary>
        private static void StartRead(INode node)
        {
            ManualResetEvent updated = new ManualResetEvent(false);
            ((BaseContainerNode)node).Update += delegate { updated.Set(); };
            node.StartRead();
            Assert.True(updated.WaitOne(10000));
            Assert.True(node.NodesReaded);
        }

        private static List<string> Names(INode node)
        {
            List<string> names = new List<string>();
            foreach (INode child in node.Nodes)
            {
                Assert.False(child.IsDisposed);
                names.Add(child.Name);
            }
            return names;
        }

        [Fact]
        public void ExpandingTheCaseTheEvidenceAndAFolderReadsTheirChildren()
        {
            CaseNode caseNode = MainModel.MainModel.ActiveCase.CaseNode;
            StartRead(caseNode);
            StartRead(caseNode.Nodes[0]);
            INode source = evidence.MountPoint.Nodes[0];
            source.Read();
            INode folder = source.Nodes[0];
            StartRead(folder);
            Assert.Equal(new[] { "d.txt" }, Names(folder));
        }

        /// <summary>
        /// Shows the folder expanded and selected in an explorer tree, as when its view was opened,
        /// then closes that view, which frees its files and reads it again. Counts the views of the
        /// folder opened meanwhile, and checks that the tree's items hold live nodes.
        /// </summary>
        private static int ViewsOpenedWhenItsViewCloses(StorageNode folder, out int items)
        {
            int opened = 0;
            OpenViewDelegate onOpen = delegate(INode node, bool inNewWindow, INode nodeToSelect) { if (node == folder) opened++; };
            using (ExplorerTreeViewControl pane = new ExplorerTreeViewControl())
            {
                BaseTreeNode item = pane.AddRootNode(folder);
                Assert.NotEqual(IntPtr.Zero, item.TreeView.Handle);
                item.Expand();
                item.TreeView.SafeSelect(item);
                CommanderControlLib.Common.ExplorerManager.OpenView += onOpen;
                try
                {
                    // The view of the folder takes a reference and releases it when it closes.
                    folder.AddRef();
                    folder.FreeForCleaning();
                    folder.WaitEndReading();
                    for (int i = 0; i < 20; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    CommanderControlLib.Common.ExplorerManager.OpenView -= onOpen;
                }
                items = item.Nodes.Count;
                foreach (GTLTreeNode child in item.Nodes)
                    Assert.False(((BaseTreeNode)child).INode.IsDisposed);
            }
            return opened;
        }

        [Fact]
        public void ABatchAppendedTwiceToAShownItemIsShownAndMappedOnce()
        {
            StorageNode source = (StorageNode)evidence.MountPoint.Nodes[0];
            source.Read();
            using (ExplorerTreeViewControl pane = new ExplorerTreeViewControl())
            {
                BaseTreeNode item = pane.AddRootNode(source);
                Assert.NotEqual(IntPtr.Zero, item.TreeView.Handle);
                item.Expand();
                for (int i = 0; i < 100 && item.Nodes.Count != 3; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                // A file's item fills as its children arrive; the same batch appended twice to it
                // is shown and mapped once.
                BaseTreeNode fileItem = (BaseTreeNode)item.Nodes[1];
                INodeCollection batch = new INodeCollection(source.Nodes[2]);
                MethodInfo addNodes = typeof(AppendTreeNode).GetMethod("AddNodes", BindingFlags.NonPublic | BindingFlags.Instance);
                addNodes.Invoke(fileItem, new object[] { batch });
                int shown = fileItem.Nodes.Count;
                addNodes.Invoke(fileItem, new object[] { batch });
                Assert.Equal(shown, fileItem.Nodes.Count);
                Assert.Equal(2, pane.GetTreeNodes(source.Nodes[2]).Count);
            }
        }

        [Fact]
        public void AFolderWhoseViewClosesReadsAgainSoItsTreeKeepsLiveFilesAndOpensNoView()
        {
            StorageNode source = (StorageNode)evidence.MountPoint.Nodes[0];
            source.Read();
            INode file = source.Nodes[1];
            int items;
            Assert.Equal(0, ViewsOpenedWhenItsViewCloses(source, out items));
            Assert.Equal(3, items);
            Assert.True(file.IsDisposed);
            Assert.True(source.NodesReaded);
            Assert.Equal(new[] { "b-folder", "a.txt", "c.log" }, Names(source));

            // An e-mail folder's messages are freed as well, though its tree item shows none.
            StorageNode folder;
            MountPointNode mountPoint = evidence.MountMail("mail", out folder);
            try
            {
                INode message = folder.Nodes[0];
                Assert.Equal(0, ViewsOpenedWhenItsViewCloses(folder, out items));
                Assert.Equal(0, items);
                Assert.True(message.IsDisposed);
                Assert.Equal(2, Names(folder).Count);
            }
            finally
            {
                mountPoint.Dispose();
            }
        }
    }
}
