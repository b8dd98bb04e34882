using System;
using System.Runtime.InteropServices;

namespace ViewersLib.Generic.Utils
{
    /// <summary>
    /// Thread safe
    /// </summary>
    public class ParsingStopperWrapper : IDisposable
    {
        /// <summary>
        /// Every native call returns a status pointer that ViewerLibException.Dispatch examines.
        /// </summary>
        [DllImport("ConverterLib.dll")]
        private static extern IntPtr CreateParsingStopper(ref IntPtr self);
        
	
		[DllImport("ConverterLib.dll")]
		private static extern IntPtr SetParsingStopper(IntPtr result, Int32 val); 

        [DllImport("ConverterLib.dll")]
        private static extern IntPtr DestroyParsingStopper(IntPtr result);

        /// <summary>
        /// Intantiate parsing stopper wrapper object
        /// and creates system specific parsing stopper
        /// </summary>
        public ParsingStopperWrapper()
        {
            ViewerLibException.Dispatch(CreateParsingStopper(ref self));

            if(self == IntPtr.Zero)
                throw new ArgumentNullException("Native code returns zero pointer");

            ownsSelf = true;
        }

        /// <summary>
        /// Intantiates parsing stopper wrapper object
        /// using native pointer provided by another parsing stopper wrapper
        /// </summary>
        public ParsingStopperWrapper(IntPtr self)
        {
            this.self = self;

            if(this.self == IntPtr.Zero)
                throw new ArgumentNullException("Native pointer can't be zero");
        }

        /// <summary>
        /// Stops async parsing routines
        /// </summary>
        /// <param name="val">Parsing stop flag</param>
        public void SetStopped(bool val) 
        {
            // The lock serializes signalling against Dispose. Once disposed, self is zero and the
            // call does nothing.
            lock(sync)
            {
                if(this.self != IntPtr.Zero)
                    ViewerLibException.Dispatch(SetParsingStopper(self, val ? 1 : 0));
            }
        }

        public IntPtr Self
        {
            get 
            {
                lock(sync)
                    return this.self;
            }
        }

        #region IDispose member

        public void Dispose()
        {
			lock (sync)
			{
                // Zeroing self under the lock means this wrapper destroys the native stopper at
                // most once, even if Dispose runs again from the finalizer.
                if (self != IntPtr.Zero)
				{
                    if (ownsSelf)
                        ViewerLibException.Dispatch(DestroyParsingStopper(self));
				    self = IntPtr.Zero;
				}
			}

			// take this object off the finalization queue 
			// and prevent finalization code for this object 
			// from executing a second time.
			GC.SuppressFinalize(this);
        }

        ~ParsingStopperWrapper()
        {
			Dispose();
        }


		#endregion

		private IntPtr self = IntPtr.Zero;

		private bool ownsSelf = false;

		private Object sync = new Object();
	}
}
