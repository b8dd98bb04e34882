/*
 * Wraps a native library, loaded by name through a NativeDllLoader, and exposes six of its exports
 * as typed delegates whose first argument is a native object pointer. Each property resolves its
 * export from the matching name constant when it is read and returns the delegate to the caller,
 * who invokes it with that pointer. Results come back as IntPtr return values, through ref
 * parameters or through an AllocHandler callback, and the caller interprets them. Dispose only
 * hands cleanup to the loader; the wrapper never calls any export itself, including the destructor
 * export.
 */
using System;
using System.Runtime.InteropServices;

using UtilsLib;
using UtilsLib.Native;
using dorlafen.Framework.Utils;


namespace LanneTra.NativeWrappers
{
    public class AdvancedSaManagerWrapper : IDisposable
    {
        #region Constants

        /// <summary>
        /// These strings must match the DLL's export names exactly, because each property passes
        /// one of them to GetDelegate.
        /// </summary>
        private const string hasSystemPartitionsName = "HasSystemPartitions_AdvancedSaManager";

        private const string pullSystemRootStoragesName = "PullSystemRootStorages_AdvancedSaManager";

        private const string runAnalysisName = "RunAnalysis_AdvancedSaManager";

        private const string getSaFoundDataName = "GetSaFoundData_AdvancedSaManager";

        private const string pullSaStorageName = "PullSaStorage_AdvancedSaManager";

        private const string descructorName = "dtor_AdvancedSaManager";

        #endregion

        public delegate IntPtr Dtor_AdvancedSaManager_Delegate(IntPtr self);

        public delegate IntPtr GetSaFoundData_AdvancedSaManager_Delegate(IntPtr self, AllocHandler allocHandler);

        public delegate IntPtr HasSystemPartitions_AdvancedSaManager_Delegate(IntPtr self, ref bool hasSystems);

        /// <summary>
        /// The path crosses as a null-terminated UTF-16 string. The storage pointer and its type
        /// code come back through the two ref parameters.
        /// </summary>
        public delegate IntPtr PullSaStorage_AdvancedSaManager_Delegate(IntPtr self,
            [MarshalAs(UnmanagedType.LPWStr)] string saPath, ref IntPtr resultStorage, ref int resultStorageType);
        
        public delegate IntPtr PullSystemRootStorages_AdvancedSaManager_Delegate(IntPtr self, AllocHandler allocHandler);

        /// <summary>
        /// The managed buffer is marshalled as a pointer to its bytes, and its length is passed
        /// separately as a 64-bit count.
        /// </summary>
        public delegate IntPtr RunAnalysis_AdvancedSaManager_Delegate(IntPtr self, IntPtr enumObserver, byte[] buffer, Int64 size);

        /// <summary>
        /// Owned by this wrapper and released only in Dispose.
        /// </summary>
        NativeDllLoader nativeDllLoader;
        public AdvancedSaManagerWrapper(string dllName)
        {
            nativeDllLoader = new NativeDllLoader(dllName);
        }
        
        /// <summary>
        /// Represents the HasSystemPartitions_AdvancedSaManager function 
        /// </summary>
        public HasSystemPartitions_AdvancedSaManager_Delegate HasSystemPartitions_AdvancedSaManager
        {
            // Every read of the property does a new lookup, so a caller making many calls can keep
            // the returned delegate instead.
            get { return nativeDllLoader.GetDelegate<HasSystemPartitions_AdvancedSaManager_Delegate>(hasSystemPartitionsName); }
        }
        
        /// <summary>
        /// Represents the PullSystemRootStorages_AdvancedSaManager function 
        /// </summary>
        public PullSystemRootStorages_AdvancedSaManager_Delegate PullSystemRootStorages_AdvancedSaManager
        {
            get { return nativeDllLoader.GetDelegate<PullSystemRootStorages_AdvancedSaManager_Delegate>(pullSystemRootStoragesName); }
        }
        
        /// <summary>
        /// Represents the RunAnalysis_AdvancedSaManager function 
        /// </summary>
        public RunAnalysis_AdvancedSaManager_Delegate RunAnalysis_AdvancedSaManager
        {
            get { return nativeDllLoader.GetDelegate<RunAnalysis_AdvancedSaManager_Delegate>(runAnalysisName); }
        }
        
        /// <summary>
        /// Represents the GetSaFoundData_AdvancedSaManager function 
        /// </summary>
        public GetSaFoundData_AdvancedSaManager_Delegate GetSaFoundData_AdvancedSaManager
        {
            get { return nativeDllLoader.GetDelegate<GetSaFoundData_AdvancedSaManager_Delegate>(getSaFoundDataName); }
        }
        
        /// <summary>
        /// Represents the PullSaStorage_AdvancedSaManager function 
        /// </summary>
        public PullSaStorage_AdvancedSaManager_Delegate PullSaStorage_AdvancedSaManager
        {
            get { return nativeDllLoader.GetDelegate<PullSaStorage_AdvancedSaManager_Delegate>(pullSaStorageName); }
        }
        
        /// <summary>
        /// Represents the dtor_AdvancedSaManager function 
        /// </summary>
        public Dtor_AdvancedSaManager_Delegate Dtor_AdvancedSaManager
        {
            get { return nativeDllLoader.GetDelegate<Dtor_AdvancedSaManager_Delegate>(descructorName); }
        }

        /// <summary>
        /// Releases only the loader. The Dtor export is never called from this class.
        /// </summary>
        public void Dispose()
        {
            nativeDllLoader.Dispose();
        }
    }
}
