using System;
using System.Text;
using LanneTra.Parsers;

namespace LanneTra.Helpers
{
    /// <summary>
    /// Reads a byte array the way StreamWrapper reads a native stream.
    /// </summary>
    public class ByteArrayReader : IBufferReader
    {
        private byte[] buffer;
        private int position;

        public ByteArrayReader(byte[] buffer)
        {
            this.buffer = buffer ?? new byte[0];
        }

        /// <summary>
        /// Reads up to portionCount portions of portionSize bytes; a portionCount of -1 means no
        /// limit. Returns null when nothing is left.
        /// </summary>
        public byte[] ReadBuffer(int portionSize, int portionCount)
        {
            int count = buffer.Length - position;
            if (portionCount != -1)
            {
                count = Math.Min(count, portionSize * portionCount);
            }
            if (count <= 0)
            {
                return null;
            }
            byte[] result = new byte[count];
            Array.Copy(buffer, position, result, 0, count);
            position += count;
            return result;
        }

        /// <summary>
        /// The rest as UTF-16 text without a trailing null; null when nothing is left.
        /// </summary>
        public string ReadToEnd()
        {
            byte[] rest = ReadBuffer(1, -1);
            if (rest == null)
            {
                return null;
            }
            string result = Encoding.Unicode.GetString(rest);
            return result.Length > 0 && result[result.Length - 1] == 0 ? result.Substring(0, result.Length - 1) : result;
        }
    }
}
