/*
 * Represents a bookmark folder row with its own Id, a FolderId and a Name, built empty, from
 * values or from a data-reader row.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class BookmarkFolder
    {
        public int Id;
        public int FolderId;
        public string Name;

        public BookmarkFolder()
        {
        }

        public BookmarkFolder(int Id, int FolderId, string Name)
        {
            this.Id = Id;
            this.FolderId = FolderId;
            this.Name = Name;
        }

        /// <summary>
        /// Column casts throw InvalidCastException on DBNull, so Id, FolderId and Name must all be
        /// set.
        /// </summary>
        public BookmarkFolder(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            FolderId = (int)reader["FolderId"];
            Name = (string)reader["Name"];
        }

        public override string ToString()
        {
            return String.Format("BookmarkFolder Id={0} FolderId={1} Name=\"{2}\"",
                Id, FolderId, Name);
        }
    }
}
