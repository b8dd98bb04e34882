/*
 * Defines a chat profile node that keeps all base storage-node behaviour and changes only its icon
 * and the resource prefix for its properties. Its nested generator builds the node from a parent
 * and a storage wrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
	[NodeType("CHAT")]
	public class Hello_ProfileNode : LanneTra.NodesLogic.StorageNode
	{
        public class Hello_ProfileNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
            {
                return new Hello_ProfileNode(parent, storage);
            }

            #endregion
        }
        public Hello_ProfileNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage) : base(parent, storage)
		{
		}

		public override string IconName
		{
			get { return "chat_profile"; }
		}

        internal override string PropertyResourcePrefics
        {
            get
            {
                // Resource keys for this node's properties start with this string.
                return "Properties.Hello.profile_";
            }
        }
	}
}
