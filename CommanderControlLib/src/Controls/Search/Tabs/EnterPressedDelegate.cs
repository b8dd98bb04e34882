namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Raised by a search tab when Enter is pressed in it
    /// </summary>
    public delegate void EnterPressedDelegate();
}
