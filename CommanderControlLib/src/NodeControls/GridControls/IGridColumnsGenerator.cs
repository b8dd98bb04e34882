using System.Collections.Generic;
using Elegant.Grid;
using LanneTra.NodesLogic;
using CommanderControlLib.Views;

namespace CommanderControlLib.NodeControls.GridControls
{
    /// <summary>
    /// Builds the columns and the row table a grid view shows for the children of one node, and
    /// keeps the grid items by URL.
    /// </summary>
    public interface IGridColumnsGenerator
    {
        INode Node { get; }

        List<Column> Columns { get; }

        System.Data.DataTable Table { get; }

        BoundGridControl Grid { get; set; }

        BaseGridItem CreateGridItem(INode node);

        void AddToMap(BaseGridItem item);

        bool GetItem(string URLName, out BaseGridItem item);

        bool GetItemByUrl(string url, out BaseGridItem item);

        void RestoreColumnsSizes();

        void OnColumnWidthChanged(object sender, ColumnEventArgs e);

        void OnProcessParameters(INode node, Dictionary<string, string> parameters);

        void LoadFinished(BaseView view);

        void ViewStop();

        void ViewClosed();

        void FreeResources();
    }
}
