/*
 * Maps a row holding an Md5 hash, read from the Value column, with its Id and ExternalLink.
 */
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class IndexMd5
    {
        public int Id;
        public string Md5;
        public int ExternalLink;

        public IndexMd5()
        {
        }

        public IndexMd5(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            Md5 = (string)reader["Value"];
            ExternalLink = (int)reader["ExternalLink"];
        }
    }
}
