/*
 * Maps a log category row; ToString returns only the category text, not the id.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class LogCategory
    {
        public int Id;
        public string Category;

        public LogCategory()
        {
        }

        public LogCategory(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            // DBNull here throws InvalidCastException.
            Category = (string)reader["Category"];
        }

        public override string ToString()
        {
            return Category;
        }
    }
}
