/*
 * A folder node that lists free-space areas of an HFS storage. Its reader turns native progress
 * buffers into progress rows. Nodes whose storage type ends in "Detected" use another icon and
 * expose three property columns; the others expose none.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using System;
using System.IO;

namespace LanneTra.Nodes.Storage.HFS
{

	[NodeTypeAttribute("FS")]
	[NodeTypeAttribute("HFS")]
	[NodeTypeAttribute("FreeSpace")]
	public class HFSFreeSpacesFolderNode : StorageFolderNode, IGridNode
	{
		#region HFSFreeSpacesFolderNodeReader class

		internal class HFSFreeSpacesFolderNodeReader : StorageFolderNodeReader
		{
			public HFSFreeSpacesFolderNodeReader(StorageNode storageNode)
				: base(storageNode)
			{
			}

			protected override void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
			{
				// The buffer is parsed only when CanProgress allows it, and CanProgress also
				// receives continue_ by reference.
				if (CanProgress(ref continue_))
					using (MemoryStream stream = new MemoryStream(buffer))
						using (BinaryReader binaryReader = new BinaryReader((Stream)stream))
					{
						// The buffer holds an Int32 that is skipped, then total and current as
						// Int64 values.
						binaryReader.ReadInt32(); //skip
						Int64 total = binaryReader.ReadInt64();
						Int64 current = binaryReader.ReadInt64();
						string[] progCols = null;
						// A current value of 0 shows the item total instead of a percentage, which
						// also avoids dividing by zero.
						if (current == 0)
							progCols = new string[] { strProcessingItems, "", total.ToString() };
						else
						{
							int prog = (int)((100.0 * total) / current);
							string pstr = String.Format("{0} %", prog);
							progCols = new string[] { strProcessingProc, "", pstr };
						}
						node.OnProgress(progCols);
					}
			}
		}

		#endregion

		#region HFSFreeSpacesFolderNodeGenerator class

		public class HFSFreeSpacesFolderNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members
			public StorageNode CreateNode(INode parent,StorageWrapper storage)
			{
				return new HFSFreeSpacesFolderNode(parent,storage);
			}
			#endregion
		}

		#endregion


		#region HFSFreeSpacesFolderNode implementation


		static string[] propertiesNames = new string[]{
			"general_file_size",
			"block",
			"sector"
		};

		internal static List<string> propertiesColumnsNames = new List<string>();

		protected static string strFreeSpacesSearch;

		static HFSFreeSpacesFolderNode()
		{
			// Headers are looked up once for the type.
			strFreeSpacesSearch = resourceManager.GetHeader("Nodes.FreeSpacesSearch");
			foreach (string name in propertiesNames)
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.HFS." + name));
		}
		public override bool AllowVFM
		{
			get { return false; }
		}
		#region ProperyBag fields
		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.HFS.";
			}
		}

		internal override string DefaultPropertyCategory
		{
			get
			{
				return resourceManager.GetHeader("Properties.Category.HFS");
			}
		}

		private bool detectedItems;
		#endregion

		public HFSFreeSpacesFolderNode(INode parent,StorageWrapper storage) : base(parent,storage)
		{
			// Fixed at construction, this flag drives both the icon and the columns.
			detectedItems = storageType.EndsWith("Detected");
		}

		protected override IReader CreateReader()
		{
			return new HFSFreeSpacesFolderNodeReader(this);
		}

		#endregion

		#region IGridNode Members

		public override string IconName
		{
			get
			{
				if (detectedItems)
					return "types";
				return "filesystem_free";
			}
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				// Returning null gives nodes that are not detected items no property columns.
				if (!detectedItems)
					return null;
				return propertiesColumnsNames;
			}
		}

		#endregion
	}
}
