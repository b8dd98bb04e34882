/*
 * Holds one search hit (URL, type, name and path) plus a list of sub-locations. Each sub-location
 * carries stream and storage labels and the offset-and-length ranges where matches sit. The
 * BinaryReader constructor and WriteTo follow the same field order: four header strings, an Int64
 * count of sub-entries, then for each entry four optional strings, an Int64 count of positions and
 * that many Int64/Int32 pairs. Deserialize and Serialize wrap that format around a plain byte
 * array.
 */
#define TRACE
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UtilsLib.Utills;

namespace LanneTra.Tasks.Helpers
{
    [Serializable()]
    public class SearchResultData
    {
        /// <summary>
        /// Id is not part of the binary format: neither the reader constructor nor WriteTo touches
        /// it.
        /// </summary>
        public int Id;
        public string Url;
        public string Type;
        public string Name;
        public string Path;

        [Serializable()]
        public class SearchPosition
        {
            /// <summary>
            /// Written and read as an Int64 offset followed by an Int32 length, in that order, for
            /// each position.
            /// </summary>
            public long Position;
            public int Length;
        }
        [Serializable()]
        public class SubUrlData
        {
            public string SubUrl;
            public string StreamName;
            public string StorageType;
            public string StorageName;
            public List<SearchPosition> Positions;

            public SubUrlData()
            {
            }

            public SubUrlData(string subUrl, string streamName, string storageType, string storageName, List<SearchPosition> positions)
            {
                this.SubUrl = subUrl;
                this.StreamName = streamName;
                this.StorageType = storageType;
                this.StorageName = storageName;
                this.Positions = positions;
            }

            /// <summary>
            /// The position list is emptied before the reference is dropped, so any other holder of
            /// the same list instance also sees it empty.
            /// </summary>
            public void Clear()
            {
                this.SubUrl = null;
                this.StreamName = null;
                this.StorageType = null;
                this.StorageName = null;
                if (this.Positions != null)
                {
                    this.Positions.Clear();
                    this.Positions = null;
                }
            }

            ~SubUrlData()
            {
                this.Clear();
            }
        }

        /// <summary>
        /// Starts as an empty list so the reader constructor can append records to it directly.
        /// </summary>
        public List<SubUrlData> SubUrls = new List<SubUrlData>();

        public SearchResultData()
        {
        }

        public SearchResultData(BinaryReader reader)
        {
            this.Url = ParseHelper.ReadWString(reader);
            this.Type = ParseHelper.ReadWString(reader);
            this.Name = ParseHelper.ReadWString(reader);
            this.Path = ParseHelper.ReadWString(reader);

            // The count is an Int64; zero or a negative value skips the loop and leaves SubUrls
            // empty.
            long count = reader.ReadInt64();
            for (long idx = 0; idx < count; idx++)
            {
                string url = null, storage_type = null, storage_name = null, stream_name = null;
                // Each of the four optional strings is preceded by one flag byte; a zero byte
                // means no string bytes follow and the variable stays null.
                if (reader.ReadByte() > 0)
                    url = ParseHelper.ReadWString(reader);
                if (reader.ReadByte() > 0)
                    stream_name = ParseHelper.ReadWString(reader);
                if (reader.ReadByte() > 0)
                    storage_type = ParseHelper.ReadWString(reader);
                if (reader.ReadByte() > 0)
                    storage_name = ParseHelper.ReadWString(reader);

                long positions_count = reader.ReadInt64();
                List<SearchPosition> positions = new List<SearchPosition>();
                for (long num = 0; num < positions_count; num++)
                {
                    SearchPosition position = new SearchPosition();
                    position.Position = reader.ReadInt64();
                    position.Length = reader.ReadInt32();
                    positions.Add(position);
                }
                if (url == null || url == "")
                {
                    url = this.Url;
                }
                if (storage_type == null || storage_type == "")
                {
                    storage_type = this.Type;
                }
                this.SubUrls.Add(new SubUrlData(url, stream_name, storage_type, storage_name, positions));
            }
        }

        public static SearchResultData Deserialize(byte[] data)
        {
            // Reads a single record from the start of the array and ignores any bytes after it; a
            // short array makes BinaryReader throw EndOfStreamException.
            using (MemoryStream memoryStream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(memoryStream, Encoding.ASCII))
            {
                return new SearchResultData(reader);
            }
        }

        public void WriteTo(BinaryWriter writer)
        {
            // Field order has to match the reader constructor exactly, header strings first.
            ParseHelper.WriteWString(writer, this.Url);
            ParseHelper.WriteWString(writer, this.Type);
            ParseHelper.WriteWString(writer, this.Name);
            ParseHelper.WriteWString(writer, this.Path);

            // Counts are cast to long so they match the ReadInt64 calls on the reading side.
            writer.Write((long)this.SubUrls.Count);
            foreach (SubUrlData record in this.SubUrls)
            {
                // The sub fields go through WriteWString2 rather than WriteWString, while the
                // reader expects a presence byte before each one, so both sides must keep this
                // layout in step.
                ParseHelper.WriteWString2(writer, record.SubUrl);
                ParseHelper.WriteWString2(writer, record.StreamName);
                ParseHelper.WriteWString2(writer, record.StorageType);
                ParseHelper.WriteWString2(writer, record.StorageName);
                writer.Write((long)record.Positions.Count);
                foreach (SearchPosition position in record.Positions)
                {
                    writer.Write(position.Position);
                    writer.Write(position.Length);
                }
            }
        }

        public byte[] Serialize()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memoryStream))
            {
                this.WriteTo(writer);
                // GetBuffer returns the stream's whole internal buffer, which is usually larger
                // than what was written, so only Position bytes are copied. Example: 300 bytes
                // written into a 512-byte buffer yields a 300-byte result.
                byte[] result = new byte[memoryStream.Position];
                Array.Copy(memoryStream.GetBuffer(), result, memoryStream.Position);
                return result;
            }
        }

        public void Clear()
        {
            this.Url = null;
            this.Type = null;
            this.Name = null;
            this.Path = null;

            // Each sub record is cleared first so its position list is emptied too, then the list
            // itself is dropped.
            if (this.SubUrls != null)
            {
                foreach (SubUrlData record in this.SubUrls)
                {
                    record.Clear();
                }
                this.SubUrls.Clear();
                this.SubUrls = null;
            }
        }

        ~SearchResultData()
        {
            this.Clear();
        }
    }
}
