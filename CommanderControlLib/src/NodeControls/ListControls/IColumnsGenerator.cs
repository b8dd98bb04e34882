using DORLAFENControlLib.Controls.ListViewSorted;

namespace CommanderControlLib.NodeControls.ListControls
{
    /// <summary>
    /// The columns of a list view of nodes.
    /// </summary>
    public interface IColumnsGenerator
    {
        ColumnHeaderSorterCollection Headers { get; }
    }
}
