/*
 * Wraps a native user context, created in the constructor with three managed callbacks that native
 * code calls to obtain NEMX, image and registry-skip contexts. Each callback goes through
 * GetContext, which, under a lock, either returns an existing context or creates one. For a new
 * context it raises the matching Hook event and records the context for disposal. Dispose releases
 * all created contexts before destroying the native object, and the finalizer routes through the
 * same path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Model;

namespace LanneTra.PluginContexts
{
    public class UserContext : IDisposable
    {
        public delegate void HookToNEMXContextDelegate(NEMXContext nemxContext);
        public delegate void HookToImageContextDelegate(ImageContext imageContext);
        public delegate void HookToRegistrySkipContextDelegate(RegistrySkipContext registrySkipContext);
        public delegate void UserContextDelegate(UserContext userContext);
        
        public event HookToNEMXContextDelegate HookToNEMXContext;
        public event HookToImageContextDelegate HookToImageContext;
        public event HookToRegistrySkipContextDelegate HookToRegistrySkipContext;

        /// <summary>
        /// When this holds an INode, its URL is used whenever native code asks for a context
        /// without a URL.
        /// </summary>
        public object Tag;

        public UserContext(IConnection connection) : this(connection, false)
        {}

        /// <summary>
        /// Every context created by GetContext, default or keyed. Dispose disposes them all, and
        /// ListToUnhook exposes this live list.
        /// </summary>
        private List<IDisposable> toDispose = new List<IDisposable>();
        /// <summary>
        /// Keyed contexts by mode, type name and URL as received, e.g.
        /// Active:NEMXContext:host/path. Default contexts are kept in their typed fields instead.
        /// </summary>
        private Dictionary<string, IContext> contexts = new Dictionary<string, IContext>();
        [DllImport("P2CNative")]
        private static extern IntPtr ctor_UserContextCaller(InternalGetNEMXContextDelegate getNEMXContextCallback, InternalGetImageContextDelegate getImageContextCallback, InternalGetRegistrySkipContextDelegate getRegistrySkipContextCallback, IntPtr pGuiLog, IntPtr pDevLog, [MarshalAs(UnmanagedType.LPWStr)] string tempFolder, ref IntPtr self);

        [DllImport("P2CNative")]
        private static extern IntPtr dtor_UserContextCaller(IntPtr self);
        /// <summary>
        /// Handle written by the native constructor through its ref argument; zero also marks this
        /// object as disposed.
        /// </summary>
        protected IntPtr self = IntPtr.Zero;

        /// <summary>
        /// The three delegates are stored in fields before being handed to native code, so the
        /// garbage collector keeps them alive for as long as this object lives.
        /// </summary>
        public UserContext(IConnection connection, bool passiveModeOnly)
        {
            this.connection = connection;
            getNEMXContextCallback = new InternalGetNEMXContextDelegate(GetNEMXContext);
            getImageContextCallback = new InternalGetImageContextDelegate(GetImageContext);
            getRegistrySkipContextCallback = new InternalGetRegistrySkipContextDelegate(GetRegistrySkipContext);

            BaseNativeException.Dispatch(ctor_UserContextCaller(getNEMXContextCallback, getImageContextCallback, getRegistrySkipContextCallback, 
                                         Model.Model.MainModel.GuiLog.Self, Model.Model.MainModel.DevLog.Self, Model.Model.MainModel.Config.TempFolder, ref self));

            this.passiveModeOnly = passiveModeOnly;
        }

        internal IntPtr Self
        {
            get { return self; }
        }

        bool passiveModeOnly = false;
        protected IConnection connection;

        public IConnection Connection
        {
            get { return connection; }
        }

        public List<IDisposable> ListToUnhook
        {
            get { return toDispose; }
        }

        /// <summary>
        /// Callback shape used by native code: a wide-string URL pointer or zero, a passive flag,
        /// and a handle written back. The return is 1 on success and 0 on failure.
        /// </summary>
        private delegate int InternalGetNEMXContextDelegate(IntPtr url, int passiveMode, ref IntPtr nemxContext);
        private delegate int InternalGetImageContextDelegate(IntPtr url, int passiveMode, ref IntPtr imageContext);
        private delegate int InternalGetRegistrySkipContextDelegate(IntPtr url, int passiveMode, ref IntPtr registrySkipContext);

        private InternalGetNEMXContextDelegate getNEMXContextCallback;
        private InternalGetImageContextDelegate getImageContextCallback;
        private InternalGetRegistrySkipContextDelegate getRegistrySkipContextCallback;
        private NEMXContext nemxContext;
        private ImageContext imageContext;
        private RegistrySkipContext registrySkipContext;

        private IntPtr GetContext<ContextType>(IntPtr url, int passiveMode, ref ContextType thisContext)
            where ContextType : IContext, IDisposable
        {
            lock (this)
            {
                if (url == IntPtr.Zero && thisContext != null)
                    return thisContext.Self;

                INode node = this.Tag as INode;

                ContextType context;

                if (url == IntPtr.Zero && node == null)
                {
                    thisContext =
                        (ContextType)System.Activator.CreateInstance(typeof(ContextType), new object[] { this });
                    context = thisContext;
                }
                else
                {
                    bool passiveMode2 = this.passiveModeOnly || passiveMode > 0;
                    
                    string urlString;
                    if (url == IntPtr.Zero)
                        urlString = node.URL;
                    else
                        urlString = Marshal.PtrToStringUni(url);
                    string key = String.Format("{0}:{1}:{2}", passiveMode2 ? "Passive" : "Active", typeof(ContextType).Name, urlString);

                    IContext ctx = null;
                    if (contexts.TryGetValue(key, out ctx))
                        return ctx.Self;

                    if (!urlString.StartsWith("emx://"))
                        urlString = "emx://" + urlString;

                    // Each context type needs constructors taking (UserContext) and (UserContext,
                    // string, bool). Otherwise Activator throws, and the calling callback reports
                    // failure.
                    context =
                        (ContextType)System.Activator.CreateInstance(typeof(ContextType),
                                                                      new object[]
                                                                          {this, urlString, passiveMode2});
                    contexts.Add(key, context);
                }
                // Cache hits return earlier, so hooks fire and disposal is recorded only for newly
                // created contexts.
                HookToContext(context);
                toDispose.Add(context);

                return context.Self;
            }
        }

        private void HookToContext(IContext context)
        {
            if (context is NEMXContext)
            {
                if (HookToNEMXContext != null)
                    HookToNEMXContext((NEMXContext)context);
            }
            else if (context is ImageContext)
            {
                if (HookToImageContext != null)
                    HookToImageContext((ImageContext)context);
            }
            else if (context is RegistrySkipContext)
            {
                if (HookToRegistrySkipContext != null)
                    HookToRegistrySkipContext((RegistrySkipContext)context);
            }
        }

        /// <summary>
        /// Exceptions are reported to the model and turned into a 0 result instead of propagating
        /// into the native caller.
        /// </summary>
        private int GetNEMXContext(IntPtr url, int passiveMode, ref IntPtr nemxContext)
        {

            try
            {
                nemxContext = GetContext<NEMXContext>(url, passiveMode, ref this.nemxContext);
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
                return 0;
            }
            return 1;
        }

        private int GetImageContext(IntPtr url, int passiveMode, ref IntPtr imageContext)
        {

            try
            {
                imageContext = GetContext<ImageContext>(url, passiveMode, ref this.imageContext);
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
                return 0;
            }
            return 1;
        }

        private int GetRegistrySkipContext(IntPtr url, int passiveMode, ref IntPtr registrySkipContext)
        {

            try
            {
                registrySkipContext = GetContext<RegistrySkipContext>(url, passiveMode, ref this.registrySkipContext);
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
                return 0;
            }
            return 1;
        }

        #region IDisposable Members

        /// <summary>
        /// The zero check makes repeated calls do nothing. Managed contexts are disposed before the
        /// native destructor runs.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    foreach (IDisposable dp in toDispose)
                        dp.Dispose();
                    toDispose.Clear();
                    contexts.Clear();
                    BaseNativeException.Dispatch(dtor_UserContextCaller(self));
                    self = IntPtr.Zero;
                }
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~UserContext()
        {
            Dispose();
        }
        #endregion
    }
}
