/*
 * A storage node for Chrome history items, shown in a grid with four localized columns. The nested
 * generator builds the node from a StorageWrapper. The static constructor resolves the column
 * headers once, in the order of propertiesNames.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chrome
{
	[NodeType("Chrome")]
	public class ChromeHistoryRootNode : StorageNode, IGridNode
	{
		#region ChromeHistoryRootNodeGenerator class
		public class ChromeHistoryRootNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members
			public StorageNode CreateNode(INode parent,StorageWrapper storage)
			{
				return new ChromeHistoryRootNode(parent,storage);
			}
			#endregion
		}

		#endregion

		#region ChromeHistoryRootNode implementation

		static string[] propertiesNames =
			new string[]
			{
				"URL",
				"called_from",
				"Title",
				"visit_date"
			};

		internal static List<string> propertiesColumnsNames = new List<string>();

		static ChromeHistoryRootNode()
		{
			// Keys take the form "Properties.Chrome." plus the name, for example
			// "Properties.Chrome.URL".
			foreach (string name in propertiesNames)
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Chrome." + name));
		}

		public ChromeHistoryRootNode(INode parent,StorageWrapper storage) : base(parent,storage)
		{
		}

		#endregion

		#region IGridNode Members
		public override string IconName
		{
			get
			{
				return "chrome";
			}
		}

		#endregion

		#region Other IGridNode implementation
		public ISortingValueCreator SortingValueCreator
		{
			// No sorting value creator is supplied for this grid.
			get { return null; }
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get { return propertiesColumnsNames; }
		}
		#endregion

		#region property does node can be indexed
		public override bool CanBeIndexed
		{
			// These nodes are excluded from indexing.
			get { return false; }
		}
		#endregion
	}
}
