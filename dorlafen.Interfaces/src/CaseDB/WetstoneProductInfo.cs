/*
 * Product details filled from a data-reader row, with each text column converted through ToString
 * so DBNull yields an empty string.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class WetstoneProductInfo
    {
        public int Id;
        public string Name;
        public string Version;
        public string Description;        
        public string OpSystem;
        public string Manufacturer;
        public string Homepage;

        public WetstoneProductInfo()
        {
        }

        public WetstoneProductInfo(DbDataReader reader)
        {
            Name = reader["Name"].ToString();
            Version = reader["Version"].ToString();
            Description = reader["Description"].ToString();
            OpSystem = reader["OpSystem"].ToString();
            Manufacturer = reader["Manufacturer"].ToString();
            // The Homepage field is read from the HomepageLink column.
            Homepage = reader["HomepageLink"].ToString();
        }
    }
}
