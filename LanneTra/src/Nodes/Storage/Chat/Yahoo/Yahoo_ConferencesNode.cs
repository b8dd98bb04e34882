/*
 * Defines a chat storage node for conferences that takes all its behaviour from StorageNode except
 * a fixed icon name and exclusion from indexing. A nested generator builds one such node per
 * CreateNode call.
 */
namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;

    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    public class Yahoo_ConferencesNode : StorageNode
    {

		public Yahoo_ConferencesNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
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
                return "chat_conferences";
            }
        }

        public class Yahoo_ConferencesNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            /// <summary>
            /// Returns a new node each time; nothing is cached or reused.
            /// </summary>
            public StorageNode CreateNode(LanneTra.NodesLogic.INode parent, LanneTra.NativeWrappers.StorageWrapper storage)
            {
                return new Yahoo_ConferencesNode(parent, storage);
            }

            #endregion
        }
    }
}
