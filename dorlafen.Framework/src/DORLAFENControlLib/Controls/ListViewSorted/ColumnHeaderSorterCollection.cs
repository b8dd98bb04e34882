using System.Collections.Generic;

namespace DORLAFENControlLib.Controls.ListViewSorted
{
    /// <summary>
    /// The column headers of a sorted list, in their order.
    /// </summary>
    public class ColumnHeaderSorterCollection : List<ColumnHeaderSorter>
    {
    }
}
