using System;
using System.IO;
using System.Text;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Reads and writes the wide strings of native buffers: an Int32 byte length, then that many
    /// UTF-16LE bytes ending with a two-byte null.
    /// </summary>
    public static class ParseHelper
    {
        /// <summary>
        /// Reads a wide string; a length of 2 or less gives an empty string
        /// </summary>
        public static string ReadWString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length > 0)
            {
                byte[] temp = reader.ReadBytes(length);
                if (length > 2)
                {
                    return Encoding.Unicode.GetString(temp, 0, length - 2);
                }
            }
            return "";
        }

        /// <summary>
        /// Reads an Int32 byte count and that many bytes
        /// </summary>
        public static byte[] ReadBuffer(BinaryReader reader)
        {
            return reader.ReadBytes(reader.ReadInt32());
        }

        /// <summary>
        /// Writes an ASCII string in the same form as a wide string: an Int32 byte count, then
        /// the bytes ending with a null
        /// </summary>
        public static void WriteString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? "");
            writer.Write(bytes.Length + 1);
            writer.Write(bytes);
            writer.Write((byte)0);
        }

        /// <summary>
        /// Writes a byte that is 1 for a string and 0 for null, then the wide string itself when
        /// there is one
        /// </summary>
        public static void WriteWString2(BinaryWriter writer, string value)
        {
            writer.Write((byte)(value != null ? 1 : 0));
            if (value != null)
            {
                WriteWString(writer, value);
            }
        }

        /// <summary>
        /// Writes a wide string with its terminating null; null is written as an empty string
        /// </summary>
        public static void WriteWString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(value ?? "");
            writer.Write(bytes.Length + 2);
            writer.Write(bytes);
            writer.Write((short)0);
        }
    }
}
