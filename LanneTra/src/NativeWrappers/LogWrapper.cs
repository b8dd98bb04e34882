/*
 * Bridges log messages from the native P2CNative library to managed Log event subscribers. The
 * constructor gives the native side a callback and receives a native handle. Each native log call
 * is turned into two strings and passed to Log. Dispose releases the native adapter once.
 */
using System;
using System.Runtime.InteropServices;

using Proj2 = LanneTra.Model.Model;

namespace LanneTra.NativeWrappers
{
    public class LogWrapper : IDisposable
    {
        protected delegate void InternalLogDelegate(IntPtr pluginId, Int64 pluginIdSize,
                                            IntPtr buffer, Int64 bufferSize);
        public delegate void LogDelegate(string pluginId, string buffer);

        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public event LogDelegate Log;

        protected IntPtr self = IntPtr.Zero;
        protected InternalLogDelegate logCallback;

        [DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        protected static extern IntPtr ctor_LogAdapter(InternalLogDelegate callback, ref IntPtr self);

        [DllImport("P2CNative", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        protected static extern IntPtr dtor_LogAdapter(IntPtr self);

        public LogWrapper()
        {
            // The delegate is kept in a field so the garbage collector does not free it while
            // native code still holds the function pointer.
            logCallback = new InternalLogDelegate(InternalLogCallback);
            BaseNativeException.Dispatch(ctor_LogAdapter(logCallback, ref self));
        }

        internal IntPtr Self
        {
            get { return self; }
        }

        void InternalLogCallback(IntPtr pluginId, Int64 pluginIdSize,
                                                    IntPtr buffer, Int64 bufferSize)
        {
            try
            {
                if (Log != null)
                {
                    lock (this)
                    {
                        // The sizes are character counts of UTF-16 text, cast to int, so the
                        // strings need no terminator.
                        Log(Marshal.PtrToStringUni(pluginId, (int)pluginIdSize),
                                       Marshal.PtrToStringUni(buffer, (int)bufferSize));
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are reported to the model and stop here, so they never unwind into
                // the native caller.
                Proj2.MainModel.OnProcessException(exc);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            lock (this)
            {
                // The handle is zeroed after release, so a second Dispose skips the native
                // destructor.
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(dtor_LogAdapter(self));
                    self = IntPtr.Zero;
                } 
            }
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
