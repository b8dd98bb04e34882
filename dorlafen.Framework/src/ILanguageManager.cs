namespace dorlafen.Framework
{
    /// <summary>
    /// Looks up the texts shown to a user by their keys.
    /// </summary>
    public interface ILanguageManager
    {
        string GetHeader(string key);
    }
}
