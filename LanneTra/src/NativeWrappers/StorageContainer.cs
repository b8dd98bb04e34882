using System;
using System.IO;
using System.Runtime.InteropServices;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
    #region class StorageContainer

    /// <summary>
    /// Represents native container.
    /// </summary>
	public class StorageContainer : IDisposable
	{
		#region native imports

		[DllImport("P2CNative")]
        protected extern static IntPtr Create_ContainerStorage(ref IntPtr storage);
        [DllImport("P2CNative")]
        protected extern static IntPtr AddStream_ContainerStorage
			(
            IntPtr storage,
			[MarshalAs(UnmanagedType.LPWStr)]
			string name,
			IntPtr data,
			int dataSize,
			uint formatId
			);
		#endregion

        // Pointer to a instance of native class P2CCore::ContainerStorage
		private IntPtr self = IntPtr.Zero;    // this magic number must be a same as SWInvalidID in NativeClasses.h

        #region constructor

        /// <summary>
        /// Creates a instance of StorageContainer
        /// </summary>
		public StorageContainer()
		{
			// The native call fills self through the ref argument; a non-zero return is turned
			// into an exception by Dispatch.
			BaseNativeException.Dispatch(Create_ContainerStorage(ref self));
		}

		#endregion

        #region property

        /// <summary>
        /// Gets pointer to a instance of native class P2CCore::ContainerStorage.
        /// </summary>
		internal IntPtr Self
		{
			get
			{
				return self;
			}
		}

		#endregion

        /// <summary>
        /// Adds a item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="buffer">Stream value</param>
		public void AddStream(string name, byte[] buffer)
		{
			AddStream(name, StreamFormatType.enNativeBinary, buffer, 0, buffer.Length);
		}

        /// <summary>
        /// Adds a item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="formatId">Strea format id</param>
        /// <param name="buffer">Stream value</param>
		public void AddStream(string name, StreamFormatType formatId, byte[] buffer)
		{
            AddStream(name, formatId, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Adds a item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="buffer">Stream value</param>
        /// <param name="length">Stream value length</param>
		public void AddStream(string name, byte[] buffer, int length)
		{
            AddStream(name, StreamFormatType.enNativeBinary, buffer, 0, length);
		}

        /// <summary>
        /// Adds a item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="formatId">Strea format id</param>
        /// <param name="buffer">Stream value</param>
        /// <param name="offset">The buffer offset to start copying</param>
        /// <param name="count">The number of bytes to copy</param>
		public void AddStream(string name, StreamFormatType formatId, byte[] buffer, int offset, int count)
		{
			// The buffer is pinned while native code reads it. offset and count are not checked
			// here, so they must lie inside the buffer.
			using (GCHandleGuard g = new GCHandleGuard(buffer))
			{
				BaseNativeException.Dispatch(AddStream_ContainerStorage(self, name, IntPtr.Add(g.Ptr, offset), count, (uint)formatId));
			}
		}

        /// <summary>
        /// Adds a string item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        /// <remarks>
        /// Encoding used is <see cref="System.Text.Encoding.Unicode">IANA UTF-16 LE</see>.
        /// </remarks>
        public void AddStream(string name, string value)
        {
            // The string is passed as UTF-16 little-endian bytes with no terminator, so "ab" gives
            // 4 bytes.
            AddStream(name, StreamFormatType.enNativeUTF16, System.Text.Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// Adds a byte item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        public void AddStream(string name, byte value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode))
                {
                    bw.Write(value);
                    // GetBuffer returns the whole internal buffer, so the length comes from
                    // Position; a single byte gives a count of 1.
                    AddStream(name, StreamFormatType.enNativeInt8, ms.GetBuffer(), 0, (int)ms.Position);
                }
            }
        }

        /// <summary>
        /// Adds a short item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        /// <remarks>
        /// Stream is packed in little-endian.
        /// </remarks>
        public void AddStream(string name, short value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode))
                {
                    bw.Write(value);
                    AddStream(name, StreamFormatType.enNativeInt16, ms.GetBuffer(), 0, (int)ms.Position);
                }
            }
        }

        /// <summary>
        /// Adds a int item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        /// <remarks>
        /// Stream is packed in little-endian.
        /// </remarks>
        public void AddStream(string name, int value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode))
                {
                    bw.Write(value);
                    // An int is written as 4 little-endian bytes; for example, 1 is stored as 01
                    // 00 00 00.
                    AddStream(name, StreamFormatType.enNativeInt32, ms.GetBuffer(), 0, (int)ms.Position);
                }
            }
        }

        /// <summary>
        /// Adds a long item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        /// <remarks>
        /// Stream is packed in little-endian.
        /// </remarks>
        public void AddStream(string name, long value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode))
                {
                    bw.Write(value);
                    // A long is written as 8 little-endian bytes.
                    AddStream(name, StreamFormatType.enNativeInt64, ms.GetBuffer(), 0, (int)ms.Position);
                }
            }
        }

        /// <summary>
        /// Adds a boolean item to a container. 
        /// </summary>
        /// <param name="name">Stream name</param>
        /// <param name="value">Stream value</param>
        public void AddStream(string name, bool value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode))
                {
                    // A bool is stored as one byte: 1 for true and 0 for false.
                    bw.Write((byte)(value ? 1 : 0));
                    AddStream(name, StreamFormatType.enNativeBool, ms.GetBuffer(), 0, (int)ms.Position);
                }
            }
        }

        #region IDisposable membes

        /// <summary>
        /// Closes current native resource.
        /// </summary>
        public void Dispose()
        {
            // Taking the lock and clearing the pointer makes a repeated Dispose close the native
            // resource only once.
            lock(this)
                if (this.self != IntPtr.Zero)
                {
                    ResourceWrapper.CloseResource(this.self);
                    this.self = IntPtr.Zero;
                }
            GC.SuppressFinalize(this);
        }

        #endregion

		/// <summary>
		/// The finalizer does nothing, so the native resource is released only by calling Dispose.
		/// </summary>
		~StorageContainer()
		{
		}
	}	
	#endregion  // class StorageContainer
}
