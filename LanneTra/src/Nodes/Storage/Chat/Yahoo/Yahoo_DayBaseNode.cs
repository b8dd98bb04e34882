/*
 * Counter node for a storage item that reads its message count from one named stream and leaves
 * every other stream to the base class. It is never indexable, has a fixed icon, and its generator
 * constructs one node per call.
 */
using LanneTra.CounterLogic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    [NodeType("Reports_NotIncludeProperties")]
    public class Yahoo_DayBaseNode : CounterStorageNode
    {
        /// <summary>
        /// Создает новый экземпляр класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public Yahoo_DayBaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает имя иконки
        /// </summary>
        public override string IconName
        {
            get
            {
                return "chat_daybase";
            }
        }

        /// <summary>
        /// Обрабатывает потоки
        /// </summary>
        /// <param name="stream">поток</param>
        protected override void ProcessStream(IStreamValue stream)
        {
            // Only this exact, case-sensitive name sets messageCount; the value must be a boxed
            // int or the unboxing cast throws. Any other stream follows the base handling.
            if (stream.Name == "yahoo_MessageCounter")
                messageCount = (int)stream.Value;
            else
                base.ProcessStream(stream);
        }

        /// <summary>
        /// Создает новый экземпляр класса
        /// </summary>
        public class Yahoo_DayBaseNodeGenerator : IStorageNodeGenerator
        {
            /// <summary>
            /// Creates a separate node per call with no caching.
            /// </summary>
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Yahoo_DayBaseNode(parent, storage);
            }
        }
    }
}
