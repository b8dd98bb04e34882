/*
 * Represents the root of an HFS file system in the storage tree. Its reader sorts children with
 * HFSPlusFolderNode.SortNodes. Property categories come from categoriesMap, with the passed
 * category as fallback. Grid columns and sorting reuse HFSPlusFolderNode's definitions, but only
 * when this root's own parent is also an HFSRootNode.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces;
using UtilsLib;

namespace LanneTra.Nodes.Storage.HFS
{
	[NodeType("FS")]
	[NodeType("HFS")]
	public class HFSRootNode : FileCounterNode, IGridNode
	{
		#region Members
		/// <summary>
		/// The static constructor turns each of these names into a localized column header by
		/// prefixing "Properties.HFS.".
		/// </summary>
		private static string[] propertiesNames = { "hfs_block_size", "hfs_type" };
		static internal List<string> propertiesColumnsNames;

		object sycCurrentNodeRead = new object();
		#endregion
		#region Constructors
		public HFSRootNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}
		#endregion

		#region Overrides

		protected override IReader CreateReader()
		{
			return new HFSRootNodeReader(this);
		}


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
				return BaseContainerNode.resourceManager.GetHeader("Properties.Category.HFS");
			}
		}

		public override string IconName
		{
			get { return "filesystem"; }
		}

		/// <summary>
		/// TryGetValue sets c to null on a miss, so the reassignment is what keeps the caller's
		/// category for unmapped names.
		/// </summary>
		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			string c;
			if (!categoriesMap.TryGetValue(propertyName, out c))
				c = category;
			return base.CreatePropertySpec(propertyName, c, val);
		}
		#endregion

		#region Grid
		private static Dictionary<string, string> categoriesMap = new Dictionary<string, string>();
		/// <summary>
		/// Runs once per type before first use. It fills propertiesColumnsNames in the same order
		/// as propertiesNames.
		/// </summary>
		static HFSRootNode()
		{
			propertiesColumnsNames = new List<string>();

			foreach (string propertyName in propertiesNames)
			{
				propertiesColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.HFS." + propertyName));
			}
		}
		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				// Returns null unless this root is nested directly under another HFS root. In that
				// case the folder node's sorter is used.
				if (Parent is HFSRootNode)
				{
					return HFSPlusFolderNode.sortingValueCreator;
				}
				return null;
			}
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				// Gated the same way as SortingValueCreator: a null result means no grid columns
				// for a root whose parent is not an HFS root.
				if (Parent is HFSRootNode)
				{
					return HFSPlusFolderNode.propertiesColumnsNames;
				}
				return null;
			}
		}
		#endregion

		#region Generator Class

		public class HFSRootNodeGenerator : IStorageNodeGenerator
		{

			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new HFSRootNode(parent, storage);
			}

			#endregion
		}
		#endregion

		#region HFSRootNodeReader Class
		
		internal class HFSRootNodeReader : FileCounterNodeReader
		{
			public HFSRootNodeReader(StorageNode storageNode) :
				base(storageNode)
			{
			}

			/// <summary>
			/// Children of the root are ordered with the same routine used for HFS+ folders.
			/// </summary>
			protected override void SortNodes()
			{
				HFSPlusFolderNode.SortNodes(node.Nodes);
			}
		}
		#endregion
	}
}
