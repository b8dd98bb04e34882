/*
 * Gathers the node kind names as string constants, each value matching its identifier letter for
 * letter, so code that compares kinds can use a constant instead of typing the literal.
 */
namespace LanneTra.NodesLogic
{
    /// <summary>
    /// Names of the node kinds given in NodeTypeAttribute.
    /// </summary>
    public static class NodeType
    {
        public const string Acquirable = "Acquirable";
        public const string AdvancedSA = "AdvancedSA";
        public const string CHAT = "CHAT";
        public const string ContainsNoBinaryData = "ContainsNoBinaryData";
        public const string EXT = "EXT";
        /// <summary>
        /// Same text as Names.fat_name among the FAT storage constants; the root, folder and file
        /// kinds there carry a "FAT/" prefix.
        /// </summary>
        public const string FAT = "FAT";
        public const string FreeSpace = "FreeSpace";
        public const string FS = "FS";
        public const string GridOptions = "GridOptions";
        public const string NEMX = "NEMX";
        public const string Registry = "Registry";
        public const string RegistryKey = "RegistryKey";
        public const string RegistrySA = "RegistrySA";
        public const string SkipItem = "SkipItem";
    }
}
