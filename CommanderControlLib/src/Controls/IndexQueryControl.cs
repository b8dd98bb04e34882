using System;
using System.Collections;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Types;
using CommanderControlLib.Views;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Runs a query of the indexed files and shows each page of results in a grid of its own.
    /// </summary>
    public class IndexQueryControl : CommonQueryControl
    {
        private GridView gridView;

        public IndexQueryControl(IDataProvider provider, GetQueryDelegate getQuery)
            : base(provider, getQuery, new IndexResultsPageDataCreator())
        {
        }

        /// <summary>
        /// Shows the thumbnails of the page shown.
        /// </summary>
        public void OpenThumbnails()
        {
            if (gridView != null)
                gridView.ReadNode();
        }

        protected override void ShowPage(PageKeeper.Page page)
        {
            CloseGrid();
            gridView = new GridView((ReportResultsNode)page.Data);
            gridView.Dock = DockStyle.Fill;
            panelShow.Controls.Add(gridView);
            gridView.LoadContent();
        }

        protected override void PrepareToQuery()
        {
            CloseGrid();
        }

        protected override void ClosingWork()
        {
            CloseGrid();
        }

        private void CloseGrid()
        {
            if (gridView != null)
            {
                panelShow.Controls.Remove(gridView);
                gridView.Dispose_(true);
                gridView = null;
            }
        }

        /// <summary>
        /// Each page of results becomes a node of report results.
        /// </summary>
        private class IndexResultsPageDataCreator : IPageDataCreator
        {
            public IDisposable CreatePageData(ArrayList results, PageKeeper pageKeeper)
            {
                return new ReportResultsNode(results, pageKeeper.Provider);
            }
        }
    }
}
