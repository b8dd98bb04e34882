/*
 * Wraps a native detect-processor object and starts detection sessions through the P2CNative
 * library. Each start method turns the given storages into VariantDescriptorInfo objects and keeps
 * them behind GC handle guards while the native call runs. It passes the guard pointers along with
 * the session observer's native handle, the session id and a description. In both methods the
 * pointer returned by the native call goes to BaseNativeException.Dispatch. The two methods differ
 * only in taking one owner storage or a list of storages.
 */
namespace LanneTra.NativeWrappers
{
    using System;
    using System.Collections.Generic;
    
    using UtilsLib.Native;

    using LanneTra;
    using dorlafen.Interfaces.CaseDB;
    using LanneTra.Sessions;
    using LanneTra.Nodes.Storage.NTFS;

    public class DetectProcessor
    {
        /// <summary>
        /// Native object handle given to the internal constructor; each native call receives it as
        /// its first argument.
        /// </summary>
        private IntPtr self;

        /// <summary>
        /// Native entry point for a single owner storage, passed as one pointer taken from a GC
        /// handle guard.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("P2CNative", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        protected static extern IntPtr StartDetectSession_DetectProcessor(IntPtr self,
            IntPtr sessionObserver, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string sessionId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string description, IntPtr ownerStorage);

        /// <summary>
        /// Native entry point for several storages, passed as an array of descriptor pointers plus
        /// its length.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("P2CNative", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        protected static extern IntPtr StartDetectSession_DetectProcessor2(IntPtr self, 
            IntPtr sessionObserver, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string sessionId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string description, IntPtr[] storages, int storagesCount);
            
        /// <summary>
        /// Forcible disallowed to instantiate this class
        /// </summary>
        internal DetectProcessor(IntPtr self)
        {
            this.self = self;
        }
        
        public void StartDetectSession(DetectSession session, string description, StorageWrapper ownerStorage)
		{
			// The guard is disposed at the end of the using block, so the descriptor's handle
			// exists only while the native call below runs.
			using (GCHandleGuard vdGuard = new GCHandleGuard(VariantDescriptorInfo.Create(ownerStorage)))
			{
                BaseNativeException.Dispatch(StartDetectSession_DetectProcessor(this.self, session.SessionObserver.Self, session.SessionId, description, vdGuard.Ptr));
			}
		}
        
        public void StartDetectSession2(DetectSession session, string description, List<StorageWrapper> storages)
		{
			// One descriptor per storage, in list order, so the native array follows the order of
			// the storages list; an empty list yields a count of 0.
			List<VariantDescriptorInfo> vdis = new List<VariantDescriptorInfo>();
			foreach(StorageWrapper storage in storages)
			{
				vdis.Add(VariantDescriptorInfo.Create(storage));
			}
			using (GCHandleArrayGuard storagesGuard = new GCHandleArrayGuard(vdis))
			{
				// vdis.Count is the length of the pointer array that the guard built from the same
				// list.
				BaseNativeException.Dispatch(StartDetectSession_DetectProcessor2(this.self, session.SessionObserver.Self, session.SessionId, description, storagesGuard.PtrArray, vdis.Count));
			}
		}
    }
}
