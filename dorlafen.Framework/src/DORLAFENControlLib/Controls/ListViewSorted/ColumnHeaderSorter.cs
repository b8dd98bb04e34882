using System.Windows.Forms;

namespace DORLAFENControlLib.Controls.ListViewSorted
{
    /// <summary>
    /// A column header that knows how its column sorts.
    /// </summary>
    public class ColumnHeaderSorter : ColumnHeader
    {
        private SortingType sortingType;
        private int defaultWidth;

        public ColumnHeaderSorter(string text, int width, SortingType sortingType)
        {
            Text = text;
            Width = width;
            this.defaultWidth = width;
            this.sortingType = sortingType;
        }

        public SortingType SortingType
        {
            get { return sortingType; }
        }

        /// <summary>
        /// The width the column was made with; a hidden column is shown again at this width.
        /// </summary>
        public int DefaultWidth
        {
            get { return defaultWidth; }
        }

        /// <summary>
        /// A hidden column has zero width, as ListViewSortedEx keeps it; shown again, it takes its
        /// DefaultWidth.
        /// </summary>
        public bool Visible
        {
            get { return Width != 0; }
            set
            {
                if (value != Visible)
                    Width = value ? defaultWidth : 0;
            }
        }
    }
}
