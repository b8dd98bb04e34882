/*
 * Wraps a native analysis manager that is reached through a handle and through an
 * AdvancedSaManagerWrapper built for a named DLL. RunAnalysis sends a serialized skip list to the
 * native side, and does so only once. After that, the found data is pulled lazily as a binary
 * buffer, parsed into DetectorsDataFound objects and cached, and GetCategorizedFoundData filters
 * that cached list. The system-partition flag is cached in the same lazy way, and storages come
 * back as StorageWrapper objects around native pointers. Dispose destroys the native object and
 * clears the handle.
 */
using System;
using System.Collections.Generic;
using LanneTra.Nodes.Storage;
using UtilsLib.Generic;
using UtilsLib.Native;
using System.IO;
using LanneTra.Model;

namespace LanneTra.NativeWrappers
{
	public class WindowsAdvancedSaManager : IAdvancedSaManager, IDisposable
	{
		string sourcePath;
		MountSourceType mountType;
		AdvancedSaManagerWrapper saManagerWrapper;
		/// <summary>
		/// Native handle passed to every wrapper call; it is reset to zero by Dispose.
		/// </summary>
		IntPtr self = IntPtr.Zero;
		/// <summary>
		/// Null until HasSystemPartitions first asks the native side; the ObjectRef instance itself
		/// is also the lock for that first query.
		/// </summary>
		ObjectRef<bool?> hasSystemPartitions = new ObjectRef<bool?>(null);
		/// <summary>
		/// Set by RunAnalysis and also writable through Analyzed; found data is only loaded while
		/// this is true.
		/// </summary>
		bool analyzed;

		/// <summary>
		/// Cache of parsed found data, null until first loaded; this ObjectRef instance is the lock
		/// that guards the lazy load.
		/// </summary>
		ObjectRef<List<DetectorsDataFound>> saFoundDataList = new ObjectRef<List<DetectorsDataFound>>(null);
		/// <summary>
		/// Shared by RunAnalysis and PullSaStorage so the two never run native calls at the same
		/// time.
		/// </summary>
		object locker = new object();

		public WindowsAdvancedSaManager(IntPtr self, string dllName, string sourcePath, MountSourceType mountType)
		{
			this.self = self;

			this.sourcePath = sourcePath;
			this.mountType = mountType;
			this.saManagerWrapper = new AdvancedSaManagerWrapper(dllName);
		}

