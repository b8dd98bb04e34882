/*
 * Describes a Skype file-transfer history node shown as a grid. The static constructor turns eight
 * property keys into localized column headers once per type, and the IGridNode members expose
 * those headers with no sorting support.
 */
using System.Collections.Generic;

using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.Skype
{
	[NodeType( "CHAT" )]
	[NodeType( "ContainsNoBinaryData" )]
	public class Skype_TransferBaseNode : StorageNode, IGridNode
	{
		#region IGridNode Members

		private static string[] propertiesNames =
		{
			"file_name",
			"remote_id",
			"remote_name",
			"time",
			"sent_size",
			"recieved_size",
			"incoming",
			"full_path"
		};
		private static List<string> propertiesColumnsNames = new List<string>();

		static Skype_TransferBaseNode()
		{
			foreach( string propertyName in propertiesNames )
				propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.Skype.transfer_" + propertyName ) );
		}

		/// <summary>
		/// The new modifier hides the base member, so this null creator is reached through
		/// IGridNode or a Skype_TransferBaseNode reference, not through a StorageNode reference.
		/// </summary>
		public new ISortingValueCreator SortingValueCreator
		{
			get
			{
				return null;
			}
		}

		public new IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return propertiesColumnsNames;
			}
		}
		#endregion

		public Skype_TransferBaseNode( INode parent, StorageWrapper storage ) : base( parent, storage ) { }

		public class Skype_TransferBaseNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode( INode parent, StorageWrapper storage )
			{
				return new Skype_TransferBaseNode( parent, storage );
			}

		}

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
				return "chat_transfer_history";
			}
		}
	}
}
