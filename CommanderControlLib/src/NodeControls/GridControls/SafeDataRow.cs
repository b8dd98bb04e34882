/*
 * Wraps a DataRow and forwards reads and writes to it by column name, index or DataColumn. A write
 * through a DataColumn is dropped silently when that column belongs to another table. Disposing
 * deletes the wrapped row and drops the reference, so any later access through this wrapper
 * throws, and the explicit cast then yields null.
 */
using System.Data;
using System;

namespace CommanderControlLib.NodeControls.GridControls
{
    public class SafeDataRow : IDisposable
    {
        private DataRow row;
        private bool safeNotValidColumn = false;

        public static explicit operator DataRow(SafeDataRow safeRow)
        {
            return safeRow.row;
        }


        public SafeDataRow(DataRow row, bool safeNotValidColumn)
            : this(row)
        {
            this.safeNotValidColumn = safeNotValidColumn;
        }

        public SafeDataRow(DataRow row)
        {
            this.row = row;
        }

        public object[] ItemArray
        {
            get { return this.row.ItemArray; }
            set { this.row.ItemArray = value; }
        }

        public object this[string columnName]
        {
            get { return this.row[columnName]; }
            set { this.row[columnName] = value; }
        }

        public object this[int index]
        {
            get { return this.row[index]; }
            set { this.row[index] = value; }
        }

        public object this[DataColumn column]
        {
            get { return this.row[column]; }
            set
            {
                // Only a column from this row's own table is written. A column from a different
                // table is skipped instead of throwing.
                if (column.Table == this.row.Table)
                {
                    this.row[column] = value;
                }
            }
        }

        public void Dispose()
        {
            // Deleting happens on the row itself, so the table sees the change even though the
            // wrapper drops its reference right after.
            this.row.Delete();
            this.row = null;
        }
    }
}
