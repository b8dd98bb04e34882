namespace LanneTra.Nodes.Storage.Chrome
{
	using System.Collections;
	using System.Collections.Generic;

	using dorlafen.Interfaces;

	using UtilsLib.PropertyUtils;

	using LanneTra.NativeWrappers;
	using LanneTra.NodesLogic;
	using LanneTra.Model;
	using SessionsWrapper;

	[NodeType("Chrome")]
	public class ChromeLoginsRootNode : StorageNode, IGridNode
	{
		public ChromeLoginsRootNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		/// <summary>
		/// Chrome login roots are kept out of indexing; only their grid columns are shown.
		/// </summary>
		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		public override string IconName
		{
			get
			{
				return "chrome";
			}
		}

		public class ChromeLoginsRootNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new ChromeLoginsRootNode(parent, storage);
			}
		}
		
		private static string[] propertiesNames;
		
		static ChromeLoginsRootNode()
		{
			// The order of these names fixes the order of the grid columns, and each name is also
			// the suffix of its header resource key, e.g. "origin_url" looks up
			// "Properties.Chrome.origin_url".
			propertiesNames = new string[] { "origin_url", "action_url", "username_element", "username_value", "password_element", "password_value", "submit_element", "created_time" };
			// The column list is built once per process in the static constructor, so headers are
			// resolved in whatever culture is active on first use of the type.
			propertiesColumnsNames = new List<string>();
			
			foreach (string propertiesName in propertiesNames)
			{
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Chrome." + propertiesName));
			}
		}
		
		internal static List<string> propertiesColumnsNames;
		
		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				return null;
			}
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return propertiesColumnsNames;
			}
		}
	}
}
