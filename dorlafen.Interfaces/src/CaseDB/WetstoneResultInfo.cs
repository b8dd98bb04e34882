/*
 * Flattens one result row joining a file name with its group and product details; every column
 * goes through ToString, so DBNull becomes an empty string and no value can fail a cast.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class WetstoneResultInfo
    {
        public string FileName;
        public string GroupName;
        public string GroupDescription;
        public string GroupVersion;
        public string ProductName;
        public string ProductVersion;        
        public string ProductDescription;
        public string OpSystem;
        public string Manufacturer;
        public string Homepage;

        public WetstoneResultInfo()
        {
        }

        public WetstoneResultInfo(DbDataReader reader)
        {
            FileName = reader["FileName"].ToString();
            GroupName = reader["GroupName"].ToString();
            GroupDescription = reader["GroupDescription"].ToString();
            GroupVersion = reader["GroupVersion"].ToString();
            ProductName = reader["ProductName"].ToString();
            ProductVersion = reader["ProductVersion"].ToString();
            ProductDescription = reader["ProductDescription"].ToString();
            OpSystem = reader["OpSystem"].ToString();
            Manufacturer = reader["Manufacturer"].ToString();
            // Homepage comes from the HomepageLink column.
            Homepage = reader["HomepageLink"].ToString();
        }
    }
}
