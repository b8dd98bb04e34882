/*
 * Defines the DatabaseType kinds and AttachedHash, a record of one attached hash source that is
 * filled from a data-reader row or built by HashProperties.CreateAttachedHash.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public enum DatabaseType
    {
        NIST,
        Wetstone,
        User
    }

    public class AttachedHash
    {
        public int Id;
        public string Path;
        public string Guid;
        public string LastModified;

        public AttachedHash()
        {
            
        }

        /// <summary>
        /// Each column cast throws InvalidCastException if the row holds DBNull.
        /// </summary>
        public AttachedHash(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            Path = (string)reader["Path"];
            Guid = (string)reader["Guid"];
            LastModified = (string)reader["LastModified"];
        }
    }
}
