/*
 * Storage tree node that acts as a grid whose seven column headers are looked up once from
 * resource keys built from a fixed list of short property names. The headers are shared by all
 * instances, indexing is off and no sorting value creator is given.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib;
using LanneTra.CounterLogic;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    public class Skype_HistoryBaseNode : StorageNode, IGridNode
    {
        /// <summary>
        /// The order here is the column order; each name is appended to
        /// "Properties.Skype.history_", so "nick" gives the key "Properties.Skype.history_nick".
        /// </summary>
        static string[] propertiesNames = { "nick", "name", "time", "incoming", "phone", "length", "description" };

        static List<string> propertiesColumnsNames = new List<string>();

        /// <summary>
        /// Static field initializers run before this body, so propertiesNames and the list already
        /// exist when the loop reads and fills them.
        /// </summary>
        static Skype_HistoryBaseNode()
        {
            foreach (var pName in propertiesNames)
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Skype.history_" + pName));
        }

        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public Skype_HistoryBaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        /// <summary>
        /// Имя иконки
        /// </summary>
        public override string IconName
        {
            get { return "chat_history"; }
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null for every instance.
        /// </summary>
        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        public class Skype_HistoryBaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Skype_HistoryBaseNode(parent, storage);
            }
        }
    }
}
