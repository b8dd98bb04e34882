namespace LanneTra.Nodes.Types
{
    /// <summary>
    /// Names of the node kinds, given in NodeTypeAttribute, of the nodes that show index results.
    /// </summary>
    public static class IndexType
    {
        public const string Index = "Index";
        public const string DuplicateURL = "DuplicateURL";
    }
}
