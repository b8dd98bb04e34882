/*
 * Describes a mount point row: name, source, address, port, context parameters and an optional
 * plugin id. The reader constructor casts the fixed columns and then reads the PluginId column
 * inside a try block.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class MountPoint
    {
        public int Id;
        public string Address;
        public string Name;
        public string Source;
        public int SourceType;
        public string PluginId;
        public int Port;
        public string ContextParams;

        public MountPoint()
        {
        }

        public MountPoint(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            Name = (string)reader["Name"];
            Source = (string)reader["Source"];
            SourceType = (int)reader["SourceType"];
            Address = (string)reader["Address"];
            Port = (int)reader["Port"];
            ContextParams = (string) reader["ContextParams"];
            // A row without a PluginId column makes the indexer throw IndexOutOfRangeException,
            // which is caught so PluginId stays null.
            try
            {
                object obj = reader["PluginId"];
                // A DBNull value also leaves PluginId null.
                if (obj is string)
                {
                    PluginId = (string)obj;
                }
            }
            catch (IndexOutOfRangeException)
            { // For back compatibility
            }
        }

        public override string ToString()
        {
            return String.Format
                ("MountPoint Id={0} Name=\"{1}\" Source=\"{2}\" SourceType=\"{3}\" PluginId=\"{4}\" Address=\"{5}\" Port=\"{6}\" ContextParams=\"{7}\"",
                Id, Name, Source, SourceType, PluginId, Address, Port, ContextParams);
        }
    }
}
