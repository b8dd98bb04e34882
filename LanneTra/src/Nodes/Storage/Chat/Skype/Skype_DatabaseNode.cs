/*
 * Chat storage node shown with the chat_skype icon that reports it cannot be indexed; its nested
 * generator builds one for a given parent and storage wrapper.
 */
using System;

using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.Chat.Skype
{
	[NodeType( "CHAT" )]
	[NodeType( "Reports_NotIncludeProperties" )]
	[NodeType( "ContainsNoBinaryData" )]
	public class Skype_DatabaseNode : StorageNode
	{
		public Skype_DatabaseNode( INode parent, StorageWrapper storage ) : base( parent, storage ) { }

		public class Skype_DatabaseNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode( INode parent, StorageWrapper storage )
			{
				// Returns a new node on every call.
				return new Skype_DatabaseNode( parent, storage );
			}

		}

		public override String IconName
		{
			get
			{
				return "chat_skype";
			}
		}
		
		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}
	}
}
