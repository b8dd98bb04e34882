/*
 * Folder node for archive contents. Reading goes through a nested reader whose sort step moves
 * sub-folders ahead of all other entries. Grid column headers are localized under the same
 * "Properties.Archive." prefix the node uses for properties, and they are loaded once per type. A
 * nested generator creates these nodes from a storage.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Archive
{
	[NodeType("Archive")]
	[NodeType("FSFolder")]
	[NodeType("FS")]
	public class ArchiveFolderNode : StorageFolderNode, IGridNode
	{
		internal static GenSortingValueCreator<ArchiveFolderNode> soringValueCreator = new GenSortingValueCreator<ArchiveFolderNode>(typeof(ArchiveFolderNode));

		static string[] propertiesNames = { "archive_size", "archive_packed_size", "archive_ratio", "archive_last_write_time", "archive_attributes" };

		public static List<string> propertiesColumnsNames = new List<string>();

		/// <summary>
		/// Static field initializers run before this body, so propertiesColumnsNames already exists
		/// here. Headers are added in propertiesNames order, which gives five columns.
		/// </summary>
		static ArchiveFolderNode()
		{
			foreach (string propertyName in propertiesNames)
			{
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Archive." + propertyName));
			}
		}

		public ArchiveFolderNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		protected override IReader CreateReader()
		{
			return new ArchiveFolderNodeReader(this);
		}

		public class ArchiveFolderNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new ArchiveFolderNode(parent, storage);
			}

			#endregion
		}

		public override string IconName
		{
			get { return "folder"; }
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.Archive."; }
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return soringValueCreator; }
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get { return propertiesColumnsNames; }
		}

		internal class ArchiveFolderNodeReader : StorageFolderNodeReader
		{
			public ArchiveFolderNodeReader(StorageNode storageNode)
				: base(storageNode)
			{
			}

			protected override void SortNodes()
			{
				// Replaces the base ordering with the folder-first partition below.
				ArchiveFolderNode.SortNodes(node.Nodes);
			}
		}

		/// <summary>
		/// Stable partition done under the collection's lock: ArchiveFolderNode items come first,
		/// everything else after, and each group keeps its original order. For example, [file1,
		/// dirA, file2, dirB] becomes [dirA, dirB, file1, file2]. Other code that locks the
		/// collection never sees it cleared.
		/// </summary>
		internal static void SortNodes(INodeCollection nodes)
		{
			lock (nodes)
			{
				INodeCollection folders = new INodeCollection();
				INodeCollection exfiles = new INodeCollection();

				foreach (INode node in nodes)
					if (node is ArchiveFolderNode)
						folders.Add(node);
					else
						exfiles.Add(node);

				nodes.Clear();
				nodes.AddRange(folders);
				nodes.AddRange(exfiles);
			}
		}
	}
}
