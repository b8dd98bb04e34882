namespace dorlafen.Framework.Common
{
    /// <summary>
    /// Holds the managers that the framework's classes share; the program sets them at start.
    /// </summary>
    public static class ControlManager
    {
        public static ILanguageManager LanguageManager;
    }
}
