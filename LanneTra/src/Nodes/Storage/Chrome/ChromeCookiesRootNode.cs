/*
 * Root storage node for a cookie store, with its own icon and a fixed set of seven grid columns.
 * It cannot be indexed and has no sorting value creator. Its nested generator builds the node from
 * a StorageWrapper for the storage node factory.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using dorlafen.Interfaces;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.Chrome
{
	/// <summary>
	/// Root node "Chrome Cookies"
	/// </summary>
	[NodeType("Chrome")]
	public class ChromeCookiesRootNode : StorageNode, IGridNode
	{
		/// <summary>
		/// Key suffixes for the column headers; their order here is the column order.
		/// </summary>
		private static string[] propertiesNames = { "name", "path", "host_key", "value", "expire_date", "access_time", "created_time" };
		internal static List<string> propertiesColumnsNames;

		/// <summary>
		/// Runs once for the type, so every instance shares one header list, built by looking up
		/// "Properties.Chrome." plus each name.
		/// </summary>
		static ChromeCookiesRootNode()
		{
			propertiesColumnsNames = new List<string>();
			foreach (string s in propertiesNames)
				propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Chrome." + s));
		}
		
		public ChromeCookiesRootNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		#region StorageNode members

		/// <summary>
		/// This icon will be shwon for root node "Chrome Cookies"
		/// </summary>
		public override string IconName
		{
			get { return "chrome"; }
		}

		/// <summary>
		/// Cant be indexed without new StorageRoot
		/// </summary>
		override public bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get { return propertiesColumnsNames; }
		}
		#endregion

		// Node generators of various types

		#region ChromeCookiesRootNodeGenerator
		public class ChromeCookiesRootNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new ChromeCookiesRootNode(parent, storage);
			} 
			#endregion
		}
		#endregion
	
	}
}
