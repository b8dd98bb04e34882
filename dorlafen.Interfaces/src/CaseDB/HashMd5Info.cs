/*
 * Reads a group and description pair from a data-reader row; DBNull in either column throws
 * InvalidCastException.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class HashMd5Info
    {
        public string Group;
        public string Description;

        public HashMd5Info()
        {
        }

        public HashMd5Info(DbDataReader reader)
        {
            Group = (string)reader["Group"];
            Description = (string)reader["Description"];
        }
    }
}
