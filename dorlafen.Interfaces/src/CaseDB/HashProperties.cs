/*
 * Collects the properties of a hash database from name/value rows and can turn them into an
 * AttachedHash for a given path.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class HashProperties
    {
        public string Guid;
        public string LastModified;
        public DatabaseType databaseType;

        public HashProperties()
        {
        }

        /// <summary>
        /// Calls Read itself, so the reader must sit before the first row and is exhausted
        /// afterwards; unknown names are ignored and a repeated name keeps its last value.
        /// </summary>
        public HashProperties(DbDataReader reader)
        {
            while (reader.Read())
            {
                String propertyName = (string)reader["Name"];
                String value = (string)reader["Value"];
                if (propertyName == "Guid")
                {
                    Guid = value;
                }
                else if (propertyName == "LastModified")
                {
                    LastModified = value;
                }
                else if (propertyName == "DatabaseType")
                {
                    // Int32.Parse throws on non-numeric text; "2" becomes DatabaseType.User, and a
                    // number outside the enum is cast unchecked.
                    databaseType = (DatabaseType)Int32.Parse(value);
                }
            }
        }

        public override string ToString()
        {
            return String.Format("Guid={0} LastModified={1}",
                Guid, LastModified);
        }

        public AttachedHash CreateAttachedHash(string path)
        {
            AttachedHash newHash = new AttachedHash();
            newHash.Path = path;
            newHash.Guid = Guid;
            newHash.LastModified = LastModified;
            return newHash;
        }
    }
}
