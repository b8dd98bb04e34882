/*
 * Wraps a native find processor held as a raw handle and exposes two calls on it. StartFindSession
 * turns the storages into descriptors and the user contexts into their native handles, then passes
 * both arrays with the session data to find_processor_start. GetConvertedTextStorage passes one
 * node's storage descriptor and URL to the native side and wraps the storage pointer it hands
 * back. Each native result is passed to BaseNativeException.Dispatch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UtilsLib.Native;
using LanneTra.Sessions;
using LanneTra.PluginContexts;
using LanneTra.NodesLogic;

namespace LanneTra.NativeWrappers
{
    public class FindProcessor
    {
        private IntPtr self;

        [DllImport("P2CNative")]
        protected static extern IntPtr
            find_processor_start(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)]string sessionId, [MarshalAs(UnmanagedType.LPWStr)] string description, byte[] paramsPtr, int paramsSize, IntPtr[] itemsToFindIn, IntPtr[] ctxs, int count, IntPtr sessionObserver);
        [DllImport("P2CNative")]
        protected static extern IntPtr
            find_processor_GetConvertedText(IntPtr self, IntPtr storageToConvert, [MarshalAs(UnmanagedType.LPWStr)] string url, ref IntPtr resultStorage);

        internal FindProcessor(IntPtr self)
        {
            this.self = self;
        }

        public void StartFindSession(FindSession session, string description, byte[] parameters, List<StorageWrapper> storages, List<UserContext> ctxs)
        {
            List<VariantDescriptorInfo> descriptors = new List<VariantDescriptorInfo>();
            foreach (StorageWrapper storage in storages)
            {
                descriptors.Add(VariantDescriptorInfo.Create(storage));
            }
            // Entry i of this array is the Self handle of the i-th context in list order, so its
            // length equals the count passed to the native call.
            IntPtr[] ctxArray = new IntPtr[ctxs.Count];
            {
                int i = 0;
                foreach (UserContext ctx in ctxs)
                {
                    ctxArray[i] = ctx.Self;
                    i++;
                }
            }
            // The guard is disposed only after find_processor_start returns, so its PtrArray of
            // descriptors exists for the whole native call.
            using (GCHandleArrayGuard guard = new GCHandleArrayGuard(descriptors))
            {
                // A null parameters array is sent with a size of 0 rather than read for its
                // length.
                LanneTra.NativeWrappers.BaseNativeException.Dispatch(find_processor_start(self, session.SessionId, description, parameters, parameters != null ? parameters.Length : 0, guard.PtrArray, ctxArray, ctxs.Count, session.SessionObserver.Self));
            }
        }

        public StorageWrapper GetConvertedTextStorage(StorageNode toConvert)
        {
            // Filled by the native call through the ref argument.
            IntPtr result = IntPtr.Zero;
            using (GCHandleGuard variantGuard = new GCHandleGuard(VariantDescriptorInfo.Create(toConvert.Storage)))
            {
                BaseNativeException.Dispatch(find_processor_GetConvertedText(self, variantGuard.Ptr, toConvert.URL, ref result));
                // The wrapper is built before the guard is disposed, pairing the returned pointer
                // with the original node's storage.
                return new StorageWrapper(result, toConvert.Storage, VariantType.vtStorage);
            }
        }
    }
}
