namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Kinds of the search parameter tabs
    /// </summary>
    public enum SearchTabType
    {
        Common,
        FileSystem,
        EmailDatabases,
        Chats,
        RegistryData,
        BrowserData,
        SearchArea
    }
}
