/*
 * Read-only group record filled from a data-reader row and exposed through getters only.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class WetstoneGroupInfo
    {
        int id;
        string name;
        string description;
        string version;

        public WetstoneGroupInfo(DbDataReader reader)
        {
            id = (int) reader["Id"];
            // Text columns go through ToString, so DBNull becomes an empty string instead of
            // throwing; only the Id cast can fail.
            name = reader["Name"].ToString();
            description = reader["Description"].ToString();
            version = reader["Version"].ToString();
        }

        public string Name
        {
            get { return name;}
        }

        public string Description
        {
            get { return description;}
        }

        public string Version
        {
            get { return version; }
        }

        public int Id
        {
            get { return id;}
        }
    }
}
