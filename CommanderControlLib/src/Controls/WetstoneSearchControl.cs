using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using static CommanderControlLib.Controls.CommonQueryControl;
using LanneTra;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Hashes;
using UtilsLib.Generic;
using CommanderControlLib.Forms;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Поиск в базе хешей
    /// </summary>
    public partial class WetstoneSearchControl : DockContent, IIndexReportView, IDockView
    {
        /// <summary>
        /// ctor
        /// </summary>
        public WetstoneSearchControl()
        {
        }

        /// <summary>
        /// The flag is wrapped in a reference object because lock cannot take a bool value type.
        /// </summary>
        private ObjectRef<bool> closed = new ObjectRef<bool>(false);

        private List<DatabaseRootNode> databases = new List<DatabaseRootNode>();

        private void GetQuery(ref object queryParam, ref CommonQueryControl.QueryRunDelegate queryRun)
        {
        }

        private void WetstoneSearchControl_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void QueryRun(object param, dorlafen.Interfaces.CaseDB.ResultDataDelegate resultsCallback)
        {
        }

        private void HashesRootNode_Update(dorlafen.Interfaces.ICallUpdatable node, bool supress, bool waitForAll)
        {
            try
            {
                lock (closed)
                {
                    if (closed) return;
                }

                // Updates may arrive off the UI thread, so the refill is marshalled; with
                // waitForAll the caller blocks until it has run.
                System.IAsyncResult result = BeginInvoke(new INodeDelegate(Inv_HashesRootNode_Update), new object[] { node });
                if (waitForAll)
                    EndInvoke(result);
            }
            catch (Exception ex)
            {
                // Failures are reported through the explorer manager and not passed back to the
                // node raising the update.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        void Inv_HashesRootNode_Update(INode node)
        {
            try
            {
                lock (closed)
                {
                    // Checked again because the form may close while the marshalled call is still
                    // queued.
                    if (closed) return;
                }

                RefillLists();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void RefillLists()
        {
        }

        private void WetstoneSearchControl_Load(object sender, EventArgs e)
        {

        }

        #region // IImageIndex:

        public string ImageName
        {
            get { return "wetstone"; }
        }

        #endregion

        // ----------------------------------------------------------------------------------
        // Query "Wetstone" Results Page Creator: 

        private static IPageDataCreator wetstonePageDataCreator = new WetstoneResultsPageDataCreator();

        private class WetstoneResultsPageDataCreator : IPageDataCreator
        {
            #region IPageDataCreator Members

            public IDisposable CreatePageData(System.Collections.ArrayList results, PageKeeper pageKeeper)
            {
                // Each results page gets a ReportResultsNode built on the page keeper's provider,
                // returned as the disposable page data.
                return new ReportResultsNode(results, pageKeeper.Provider, true);
            }

            #endregion
        }
    }
}
