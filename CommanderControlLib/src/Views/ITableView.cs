namespace CommanderControlLib.Views
{
    /// <summary>
    /// A view that shows a table which can be read again.
    /// </summary>
    public interface ITableView
    {
        void UpdateTable();
    }
}
