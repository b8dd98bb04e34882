using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using SessionsWrapper;

namespace TarpanViewManager
{
    /// <summary>
    /// Decodes a stream in the given encoding on a worker thread and keeps, for each block of
    /// characters, the position of its first byte, so that characters and bytes can be matched.
    /// At most MaxBytes of the stream are read.
    /// </summary>
    public class UnicodeIndexator : IDisposable
    {
        public const long MaxBytes = 8 * 1024 * 1024;

        private IStream stream;
        private Encoding encoding;
        private string locale;
        private int blockSize;
        private StringBuilder text = new StringBuilder();
        private List<long> blockOffsets = new List<long>();
        private Thread thread;
        private volatile bool stop;
        private volatile bool started;
        private volatile bool finished;

        public event EventHandler IndexationStarted;
        public event IndexationProcessDelegate IndexationProcess;
        public event EventHandler IndexationFinished;

        /// <summary>
        /// blockSize is the number of characters between two kept byte positions. An unknown
        /// encoding name reads the stream as ASCII.
        /// </summary>
        public UnicodeIndexator(IStream stream, string encoding, string locale, int blockSize)
        {
            this.stream = stream;
            this.locale = locale;
            this.blockSize = Math.Max(1, blockSize);
            try
            {
                this.encoding = Encoding.GetEncoding(encoding);
            }
            catch (ArgumentException)
            {
                this.encoding = Encoding.ASCII;
            }
        }

        public bool IsStarted
        {
            get { return started && !finished; }
        }

        public bool IsFinished
        {
            get { return finished; }
        }

        public Encoding Encoding
        {
            get { return encoding; }
        }

        /// <summary>
        /// The text decoded so far.
        /// </summary>
        public string Text
        {
            get { lock (text) return text.ToString(); }
        }

        public void Start()
        {
            if (started)
                return;
            started = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stop = true;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        /// <summary>
        /// The position of the byte where the character at charIndex starts.
        /// </summary>
        public long GetByteOffset(int charIndex)
        {
            lock (text)
            {
                charIndex = Math.Max(0, Math.Min(charIndex, text.Length));
                int block = Math.Min(charIndex / blockSize, blockOffsets.Count - 1);
                if (block < 0)
                    return 0;
                int blockStart = block * blockSize;
                return blockOffsets[block] + encoding.GetByteCount(text.ToString(blockStart, charIndex - blockStart));
            }
        }

        /// <summary>
        /// The index of the character that holds the byte at byteOffset.
        /// </summary>
        public int GetCharIndex(long byteOffset)
        {
            lock (text)
            {
                int block = blockOffsets.BinarySearch(byteOffset);
                if (block < 0)
                    block = ~block - 1;
                if (block < 0)
                    return 0;
                int index = block * blockSize;
                long offset = blockOffsets[block];
                while (index < text.Length)
                {
                    long next = offset + encoding.GetByteCount(text.ToString(index, 1));
                    if (next > byteOffset)
                        break;
                    offset = next;
                    index++;
                }
                return index;
            }
        }

        private void Run()
        {
            try
            {
                if (IndexationStarted != null)
                    IndexationStarted(this, EventArgs.Empty);
                Stream source = stream.CsStream;
                source.Seek(0, SeekOrigin.Begin);
                Decoder decoder = encoding.GetDecoder();
                byte[] buffer = new byte[4096];
                char[] chars = new char[encoding.GetMaxCharCount(buffer.Length)];
                long read = 0;
                long nextBlockOffset = 0;
                while (!stop && read < MaxBytes)
                {
                    int n = source.Read(buffer, 0, (int)Math.Min(buffer.Length, MaxBytes - read));
                    if (n <= 0)
                        break;
                    for (int i = 0; i < n && !stop; i++)
                    {
                        int count = decoder.GetChars(buffer, i, 1, chars, 0, false);
                        lock (text)
                        {
                            for (int c = 0; c < count; c++)
                            {
                                if (text.Length % blockSize == 0)
                                    blockOffsets.Add(nextBlockOffset);
                                text.Append(chars[c]);
                            }
                        }
                        if (count > 0)
                            nextBlockOffset = read + i + 1;
                    }
                    read += n;
                    if (IndexationProcess != null)
                        IndexationProcess(this, read);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                finished = true;
                if (!stop && IndexationFinished != null)
                    IndexationFinished(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Stop();
            stream = null;
        }
    }
}
