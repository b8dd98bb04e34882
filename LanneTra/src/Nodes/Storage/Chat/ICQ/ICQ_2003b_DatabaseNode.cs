/*
 * Wraps one storage item as a chat-tagged tree node that reports itself as not indexable and shows
 * a fixed icon key. The nested generator is the factory that builds the node from a parent node
 * and a StorageWrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.ICQ
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    [NodeType("Reports_NotIncludeProperties")]
    public class ICQ_2003b_DatabaseNode : StorageNode
    {
        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public ICQ_2003b_DatabaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        /// <summary>
        /// Constant false for every instance of this node type.
        /// </summary>
        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Имя иконки
        /// </summary>
        public override string IconName
        {
            get { return "chat_isq2003"; }
        }

        /// <summary>
        /// Builds a new node on each call; nothing is cached or shared between calls.
        /// </summary>
        public class ICQ_2003b_DatabaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ICQ_2003b_DatabaseNode(parent, storage);
            }
        }
    }
}
