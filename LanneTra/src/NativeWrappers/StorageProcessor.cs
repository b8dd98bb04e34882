/*
 * Binds managed code to a native storage processor that mounts sources, opens storages and streams
 * by URL, and hands native objects back as wrappers. Results come back through callbacks: string
 * receivers for text, and Allocator<VariantDescriptorInfo> callbacks that the native side fills
 * with pointer and type pairs. The methods then turn those pairs into StorageWrapper,
 * StreamWrapper or resource objects. Each native return value goes to BaseNativeException.Dispatch
 * before any output is used. Opening by URL builds an ownership chain from the helper objects the
 * native side reports and returns them in itemsToDispose for the caller. A stopper from
 * CreateStopper and a destroy receiver from MountVirtualFolder are handles the caller passes back
 * into later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UtilsLib.Native;
using LanneTra.Model;
using LanneTra.PluginContexts;

namespace LanneTra.NativeWrappers
{
    #region StreamAdapterRef
    /// <summary>Обертка для ссылки на адаптер</summary>
    public class StreamAdapterRef : IDisposable, ICloneable
    {
        #region private fields
        /// <summary>
        /// Native reference owned by this object; set to zero once deleted so that it is released
        /// at most once.
        /// </summary>
        private IntPtr self;
        private string url;
        #endregion private fields

        [DllImport("P2CNative")]
        protected static extern IntPtr DeleteStreamAdapterRef(IntPtr self);

        [DllImport("P2CNative")]
        protected static extern IntPtr CloneStreamAdapterRef(IntPtr self, ref IntPtr newobj);

        /// <summary>
        /// The new instance takes over the pointer and deletes it on Dispose or finalization.
        /// </summary>
        internal StreamAdapterRef(IntPtr self, string url)
        {
            this.self = self;
            this.url = url;
        }


        /// internal
        public IntPtr Self { get { return self; } }

        /// <summary>Строка URL</summary>
        public string URL { get { return url; } }

        /// Клонировать объект
        public object Clone()
        {
            // The native side allocates the copy. The clone shares the URL string but owns its own
            // native reference, so each object must be disposed separately.
            IntPtr newobj = IntPtr.Zero;
            BaseNativeException.Dispatch(CloneStreamAdapterRef(self, ref newobj));
            return new StreamAdapterRef(newobj, url);
        }

        /// Освобождение неуправляемой ссылки
        public void Dispose()
        {
            // The lock and the zero check let Dispose run from user code and then again from the
            // finalizer without deleting the same native reference twice.
            lock (this)
            {
                if (self != IntPtr.Zero)
                {
                    BaseNativeException.Dispatch(DeleteStreamAdapterRef(self));
                    self = IntPtr.Zero;
                }
            }
            GC.SuppressFinalize(this);
        }

        /// Destructor
        ~StreamAdapterRef() { Dispose(); }
    }
    #endregion StreamAdapterRef


    #region VariantDescriptorInfo
    /// <summary>
    /// Описатель значения, используется для представления объекта .Net в неуправляемом коде и
    /// наоборот, а также для представления списка таких объектов в виде одной структуры, 
    /// для передачи данной структуры между управляемым и неуправляемым кодом. 
    /// </summary>
    public struct VariantDescriptorInfo
    {
        /// ptr на неуправляемый указатель 
        public IntPtr pData;
        /// Тип данных, значения перечисления <link TNativeVariantType>TNativeVariantType</link> для складывания в этот параметр
        public int type;
        /// <summary>
        /// Packs a storage's native pointer and its VariantType as an int, the same layout the
        /// native side writes into the allocator arrays read by StorageProcessor.
        /// </summary>
        public static VariantDescriptorInfo Create(StorageWrapper storage)
        {
            VariantDescriptorInfo res = new VariantDescriptorInfo();
            res.pData = storage.Self;
            res.type = (int)storage.VariantType;
            return res;
        }
    }
    #endregion VariantDescriptorInfo

    #region class StorageProcessor
    /// <summary>Обертка для фабрики объектов структур/потоков</summary>
    public class StorageProcessor
    {

        protected Connection connection;

        [DllImport("P2CNative")]
        protected static extern IntPtr CreateStopper_StorageProcessor(IntPtr self, ref IntPtr stopper);

        [DllImport("P2CNative")]
        protected static extern IntPtr CanMountSource_StorageProcessor(IntPtr self, IntPtr ctx,
		[MarshalAs(UnmanagedType.LPWStr)] string source, int mountType,
			[MarshalAs(UnmanagedType.LPWStr)] string pluginId, 
			ref int canMount);


        [DllImport("P2CNative")]
        protected static extern IntPtr GetPluginIdSource_StorageProcessor(IntPtr self, IntPtr ctx,
		[MarshalAs(UnmanagedType.LPWStr)] string source, int mountType, StringReceiverHandler receiveHandler);



        [DllImport("P2CNative")]
        protected static extern IntPtr GetMoveableObjectSource_StorageProcessor(
            IntPtr self, 
            IntPtr ctx,
            IntPtr storagePtr,
            int type,
            IntPtr enumObserver,
            byte[] sourceParameters,
            int sourceParametersSize,
            ref IntPtr movableObjectSource, StringReceiverHandler receiverHandler, [MarshalAs(UnmanagedType.LPWStr)] string url);


        [DllImport("P2CNative")]
        protected static extern IntPtr CreateMountPoint_StorageProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string path,
            int mountType,
            AllocHandler allocHandler);

        [DllImport("P2CNative")]
        protected static extern IntPtr MountByPlugin_StorageProcessor(IntPtr self, IntPtr ctx,
            [MarshalAs(UnmanagedType.LPWStr)] string path,
            [MarshalAs(UnmanagedType.LPWStr)] string pluginId,
            int mountType,
            AllocHandler allocHandler);


        [DllImport("P2CNative")]
        protected static extern IntPtr OpenStreamByURL_StorageProcessor(
            IntPtr self,
            IntPtr ctx,
            IntPtr parentStorage,
            int parentStorageType,
            [MarshalAs(UnmanagedType.LPWStr)] string urlSegment,
            [MarshalAs(UnmanagedType.LPWStr)] string streamName,
            AllocHandler streamInfoAllocHandler,
            AllocHandler itemsToDisposeAllocHandler, [MarshalAs(UnmanagedType.LPWStr)] string urlBegin, IntPtr stopper);

        [DllImport("P2CNative")]
        protected static extern IntPtr OpenStorageByURL_StorageProcessor(
            IntPtr self,
            IntPtr ctx,
            IntPtr parentStorage,
            int parentStorageType,
            [MarshalAs(UnmanagedType.LPWStr)] string urlSegment,
            AllocHandler storageInfoAllocHandler,
            AllocHandler itemsToDisposeAllocHandler, [MarshalAs(UnmanagedType.LPWStr)] string urlBegin, IntPtr stopper);

    [DllImport("P2CNative")]
    protected static extern IntPtr CreateLocalSystemStorage_StorageProcessor(IntPtr self, ref IntPtr rootStorage);

    [DllImport("P2CNative")]
    protected static extern IntPtr MountVirtualFolder_StorageProcessor(
        IntPtr self,
        IntPtr ctx,
        IntPtr storagePtr, 
        int type,
			AllocHandler childStoragesAllocHandler,
			[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] pluginNames, 
			int pluginNamesCount, ref IntPtr destroyReceiver, 
			[MarshalAs(UnmanagedType.LPWStr)] string url);

    [DllImport("P2CNative")]
    protected static extern IntPtr OnDestroy_IDestroyReceiver(IntPtr destroyReceiver);

	[DllImport("P2CNative")]
	private static extern IntPtr DumpPathResources_StorageProcessor(IntPtr self,  StringReceiverHandler receiveHandler); 


        /// <summary>
        /// Native processor pointer that every extern call receives as its first argument.
        /// </summary>
        protected IntPtr self = IntPtr.Zero;

        /// internal
        internal StorageProcessor(IntPtr self, Connection connection)
        {
            this.self = self;
            this.connection = connection;
        }

        /// internal
        public IntPtr Self { get { return self; } }

        public StopperWrapper CreateStopper()
        {
            IntPtr stopper = IntPtr.Zero;
            // The native call writes the new stopper pointer. OpenStorageByURL and OpenStreamByURL
            // accept the returned wrapper and pass its pointer along.
            BaseNativeException.Dispatch(CreateStopper_StorageProcessor(self, ref stopper));
            return new StopperWrapper(stopper);
        }

		public string GetPluginIdSource(UserContext context, string source, int mountType)
		{
			StringReceiverBase receiver = new UniStringReceiver();
			// A null context is sent as a zero pointer, so this lookup works without a user
			// context.
			BaseNativeException.Dispatch(GetPluginIdSource_StorageProcessor(self, context != null ? context.Self : IntPtr.Zero, source, mountType, receiver.ReceiveHandler));
			// An empty received string is treated as no plugin found and raises
			// NotSupportedNativeException instead of returning.
			if(receiver.String == "")
				throw new NotSupportedNativeException(IntPtr.Zero);
			return receiver.String;
		}

		public bool CanMountSource(UserContext context, string source, int mountType, string pluginId)
		{
			int canMount_ = 0;
			// A null or empty pluginId is resolved first through GetPluginIdSource, so this call
			// throws NotSupportedNativeException when no plugin is found for the source.
			if(pluginId == null || pluginId == "")
				pluginId = GetPluginIdSource(context, source, mountType);
			BaseNativeException.Dispatch(CanMountSource_StorageProcessor(self, context != null ? context.Self : IntPtr.Zero, source, mountType, pluginId, ref canMount_));
			// The native flag is an int; any nonzero value means true.
			return canMount_ == 0 ? false : true;
		}

		public MovableObjectSource GetMoveableObjectSource(UserContext context,
           StorageWrapper storage, EnumObserver enumObserver, byte[] sourceParameters, ref string streamName, string url)
        {
            IntPtr mov = IntPtr.Zero;
            StringReceiverBase receiver = new UniStringReceiver();
            // A null enumObserver is sent as a zero pointer, and null sourceParameters as a null
            // array with length zero. The stream name comes back through the receiver and is
            // written to streamName only after Dispatch has run.
            BaseNativeException.Dispatch(GetMoveableObjectSource_StorageProcessor(self, context != null ? context.Self : IntPtr.Zero,
                storage.Self, (int)storage.VariantType, (enumObserver != null) ? enumObserver.Self : IntPtr.Zero, 
                sourceParameters, sourceParameters != null ? sourceParameters.Length : 0, 
                ref  mov, receiver.ReceiveHandler, url));
            streamName = receiver.String;
            // The result is tied to the storage it was built from.
            return new MovableObjectSource(mov, storage);
        }

        public List<StorageWrapper> CreateMountPoint(UserContext context, string path, int mountType)
        {
            List<StorageWrapper> storages = null; 
            // Unlike the lookup methods, context must not be null here because its Self is read
            // directly. The native call fills the allocator through AllocMethod, and each
            // descriptor becomes a StorageWrapper with no owner. When nothing is allocated the
            // method returns null rather than an empty list, so callers must check.
            using(Allocator<VariantDescriptorInfo> alloc = new Allocator<VariantDescriptorInfo>())
            {
				BaseNativeException.Dispatch(CreateMountPoint_StorageProcessor(self, context.Self, path, mountType, alloc.AllocMethod));

				if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
				{
					storages = new List<StorageWrapper>(alloc.AllocArray.Length);
					foreach (VariantDescriptorInfo desc in alloc.AllocArray)
					{
						storages.Add(new StorageWrapper(desc.pData, null, (VariantType)desc.type));
					}
				}
			}
            return storages;
        }

        public List<StorageWrapper> MountByPlugin(UserContext context, string path, string pluginId, int mountType)
        {
            List<StorageWrapper> storages = null;
            using (Allocator<VariantDescriptorInfo> alloc = new Allocator<VariantDescriptorInfo>())
            {
                // Same flow as CreateMountPoint, but with an explicit plugin id. It returns null
                // when the native side allocates no storages.
                BaseNativeException.Dispatch(MountByPlugin_StorageProcessor(self, context.Self, path, pluginId, 
					mountType, alloc.AllocMethod));

                if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
                {
                    storages = new List<StorageWrapper>(alloc.AllocArray.Length);
                    foreach (VariantDescriptorInfo desc in alloc.AllocArray)
                    {
                        storages.Add(new StorageWrapper(desc.pData, null, (VariantType)desc.type));
                    }
                }
            }
            return storages;
        }



        public StorageWrapper OpenStorageByURL(UserContext context,
            StorageWrapper parentStorage,
            string urlSegment,
            out List<IDisposable> itemsToDispose, string urlBegin, StopperWrapper stopper)
        {
            StorageWrapper res = null;
            itemsToDispose = null;
            // The allocators are declared outside the using blocks so their AllocArray can still
            // be read after the native call completes.
            Allocator<VariantDescriptorInfo> infoAlloc = null;
            Allocator<VariantDescriptorInfo> disposeItemsAlloc = null;
            using (infoAlloc = new Allocator<VariantDescriptorInfo>())
            {
                using (disposeItemsAlloc = new Allocator<VariantDescriptorInfo>())
                {
                    // context and parentStorage must be non-null; only stopper may be null, in
                    // which case it is sent as a zero pointer.
                    BaseNativeException.Dispatch(OpenStorageByURL_StorageProcessor(self, context.Self,
                        parentStorage.Self,
                        (int)parentStorage.VariantType,
                        urlSegment,
                        infoAlloc.AllocMethod,
                        disposeItemsAlloc.AllocMethod, urlBegin, stopper == null ? IntPtr.Zero : stopper.Self));
                }
            }

            // Resources are chained in arrival order: each gets the previous one as owner, and the
            // opened storage gets the last one. With descriptors A, B and C, A has no owner, B is
            // owned by A, C by B and the result by C. With no descriptors, the storage has no
            // owner and itemsToDispose stays null.
            ResourceWrapper owner = null;

            if (disposeItemsAlloc.AllocArray != null && disposeItemsAlloc.AllocArray.Length > 0)
            {
                itemsToDispose = new List<IDisposable>(disposeItemsAlloc.AllocArray.Length);
                ResourceWrapper resource;
                foreach (VariantDescriptorInfo desc in disposeItemsAlloc.AllocArray)
                {
                    resource = ResourseFactory.BuildResourse(desc, owner);
                    itemsToDispose.Add(resource);
                    owner = resource;
                }
            }
            if (infoAlloc.AllocArray != null && infoAlloc.AllocArray.Length > 0)
            {
                // Only the first descriptor is used; if none arrived, the method returns null.
                VariantDescriptorInfo info = infoAlloc.AllocArray[0];
                res = new StorageWrapper(info.pData, owner, (VariantType)info.type);
            }

            return res;
        }

        public StreamWrapper OpenStreamByURL(UserContext context,
            StorageWrapper parentStorage,
            string urlSegment, string streamName, out List<IDisposable> itemsToDispose, string urlBegin, StopperWrapper stopper)
        {
            StreamWrapper res = null;
            itemsToDispose = null;
            Allocator<VariantDescriptorInfo> infoAlloc = null;
            Allocator<VariantDescriptorInfo> disposeItemsAlloc = null;
            using (infoAlloc = new Allocator<VariantDescriptorInfo>())
            {
                using (disposeItemsAlloc = new Allocator<VariantDescriptorInfo>())
                {
                    BaseNativeException.Dispatch(OpenStreamByURL_StorageProcessor(self, context.Self,
                        parentStorage.Self,
                        (int)parentStorage.VariantType,
                        urlSegment, streamName,
                        infoAlloc.AllocMethod,
                        disposeItemsAlloc.AllocMethod, urlBegin, stopper == null ? IntPtr.Zero : stopper.Self));
                }
            }

            ResourceWrapper owner = null;

            if (disposeItemsAlloc.AllocArray != null && disposeItemsAlloc.AllocArray.Length > 0)
            {
                itemsToDispose = new List<IDisposable>(disposeItemsAlloc.AllocArray.Length);
                ResourceWrapper resource;
                foreach (VariantDescriptorInfo desc in disposeItemsAlloc.AllocArray)
                {
                    resource = ResourseFactory.BuildResourse(desc, owner);
                    itemsToDispose.Add(resource);
                    owner = resource;
                }
            }
            if (infoAlloc.AllocArray != null && infoAlloc.AllocArray.Length > 0)
            {
                VariantDescriptorInfo info = infoAlloc.AllocArray[0];

                // A descriptor type of 2 yields a RandomStreamWrapper, which queries its size in
                // its constructor; any other type yields a plain StreamWrapper.
                if (info.type == 2)
                {
                    res = new RandomStreamWrapper(info.pData, owner);
                }
                else
                {
                    res = new StreamWrapper(info.pData, owner);
                }
                // The stream itself is appended last, so the list ends with the stream after its
                // owners. The list is created here if no helper resources came back.
                if (itemsToDispose == null)
                    itemsToDispose = new List<IDisposable>(1);
                itemsToDispose.Add(res);
            }

            return res;
        }

        public StorageWrapper CreateLocalSystemStorage()
        {
            IntPtr storagePtr = IntPtr.Zero;
            BaseNativeException.Dispatch(CreateLocalSystemStorage_StorageProcessor(self, ref storagePtr));
            // The root storage has no owner and is always typed vtStorage.
            return new StorageWrapper(storagePtr, null, VariantType.vtStorage);
        }

        public List<StorageWrapper> MountVirtualFolder(UserContext context, StorageWrapper storage, List<string> pluginNames, 
			ref IntPtr destroyReceiver, string url)
        {

            List<StorageWrapper> res = null;
            Allocator<VariantDescriptorInfo> alloc = null;
            using (alloc = new Allocator<VariantDescriptorInfo>())
            {
				// A null plugin list is sent as a null array with count zero. The native side
				// writes destroyReceiver, which the caller later passes to
				// OnDestroyVirtualFolderCall.
				BaseNativeException.Dispatch(MountVirtualFolder_StorageProcessor(self, context.Self, storage.Self, 
					(int)storage.VariantType, alloc.AllocMethod, pluginNames != null ? pluginNames.ToArray() : null, 
					pluginNames != null ? pluginNames.Count : 0, ref destroyReceiver, url));
            }

            // Returns null when no child storages were allocated; each child is wrapped without an
            // owner.
            if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
            {
                res = new List<StorageWrapper>(alloc.AllocArray.Length);
                foreach (VariantDescriptorInfo desc in alloc.AllocArray)
                {
                    res.Add(new StorageWrapper(desc.pData, null, (VariantType)desc.type));
                }
            }
            return res;
        }

		public string DumpPathResources()
		{
			StringReceiverBase receiver = new UniStringReceiver();
			// Returns whatever text the native side sends through the receiver.
			BaseNativeException.Dispatch(DumpPathResources_StorageProcessor(self, receiver.ReceiveHandler));
			return receiver.String;
		}

        public void OnDestroyVirtualFolderCall(IntPtr destroyReceiver)
        {
            // Expects the destroy receiver that MountVirtualFolder wrote.
            BaseNativeException.Dispatch(OnDestroy_IDestroyReceiver(destroyReceiver));
        }
    }
    #endregion class StorageProcessor
}
