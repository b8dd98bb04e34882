/*
 * Maps a row of an id and a binary data blob; DBNull data throws.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class TaskData
    {
        public int Id;
        public byte[] Data;

        public TaskData()
        {
        }

        public TaskData(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            Data = (byte[])reader["Data"];
        }
    }
}
