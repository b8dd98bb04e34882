/*
 * Maps an index folder row, including optional checkpoint and binary folder data columns.
 */
using System;
using System.Data.Common;

using dorlafen.Interfaces;

namespace dorlafen.Interfaces.CaseDB
{
    public class IndexFolder
    {
        public int Id;
        public string URL;
        public string Name;
        public bool IsCheckpoint;
        public FolderData folderData;
        
        public IndexFolder()
        {
        }

        public IndexFolder(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            URL = (string)reader["URL"];
            Name = (string)reader["Name"];
            // Any non-null value marks a checkpoint, so a stored 0 still gives true.
            IsCheckpoint = !(reader["IsCheckpoint"] is DBNull);
            // With DBNull the folderData field stays null.
            if (!(reader["FolderData"] is DBNull))
            {
                folderData = new FolderData((byte[])reader["FolderData"]);
            }
        }
    }
}
