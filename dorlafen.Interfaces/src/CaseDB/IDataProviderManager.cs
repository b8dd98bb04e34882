namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// Creates and opens case and hash databases.
    /// </summary>
    public interface IDataProviderManager
    {
        /// <summary>
        /// Creates an empty database file.
        /// </summary>
        void CreateDatabase(string path);

        IDataProvider Open(string path);

        IWetStoneProvider OpenWetstoneDatabase(string path);

        event ProcessExceptionDelegate ProcessException;

        event NISTProgressDelegate NISTProgress;

        event NISTErrorDelegate NISTError;
    }
}
