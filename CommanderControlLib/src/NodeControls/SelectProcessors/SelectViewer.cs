namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// The viewers that can show a selected node.
    /// </summary>
    public enum SelectViewer
    {
        Properties,
        Streams,
        Registry,
        RegSecurity,
        RegValue,
        Hex,
        Text,
        File,
        HexFileSlack,
        TextFileSlack,
        Email,
        TextInfo
    }
}
