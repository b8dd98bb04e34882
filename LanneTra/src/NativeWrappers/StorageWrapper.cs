/*
 * Wraps a native storage handle and exposes what it holds: child storages, named streams, the full
 * stream list, the raw buffer and an observer-driven action. The constructor reads the
 * "storage_type" and "p2c_gui_node" streams to fill the type and display name that ToString shows;
 * if either is missing or unsupported, the value stays "Unknown". Static factories open a file
 * descriptor or folder storage from a path. Every native result passes through
 * BaseNativeException.Dispatch, and child wrappers receive this instance as their owner.
 */
using System;
using System.Runtime.InteropServices;
using LanneTra.Model;
using UtilsLib.Native;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LanneTra.NativeWrappers
{
    public class StorageWrapper : ClonableWrapper
    {
        /// <summary>
        /// Only vtStorage allows OpenStorage; the value is also shown by ToString and passed on
        /// unchanged by Clone.
        /// </summary>
        protected VariantType variantType;

        [DllImport(Imports.P2CNative, EntryPoint = "OpenFileDescriptor")]
        protected static extern IntPtr OpenFileDescriptor([MarshalAs(UnmanagedType.LPWStr)] String _path, ref IntPtr newStorage);

        [DllImport(Imports.P2CNative, EntryPoint = "GetFolderStorage")]
        protected static extern IntPtr GetFolderStorage([MarshalAs(UnmanagedType.LPWStr)] String _path, ref IntPtr newStorage);

        [DllImport(Imports.P2CNative, EntryPoint = "OpenStorage")]
        protected static extern IntPtr OpenStorage(IntPtr storage,[MarshalAs(UnmanagedType.LPWStr)] String name, ref IntPtr newStorage);

        [DllImport(Imports.P2CNative, EntryPoint = "ReadStorageStreams")]
        protected static extern IntPtr ReadStorageStreams(IntPtr storage, UtilsLib.Native.AllocHandler allocHandler);

        /// <summary>
        /// Element the native ReadStorageStreams fills through the allocator, so its field order
        /// and sizes make up the marshalled layout; a type of 1 marks a random-access stream.
        /// </summary>
        struct StreamData
        {
            public IntPtr streamPtr;
            public int type;
        }

        [DllImport(Imports.P2CNative, EntryPoint = "OpenStream")]
        protected static extern IntPtr OpenStream(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)]String name, ref IntPtr stream, ref int isRandomStream);

        [DllImport(Imports.P2CNative, EntryPoint = "CreateStreamAdapterRef")]
        protected static extern IntPtr CreateStreamAdapterRef([MarshalAs(UnmanagedType.LPWStr)] String url, IntPtr randomStream, ref IntPtr streamAdapterRef);

        [DllImport(Imports.P2CNative, EntryPoint = "GetStreamBufferDirect")]
        protected static extern IntPtr GetStreamBufferDirect(IntPtr self, UtilsLib.Native.AllocHandler allocHandler);

        [DllImport(Imports.P2CNative, EntryPoint = "DoAction")]
        protected static extern IntPtr DoAction(IntPtr self, IntPtr enumObserver, byte[] buffer, Int64 size);

        /// <summary>
        /// These defaults remain when the descriptive streams cannot be read in the constructor.
        /// </summary>
        protected String storageType = "Unknown";
        protected String storageName = "Unknown";

        internal StorageWrapper(IntPtr self, ResourceWrapper owner, VariantType variantType) 
            :base(self, owner)
        {
            // Network errors and thread aborts dispose the half-built wrapper before rethrowing.
            // Any other unexpected exception is only reported to the model, and construction still
            // completes.
            try 
            {
                this.variantType = variantType;
                using (StreamWrapper streamWrapper = OpenStream("storage_type"))
                {
                    storageType = streamWrapper.ReadToEnd();
                }
                using (StreamWrapper streamWrapper = OpenStream("p2c_gui_node"))
                {
                    storageName = streamWrapper.ReadToEnd();
                }
            }
            catch (NotSupportedNativeException) {}
            catch (NotFoundException) {}
            catch (GeneralNetworkNativeException) 
            {
                SafeDispose();
                throw;
            }
            catch (System.Threading.ThreadAbortException) 
            {
                SafeDispose();
                throw;
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }


        public override string  ToString()
{
            // Arguments are placed type first, then the quoted name, then the variant, for
            // example: Storage (type) "name" vtStorage, separated by tabs.
            return String.Format("Storage ({1})\t \"{0}\"\t {2}", storageName, storageType, variantType);
        }

        public StorageWrapper Clone() 
        {
            // Duplicates the native handle, keeps the same owner and variant, and rereads both
            // descriptive streams through the constructor.
            return new StorageWrapper(CloneSelfNative(), owner, variantType);
        }

        public static StorageWrapper OpenFileDescriptor(String filePath, StorageWrapper owner)
        {
            IntPtr newFD = IntPtr.Zero;
            // The native call writes the new handle into newFD; a failure throws before any
            // wrapper is built.
            BaseNativeException.Dispatch(OpenFileDescriptor(filePath, ref newFD));

            return new StorageWrapper(newFD, owner, VariantType.vtStorage);
        }

        public static StorageWrapper GetFolderStorage(String filePath, StorageWrapper owner)
        {
            IntPtr newFD = IntPtr.Zero;
            BaseNativeException.Dispatch(GetFolderStorage(filePath, ref newFD));

            return new StorageWrapper(newFD, owner, VariantType.vtStorage);
        }

        public StorageWrapper OpenStorage(String name)
        {
            // Child storages can only be opened from a wrapper whose variant is vtStorage.
            if (variantType != VariantType.vtStorage)
                throw new P2CNativeException("Invalid variant type");

            IntPtr storage = IntPtr.Zero;
            BaseNativeException.Dispatch(OpenStorage(self, name, ref storage));
            return new StorageWrapper(storage, this, VariantType.vtStorage);
        }

        public StreamWrapper OpenStream(String name)
        {
            return OpenStream(name, false);
        }
        public StreamWrapper OpenStream(String name, bool throwEx)
        {
            IntPtr retVal = IntPtr.Zero;
            int isRandomStream = 0;

            try
            {
                BaseNativeException.Dispatch(OpenStream(self, name, ref retVal, ref isRandomStream));
            }
            catch (NotFoundException)
            {
                throw;
            }
            catch (BaseNativeException ex)
			{
                if (name != "file_slack")
                    Trace.WriteLine(new Exception("OpenStream \"" + name + "\" failed", ex), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                throw;
			}
            // The native flag chooses the wrapper class; throwEx reaches only the plain
            // StreamWrapper.
            if (isRandomStream > 0)
                return new RandomStreamWrapper(retVal, this);
            else
                return new StreamWrapper(retVal, this, throwEx);
        }

        public StreamAdapterRef CreateStreamAdapterRef(String streamName, String url) 
        {
            IntPtr randomStream = IntPtr.Zero;
            int isRandomStream = 0;
            BaseNativeException.Dispatch(OpenStream(self, streamName, ref randomStream, ref isRandomStream));

            // A stream that is not random-access is closed before InvalidCastException is thrown,
            // so its native handle does not stay open.
            if (isRandomStream == 0)
            {
                BaseNativeException.Dispatch(ResourceWrapper.CloseResource(randomStream));
                throw new InvalidCastException("Stream is not random stream");
            }

            IntPtr result = IntPtr.Zero;
            BaseNativeException.Dispatch(CreateStreamAdapterRef(url, randomStream, ref result));


            return new StreamAdapterRef (result, url);

        }

        public List<IStreamValue> ReadStreams()
        {
            List<IStreamValue> retVal = null;

            // Declared outside the using so that AllocArray can still be read once the native call
            // has filled it.
            Allocator<StreamData> alloc = null;
            using (alloc = new Allocator<StreamData>())
            {
                BaseNativeException.Dispatch(ReadStorageStreams(self, alloc.AllocMethod));
            }

            // Returns null rather than an empty list when the native side reports no streams.
            if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
            {
                retVal = new List<IStreamValue>();

                foreach (StreamData item in alloc.AllocArray)
                {
                    if (item.type == 1)
                    {
                        retVal.Add(new RandomStreamWrapper(item.streamPtr, this));
                    }
                    else
                    {
                        retVal.Add(new StreamWrapper(item.streamPtr, this));
                    }
                }
            }
            return retVal;
        }

        public byte[] GetStreamBuffer()
        {
            using (Allocator<byte> retVal = new Allocator<byte>())
            {
                BaseNativeException.Dispatch(GetStreamBufferDirect(self, retVal.AllocMethod));
              
                return retVal.AllocArray;
            }
        }

        public void DoAction(EnumObserver enumObserver, byte[] buffer)
        {
            // A null buffer is passed with a size of 0.
            BaseNativeException.Dispatch(DoAction(self, enumObserver.Self, buffer, buffer != null ? buffer.Length: 0));
        }

        public String StorageType
        {
            get{return storageType;}
        }

        public String StorageName
        {
            get { return storageName; }
        }

        public VariantType VariantType
        {
            get{return variantType;}
        }
    }
}
