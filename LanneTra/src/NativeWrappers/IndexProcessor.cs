/*
 * Wraps a native index processor handle and passes two indexing calls to the P2CNative library.
 * For each call the managed arguments are converted to native form. Storages become
 * VariantDescriptorInfo records held by a guard for the length of the native call. User contexts
 * and the session observer are passed as their raw handles, and the options bytes go together with
 * their length. The pointer that each native call returns is passed to
 * BaseNativeException.Dispatch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LanneTra.Model;
using UtilsLib.Native;
using LanneTra.PluginContexts;
using LanneTra.Nodes;
using LanneTra.Sessions;
using LanneTra.NodesLogic;

namespace LanneTra.NativeWrappers
{
    public class IndexProcessor
    {
        /// <summary>
        /// Native object handle passed as the first argument of every call; it is stored as given
        /// and is not released in this class.
        /// </summary>
        private IntPtr self;
        protected Connection connection;

        /// <summary>
        /// ctxArray and varStorageArray are parallel arrays: entry n of each belongs to the same
        /// root node, and varStorageArrayCount is the length of both.
        /// </summary>
        [DllImport("P2CNative", EntryPoint = "IndexByStorages_IndexProcessor")]
        extern static IntPtr IndexByStorages_IndexProcessor(IntPtr self,
            [MarshalAs(UnmanagedType.LPWStr)] string sessionId,
            [MarshalAs(UnmanagedType.LPWStr)] string description,
            IntPtr[] ctxArray,
            IntPtr[] varStorageArray,
            int varStorageArrayCount,
            byte[] optionsArray,
            int optionsArrayCount,
            IntPtr sessionObserver);

        [DllImport("P2CNative", EntryPoint = "DataAcquisition_IndexProcessor")]
        extern static IntPtr DataAcquisition_IndexProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string sessionId,
            [MarshalAs(UnmanagedType.LPWStr)] string description,
            IntPtr varStorage,
            byte[] optionsArray,
            int optionsArrayCount,
            IntPtr sessionObserver);

        internal IndexProcessor(IntPtr self, Connection connection)
        {
            this.self = self;
            this.connection = connection;
        }

        public void IndexByStorages(
            IndexSession session,
            List<StorageNode> rootNodes,
            byte[] options)
        {
            // ctxArr and nodesArray are filled in the same loop, so index n in both refers to
            // rootNodes[n]; for three root nodes both hold three entries.
            IntPtr[] ctxArr = new IntPtr[rootNodes.Count];
            List<VariantDescriptorInfo> nodesArray = new List<VariantDescriptorInfo>();
            int i = 0;
            foreach (StorageNode rootNode in rootNodes)
            {
                VariantDescriptorInfo desc = VariantDescriptorInfo.Create(rootNode.Storage);
                nodesArray.Add(desc);
                ctxArr[i] = rootNode.UserContext.Self;
                ++i;
            }
            // The guard supplies one pointer per descriptor in PtrArray, in nodesArray order; the
            // native call sits inside the using block so those pointers are used only while the
            // guard is alive.
            using (GCHandleArrayGuard arrayGuard = new GCHandleArrayGuard(nodesArray))
            {
                // A null options array is sent with a count of 0 instead of being dereferenced for
                // its length.
                BaseNativeException.Dispatch(IndexByStorages_IndexProcessor(self, session.SessionId, session.Description, ctxArr, arrayGuard.PtrArray, ctxArr.Length, options, options != null ? options.Length : 0, session.SessionObserver.Self));
            }
        }

        public void DataAcquisition(UserContext context, DataAcquisitionSession session, StorageWrapper storage, byte[] options)
        {
            using (GCHandleGuard storageGuard = new GCHandleGuard(VariantDescriptorInfo.Create(storage)))
            {
                // The storage descriptor is guarded only for the duration of this native call, and
                // null options again become a count of 0.
                BaseNativeException.Dispatch(DataAcquisition_IndexProcessor(self, context.Self, session.SessionId, session.Description, storageGuard.Ptr, options, options != null ? options.Length : 0, session.SessionObserver.Self));
            }
        }

    }
}
