using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using DORLAFENControlLib.Controls.ListViewSorted;

namespace DORLAFENControlLib.Controls
{
    /// <summary>
    /// List view that sorts by a column when its header is clicked, a second click reversing the
    /// order. A column of zero width is hidden; the first column may be hidden only when
    /// CanHideFirstColumn is set.
    /// </summary>
    public class ListViewSortedEx : System.Windows.Forms.ListView
    {
        private bool canHideFirstColumn = true;
        private int sortColumn = -1;
        private SortOrder sortOrder = SortOrder.None;

        public bool CanHideFirstColumn
        {
            get { return canHideFirstColumn; }
            set { canHideFirstColumn = value; }
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            if (e.Column == sortColumn)
                sortOrder = sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            else
            {
                sortColumn = e.Column;
                sortOrder = SortOrder.Ascending;
            }
            RestoreLastSorting();
            base.OnColumnClick(e);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            if (e.ColumnIndex == 0 && !canHideFirstColumn && Columns[0].Width == 0)
            {
                ColumnHeaderSorter sorter = Columns[0] as ColumnHeaderSorter;
                Columns[0].Width = sorter != null ? sorter.DefaultWidth : 60;
            }
            base.OnColumnWidthChanged(e);
        }

        /// <summary>
        /// Sorts again by the last column clicked, in the same order; does nothing before the
        /// first click.
        /// </summary>
        public void RestoreLastSorting()
        {
            if (sortColumn < 0 || sortColumn >= Columns.Count)
                return;
            ColumnHeaderSorter sorter = Columns[sortColumn] as ColumnHeaderSorter;
            ListViewItemSorter = new ItemComparer(sortColumn,
                sorter != null ? sorter.SortingType : SortingType.Alphabetical, sortOrder);
            Sort();
        }

        /// <summary>
        /// Gives the hidden columns their width back for a redraw, and returns them for
        /// RestoreHiddenColumns.
        /// </summary>
        public ArrayList ShowHiddenColumns()
        {
            ArrayList hidden = new ArrayList();
            foreach (ColumnHeader column in Columns)
            {
                if (column.Width == 0)
                {
                    hidden.Add(column);
                    ColumnHeaderSorter sorter = column as ColumnHeaderSorter;
                    column.Width = sorter != null ? sorter.DefaultWidth : 60;
                }
            }
            return hidden;
        }

        public void RestoreHiddenColumns(ArrayList hiddenColumns)
        {
            foreach (ColumnHeader column in hiddenColumns)
                column.Width = 0;
        }

        private class ItemComparer : IComparer
        {
            private int column;
            private SortingType sortingType;
            private SortOrder order;

            public ItemComparer(int column, SortingType sortingType, SortOrder order)
            {
                this.column = column;
                this.sortingType = sortingType;
                this.order = order;
            }

            public int Compare(object x, object y)
            {
                string a = Text((ListViewItem)x);
                string b = Text((ListViewItem)y);
                int result;
                double da, db;
                if (sortingType == SortingType.Numerical && Number(a, out da) && Number(b, out db))
                    result = da.CompareTo(db);
                else
                    result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
                return order == SortOrder.Descending ? -result : result;
            }

            private string Text(ListViewItem item)
            {
                return column < item.SubItems.Count ? item.SubItems[column].Text : "";
            }

            /// <summary>
            /// Reads the leading number of a text such as "1 024 bytes" or "00:05".
            /// </summary>
            private static bool Number(string text, out double value)
            {
                System.Text.StringBuilder digits = new System.Text.StringBuilder();
                foreach (char c in text)
                {
                    if (char.IsDigit(c) || c == '.' || c == '-')
                        digits.Append(c);
                    else if (!char.IsWhiteSpace(c) && c != ',' && c != ':' && c != '\u00a0')
                        break;
                }
                return double.TryParse(digits.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }
        }
    }
}
