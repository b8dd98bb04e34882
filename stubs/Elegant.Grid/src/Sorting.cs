// Stand-in for Elegant.Grid's sort rules and column sizing modes: only what the code calls.
using System.Collections.ObjectModel;

namespace Elegant.Grid
{
    /// <summary>
    /// Sorts a bound grid's rows by one column.
    /// </summary>
    public class SortRule
    {
        public Column Column { get; set; }
        public SortDirection Direction { get; set; }
    }

    public enum SortDirection
    {
        Ascending,
        Descending
    }

    public enum ColumnAutoSizeMode
    {
        None,
        Fill
    }

    /// <summary>
    /// Rules of a bound grid, the first deciding first; every change sorts the rows again.
    /// </summary>
    public class SortRuleCollection : Collection<SortRule>
    {
        private readonly GridControl grid;

        internal SortRuleCollection(GridControl grid)
        {
            this.grid = grid;
        }

        protected override void InsertItem(int index, SortRule item)
        {
            base.InsertItem(index, item);
            grid.RowsChanged();
        }

        protected override void SetItem(int index, SortRule item)
        {
            base.SetItem(index, item);
            grid.RowsChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            grid.RowsChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            grid.RowsChanged();
        }
    }
}
