using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ViewersLib.Generic.Utils
{
	/// <summary>
	/// Gives a managed Stream to ConverterLib as a native stream (CsStreamWrapper*) that reads and
	/// seeks through callbacks into the managed stream. The managed stream is not closed here.
	/// </summary>
	public class CsStreamWrapper : IDisposable
	{
		/// <summary>
		/// Copies up to count bytes to buffer. Returns the number read, or -1 on error.
		/// </summary>
		private delegate Int32 ReadHandler(IntPtr buffer, Int32 count);

		/// <summary>
		/// Seeks like Stream.Seek (origin 0 begin, 1 current, 2 end). Returns the new position,
		/// or -1 on error.
		/// </summary>
		private delegate Int64 SeekHandler(Int64 offset, Int32 origin);

		[DllImport("ConverterLib.dll")]
		private static extern IntPtr CreateCsStreamWrapper(ReadHandler read, SeekHandler seek, ref IntPtr self);

		[DllImport("ConverterLib.dll")]
		private static extern IntPtr DestroyCsStreamWrapper(IntPtr self);

		private Stream stream;

		// Held in fields so the delegates live as long as the native stream.
		private ReadHandler readHandler;
		private SeekHandler seekHandler;

		private IntPtr self = IntPtr.Zero;

		public CsStreamWrapper(Stream stream)
		{
			this.stream = stream;
			this.readHandler = new ReadHandler(Read);
			this.seekHandler = new SeekHandler(Seek);

			ViewerLibException.Dispatch(CreateCsStreamWrapper(readHandler, seekHandler, ref self));

			if (self == IntPtr.Zero)
				throw new ArgumentNullException("Native code returns zero pointer");
		}

		public IntPtr NativeViewerStream
		{
			get { return this.self; }
		}

		private Int32 Read(IntPtr buffer, Int32 count)
		{
			try
			{
				byte[] data = new byte[count];
				int read = stream.Read(data, 0, count);
				Marshal.Copy(data, 0, buffer, read);
				return read;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private Int64 Seek(Int64 offset, Int32 origin)
		{
			try
			{
				return stream.Seek(offset, (SeekOrigin) origin);
			}
			catch (Exception)
			{
				return -1;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (self != IntPtr.Zero)
			{
				IntPtr s = self;
				self = IntPtr.Zero;
				ViewerLibException.Dispatch(DestroyCsStreamWrapper(s));
			}

			GC.SuppressFinalize(this);
		}

		~CsStreamWrapper()
		{
			Dispose();
		}

		#endregion
	}
}
