using System;

using dorlafen.Interfaces.CaseDB;


namespace P2CDatabase
{
    /// <summary>
    /// Creates and opens the embedded database files; the program uses the one instance, Self,
    /// which also carries the events of a NIST import.
    /// </summary>
    public partial class DataProviderManager : IDataProviderManager
    {
        private static DataProviderManager self = new DataProviderManager();

        public static DataProviderManager Self
        {
            get { return self; }
        }

        /// <summary>
        /// Creates an empty database file; Open it to give it the tables of a case or a hash
        /// database.
        /// </summary>
        public void CreateDatabase(string path)
        {
            BaseProvider.CreateDatabase(path);
        }

        /// <summary>
        /// Opens a case or a hash database.
        /// </summary>
        public IDataProvider Open(string path)
        {
            return new DataProvider(path);
        }

        public IWetStoneProvider OpenWetstoneDatabase(string path)
        {
            return new WetStoneDataProvider(path);
        }

        #region NIST import events

        // The events themselves are declared in DataProviderManager.Events.cs, which implements
        // these partial methods; without it the calls do nothing.
        partial void RaiseProcessException(Exception ex);
        partial void RaiseNISTProgress(long pos, long fileSize, ref bool _continue);
        partial void RaiseNISTError(string errorMessage);

        internal void OnProcessException(Exception ex)
        {
            RaiseProcessException(ex);
        }

        /// <summary>
        /// A handler clears _continue to stop the import.
        /// </summary>
        internal void OnNISTProgress(long pos, long fileSize, ref bool _continue)
        {
            RaiseNISTProgress(pos, fileSize, ref _continue);
        }

        internal void OnNISTError(string errorMessage)
        {
            RaiseNISTError(errorMessage);
        }
        #endregion
    }
}
