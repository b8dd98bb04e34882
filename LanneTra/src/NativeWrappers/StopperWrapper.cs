/*
 * Guards one native stopper handle with a lock. Self, Stop and Dispose all read or change self
 * under sync, so a Stop that races with Dispose either reaches the live stopper or sees zero and
 * does nothing. Dispose destroys the handle once and then zeroes it.
 */
using System;
using System.Runtime.InteropServices;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Owns a native stopper handed to long native calls; Stop asks those calls to end.
    /// </summary>
    public class StopperWrapper : IDisposable
    {
        [DllImport("P2CNative")]
        private static extern IntPtr Stop_IStopper(IntPtr self);

        [DllImport("P2CNative")]
        private static extern IntPtr dtor_IStopper(IntPtr self);

        /// <summary>
        /// Zero after Dispose, so every later Stop or Dispose skips the native call.
        /// </summary>
        private IntPtr self;
        private object sync = new object();

        internal StopperWrapper(IntPtr self)
        {
            this.self = self;
        }

        public IntPtr Self
        {
            get
            {
                lock (sync)
                {
                    return self;
                }
            }
        }

        /// <summary>
        /// Does nothing once disposed.
        /// </summary>
        public void Stop()
        {
            lock (sync)
            {
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(Stop_IStopper(self));
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(dtor_IStopper(self));
                    // Zeroed right after destruction so that a second Dispose, including the
                    // finalizer's call, does not destroy the stopper again.
                    self = IntPtr.Zero;
                }
            }
            GC.SuppressFinalize(this);
        }

        ~StopperWrapper()
        {
            Dispose();
        }
    }
}
