// Stand-in for Elegant.Grid.UnboundGridControl: only what the code calls. Rows are added by code; GridControl's
// DataGridView shows them.
using System.Collections.Generic;

namespace Elegant.Grid
{
    /// <summary>
    /// Grid of rows made by NewDataRow and NewGroupRow. The rows of an expanded group are shown below it, one level
    /// deeper.
    /// </summary>
    public class UnboundGridControl : GridControl
    {
        private readonly RowCollection rows;
        /// <summary>
        /// The row shown in each grid row.
        /// </summary>
        private readonly List<Row> shown = new List<Row>();

        public UnboundGridControl()
        {
            rows = new RowCollection(this);
        }

        public new RowCollection Rows
        {
            get { return rows; }
        }

        public DataRow NewDataRow()
        {
            return new DataRow(this);
        }

        public GroupRow NewGroupRow()
        {
            return new GroupRow(this);
        }

        internal override int FillRows()
        {
            shown.Clear();
            AddShown(rows, 0);
            return shown.Count;
        }

        private void AddShown(RowCollection collection, int level)
        {
            foreach (Row row in collection)
            {
                row.level = level;
                shown.Add(row);
                GroupRow group = row as GroupRow;
                if (group != null && group.Expanded)
                    AddShown(group.Rows, level + 1);
            }
        }

        internal override object GetValue(int row, Column column)
        {
            DataRow dataRow = row < shown.Count ? shown[row] as DataRow : null;
            Cell cell = dataRow == null ? null : dataRow.Cells[column];
            return cell == null ? null : cell.value;
        }

        internal override void SetValue(int row, Column column, object value)
        {
            DataRow dataRow = row < shown.Count ? shown[row] as DataRow : null;
            Cell cell = dataRow == null ? null : dataRow.Cells[column];
            if (cell != null)
                cell.value = value;
        }

        internal override Cell CreateCell(int row, Column column)
        {
            Row shownRow = shown[row];
            Cell cell = shownRow is GroupRow ? null : ((DataRow)shownRow).Cells[column];
            if (cell == null)
                cell = Cell.Create(shownRow is GroupRow ? typeof(GroupRowCell) : column.CellType, this, column, shownRow, null);
            cell.rowIndex = row;
            return cell;
        }

        internal override int RowIndexOf(Cell cell)
        {
            if (cell.Row == null)
                return -1;
            if (cell.rowIndex >= 0 && cell.rowIndex < shown.Count && shown[cell.rowIndex] == cell.Row)
                return cell.rowIndex;
            return shown.IndexOf(cell.Row);
        }

        internal override GroupRow GroupRowAt(int row)
        {
            return row >= 0 && row < shown.Count ? shown[row] as GroupRow : null;
        }
    }
}
