/*
 * Bridges a native context object to managed event handlers: the constructor hands six callback
 * delegates to the native library and stores the returned handle in self. When the native side
 * asks for EDB, NSF, new NSF, GroupWise or PST settings, the matching callback raises the managed
 * event. It then copies the handler's parameter object into the ref arguments as 0/1 flags, sizes
 * and COM task memory strings, and returns a status code. A native report of a corrupted base
 * arrives as a wide string and is forwarded to BaseCorrupted. Handlers must be subscribed before
 * the native side calls back, and Dispose or the finalizer releases the native object once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Security;

namespace LanneTra.PluginContexts
{
    /// <summary>
    /// Представляет контекст для анализаторов EmxModel
    /// </summary>
    public partial class NEMXContext : IDisposable, IContext
    {
        #region Events
        /// <summary>
        /// Handlers fill param; the EDB callback always passes null for dbpath and forwards the
        /// native version number.
        /// </summary>
        public delegate void GetEDBParamsDelegate(NEMXContext nemxContext, string dbpath, int version, out EDBParams param);

        /// <summary>
        /// Backing delegate for the event; the callback reads it directly, and null means no
        /// subscriber.
        /// </summary>
        private GetEDBParamsDelegate getEDBParams;

        /// <summary>
        /// Accessors marked Synchronized lock on this instance, the same monitor Dispose takes, so
        /// adding and removing handlers are serialized with each other and with disposal.
        /// </summary>
        public event GetEDBParamsDelegate GetEDBParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getEDBParams = (GetEDBParamsDelegate)Delegate.Combine(getEDBParams, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getEDBParams = (GetEDBParamsDelegate)Delegate.Remove(getEDBParams, value); }
        }

        /// <summary>
        /// isNewNSF is false when raised by the old NSF callback and true from the new NSF
        /// callback, which also passes the encryption flag it received.
        /// </summary>
        public delegate void GetNSFParamsDelegate(NEMXContext nemxContext, bool isNewNSF, bool encrypted, out NSFParams param);
        private GetNSFParamsDelegate getNSFParams;   // underlying event

        public event GetNSFParamsDelegate GetNSFParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getNSFParams = (GetNSFParamsDelegate)Delegate.Combine(getNSFParams, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getNSFParams = (GetNSFParamsDelegate)Delegate.Remove(getNSFParams, value); }
        }

        public delegate void GetGroupWiseParamsDelegate(NEMXContext nemxContext, out GroupWiseParams param);
        private GetGroupWiseParamsDelegate getGroupWiseParams;

        public event GetGroupWiseParamsDelegate GetGroupWiseParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getGroupWiseParams = (GetGroupWiseParamsDelegate)Delegate.Combine(getGroupWiseParams, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getGroupWiseParams = (GetGroupWiseParamsDelegate)Delegate.Remove(getGroupWiseParams, value); }
        }

        public delegate void GetPSTParamsDelegate(NEMXContext nemxContext, out PSTParams param);
        private GetPSTParamsDelegate getPSTParams;

        public event GetPSTParamsDelegate GetPSTParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { getPSTParams = (GetPSTParamsDelegate)Delegate.Combine(getPSTParams, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { getPSTParams = (GetPSTParamsDelegate)Delegate.Remove(getPSTParams, value); }
        }

        public delegate void ShowCorruptedWarningDelegate(out bool showCorruptedWarning);
        private ShowCorruptedWarningDelegate showCorruptedWarning;

        public event ShowCorruptedWarningDelegate ShowCorruptedWarning
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { showCorruptedWarning = (ShowCorruptedWarningDelegate)Delegate.Combine(showCorruptedWarning, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { showCorruptedWarning = (ShowCorruptedWarningDelegate)Delegate.Remove(showCorruptedWarning, value); }
        }

        /// <summary>
        /// Raised with the name the native side reports through InternalOnBaseCorrupted.
        /// </summary>
        public delegate void BaseCorruptedDelegate(NEMXContext nemxContext, string name);
        private BaseCorruptedDelegate baseCorrupted;   // underlying event
        public event BaseCorruptedDelegate BaseCorrupted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { baseCorrupted = (BaseCorruptedDelegate)Delegate.Combine(baseCorrupted, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { baseCorrupted = (BaseCorruptedDelegate)Delegate.Remove(baseCorrupted, value); }
        }
        #endregion

        /// <summary>
        /// Native-facing callback signatures: flags travel as ints and strings as pointers with a
        /// separate size, and the ref arguments carry results back; the int return carries the
        /// status code.
        /// </summary>
        protected delegate int InternalGetEDBParamsDelegate(int isOld, ref int rawMode, ref int skipPagesWithWrongCheckSup, ref int checkLogicalStructure, ref int ignoreDatabaseSignature, ref int messageRetrivingLimit, ref long messageRetrivingLimitValue, ref IntPtr stmFile, ref IntPtr storageName, ref int storageNameBufSize);
        protected delegate int InternalGetNSFParamsDelegate(ref int rawMode, ref IntPtr userId, ref IntPtr password, ref IntPtr userNameForUnreadNotes, ref int userIdBufSize, ref int passwordBufSize, ref int userNameForUnreadNotesBufSize, ref int removeDatabaseQouteLimitation, ref int createMissingView, ref int useLNSDates);
        protected delegate int InternalGetNewNSFParamsDelegate(ref int rawMode, ref int encrypted, ref IntPtr userId, ref IntPtr password, ref IntPtr userNameForUnreadNotes, ref int userIdBufSize, ref int passwordBufSize, ref int userNameForUnreadNotesBufSize);
        protected delegate int InternalGetGroupWiseParamsDelegate(ref int rawMode, ref int mapGroupwiseMessageId, ref int populateBothSendAndRecieved, ref int createHtmlBody);
        protected delegate int InternalGetPSTParamsDelegate(ref int rawMode, ref int scanDeletedMessages);
        /// <summary>
        /// LPWStr marshals the native UTF-16 string into a managed string for the callback.
        /// </summary>
        protected delegate void InternalBaseCorruptedDelegate([MarshalAs(UnmanagedType.LPWStr)] string name);

        /// <summary>
        /// These fields keep the delegates reachable for the life of the object; a function pointer
        /// handed to native code stays valid only while its delegate is not collected.
        /// </summary>
        protected InternalGetEDBParamsDelegate getEDBParamsCallback;
        protected InternalGetNSFParamsDelegate getNSFParamsCallback;
        protected InternalGetNewNSFParamsDelegate getNewNSFParamsCallback;
        protected InternalGetGroupWiseParamsDelegate getGroupWiseCallback;
        protected InternalGetPSTParamsDelegate getPSTParamsCallback;
        protected InternalBaseCorruptedDelegate baseCorruptedCallback;

        /// <summary>
        /// Receives the six callbacks as function pointers and writes the native handle into self;
        /// its return value goes to BaseNativeException.Dispatch.
        /// </summary>
        [DllImport("P2CNative", EntryPoint = "ctor_NemxContextCaller")]
        static extern IntPtr ctor_NemxContextCaller(
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalGetEDBParamsDelegate GetEDBParamsCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalGetNSFParamsDelegate GetNSFParamsCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalGetNewNSFParamsDelegate GetNewNSFParamsCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalGetGroupWiseParamsDelegate GetGroupWiseParamsCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalGetPSTParamsDelegate GetPSTParamsCallback,
            [MarshalAs(UnmanagedType.FunctionPtr)]
            InternalBaseCorruptedDelegate OnBaseCorruptedCallback,
            ref IntPtr self);

        [DllImport("P2CNative", EntryPoint = "dtor_NemxContextCaller")]
        static extern IntPtr dtor_NemxContextCaller(IntPtr self);

        /// <summary>
        /// Chains with a null URL and passive mode off.
        /// </summary>
        public NEMXContext(UserContext userContext) : this( userContext, null, false) { }
        public NEMXContext(UserContext userContext, string url, bool passiveMode)
        {
            this.userContext = userContext;
            this.url = url;
            this.passiveMode = passiveMode;
            // The delegates are stored in fields before the native constructor runs, so they stay
            // alive as long as the native object may call them.
            getEDBParamsCallback = InternalGetEDBParams;
            getNSFParamsCallback = InternalGetNSFParams;
            getNewNSFParamsCallback = InternalGetNewNSFParams;
            getGroupWiseCallback = InternalGetGroupWiseParams;
            getPSTParamsCallback = InternalGetPSTParams;
            baseCorruptedCallback = InternalOnBaseCorrupted;
            // self is already IntPtr.Zero from its initializer when passed by ref, since field
            // initializers run before the constructor body.
            NativeWrappers.BaseNativeException.Dispatch(ctor_NemxContextCaller(getEDBParamsCallback, getNSFParamsCallback, getNewNSFParamsCallback, getGroupWiseCallback, getPSTParamsCallback, baseCorruptedCallback, ref self));
        }

        /// <summary>
        /// Zero means no native object, either before construction completes or after Dispose.
        /// </summary>
        protected IntPtr self = IntPtr.Zero;

        public bool PassiveMode { get { return passiveMode; } }
        private bool passiveMode;
        public string URL { get { return url; } }
        private string url;
        public UserContext UserContext { get { return userContext; } }
        protected UserContext userContext;
        public IntPtr Self { get { return self; } }

        /// <summary>
        /// Serializable settings; stmStream and version carry XmlIgnore, so an XML round trip drops
        /// the native pointer and the version while the flags and path strings survive.
        /// </summary>
        [Serializable()]
        public class EDBParams : INEMXParams
        {
            public bool rawMode;
            public bool skipPagesWithWrongCheckSup;
            public bool checkLogicalStructure;
            public bool ignoreDatabaseSignature;
            public bool messageRetrivingLimit;
            public long messageRetrivingLimitValue;
            public string edbFilePath;
            [XmlIgnore]
            public IntPtr stmStream;
            [XmlIgnore]
            public Int32 version;
            public string stmFilePath;

            /// <summary>
            /// Formats the five flags through the "NEMX.EDB.Context" resource message; the paths,
            /// stream and version are not included.
            /// </summary>
            public override string ToString()
            {
                StringBuilder logM = new StringBuilder();
                logM.Append(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("NEMX.EDB.Context"),
                    rawMode,
                    skipPagesWithWrongCheckSup,
                    checkLogicalStructure,
                    ignoreDatabaseSignature,
                    messageRetrivingLimit));
                // The limit value is added only when the limit is on, e.g. true with 500 gives the
                // formatted flags followed by " - 500".
                if (messageRetrivingLimit)
                {
                    logM.Append(" - ");
                    logM.Append(messageRetrivingLimitValue);
                }
                return logM.ToString();
            }
        }

        /// <summary>
        /// Status: -1 when no handler is subscribed or a handler throws, 0 when the handler leaves
        /// param null, 1 when the values were copied.
        /// </summary>
        protected int InternalGetEDBParams(Int32 version, ref int rawMode, ref int skipPagesWithWrongCheckSup, ref int checkLogicalStructure, ref int ignoreDatabaseSignature, ref int messageRetrivingLimit, ref long messageRetrivingLimitValue, ref IntPtr stmStream, ref IntPtr edbFilePath, ref int edbFilePathSize)
        {
            int result = -1;
            try
            {
                if (getEDBParams != null)
                {
                    EDBParams val = null;
                    // The native first argument arrives as version; the managed dbpath is always
                    // null here.
                    getEDBParams(this, null, version, out val);
                    if (val != null)
                    {
                        rawMode = val.rawMode ? 1 : 0;
                        skipPagesWithWrongCheckSup = val.skipPagesWithWrongCheckSup ? 1 : 0;
                        checkLogicalStructure = val.checkLogicalStructure ? 1 : 0;
                        ignoreDatabaseSignature = val.ignoreDatabaseSignature ? 1 : 0;
                        messageRetrivingLimit = val.messageRetrivingLimit ? 1 : 0;
                        messageRetrivingLimitValue = val.messageRetrivingLimitValue;
                        // The stream pointer is copied back only when version is 1; for any other
                        // value the caller's stmStream stays as it came in.
                        if (version == 1) stmStream = val.stmStream;
                        // The path is copied into COM task memory as UTF-16 with a terminator and
                        // is not freed in this method. The size is in bytes without the
                        // terminator, so an 8-character path gives 16.
                        edbFilePath = Marshal.StringToCoTaskMemUni(val.edbFilePath);
                        // If edbFilePath is null, reading Length throws, the catch logs it and -1
                        // is returned, though the flags above have already been written to the ref
                        // arguments.
                        edbFilePathSize = val.edbFilePath.Length * 2;
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }


                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the main model and do not propagate back into the
                // native caller.
                Model.Model.MainModel.OnProcessException(ex);
            }
            return result;
        }


        [Serializable()]
        public class NSFParams : INEMXParams
        {
            public bool rawMode;
            public string userId;
            public string password;
            public string userNameForUnreadNotes;
            public bool removeDatabaseQouteLimitation;
            public bool createMissingView;
            public bool useLNSDates;

            public bool encrypted;
            public bool isNewNsf;

            /// <summary>
            /// Only rawMode, userNameForUnreadNotes and three flags go into the "NEMX.NSF.Context"
            /// message; userId and password are not passed to the format.
            /// </summary>
            public override string ToString()
            {
                StringBuilder logM = new StringBuilder();
                logM.Append(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("NEMX.NSF.Context"),
                    rawMode, userNameForUnreadNotes, removeDatabaseQouteLimitation,
                    createMissingView, useLNSDates));
                
                return logM.ToString();
            }
        }

        /// <summary>
        /// Unlike the EDB and PST callbacks, this returns 0 whenever nothing was copied: with no
        /// handler, with a null param, or after an exception.
        /// </summary>
        protected int InternalGetNSFParams(ref int rawMode, ref IntPtr userId, ref IntPtr password, ref IntPtr userNameForUnreadNotes, ref int userIdBufSize, ref int passwordBufSize, ref int userNameForUnreadNotesBufSize, ref int removeDatabaseQouteLimitation, ref int createMissingView, ref int useLNSDates)
        {
            int result = 0;
            try
            {
                if (getNSFParams != null)
                {
                    NSFParams val = null;
                    // Raised as the old NSF case, so isNewNSF and encrypted are both false.
                    getNSFParams(this, false, false, out val);
                    if (val != null)
                    {
                        rawMode = val.rawMode ? 1 : 0;
                        // userId and userNameForUnreadNotes go to COM task memory as UTF-16 with
                        // sizes of two bytes per character, while the password goes as ANSI with
                        // its character count as size. A null string makes its Length call throw,
                        // which is caught below with result left at 0.
                        userId = Marshal.StringToCoTaskMemUni(val.userId);
                        userIdBufSize = 2 * val.userId.Length;
                        password = Marshal.StringToCoTaskMemAnsi(val.password);
                        passwordBufSize = val.password.Length;
                        userNameForUnreadNotes = Marshal.StringToCoTaskMemUni(val.userNameForUnreadNotes);
                        userNameForUnreadNotesBufSize = 2 * val.userNameForUnreadNotes.Length;
                        removeDatabaseQouteLimitation = val.removeDatabaseQouteLimitation ? 1 : 0;
                        createMissingView = val.createMissingView ? 1 : 0;
                        useLNSDates = val.useLNSDates ? 1 : 0;
                        result = 1;
                    }
                }
            }
            catch (Exception ex) { Model.Model.MainModel.OnProcessException(ex); }
            return result;
        }

        [Serializable()]
        public class NewNSFParams : INEMXParams
        {
            public bool rawMode;
            public string userId;
            public string password;
            public string userNameForUnreadNotes;

            public bool encrypted;

            /// <summary>
            /// Formats rawMode, userNameForUnreadNotes and encrypted through the
            /// "NEMX.NewNSF.Context" message.
            /// </summary>
            public override string ToString()
            {
                StringBuilder logM = new StringBuilder();
                logM.Append(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("NEMX.NewNSF.Context"),
                    rawMode, userNameForUnreadNotes, encrypted));
                return logM.ToString();
            }
        }

        /// <summary>
        /// Raises the same GetNSFParams event with isNewNSF true and copies back only the raw mode,
        /// the three strings and their sizes; the native encrypted value is read as input and is
        /// not written back.
        /// </summary>
        protected int InternalGetNewNSFParams(ref int rawMode, ref int encrypted, ref IntPtr userId, ref IntPtr password, ref IntPtr userNameForUnreadNotes, ref int userIdBufSize, ref int passwordBufSize, ref int userNameForUnreadNotesBufSize)
        {
            int result = 0;
            try
            {
                if (getNSFParams != null)
                {
                    NSFParams val = null;
                    // Only exactly 1 counts as encrypted; 0, 2 or any other value is passed as
                    // false.
                    bool encr = encrypted == 1;
                    getNSFParams(this, true, encr, out val);
                    if (val != null)
                    {
                        rawMode = val.rawMode ? 1 : 0;
                        userId = Marshal.StringToCoTaskMemUni(val.userId);
                        userIdBufSize = 2 * val.userId.Length;
                        password = Marshal.StringToCoTaskMemAnsi(val.password);
                        passwordBufSize = val.password.Length;
                        userNameForUnreadNotes = Marshal.StringToCoTaskMemUni(val.userNameForUnreadNotes);
                        userNameForUnreadNotesBufSize = 2 * val.userNameForUnreadNotes.Length;
                        result = 1;
                    }
                }
            }
            catch (Exception ex) { Model.Model.MainModel.OnProcessException(ex); }
            return result;
        }

        [Serializable()]
        public class GroupWiseParams : INEMXParams
        {
            public bool rawMode;
            public bool mapGroupwiseMessageId;
            public bool populateBothSendAndRecieved;
            public bool createHtmlBody;
            /// <summary>
            /// Builds fixed English labels instead of a resource message, one tab-indented line per
            /// flag.
            /// </summary>
            public override string ToString()
            {
                StringBuilder logM = new StringBuilder();
                logM.Append("GroupWise parameters");
                logM.Append("\r\n\tRaw mode: ");
                logM.Append(rawMode);
                logM.Append("\r\n\tMap GroupWise Message ID to Internet Message ID: ");
                logM.Append(mapGroupwiseMessageId);
                logM.Append("\r\n\tPopulate both send and recieved field: ");
                logM.Append(populateBothSendAndRecieved);
                logM.Append("\r\n\tUse TEXT.htm attachment for HTML body: ");
                logM.Append(createHtmlBody);
                return logM.ToString();
            }
        }
        /// <summary>
        /// Same status scheme as the EDB callback: -1 with no handler or on an exception, 0 for a
        /// null param, 1 once all four flags are copied.
        /// </summary>
        protected int InternalGetGroupWiseParams(ref int rawMode, ref int mapGroupwiseMessageId, ref int populateBothSendAndRecieved, ref int createHtmlBody)
        {
            int result = -1;
            try
            {
                if (getGroupWiseParams != null)
                {
                    GroupWiseParams val = null;
                    getGroupWiseParams(this, out val);
                    if (val != null)
                    {
                        rawMode = val.rawMode ? 1 : 0;
                        mapGroupwiseMessageId = val.mapGroupwiseMessageId ? 1 : 0;
                        populateBothSendAndRecieved = val.populateBothSendAndRecieved ? 1 : 0;
                        createHtmlBody = val.createHtmlBody ? 1 : 0;
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex) { Model.Model.MainModel.OnProcessException(ex); }
            return result;
        }


        [Serializable()]
        public class PSTParams : INEMXParams
        {
            public bool rawMode;
            public bool scanDeletedMessages;
            /// <summary>
            /// Formats both flags through the "NEMX.PST.Context" resource message.
            /// </summary>
            public override string ToString()
            {
                StringBuilder logM = new StringBuilder();
                logM.Append(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("NEMX.PST.Context"),
                    rawMode, scanDeletedMessages));
                return logM.ToString();
            }
        }
        /// <summary>
        /// Returns -1 with no handler or on an exception, 0 when the handler gives null, and 1
        /// after both flags are written as 1 or 0.
        /// </summary>
        protected int InternalGetPSTParams(ref int rawMode, ref int scanDeletedMessages)
        {
            int result = -1;
            try
            {
                if (getPSTParams != null)
                {
                    PSTParams val = null;
                    getPSTParams(this, out val);
                    if (val != null)
                    {
                        rawMode = val.rawMode ? 1 : 0;
                        scanDeletedMessages = val.scanDeletedMessages ? 1 : 0;
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex) { Model.Model.MainModel.OnProcessException(ex); }
            return result;
        }

        /// <summary>
        /// Called from native code with the reported name; with no subscriber the call does
        /// nothing.
        /// </summary>
        protected void InternalOnBaseCorrupted([MarshalAs(UnmanagedType.LPWStr)]string name)
        {
            try
            {
                // A throwing handler is logged through the main model instead of unwinding into
                // native code, and any later handlers in the invocation list are then skipped.
                if (baseCorrupted != null)
                {
                    baseCorrupted(this, name);
                }
            }
            catch (Exception ex) { Model.Model.MainModel.OnProcessException(ex); }
        }

        /// <summary>
        /// The handle is zeroed inside the lock right after the native destructor, so a second call
        /// finds Zero and does not release the native object again.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    NativeWrappers.BaseNativeException.Dispatch(dtor_NemxContextCaller(self));
                    self = IntPtr.Zero;
                }
            }
            // After an explicit Dispose the finalizer has nothing left to release.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was never called, and releases the native object through the same
        /// path on the finalizer thread.
        /// </summary>
        ~NEMXContext()
        {
            Dispose();
        }
    }
}
