/*
 * Exposes the check and visibility states of the viewer tool buttons through IToolButtonValues,
 * and restores saved branch trees by opening each branch URL and handing the resulting nodes to
 * the explorer manager. A BranchesRestorer is built from a list of BranchedURL entries, and DoRun
 * starts every navigation before any result is applied. The completion handler runs under a lock
 * on the navigator list and waits for the last navigator before applying branches in list order.
 * The class also declares shared static data and delegate types for the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using CommanderControlLib.Views;
using CommanderControlLib.Managers;
using CommanderControlLib;
using LanneTra;
using System.Windows.Forms;
using LanneTra.Resources;
using CommanderControlLib.EventProcessors;
using System.Threading;
using LanneTra.NodesLogic;
using dorlafen.Interfaces.CaseDB;
using System.Text.RegularExpressions;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.Model;

namespace P2CGui.Constructor
{
    public partial class Constructor : CommanderControlLib.EventProcessors.IToolButtonValues
    {
        #region Tool buttons values

        public bool FileViewerChecked
        {
            get { return toolStripButtonFileViewer.Checked; }
        }

        public bool FileViewerVisible
        {
            get { return toolStripButtonFileViewer.Visible; }
            set { toolStripButtonFileViewer.Visible = value; }
        }

        public bool EmailChecked
        {
            get { return toolStripButtonEmailData.Checked; }
        }

        public bool ThumbnailsChecked
        {
            get { return toolStripButtonThumbnails.Checked; }
        }

        public bool ThumbnailsVisible
        {
            get { return toolStripButtonThumbnails.Visible; }
            // Hiding thumbnails keeps the viewers separator only while another viewer button is
            // still shown: with Hex visible and Text and FileViewer hidden it stays, and with all
            // three hidden it disappears.
            set
            {
                toolStripButtonThumbnails.Visible = value;
                menuItemViewersThumbs.Visible = value;

                if (value)
                {
                    toolStripSepViewers.Visible = true;
                }
                else
                {
                    toolStripSepViewers.Visible = toolStripButtonHex.Visible 
                        || toolStripButtonText.Visible
                        || toolStripButtonFileViewer.Visible;
                }
            }
        }

        #endregion Tool buttons values

        private static List<string> acquirableTypes = new List<string>(new string[] { "FS", "NEMX", "Acquirable", "IECache" });

        private static Regex searchUrlRegex = new Regex(@"^emx://\*search&id=(\d+)&page=(\d+)&items=(\d+)$");

        private class BranchesRestorer
        {
            public delegate void BranchesRestorerDelegate(BranchesRestorer restorer);

            public event BranchesRestorerDelegate Finished;

            private List<BranchedURL> branches = new List<BranchedURL>();
            private List<URLNavigator> navigators = new List<URLNavigator>();
            private List<INode> NodesList = new List<INode>();

            public BranchesRestorer(List<BranchedURL> URLs)
            {
                branches = URLs;
            }

            /// <summary>
            /// Builds every navigator before opening any URL, so the list is complete when the
            /// first completion arrives, and navigators[i] pairs with branches[i] by position.
            /// </summary>
            public void DoRun()
            {
                lock (navigators)
                {
                    navigators.Clear();

                    foreach (BranchedURL branch in branches)
                    {
                        URLNavigator navigator = new URLNavigator();
                        navigator.NavigationComplete += new URLNavigator.NavigationCompleteDelegate(navigator_NavigationComplete);

                        lock (navigators)
                        {
                            navigators.Add(navigator);
                        }
                    }

                    for (int i = 0; i < branches.Count; i++)
                    {
                        navigators[i].OpenURL(branches[i].URL);
                    }
                }
            }

            /// <summary>
            /// Each completion removes its navigator and keeps a non-null node, and only the call
            /// that empties the list applies results; with three branches where one yields null,
            /// the third completion makes two OnBranchTree calls and then raises Finished.
            /// </summary>
            private void navigator_NavigationComplete(URLNavigator navigator, INode node)
            {
                try
                {
                    lock (navigators)
                    {
                        navigators.Remove(navigator);

                        if (node != null)
                        {
                            NodesList.Add(node);
                        }

                        if (navigators.Count == 0)
                        {
                            // Each branch takes the first collected node with an equal URL; a
                            // branch with no such node is skipped, and two branches sharing a URL
                            // both get the same node.
                            foreach (BranchedURL branch in branches)
                            {
                                foreach (INode branchNode in NodesList)
                                {
                                    if (branchNode.URL == branch.URL)
                                    {
                                        Common.ExplorerManager.OnBranchTree(branchNode, branch.Id, branch.ParentId);
                                        break;
                                    }
                                }
                            }

                            if (Finished != null)
                            {
                                Finished(this);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception here goes to the explorer manager and stops the rest of the
                    // loop, so Finished is not raised for that run.
                    Common.ExplorerManager.OnProcessException(ex);
                }
            }
        }

        private delegate void CaseChangedDelegate(Case newCase, CaseDelegate caseChangeFinished);

        private delegate void CaseNavigationDelegate(string casePathToOpen, string url);

        public delegate void CheckCaseHasIndexedFilesRunDelegate(HasIndexedFilesResultDelegate del);

        public delegate void HasIndexedFilesResultDelegate(bool hasIndexedFiles);

        private delegate void IndexingUpdateDelegate();

        private delegate void ProcessPipeArguments2();

        private delegate void SaveAsDelegate(string filepath);

        private delegate void ShowPipeWarningMessageDelegate(UtilsLib.Generic.ObjectRef<bool> doContinue);

        private delegate void URLRefreshDelegate(List<KeyValuePair<string, DocumentContainer>> URLs, ThreadStart afterRefresh);
    }
}
