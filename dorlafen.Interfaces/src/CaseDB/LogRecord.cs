/*
 * Maps a log row whose Text is kept as raw bytes; no text decoding happens here, and DBNull in any
 * column throws.
 */
using System;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class LogRecord
    {
        public int Id;
        public DateTime Date;
        public string Category;
        public byte[] Text;

        public LogRecord()
        {
        }

        public LogRecord(DbDataReader reader)
        {
            this.Id = (int)reader["Id"];
            this.Date = (DateTime)reader["Date"];
            this.Category = (string)reader["Category"];
            this.Text = (byte[])reader["Text"];
        }
    }
}
