namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// Native search kinds; values differ from SearchModesEnum, so map by name, not number.
    /// </summary>
    public enum SearchTypesNativeEnum : byte
    {
        BooleanSearch,
        RegexSearch,
        HexSearch,
        /// <summary>
        /// Search for snippets; the chat, browser and registry criteria do not apply to it.
        /// </summary>
        Snippet
    }
}
