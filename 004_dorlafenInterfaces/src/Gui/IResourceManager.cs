namespace dorlafen.Interfaces.Gui
{
    /// <summary>
    /// Localized messages and headers looked up by key.
    /// </summary>
    public interface IResourceManager
    {
    }
}
