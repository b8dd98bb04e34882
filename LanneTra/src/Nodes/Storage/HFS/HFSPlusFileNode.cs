/*
 * Node for an HFS+ file. It maps native property names to a General or BSD category for its
 * property view and turns boolean values into "True" or "False" strings. It also supplies four
 * localized column headers and a shared sorting value creator for grid display. The static tables
 * are filled once per type, and a generator class lets the storage node factory create instances.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.HFS
{
	/// <summary>
	/// Реализует ноду, oтображающую файл системы HFS+.
	/// </summary>
	[NodeType("HFS"), NodeType("FS")]
	public class HFSPlusFileNode : DetectingFileNode, IGridNode
	{
		/// <summary>
		/// Создает ноду, oтображающую файл системы HFS+.
		/// </summary>
		/// <param name="parent">Родительская по отношению к создаваемой нода.</param>
		/// <param name="storage">Враппер "Storage" из дерева натива. Определяет состояние создаваемой ноды.</param>
		public HFSPlusFileNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
			// Switches off the inherited pluginProsessingEnable flag for every HFS+ file node.
			pluginProsessingEnable = false;
		}

		/// <summary>
		/// Возвращает признак того, сжимать ли натив-память для данной ноды, как только она становится ExpandStoredChilds == false.
		/// В случае значения true, происходит сжатие.
		/// </summary>
		protected override bool MinimizeNativeMemory
		{
			get
			{
				return base.MinimizeNativeMemory;
			}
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
				return resourceManager.GetHeader("Properties.Category.HFS");
			}
		}

		/// <summary>
		/// A name found in categoriesMap gets that category, and any other name keeps the category
		/// passed in. For example, "BSD_UID" goes under the BSD heading. Booleans are turned into
		/// strings before the base call.
		/// </summary>
		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			string newCategory = null;

			if (!categoriesMap.TryGetValue(propertyName, out newCategory))
			{
				newCategory = category;
			}
			object value = val;
			if (val is bool)
			{
				if ((bool)val)
				{
					value = "True";
				}
				else
				{
					value = "False";
				}
			}
			return base.CreatePropertySpec(propertyName, newCategory, value);
		}

        /// <summary>
        /// Обрабатывает каждый StreamValue полученный с натива.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            base.ProcessStream(stream);
        }

		#region IGridNode Members

		public ISortingValueCreator SortingValueCreator
		{
			get { return soringValueCreator; }
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get { return propertiesColumnsNames; }
		}

		#endregion

						#region staticMembers

		/// <summary>
		/// Static initializers run in textual order before the static constructor, so these headers
		/// are already set when categoriesMap is filled. They need resourceManager to be ready when
		/// the type is first used.
		/// </summary>
		private static string strGeneral = resourceManager.GetHeader("Properties.HFS.general");
		private static string strBSD = resourceManager.GetHeader("Properties.HFS.BSD_info");

		private static Dictionary<string, string> categoriesMap = new Dictionary<string, string>();
		private static GenSortingValueCreator<HFSPlusFolderNode> soringValueCreator = new GenSortingValueCreator<HFSPlusFolderNode>(typeof(HFSPlusFileNode));

		/// <summary>
		/// Column order follows this array. The static constructor adds the "Properties.HFS."
		/// prefix to each name, so "file_id" becomes the key "Properties.HFS.file_id".
		/// </summary>
		private static string[] propertiesNames = new string[]{"file_id",
		"general_file_size",
		"creation_time", "last_access_time"};
		internal static List<string> propertiesColumnsNames = new List<string>();


		static HFSPlusFileNode()
		{
			// Dictionary.Add throws on a duplicate key, so each property name may appear only once
			// here.
			categoriesMap.Add("general_file_name", strGeneral);
			categoriesMap.Add("general_file_class", strGeneral);
			categoriesMap.Add("general_file_size", strGeneral);
			categoriesMap.Add("general_phisical_size", strGeneral);
			categoriesMap.Add("general_start_cluster", strGeneral);
			categoriesMap.Add("creation_time", strGeneral);
			categoriesMap.Add("last_access_time", strGeneral);
			categoriesMap.Add("last_modification_time", strGeneral);
			
			categoriesMap.Add("BSD_security", strBSD);
			categoriesMap.Add("BSD_UID", strBSD);
			categoriesMap.Add("BSD_GID", strBSD);

			foreach (string name in HFSPlusFileNode.propertiesNames)
			{
				HFSPlusFileNode.propertiesColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.HFS." + name));
			}

		}
		#endregion staticMembers


				#region innerClasses
		public class HFSPlusFileNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new HFSPlusFileNode(parent, storage);
			}
		}
		#endregion innerClasses
	}
}