		/// <summary>
		/// Get analyzed found data information
		/// </summary>
		/// <returns>List of DetectorsDataFound</returns>
		private List<DetectorsDataFound> GetSaFoundData()
		{
			List<DetectorsDataFound> result = null;
			{
				Allocator<byte> alloc = null;
				using (alloc = new Allocator<byte>())
				{
					// The native call writes its result through AllocMethod into alloc, and
					// AllocArray is read after the using block; a null or empty array leaves
					// result null.
					BaseNativeException.Dispatch(saManagerWrapper.GetSaFoundData_AdvancedSaManager(self, alloc.AllocMethod));
				}
				if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
				{
					using (MemoryStream ms = new MemoryStream(alloc.AllocArray))
					{
						using (BinaryReader br = new BinaryReader(ms))
						{
							// The layout must match the native writer field for field. It starts
							// with an Int32 entry count. Each entry then holds an Int32 category,
							// the category name, an Int32 data type, the detector name, the user
							// name, and an Int32 count of detected items. Each detected item holds
							// path, URL and P2cPath strings followed by Int32 exist status and
							// path type.
							int size = br.ReadInt32();
							result = new List<DetectorsDataFound>(size);
							for (int i = 0; i < size; ++i)
							{
								var detectorFound = new DetectorsDataFound();
								detectorFound.DetectorCategory = (DetectorCategory)br.ReadInt32();
								detectorFound.DetectorCategoryName = UtilsLib.Utills.ParseHelper.ReadWString(br);
								detectorFound.DetectorType = (DataType)br.ReadInt32();
								detectorFound.DetectorName = UtilsLib.Utills.ParseHelper.ReadWString(br);
								detectorFound.UserName = UtilsLib.Utills.ParseHelper.ReadWString(br);

								// A zero count adds nothing, leaving DetectedDataList as the new
								// DetectorsDataFound created it.
								var count2 = br.ReadInt32();
								for (int j = 0; j < count2; ++j)
								{
									DetectedData d = new DetectedData();

									d.Path = UtilsLib.Utills.ParseHelper.ReadWString(br);
									d.Url = UtilsLib.Utills.ParseHelper.ReadWString(br);
									d.P2cPath = UtilsLib.Utills.ParseHelper.ReadWString(br);
									d.ExistStatus = (ExistStatus)br.ReadInt32();
									d.PathType = (PathType)br.ReadInt32();

									detectorFound.DetectedDataList.Add(d);
								}
								result.Add(detectorFound);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Format for native layer input parameters (skipped parameters)
		/// list count + array of list values
		/// </summary>
		/// <param name="skipList">List to skip</param>
		/// <returns>Buffer of native layer formatted input parameters</returns>
		static byte[] CreateFilterBuffer(List<DataType> skipList)
		{
			if (skipList != null)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (BinaryWriter bw = new BinaryWriter(ms))
					{
						// The count is written first, then each DataType as an Int32,
						// little-endian. Two skipped types give 12 bytes: 4 for the count and 4
						// for each type. A null list returns null, and RunAnalysis then sends size
						// zero.
						bw.Write(skipList.Count);
						foreach (DataType type in skipList)
							bw.Write((Int32)type);
						return ms.ToArray();
					}
				}
			}
			return null;
		}

		public bool HasSystemPartitions
		{
			get
			{
				// The null check runs under the lock, so the native query happens once even with
				// concurrent callers; later reads reuse the cached value.
				lock (hasSystemPartitions)
				{
					if (hasSystemPartitions.Value == null)
					{
						bool hasSys = false;
						BaseNativeException.Dispatch(saManagerWrapper.HasSystemPartitions_AdvancedSaManager(self, ref hasSys));
						hasSystemPartitions.Value = hasSys;
					}
				}
				// Value is non-null here because the locked block above sets it whenever it was
				// null.
				return hasSystemPartitions.Value.Value;
			}
		}

		public bool Analyzed
		{
			get { return analyzed; }
			set { analyzed = value; }
		}

		public List<DetectorsDataFound> SaFoundDataList
		{
			get
			{
				lock (saFoundDataList)
				{
					// Before analysis nothing is loaded, and the getter returns whatever Value
					// already holds, which is null unless the setter assigned it.
					if (analyzed)
						if (saFoundDataList.Value == null)
							saFoundDataList.Value = GetSaFoundData();
				}
				return saFoundDataList.Value;
			}
			set
			{
				// Replaces the cache without taking the lock; assigning null makes the next get
				// after analysis reload from native.
				saFoundDataList.Value = value;
			}
		}

		public List<StorageWrapper> PullRootSystemStorages()
		{
			List<StorageWrapper> res = null;
			{
				Allocator<VariantDescriptorInfo> alloc = null;
				using (alloc = new Allocator<VariantDescriptorInfo>())
				{
					saManagerWrapper.PullSystemRootStorages_AdvancedSaManager(self, alloc.AllocMethod);
				}
				// Each VariantDescriptorInfo becomes one StorageWrapper built from its pData
				// pointer and type; when there are no entries the method returns null, not an
				// empty list.
				if (alloc.AllocArray != null && alloc.AllocArray.Length > 0)
				{
					res = new List<StorageWrapper>(alloc.AllocArray.Length);
					foreach (var variant in alloc.AllocArray)
						res.Add(new StorageWrapper(variant.pData, null, (VariantType)variant.type));
				}
			}
			return res;
		}

		public void RunAnalysis(EnumObserver enumObserver, List<DataType> skipList)
		{
			lock (locker)
			{
				// The native analysis runs only once; later calls return at once unless Analyzed
				// was set back to false. If Dispatch throws, analyzed stays false and a later call
				// tries again.
				if (!analyzed)
				{
					byte[] skipBuffer = CreateFilterBuffer(skipList);
					int skipSize = 0;
					if (skipBuffer != null)
						skipSize = skipBuffer.Length;
					BaseNativeException.Dispatch(saManagerWrapper.RunAnalysis_AdvancedSaManager(self, enumObserver.Self, skipBuffer, skipSize));
					analyzed = true;

				}
			}
		}

		public List<DetectorsDataFound> GetCategorizedFoundData(DetectorCategory category)
		{
			// Returns null before analysis and when the found data is null or empty. Otherwise it
			// returns a new list, possibly empty, holding the same cached objects whose category
			// matches.
			if (analyzed)
				lock (saFoundDataList)
				{
					if (saFoundDataList.Value == null)
						saFoundDataList.Value = GetSaFoundData();
					if (saFoundDataList.Value != null && saFoundDataList.Value.Count > 0)
					{
						List<DetectorsDataFound> sameCategoryDetectorsDataFoundList = new List<DetectorsDataFound>();
						foreach (DetectorsDataFound detectorsDataFound in saFoundDataList.Value)
							if (detectorsDataFound.DetectorCategory == category)
								sameCategoryDetectorsDataFoundList.Add(detectorsDataFound);
						return sameCategoryDetectorsDataFoundList;
					}
				}
			return null;
		}

		public StorageWrapper PullSaStorage(string saPath)
		{
			lock (locker)
			{
				IntPtr storagePtr = IntPtr.Zero;
				int variantType = 0;
				// The native side fills the storage pointer and its variant type through the ref
				// arguments.
				BaseNativeException.Dispatch(saManagerWrapper.PullSaStorage_AdvancedSaManager(self, saPath, ref storagePtr, ref variantType));				 
				return new StorageWrapper(storagePtr, null, (VariantType)variantType);
			}
		}

		#region IBaseCommand Members

		public void Dispose()
		{			 
			lock (this)
			{ 
				// Only the first Dispose while the handle is set destroys the native object and
				// disposes the wrapper; later calls only suppress finalization.
				if (self != IntPtr.Zero)
				{ 
					// The native destructor is called through saManagerWrapper, so it has to run
					// before the wrapper is disposed.
					BaseNativeException.Dispatch(saManagerWrapper.Dtor_AdvancedSaManager(self));
					saFoundDataList = null;
					self = IntPtr.Zero;
					saManagerWrapper.Dispose(); 
				}
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
