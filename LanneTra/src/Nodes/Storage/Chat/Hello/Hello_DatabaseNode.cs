/*
 * Chat storage node shown with the chat_hello icon; its nested generator builds one for a given
 * parent and storage wrapper, and everything else is inherited from StorageNode.
 */
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.Hello
{
	[NodeType( "Reports_NotIncludeProperties" )]
	[NodeType( "CHAT" )]
	public class Hello_DatabaseNode : StorageNode
	{
		public Hello_DatabaseNode( INode parent, StorageWrapper storage )
			: base( parent, storage )
		{
		}

		public class Hello_DatabaseNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode( INode parent, StorageWrapper storage )
			{
				// Returns a new node on every call.
				return new Hello_DatabaseNode( parent, storage );
			}
		}

		public override string IconName
		{
			get
			{
				return "chat_hello";
			}
		}
	}
}
