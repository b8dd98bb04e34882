// Stand-in for Elegant.Grid's unbound rows (DataRow, GroupRow) and their collections: only what the code calls.
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Elegant.Grid
{
    /// <summary>
    /// Row of an UnboundGridControl.
    /// </summary>
    public abstract class Row
    {
        internal readonly GridControl grid;
        internal RowCollection owner;
        internal int level;

        internal Row(GridControl grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// Position in the collection that holds the row, or -1.
        /// </summary>
        public int Index
        {
            get { return owner == null ? -1 : owner.IndexOf(this); }
        }

        /// <summary>
        /// The cells of a DataRow, the rows of a GroupRow.
        /// </summary>
        public abstract ICollection Children { get; }
    }

    /// <summary>
    /// Row of cells, one per column.
    /// </summary>
    public class DataRow : Row
    {
        private readonly CellCollection cells = new CellCollection();

        internal DataRow(GridControl grid)
            : base(grid)
        {
        }

        public CellCollection Cells
        {
            get { return cells; }
        }

        public override ICollection Children
        {
            get { return cells; }
        }

        public Cell AddNewCell(Type cellType, Column column)
        {
            Cell cell = Cell.Create(cellType, grid, column, this, null);
            cells.Add(cell);
            return cell;
        }
    }

    /// <summary>
    /// Titled row whose child rows are shown below it while it is expanded; a click on it expands or collapses it.
    /// </summary>
    public class GroupRow : Row
    {
        private readonly RowCollection rows;
        private string text = "";
        private bool expanded = true;

        internal GroupRow(GridControl grid)
            : base(grid)
        {
            rows = new RowCollection(grid);
        }

        public RowCollection Rows
        {
            get { return rows; }
        }

        public override ICollection Children
        {
            get { return rows; }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                grid.Invalidate();
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                    return;
                expanded = value;
                grid.RowsChanged();
            }
        }
    }

    /// <summary>
    /// Rows of a grid or of a group; every change is shown at once.
    /// </summary>
    public class RowCollection : Collection<Row>
    {
        private readonly GridControl grid;

        internal RowCollection(GridControl grid)
        {
            this.grid = grid;
        }

        protected override void InsertItem(int index, Row item)
        {
            item.owner = this;
            base.InsertItem(index, item);
            grid.RowsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].owner = null;
            base.RemoveItem(index);
            grid.RowsChanged();
        }

        protected override void ClearItems()
        {
            foreach (Row row in this)
                row.owner = null;
            base.ClearItems();
            grid.RowsChanged();
        }
    }

    /// <summary>
    /// Cells of a DataRow, found by their column.
    /// </summary>
    public class CellCollection : Collection<Cell>
    {
        public Cell this[Column column]
        {
            get { return FindByColumn(column); }
        }

        public Cell FindByColumn(Column column)
        {
            foreach (Cell cell in this)
                if (cell.Column == column)
                    return cell;
            return null;
        }
    }
}
