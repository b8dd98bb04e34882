/*
 * Holds four 64-bit counters for a folder and converts them to and from a 32-byte binary blob.
 * Both reading paths take the fields in the order TotalSize, InCount, TotalCount, FsType, and
 * LoadDataIntoBuffer writes them in that same order.
 */
using System;
using System.IO;

namespace dorlafen.Interfaces.CaseDB
{
    public class FolderData
    {
        public long TotalSize;
        public long InCount;
        public long TotalCount;
        public long FsType;

        public FolderData(byte[] buffer)
        {
            LoadDataFromBuffer(buffer);
        }

        /// <summary>
        /// Consumes the next 32 bytes from the caller's reader and leaves it open and advanced past
        /// them.
        /// </summary>
        public FolderData(BinaryReader reader)
        {
            TotalSize = reader.ReadInt64();
            InCount = reader.ReadInt64();
            TotalCount = reader.ReadInt64();
            FsType = reader.ReadInt64();
        }

        /// <summary>
        /// A buffer shorter than 32 bytes throws EndOfStreamException; bytes past the 32nd are
        /// ignored.
        /// </summary>
        public void LoadDataFromBuffer(byte[] buffer)
        {
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    TotalSize = reader.ReadInt64();
                    InCount = reader.ReadInt64();
                    TotalCount = reader.ReadInt64();
                    FsType = reader.ReadInt64();
                }
            }
        }

        public byte[] LoadDataIntoBuffer()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    writer.Write(TotalSize);
                    writer.Write(InCount);
                    writer.Write(TotalCount);
                    writer.Write(FsType);
                    // GetBuffer returns the stream's whole internal array, which can be longer
                    // than the data, so only the Position bytes written are copied: 4 × 8 = 32.
                    byte[] result = new byte[ms.Position];
                    Array.Copy(ms.GetBuffer(), result, ms.Position);
                    return result;
                }
            }
        }
    }
}
