namespace CommanderControlLib.Controls
{
    /// <summary>
    /// A document that shows the results of a query in pages, such as the index report or the
    /// hash database search.
    /// </summary>
    public interface IIndexReportView
    {
    }
}
