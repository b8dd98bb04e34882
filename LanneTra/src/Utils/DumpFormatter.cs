using System;
using System.Text;

namespace LanneTra.Utils
{
    /// <summary>
    /// Writes binary data as a hex dump for the log.
    /// </summary>
    public static class DumpFormatter
    {
        /// <summary>
        /// One line per bytesPerLine bytes: the offset, the bytes in hex and the printable
        /// characters, e.g. "00000000  41 42 0A  AB.".
        /// </summary>
        public static string Dump(byte[] data, int bytesPerLine)
        {
            StringBuilder sb = new StringBuilder();
            for (int line = 0; line < data.Length; line += bytesPerLine)
            {
                int count = Math.Min(bytesPerLine, data.Length - line);
                sb.AppendFormat("{0:X8} ", line);
                for (int i = 0; i < bytesPerLine; i++)
                {
                    sb.Append(i < count ? String.Format(" {0:X2}", data[line + i]) : "   ");
                }
                sb.Append("  ");
                for (int i = 0; i < count; i++)
                {
                    char c = (char)data[line + i];
                    sb.Append(c >= ' ' && c < 127 ? c : '.');
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
