/*
 * Wraps one storage item as a chat-tagged tree node with a fixed icon key and indexing turned off.
 * The nested generator creates a new instance for each parent and StorageWrapper it is given.
 */
using UtilsLib;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.ICQold
{
    [NodeType("Reports_NotIncludeProperties")]
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    public class ICQold_DatabaseNode : StorageNode
    {
        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public ICQold_DatabaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        /// <summary>
        /// Returns false regardless of the storage contents.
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
            get { return "chat_isq"; }
        }

        /// <summary>
        /// Stateless factory; each CreateNode call constructs a separate node.
        /// </summary>
        public class ICQold_DatabaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ICQold_DatabaseNode(parent, storage);
            }
        }
    }
}
