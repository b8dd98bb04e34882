/*
 * Creates a native observer object and lets native code report progress, raw data chunks, a final
 * status and pings back into managed events. The constructor builds four callback delegates, keeps
 * them in fields and passes them to the native constructor, which fills the self handle that Self
 * hands to other wrappers. Each callback converts native arguments to managed ones, raises its
 * event only when it has subscribers, and routes any exception to the main model instead of
 * letting it reach the native caller. Dispose destroys the native object once, and the finalizer
 * falls back to it.
 */
using System;
using System.Runtime.InteropServices;

using LanneTra.Model;

namespace LanneTra.NativeWrappers
{
    public class EnumObserver : IDisposable
    {
        public delegate void ProgressDelegate(Int64 current, Int64 maximum, ref Boolean continue_);
        public delegate void ProgressExtendedDelegate(Byte[] buffer, ref Boolean continue_);
        public delegate void FinishedDelegate(NativeStatus status);
        public delegate void PingDelegate();
        /// <summary>
        /// Native-side shapes of the callbacks: flags travel as Int32, and data travels as a
        /// pointer with a length.
        /// </summary>
        private delegate void InternalProgressDelegate(Int64 current, Int64 maximum, ref Int32 continue_);
        private delegate void InternalProgressExtendedDelegate(IntPtr buffer, Int64 len, ref Int32 continue_);
        private delegate void InternalFinishedDelegate(Int32 status);
        private delegate void InternalPingDelegate();

        [DllImport("P2CNative")] private static extern IntPtr ctor_CEnumObserver(ref IntPtr self, InternalProgressDelegate progressCallback, InternalProgressExtendedDelegate progressExtendedCallback, InternalFinishedDelegate finishedCallback, InternalPingDelegate pingCallback);
        [DllImport("P2CNative")] private static extern IntPtr dtor_CEnumObserver(IntPtr self);

        public event ProgressDelegate Progress;
        public event ProgressExtendedDelegate ProgressExtended;
        public event FinishedDelegate Finished;
        public event PingDelegate Ping;

        /// <summary>
        /// Zero means no native object exists yet or it has already been destroyed; Dispose relies
        /// on this.
        /// </summary>
        private IntPtr self = IntPtr.Zero;

        private InternalProgressDelegate progressCallback;
        private InternalProgressExtendedDelegate progressExtendedCallback;
        private InternalFinishedDelegate finishedCallback;
        private InternalPingDelegate pingCallback;

        public EnumObserver()
        {
            // создание ссылок для делегатов, так как управление над их удалением берет сборщик мусора.
            // если глобальных ссылок не создать, то при попытке вызова этих методов из нативных функций будет происходить сбой.
            progressCallback = new InternalProgressDelegate(InternalProgressCallback);
            progressExtendedCallback = new InternalProgressExtendedDelegate(InternalProgressExtendedCallback);
            finishedCallback = new InternalFinishedDelegate(InternalFinishedCallback);
            pingCallback = new InternalPingDelegate(InternalPingCallback);

            // The delegates must be assigned before this call because the native object receives
            // them here; the returned value goes to Dispatch, while self is filled through the ref
            // argument.
            BaseNativeException.Dispatch(ctor_CEnumObserver(ref self, progressCallback, progressExtendedCallback, finishedCallback, pingCallback));
        }

        private void InternalProgressCallback(Int64 current, Int64 maximum, ref Int32 continue_)
        {
            try
            {
                if (Progress != null)
                {
                    // Any nonzero flag reads as true, and after the handlers run it is written
                    // back as exactly 1 or 0, so 5 in becomes 1 out if no handler clears it.
                    // Without subscribers the flag is left as native code set it.
                    Boolean cont = (continue_ != 0);
                    Progress(current, maximum, ref cont);
                    continue_ = cont ? 1 : 0;
                }
            }
            catch (Exception e)
            {
                LanneTra.Model.Model.MainModel.OnProcessException(e);
            }
        }

        private void InternalProgressExtendedCallback(IntPtr buffer, Int64 len, ref Int32 continue_)
        {
            try
            {
                if (ProgressExtended != null)
                {
                    Boolean cont = (continue_ != 0);
                    // The handler gets a managed copy of len bytes rather than the pointer; a len
                    // of 0 gives an empty array, and a negative one throws and ends in the catch
                    // below.
                    Byte[] bytes = new Byte[len];

                    Marshal.Copy(buffer, bytes, 0, bytes.Length);

                    ProgressExtended(bytes, ref cont);
                    continue_ = cont ? 1 : 0;
                }
            }
            catch (Exception e)
            {
                LanneTra.Model.Model.MainModel.OnProcessException(e);
            }
        }

        private void InternalFinishedCallback(Int32 status)
        {
            try
            {
                if (Finished != null)
                {
                    // The cast does not check the range, so a status with no NativeStatus member
                    // is passed on as its raw number.
                    Finished((NativeStatus)status);
                }
            }
            catch (Exception e)
            {
                LanneTra.Model.Model.MainModel.OnProcessException(e);
            }
        }

        private void InternalPingCallback()
        {
            try
            {
                if (Ping != null)
                {
                    Ping();
                }
            }
            catch (Exception e)
            {
                LanneTra.Model.Model.MainModel.OnProcessException(e);
            }
        }

        internal IntPtr Self
        {
            get { return self; }
        }


        public void Dispose()
        {
            // The check and the reset happen under one lock, so repeated or overlapping calls
            // destroy the native object at most once.
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(dtor_CEnumObserver(self));
                    self = IntPtr.Zero;
                }
            }

            System.GC.SuppressFinalize(this);
        }

        ~EnumObserver()
        {
            Dispose();
        }
    }
}
