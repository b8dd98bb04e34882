/*
 * A folder node listing EXT free-space data. The storage type's "Detected" suffix decides whether
 * it shows items sorted into detected types or raw free-space blocks. A static constructor builds
 * localized grid column titles once for all instances, and only the detected mode exposes them. A
 * nested reader turns native progress buffers into status text for the UI.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using System.IO;

namespace LanneTra.Nodes.Storage.EXT
{
	[NodeType("EXT")]
	[NodeType("FS")]
	[NodeType("FreeSpace")]
	public class EXTFreeSpacesFolderNode : StorageFolderNode, IGridNode
	{
		

		protected static string strFreeSpacesSearch;

		/// <summary>
		/// Static field initializers run before this body, so propertiesNames and
		/// propertiesColumnsNames are both ready when the loop fills the column titles.
		/// </summary>
		static EXTFreeSpacesFolderNode()
		{
			strFreeSpacesSearch = resourceManager.GetHeader("Nodes.FreeSpacesSearch");
			foreach (string propertyName in propertiesNames)
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.EXT." + propertyName));
		}

		public EXTFreeSpacesFolderNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
			// Defines if the node shoud show items that belongs to detected types or block items that belongs to free space
			detectedItems = storageType.EndsWith("Detected");
		}

		protected override IReader CreateReader()
		{
			return new EXTFreeSpacesFolderNodeReader(this);
		}

		#region EXTFreeSpacesFolderNodeReader
		internal class EXTFreeSpacesFolderNodeReader : StorageFolderNodeReader
		{
			public EXTFreeSpacesFolderNodeReader(StorageNode storageNode)
				: base(storageNode)
			{ }

			/// <summary>
			/// The buffer holds an Int32, an Int64 position and an Int64 size, read in that order.
			/// When size is 0, the raw position is shown. Otherwise a percentage is shown: for
			/// example, position 250 with size 1000 gives (int)(100.0*250/1000) = 25, shown as "25
			/// %".
			/// </summary>
			protected override void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
			{
				if (CanProgress(ref continue_))
				{
					using (MemoryStream stream = new MemoryStream(buffer))
					using (BinaryReader reader = new BinaryReader(stream))
					{
						int count = reader.ReadInt32();
						long position = reader.ReadInt64();
						long size = reader.ReadInt64();

						string[] name = null;
						if (size == 0)
							name = new string[] { StorageNode.strProcessingItems, String.Empty, position.ToString() };
						else
						{
							int percent = (int)((100.0 * position) / size);
							string s = string.Format("{0} {1}", percent, "%");
							name = new string[] { StorageNode.strProcessingProc, String.Empty, s };
						}
						node.OnProgress(name);
					}
				}
			}
		}
		#endregion
		#region node generator
		public class EXTFreeSpacesFolderNodeGenerator : IStorageNodeGenerator
		{
			#region Realization of IStorageNodeGenerator
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new EXTFreeSpacesFolderNode(parent, storage);
			}
			#endregion
		}
		#endregion

		#region IGridNode implementation
		public override bool AllowVFM { get { return false; } }
		internal override string PropertyResourcePrefics { get { return "Properties.EXT."; } }
		internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.EXT"); } }

		public override string IconName
		{
			get
			{
				if (detectedItems) return "types";
				return "filesystem_free";
			}
		}

		/// <summary>
		/// Sorting-byte generator, sorting is performed using byte[] values
		/// </summary>
		public ISortingValueCreator SortingValueCreator { get { return null; } }

		/// <summary>
		/// Column titles for grid view
		/// </summary>
		public IEnumerable<string> PropertiesColumnsNames { get { return detectedItems ? propertiesColumnsNames : null; } }
		internal static List<string> propertiesColumnsNames = new List<string>();
		private bool detectedItems;

		private static string[] propertiesNames = new string[] { "file_size", "block", "sector" };
		#endregion
	}
}
