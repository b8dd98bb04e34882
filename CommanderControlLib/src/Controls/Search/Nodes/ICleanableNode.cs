namespace CommanderControlLib.Controls.Search.Nodes
{
    /// <summary>
    /// A search result item that lets go of the result data it shows when the results are
    /// cleared.
    /// </summary>
    public interface ICleanableNode
    {
        void ClearResources();
    }
}
