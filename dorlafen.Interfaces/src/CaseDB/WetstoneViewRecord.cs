/*
 * A file record with hashes and product that carries the IWetStoneProvider it was read through, so
 * callers can reach that provider from the record.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class WetstoneViewRecord
    {
        public string FileName;
        public int FileSize;
        public string Md5;
        public string Sha1;
        public int ProductId;
        public string ProductName;

        private IWetStoneProvider provider;

        public WetstoneViewRecord()
        {
        }

        public WetstoneViewRecord(DbDataReader reader, IWetStoneProvider provider)
        {
            FileName = reader["FileName"].ToString();
            // FileSize and ProductId are cast, so DBNull in them throws; the text columns turn
            // DBNull into empty strings.
            FileSize = (int)reader["FileSize"];
            Md5 = reader["Md5"].ToString();
            Sha1 = reader["Sha1"].ToString();
            ProductId = (int) reader["ProductId"];
            ProductName = reader["ProductName"].ToString();
            this.provider = provider;
        }

        public IWetStoneProvider DataProvider
        {
            get { return provider;}
        }
    }
}
