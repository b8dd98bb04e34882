/*
 * Reads batches of storage objects from a native source and wraps each one as a StorageWrapper
 * that shares this object's owner. The native side fills an Allocator through its callback, and
 * ReadNext turns the collected descriptors into wrappers. AbortRead forwards a stop request to the
 * native source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UtilsLib.Native;

namespace LanneTra.NativeWrappers
{
	public class MovableObjectSource : ResourceWrapper
    {
		/*virtual std::vector<Storage*> ReadNext(IN size_t countToRead) = 0;*/
		[DllImport("P2CNative", EntryPoint = "ReadNext_MoveableObjectSource")]
        protected extern static IntPtr ReadNext_MoveableObjectSource(IntPtr self, int countToRead,
			AllocHandler allocHandler);

        /*virtual void AbortRead() = 0;*/
        [DllImport("P2CNative", EntryPoint = "AbortRead_MoveableObjectSource")]
        protected extern static IntPtr AbortRead_MoveableObjectSource(IntPtr self);


        public MovableObjectSource(IntPtr self, ResourceWrapper owner)
            : base(self, owner)
        { }

		public List<StorageWrapper> ReadNext(int countToRead)
		{
			// Stays null when the native read yields no descriptors, so callers get null rather
			// than an empty list.
			List<StorageWrapper> retVal = null;
			Allocator<VariantDescriptorInfo> alloc = null;

			using (alloc = new Allocator<VariantDescriptorInfo>())
			{
				BaseNativeException.Dispatch(ReadNext_MoveableObjectSource(this.self, countToRead, alloc.AllocMethod));
			}
			if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
			{
				retVal = new List<StorageWrapper>();
				try
				{
					// On failure both catch blocks run: the inner one disposes a wrapper that was
					// created but not yet added, and the outer one disposes every wrapper already
					// in retVal before rethrowing.
					foreach (VariantDescriptorInfo val in alloc.AllocArray)
					{
						StorageWrapper storage = null;
						try
						{
							storage = new StorageWrapper(val.pData, owner,(VariantType)val.type);
							retVal.Add(storage);
						}
						catch
						{
							if (storage != null)
								storage.Dispose();
							throw;
						}
					}
				}
				catch
				{
					foreach (StorageWrapper storage in retVal)
						storage.Dispose();
					throw;
				}
			}
			return retVal;
		}
		public void AbortRead()
		{
			BaseNativeException.Dispatch(AbortRead_MoveableObjectSource(this.self));
		}

    }
}
