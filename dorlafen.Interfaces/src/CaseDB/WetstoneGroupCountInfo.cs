/*
 * Read-only group id and count, set once from a data-reader row; DBNull in either column throws
 * InvalidCastException.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class WetstoneGroupCountInfo
    {
        int groupId;
        int count;

        public WetstoneGroupCountInfo(DbDataReader reader)
        {
            groupId = (int) reader["GroupId"];
            count = (int)reader["Count"];
        }

        public int GroupId
        {
            get { return groupId;}
        }

        public int Count
        {
            get { return count;}
        }
    }
}
