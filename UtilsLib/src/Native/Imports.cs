namespace UtilsLib.Native
{
    /// <summary>
    /// Names of the native libraries used in DllImport attributes.
    /// </summary>
    public static class Imports
    {
        public const string P2CNative = "P2CNative";
    }
}
