/*
 * Bridges a native session observer object to .NET events. The constructor builds five callback
 * delegates, keeps them in fields and passes them to the native constructor, which writes the
 * native handle into self. When native code calls back, progress and finish payloads are copied
 * from unmanaged memory into managed byte arrays, and each public event's subscribers are invoked.
 * Progress and Started follow the AsyncMod switch, while Paused, Resumed and Finished always start
 * each subscriber through BeginInvoke. Exceptions are sent to the model's exception handler.
 * Dispose releases the native object once, and the finalizer covers the case where Dispose is
 * never called.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using LanneTra.Model;

namespace LanneTra.NativeWrappers
{
    public class SessionObserver : ISessionObserver, IDisposable
    {
        [DllImport("P2CNative")]
        private static extern IntPtr ctor_CSessionObserver(
            ref IntPtr self,
            InternalProgressDelegate progressCallback,
            ActionDelegate startedCallback,
            ActionDelegate pausedCallback,
            ActionDelegate resumedCallback,
            InternalFinishedDelegate finishedCallback);
        [DllImport("P2CNative")]
        private static extern IntPtr dtor_CSessionObserver(IntPtr self);


        public event ProgressDelegate Progress;
        public event ActionDelegate Started;
        public event ActionDelegate Paused;
        public event ActionDelegate Resumed;
        public event FinishedDelegate Finished;

        /// <summary>
        /// Native code reports each payload as a pointer and a byte count; these signatures are
        /// turned into managed byte arrays before any public event fires.
        /// </summary>
        private delegate void InternalProgressDelegate(IntPtr ptrData, int count);
        private delegate void InternalFinishedDelegate(int state, IntPtr ptrData, int count);

        /// <summary>
        /// The delegates live in fields for the whole life of the observer because native code
        /// keeps function pointers made from them; as locals they could be garbage-collected while
        /// native code still calls back.
        /// </summary>
        private InternalProgressDelegate internalProgressCallback;
        private ActionDelegate internalStartedCallback;
        private ActionDelegate internalPausedCallback;
        private ActionDelegate internalResumedCallback;
        private InternalFinishedDelegate internalFinishedCallback;

        private IntPtr self = IntPtr.Zero;

        /// <summary>
        /// When true, Progress and Started handlers run on thread-pool threads through BeginInvoke;
        /// when false they run one after another on the native callback thread. Paused, Resumed and
        /// Finished ignore this flag.
        /// </summary>
        private Boolean async = true;


        public SessionObserver()
        {
            internalProgressCallback = new InternalProgressDelegate(this.InternalProgress);
            internalStartedCallback = new ActionDelegate(this.InternalStarted);
            internalPausedCallback = new ActionDelegate(this.InternalPaused);
            internalResumedCallback = new ActionDelegate(this.InternalResumed);
            internalFinishedCallback = new InternalFinishedDelegate(this.InternalFinished);
            ctor_CSessionObserver(ref self, internalProgressCallback, internalStartedCallback, internalPausedCallback, internalResumedCallback, internalFinishedCallback);
        }

        private void InternalProgress(IntPtr ptrData, int count)
        {
            try
            {
                if (this.Progress != null && count > 0)
                {
                    // The unmanaged buffer is copied first because it is only known to be valid
                    // during the callback, and async handlers may run later on other threads. A
                    // count of 0 raises no Progress event at all.
                    byte[] data = new byte[count];
                    Marshal.Copy(ptrData, data, 0, count);
                    if (this.async)
                    {
                        // Each subscriber gets its own BeginInvoke because a delegate can only be
                        // invoked asynchronously when it has a single target; all subscribers
                        // share the same byte array.
                        foreach (ProgressDelegate progressCallback in Progress.GetInvocationList())
                            progressCallback.BeginInvoke(data, null, null);
                    }
                    else
                    {
                        Progress(data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from copying or from synchronous handlers are passed to the model's
                // handler instead of unwinding into native code; an exception in an asynchronously
                // started handler is raised on its pool thread, not here.
                Model.Model.MainModel.OnProcessException(ex);
            }

        }

        private void InternalStarted()
        {
            try
            {
                if (this.Started != null)
                {
                    if (this.async)
                    {
                        foreach (ActionDelegate startedCallback in Started.GetInvocationList())
                            startedCallback.BeginInvoke(null, null);
                    }
                    else
                    {
                        Started();
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        private void InternalPaused()
        {
            try
            {
                if (this.Paused != null)
                {
                    // Paused subscribers are always started asynchronously, whatever AsyncMod
                    // says.
                    foreach (ActionDelegate pausedCallback in Paused.GetInvocationList())
                        pausedCallback.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        private void InternalResumed()
        {
            try
            {
                if (this.Resumed != null)
                {
                    foreach (ActionDelegate resumedCallback in Resumed.GetInvocationList())
                        resumedCallback.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        private void InternalFinished(int state, IntPtr ptrData, int count)
        {

            try
            {
                if (this.Finished != null)
                {
                    // With a count of 0, handlers get null rather than an empty array. The int
                    // state is cast to SessionFinishState without a range check, so any value that
                    // native code sends is passed on.
                    byte[] data = null;
                    if (count > 0)
                    {
                        data = new byte[count];
                        Marshal.Copy(ptrData, data, 0, count);
                    }

                    foreach (FinishedDelegate finishedCallback in Finished.GetInvocationList())
                        finishedCallback.BeginInvoke((SessionFinishState)state, data, null, null);

                }
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Native handle for use in native calls; it is IntPtr.Zero after Dispose.
        /// </summary>
        public IntPtr Self
        {
            get
            {
                return this.self;
            }
        }

        public Boolean AsyncMod
        {
            get
            {
                return this.async;
            }
            set
            {
                this.async = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The lock on this and the zero check on self make a second Dispose call a no-op for the
        /// native object. The pointer the destructor returns is handed to
        /// BaseNativeException.Dispatch, and finalization is suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (this.self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(dtor_CSessionObserver(this.self));
                    this.self = IntPtr.Zero;
                }

            }
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// releases the native object the same way.
        /// </summary>
        ~SessionObserver()
        {
            this.Dispose();
        }
    }
}
