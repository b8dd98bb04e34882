using System;
using System.Collections.Generic;

namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// A hash database that view records and hash nodes read from.
    /// </summary>
    public interface IWetStoneProvider : IDisposable
    {
        string DBPath { get; }

        /// <summary>
        /// Adds the WetStone tables to a new database.
        /// </summary>
        void CreateWetStoneDatabase();

        /// <summary>
        /// Writes a new Guid and modification time.
        /// </summary>
        void CreateHashProperties();

        HashProperties GetHashProperties();

        void UpdateLastModifiedProperty();

        /// <summary>
        /// Returns the number of records with this MD5; 0 when it is unknown.
        /// </summary>
        int CheckMd5(string md5);

        List<WetstoneResultInfo> GetRecordInfo(string md5);

        /// <summary>
        /// Null when no product has this id.
        /// </summary>
        WetstoneProductInfo GetProductInfo(int productId);

        List<WetstoneGroupInfo> GetGroupInfo();

        /// <summary>
        /// Hash count by group id.
        /// </summary>
        Dictionary<int, int> GetWetstoneGroupCountInfo();

        int GetHashesCount();

        void DeleteGroup(int id);

        void RebalanceWSIndeces();
    }
}
