/*
 * Node for an MSN chat contact. It stores the message count from the "message_count" native stream
 * in the inherited counter field, and it exposes four localized grid column headers that all
 * instances share.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;
using LanneTra.CounterLogic;

namespace LanneTra.Nodes.Storage.Chat.MSN
{
	[NodeType("CHAT")]
	public class MSN_ContactNode : CounterStorageNode, IGridNode
	{
		
		private static string[] propertiesNames = new string[]{"from", "to", "chat/msn/message", "time"};            
		        
		private static List<string> propertiesColumnsNames = new List<string>();	
		
		#region IGridNode Members

		public IEnumerable<string> PropertiesColumnsNames
		{
			get {return propertiesColumnsNames; }
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}

		#endregion

		public MSN_ContactNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}		

		#region innerClasses
		public class MSN_ContactNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new MSN_ContactNode(parent, storage);
			}
		}
		#endregion innerClasses

		/// <summary>
		/// Runs once per type and keeps the order of propertiesNames. Each name gets the prefix, so
		/// for example "time" looks up the header "Properties.MSN.contact_time".
		/// </summary>
		static MSN_ContactNode()
		{
            foreach (string name in MSN_ContactNode.propertiesNames)
            {
                MSN_ContactNode.propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.MSN.contact_" + name));
            }

		}

		#region StorageNode Members

		public override string IconName
		{
			get { return "chat_contact"; }
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.MSN.contact_"; }
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			switch (stream.Name)
			{
				case "message_count":
					// The stream value must be a boxed int, or the cast throws
					// InvalidCastException. Any other stream goes to the base handler.
					messageCount = (int)stream.Value;
					break;
				default:
					base.ProcessStream(stream);
					break;
			}
		}
		#endregion
	}
}
