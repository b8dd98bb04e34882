namespace DORLAFENControlLib.Controls.ListViewSorted
{
    /// <summary>
    /// How the texts of a column compare when the list is sorted by it.
    /// </summary>
    public enum SortingType
    {
        Alphabetical,
        Numerical
    }
}
