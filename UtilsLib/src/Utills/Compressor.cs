using System;
using System.IO;
using System.IO.Compression;
using UtilsLib.Generic;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Globabl Comperession utilties class
    /// </summary>
    public class Compressor
    {
        /// <summary>
        /// Compress data blob
        /// </summary>
        /// <param name="buffer">Input data blob</param>
        /// <returns>Compressed data blog</returns>
        public static byte[] Compress(byte[] buffer)
        {            
            // The length is taken before compression because it is stored as a 4-byte prefix for
            // Decompress.
            int uncompressedLength = buffer.Length;
            byte[] data = null;
            
            // Columped data
            using (MemoryStream ms =  new MemoryStream())
            {
                // Copress data into MemorySteam
                using (GZipStream gzip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    // leaveOpen is true, so disposing the GZipStream flushes the gzip footer
                    // without closing ms, which is read afterwards.
                    gzip.Write(buffer, 0, uncompressedLength);
                }

                // Clear unused data buffer
                buffer = null;

                // set position and read data from memory stream into output blog
                ms.Position = 0;
                data = new byte[ms.Length];
                // MemoryStream.Read returns the full length here, since the data is in memory.
                ms.Read(data, 0, data.Length);

            }

            // Add blob length into first 4 bytes for later decompression where memeory sream is needed
            byte[] toRet = new byte[data.Length + 4]; // make holder for length (int32)
            Buffer.BlockCopy(data, 0, toRet, 4, data.Length); // copy data into it
            // The prefix uses machine byte order; for a 1000-byte input the output is 4 length
            // bytes followed by the gzip data.
            Buffer.BlockCopy(BitConverter.GetBytes(uncompressedLength), 0, toRet, 0, 4); // copy length prefix
            return toRet; // return data           
        }

        /// <summary>
        /// Decompress data blob
        /// </summary>
        /// <param name="gzBuffer">Input data blob</param>
        /// <returns>Decompressed data blog</returns>
        public static byte[] Decompress(byte[] gzBuffer)
        {
            // The input must come from Compress; shorter than 4 bytes throws, and the prefix sets
            // the exact output size.
            byte[] unCompressedData = null;
            // Columped data
            using (MemoryStream ms = new MemoryStream(gzBuffer, 4, gzBuffer.Length - 4))
            {
                // Get original content length
                int length = BitConverter.ToInt32(gzBuffer, 0);

                // delete unused data
                gzBuffer = null;

                // Allocat blob for decompressed data
                unCompressedData = new byte[length];

                // Decompress into blob
                using (GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // Read may return fewer bytes than asked, so it is looped until the buffer is
                    // full or the stream ends.
                    int offset = 0;
                    int read;
                    while (offset < unCompressedData.Length &&
                           (read = gzip.Read(unCompressedData, offset, unCompressedData.Length - offset)) > 0)
                        offset += read;
                }
                
            }
             return unCompressedData;

        }

        /// <summary>
        /// Insted of initilzie allready deccomprssed data blog can lazy decompress and cobpress data
        /// Counting on the fact that some data will never be returned
        /// </summary>
        public class Value : IDisposable
        {
            // Data
            byte[] reference;

            // Obbject state
            ObjectRef<bool> disposed = new ObjectRef<bool>(false);

            // " "
            bool compressed = false;

            /// <summary>
            /// is object disposed
            /// </summary>
            public bool Disposed { get { return disposed.Value; }  }

            /// <summary>
            /// is data cmpressed
            /// </summary>
            public bool Compressed { get { lock (disposed) { if (disposed.Value) throw new ObjectDisposedException("Compressor.Value"); return compressed; } } }
            
            /// <summary>
            /// CTOR
            /// </summary>
            /// <param name="buffer">Input data blob</param>
            public Value(byte[] buffer)
            {
                // The array is kept by reference, not copied, so later changes by the caller are
                // visible until Compress runs.
                this.reference = buffer;
            }
            
            
            /// <summary>
            /// Get buffer
            /// </summary>
            /// <returns> Gzipped data</returns>
            public byte[] GetBuffer()
            {
                // Locking on disposed serialises GetBuffer, Compress and Dispose, so state and
                // reference change together.
                lock (disposed)
                {
                    if (disposed.Value)
                        throw new ObjectDisposedException("Compressor.Value");
                    if (compressed)
                    {
                        // Reading decompresses and leaves the data uncompressed until Compress is
                        // called again.
                        reference = Compressor.Decompress(reference);
                        compressed = false;
                    }
                    return reference;
                }
            }

            /// <summary>
            /// Cpmpress data
            /// </summary>
            public void Compress()
            {
                lock (disposed)
                {
                    if (disposed.Value)
                        throw new ObjectDisposedException("Compressor.Value");
                    if (!compressed)
                    {
                        this.reference = Compressor.Compress(this.reference);
                        compressed = true;
                    }
                }
            }

            /// <summary>
            /// Dispose Data
            /// </summary>
            public void Dispose()
            {
                lock (disposed)
                {
                    // Disposing twice throws, unlike the usual idempotent Dispose.
                    if (disposed.Value)
                        throw new ObjectDisposedException("Compressor.Value");
                    reference = null;
                    compressed = false;
                    disposed.Value = true;
                }
            }
        }
    }
}
