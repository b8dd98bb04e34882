namespace dorlafen.Interfaces.Gui
{
    /// <summary>
    /// Localized messages and headers looked up by key.
    /// </summary>
    public interface IResourceManager
    {
        /// <summary>
        /// The header kept under name.
        /// </summary>
        string GetHeader(string name);
    }
}
