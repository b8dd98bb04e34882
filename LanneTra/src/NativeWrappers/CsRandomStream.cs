/*
 * Presents a native random-access stream wrapper as a read-only, seekable .NET Stream so managed
 * code can read it like any other stream. Every member takes the same lock and checks that the
 * wrapper is still there and not disposed. Native failures are logged to Trace under the
 * resource-provided error category rather than thrown, so callers get 0 instead of an exception.
 * When the instance owns its wrapper, it works on a clone and releases that clone in Close.
 */
using System;
using System.Diagnostics;
using System.IO;
using LanneTra.Model;
using SessionsWrapper;

namespace LanneTra.NativeWrappers
{
	public class CsRandomStream: Stream
	{
		/// <summary>
		/// Set to null by Close when owned; every member treats null or Disposed as an empty
		/// stream.
		/// </summary>
		private RandomStreamWrapper stream;
		/// <summary>
		/// When true the stream keeps a private clone and disposes it on Close; when false the
		/// caller's wrapper is used and never disposed here.
		/// </summary>
		private bool takeOwnership;
		
		private object syncStream = new object();
		
		public CsRandomStream(RandomStreamWrapper stream, bool takeOwnership)
		{
			lock(syncStream)
			{
				this.takeOwnership = takeOwnership;
				if(takeOwnership)
					this.stream = (RandomStreamWrapper)stream.Clone();
				else
					this.stream = stream;
			}
		}

		public override bool CanRead
		{
			get { return true; }
		}
		public override bool CanWrite
		{
			get { return false; }
		}
		public override bool CanSeek
		{
			get { return true; }
		}

		public override void Flush()
		{
		}

		public override void SetLength(long value)
		{
		}

		/// <summary>
		/// Releases only an owned clone; a borrowed wrapper stays open and usable after Close.
		/// </summary>
		public override void Close()
		{
			lock(syncStream)
			{
				if(takeOwnership && stream != null)
				{
					stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Returns 0 for a closed or disposed wrapper and also when reading the size fails, so 0
		/// does not prove the stream is empty.
		/// </summary>
		public override long Length
		{
			get
			{
				try
				{
					lock(syncStream)
					{
						if(stream == null || stream.Disposed)
							return 0;
			
						return stream.Size;
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(
						new Exception("Exception in CsRandomStream.get_Length", ex),
						Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
				}
				return 0;
			}
		}

		public override long Position
		{
			get
			{
				try
				{
					lock(syncStream)
					{
						if(stream == null || stream.Disposed)
						{
							return 0;
						}
						return stream.Position;
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(
						new Exception("Exception in CsRandomStream.get_Position", ex),
						Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
				}
				return 0;
			}
			set
			{
				try
				{
					lock(syncStream)
					{
						if(stream == null || stream.Disposed)
						{
							return;
						}
						stream.Position = value;
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(
						new Exception("Exception in CsRandomStream.set_Position", ex),
						Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
				}
			}
		}

		/// <summary>
		/// Maps the origin onto the wrapper's Position, e.g. Size 100 with SeekOrigin.End and
		/// offset -10 gives 90. Returns the resulting position, or 0 when closed or on failure.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			try
			{
				lock(syncStream)
				{
					if(stream == null || stream.Disposed)
					{
						return 0;
					}
					if(origin == SeekOrigin.Current)
						stream.Position += offset;
					else if(origin == SeekOrigin.End)
						stream.Position = stream.Size + offset;
					else
						stream.Position = offset;
					return stream.Position;
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine(
					new Exception("Exception in CsRandomStream.Seek", ex),
					Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
			}
			return 0;
		}

		/// <summary>
		/// The native read reports the byte count through the ref argument; after an exception the
		/// method returns whatever that count holds by then.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			int readed = 0;
			try
			{
				lock(syncStream)
				{
					if(stream == null || stream.Disposed)
						return 0;
					stream.Read(buffer, offset, count, ref readed);
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine(
					new Exception("Exception in CsRandomStream.Read", ex),
					Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
			}
			return readed;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}
	}
}
