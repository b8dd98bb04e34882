/*
 * Chat contact node for the Hello storage type, created by its nested generator from a
 * StorageWrapper. Its grid column headers are looked up once, in the static constructor, from
 * resources under the same prefix that PropertyResourcePrefics returns. All instances share those
 * headers.
 */
using System.Collections.Generic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
	[NodeType("CHAT")]
	public class Hello_ContactNode : StorageNode, IGridNode
	{
		public Hello_ContactNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		public class Hello_ContactNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new Hello_ContactNode(parent, storage);
			}
		}
		private static string[] propertiesNames = new string[] 
        {
			"Messages"
        };

		/// <summary>
		/// Filled once by the static constructor, with one header for each entry of propertiesNames
		/// and in the same order.
		/// </summary>
		private static List<string> propertiesColumnsNames = new List<string>();
		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return propertiesColumnsNames;
			}
		}

		/// <summary>
		/// Returns null, so no sorting value creator is supplied for this grid.
		/// </summary>
		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}

		static Hello_ContactNode()
        {
            foreach (string propertyName in propertiesNames)
			{
				string name = resourceManager.GetHeader("Properties.Hello.contact_" + propertyName);
				propertiesColumnsNames.Add(name);
			}
        }


		public override string IconName
		{
			get { return "chat_contact"; }
		}

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.Hello.contact_";
			}
		}
	}
}
