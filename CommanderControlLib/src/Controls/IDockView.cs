namespace CommanderControlLib.Controls
{
    /// <summary>
    /// A document of the dock panel; the window list shows it with the icon named here.
    /// </summary>
    public interface IDockView
    {
        string ImageName { get; }
    }
}
