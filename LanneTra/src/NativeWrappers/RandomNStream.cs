/*
 * Binds a managed random stream wrapper to a native stream object and also exposes it as a managed
 * Stream. The constructor clones the wrapper, creates the native object from it and builds an
 * owning CsRandomStream over that clone. Dispose releases the managed stream, then the wrapper,
 * then the native handle, and the finalizer does the same. Clone builds a fully independent
 * instance from the current wrapper.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using SessionsWrapper;



namespace LanneTra.NativeWrappers
{
	public class RandomNStream: IStream, IDisposable, ICloneable
	{
		private RandomStreamWrapper randomStream;
		private IntPtr ptrINstream;
		private CsRandomStream csStream;

		public RandomNStream(RandomStreamWrapper randomStream)
		{
			this.randomStream = (RandomStreamWrapper)randomStream.Clone();
			try
			{
				// The native constructor's return value is passed to Dispatch. If that throws, the
				// clone made just above is disposed before rethrowing, so it cannot outlive a
				// failed construction.
				BaseNativeException.Dispatch(RandomNStream_ctor(ref ptrINstream, this.randomStream.Self));
			}
			catch
			{
				this.randomStream.Dispose();
				this.randomStream = null;
				throw;
			}
			// Passing true makes CsRandomStream take its own clone, so it and this object each
			// dispose a separate wrapper.
			csStream = new CsRandomStream(this.randomStream, true);
		}

        #region Native Methods

		[DllImport("P2CNative")]
		protected static extern IntPtr RandomNStream_ctor(ref IntPtr self, IntPtr randomStreamPtr);

		[DllImport("P2CNative")]
		protected static extern IntPtr RandomNStream_dtor(IntPtr self);
			
		#endregion
		
		public Stream CsStream
		{
			get {return csStream;}
		}

		public IntPtr NativeStream
		{
			get {return ptrINstream;}
		}

		#region IDisposable Members

		/// <summary>
		/// Each resource is nulled or zeroed after release, so a second call, such as the finalizer
		/// after an explicit Dispose, skips it.
		/// </summary>
		public void Dispose()
		{
			lock(this) //to be on the safe side
			{
				if(csStream != null)
				{
					csStream.Dispose();
					csStream = null;
				}

				if(randomStream != null)
				{
					randomStream.Dispose();
					randomStream = null;
				}

				if(IntPtr.Zero != ptrINstream)
				{
					RandomNStream_dtor(ptrINstream);
					ptrINstream = IntPtr.Zero;
				}
			}
			GC.SuppressFinalize(this);
		}

		#endregion


		~RandomNStream()
		{
			Dispose();
		}

		#region ICloneable Members

		/// <summary>
		/// Throws once disposed. Otherwise the new instance clones the wrapper again and gets its
		/// own native stream.
		/// </summary>
		public object Clone()
		{
			object result;
			lock(this) //To be on the safe side
			{
				if(IntPtr.Zero == ptrINstream || randomStream == null)
					throw new InvalidOperationException("RandomNStream already disposed");
				result = new RandomNStream(randomStream);
			}
			return result;
		}

		#endregion
	}
}
