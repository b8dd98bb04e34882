namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// Supplies the extra text shown after the item count in a document's status bar.
    /// </summary>
    public interface IStatusBarTextProvider
    {
        string GetStatusBarText();
    }
}
