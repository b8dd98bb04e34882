using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace P2CGui
{
    /// <summary>
    /// A named pipe by handle, over .NET's pipes: the running copy serves one command line per
    /// connection, a later copy connects, writes its command line and closes. Text travels as
    /// UTF-16 up to the end of the connection. A zero handle means failure.
    /// </summary>
    static class NamedPipeAPI
    {
        private class Pipe
        {
            public PipeStream Stream;
            public MemoryStream Received = new MemoryStream();
            public byte[] Buffer;
            public IAsyncResult PendingRead;
        }

        private static Dictionary<int, Pipe> pipes = new Dictionary<int, Pipe>();
        private static int lastHandle;

        private static int Add(PipeStream stream, int bufferSize)
        {
            Pipe pipe = new Pipe();
            pipe.Stream = stream;
            pipe.Buffer = new byte[bufferSize];
            lock (pipes)
            {
                pipes[++lastHandle] = pipe;
                return lastHandle;
            }
        }

        private static Pipe Get(int handle)
        {
            lock (pipes)
            {
                return pipes[handle];
            }
        }

        /// <summary>
        /// The server's end of the pipe; the time-out is not used.
        /// </summary>
        public static int Create(string name, int bufferSize, int timeout)
        {
            try
            {
                return Add(new NamedPipeServerStream(name, PipeDirection.In, 1, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous, bufferSize, bufferSize), bufferSize);
            }
            catch (IOException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Waits for a client; false when the close event was set first.
        /// </summary>
        public static bool Listen(int handle, int closeEvent)
        {
            NamedPipeServerStream server = (NamedPipeServerStream)Get(handle).Stream;
            IAsyncResult connecting = server.BeginWaitForConnection(null, null);
            WaitHandle close = pipeAPI.GetEvent(closeEvent);
            if (close != null && WaitHandle.WaitAny(new WaitHandle[] { connecting.AsyncWaitHandle, close }) == 1)
                return false;
            server.EndWaitForConnection(connecting);
            return true;
        }

        /// <summary>
        /// Looks for data for a short while; true once some has come or the client has closed.
        /// </summary>
        public static bool BytesWaitingOnPipe(int handle)
        {
            Pipe pipe = Get(handle);
            if (pipe.PendingRead == null)
                pipe.PendingRead = pipe.Stream.BeginRead(pipe.Buffer, 0, pipe.Buffer.Length, null, null);
            return pipe.PendingRead.AsyncWaitHandle.WaitOne(100);
        }

        /// <summary>
        /// Reads what the client writes up to the end of its connection.
        /// </summary>
        public static string ReadText(int handle)
        {
            Pipe pipe = Get(handle);
            pipe.Received.SetLength(0);
            while (true)
            {
                if (pipe.PendingRead == null)
                    pipe.PendingRead = pipe.Stream.BeginRead(pipe.Buffer, 0, pipe.Buffer.Length, null, null);
                int read = pipe.Stream.EndRead(pipe.PendingRead);
                pipe.PendingRead = null;
                if (read <= 0)
                    break;
                pipe.Received.Write(pipe.Buffer, 0, read);
            }
            return Encoding.Unicode.GetString(pipe.Received.ToArray());
        }

        public static void Disconnect(int handle)
        {
            ((NamedPipeServerStream)Get(handle).Stream).Disconnect();
        }

        /// <summary>
        /// A client's end of the pipe, or 0 when no server takes the connection within a second.
        /// </summary>
        public static int Connect(string name)
        {
            NamedPipeClientStream client = new NamedPipeClientStream(".", name, PipeDirection.Out);
            try
            {
                client.Connect(1000);
                return Add(client, 256);
            }
            catch (Exception)
            {
                client.Dispose();
                return 0;
            }
        }

        public static void WriteText(int handle, string text)
        {
            byte[] data = Encoding.Unicode.GetBytes(text);
            Pipe pipe = Get(handle);
            pipe.Stream.Write(data, 0, data.Length);
            pipe.Stream.Flush();
        }

        public static void Close(int handle)
        {
            Pipe pipe;
            lock (pipes)
            {
                pipe = pipes[handle];
                pipes.Remove(handle);
            }
            pipe.Stream.Dispose();
        }
    }
}
