/*
 * Owns a native registry skip context and bridges its callback to a managed event. The constructor
 * stores a callback delegate in a field and passes it, with the URL, to the native constructor.
 * The native side calls InternalApproveFailedItems with an array of failed item pointers;
 * subscribers fill an approved list, which is serialized into CoTaskMem memory handed back through
 * the out parameters. Dispose and the finalizer destroy the native object at most once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.IO;
using LanneTra.NativeWrappers;
using UtilsLib.Utills;
using UtilsLib.Native;
using LanneTra.Model;

namespace LanneTra.PluginContexts
{
    public class RegistrySkipContext : IContext, IDisposable
    {
        public delegate void ApproveFailedItemsDelegate(RegistrySkipContext registrySkipContext, List<SkipItemInfo> failedItems, List<SkipItemInfo> approvedFailedItems);
        [DllImport(Imports.P2CNative, EntryPoint = "ctor_RegistrySkipContextCaller")]
        private static extern IntPtr ctor_RegistrySkipContextCaller(InternalApproveFailedItemsDelegate ApproveFailedCallback, [MarshalAs(UnmanagedType.LPWStr)]String url, ref IntPtr self);

        [DllImport(Imports.P2CNative, EntryPoint = "dtor_RegistrySkipContextCaller")]
        private static extern IntPtr dtor_RegistrySkipContextCaller(IntPtr self);


        private ApproveFailedItemsDelegate approveFailedItems;
        public event ApproveFailedItemsDelegate ApproveFailedItems {
            // With Synchronized, add and remove lock the instance, so concurrent subscriptions do
            // not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                approveFailedItems += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                approveFailedItems -= value;
            }
        }

        protected delegate int InternalApproveFailedItemsDelegate(IntPtr failed, int failedLength, ref IntPtr toSkip, ref int toSkipLength);
        /// <summary>
        /// Keeping the delegate in a field stops the garbage collector from collecting it while
        /// native code still holds the function pointer.
        /// </summary>
        protected InternalApproveFailedItemsDelegate approveFailedItemsCallback;

        protected UserContext userContext;
        private String url;
        private bool passiveMode;

        protected IntPtr self = IntPtr.Zero;

        public RegistrySkipContext(UserContext userContext)
            : this(userContext, null, false)
        {
        }

        public RegistrySkipContext(UserContext userContext, String url, bool passiveMode)
        {
            this.userContext = userContext;
            this.url = url;
            this.passiveMode = passiveMode;

            // The callback must exist before the native constructor receives it.
            approveFailedItemsCallback = InternalApproveFailedItems;

            BaseNativeException.Dispatch(ctor_RegistrySkipContextCaller(approveFailedItemsCallback, url, ref self));
        }

        public bool PassiveMode
        {
            get{return passiveMode;}
        }

        public String URL
        {
            get{return url;}
        }

        public UserContext UserContext
        {
            get{return userContext;}
        }

        public IntPtr Self
        {
            get {return self;}
        }

        protected int InternalApproveFailedItems(IntPtr failed, int failedLength, ref IntPtr toSkip, ref int toSkipLength)
        {
            int retVal = 0;
            try 
            {
                List<SkipItemInfo> approved = new List<SkipItemInfo>();
           
                // Copies failedLength pointers from native memory, and SkipItemInfo decodes the
                // items from them.
                IntPtr[] fa = new IntPtr[failedLength];
                Marshal.Copy(failed, fa, 0, failedLength);
                List<SkipItemInfo> list = SkipItemInfo.ReadFromArray(fa, failedLength);
        
                // With no subscribers the approved list stays empty, and the buffer then holds
                // only a zero count.
                if (approveFailedItems != null)
                {
                    approveFailedItems(this, list, approved);
                }

                // fill output buffer
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (BinaryWriter br = new BinaryWriter(memStream))
                    {
                        // Buffer layout: an Int32 item count followed by each item's own
                        // serialization; an empty list gives 4 bytes.
                        br.Write(approved.Count);
                        foreach (SkipItemInfo item in approved)
                        {
                            item.WriteToWriter(br);
                        }
                    
                        // Position gives the number of bytes written; GetBuffer can be longer than
                        // that, so only Position bytes are copied into the newly allocated
                        // CoTaskMem block.
                        IntPtr ptr = Marshal.AllocCoTaskMem((int)memStream.Position);
                        Marshal.Copy(memStream.GetBuffer(), 0, ptr, (int)memStream.Position);
                        toSkipLength = (int)memStream.Position;
                        toSkip = ptr;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = 0;
                // Exceptions are reported to the model rather than thrown back across the native
                // callback.
                Model.Model.MainModel.OnProcessException(ex); 
            }

            return retVal;
        }

        public void Dispose()
        {
            // The lock and the zero check make the native destructor run at most once and clear
            // self afterwards.
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(dtor_RegistrySkipContextCaller(self));
                    self = IntPtr.Zero;
                }
            }
            // Once disposed, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }

        ~RegistrySkipContext()
        {
            Dispose();
        }
    }
}
