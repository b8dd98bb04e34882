/*
 * Chat-tagged tree node for a storage item with a fixed icon key and indexing turned off. A nested
 * stateless generator builds one node per call from a parent node and a StorageWrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib;
using LanneTra.CounterLogic;

namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    [NodeType("Reports_NotIncludeProperties")]
    public class Yahoo_DatabaseNode : StorageNode
    {
        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public Yahoo_DatabaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        /// <summary>
        /// Имя иконки
        /// </summary>
        public override string IconName
        {
            get { return "chat_yahoo"; }
        }

        /// <summary>
        /// False for every instance.
        /// </summary>
        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Each call returns a new node; no instance is reused.
        /// </summary>
        public class Yahoo_DatabaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Yahoo_DatabaseNode(parent, storage);
            }
        }
    }
}
