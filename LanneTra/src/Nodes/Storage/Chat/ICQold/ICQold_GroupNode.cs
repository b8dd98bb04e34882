/*
 * Storage tree node that also serves as a grid. Its column headers are five resource strings for
 * contact fields, read once into a static list that every instance shares and hands out directly.
 * It supplies no sorting value creator and is never indexable.
 */
using System.Collections.Generic;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.CounterLogic;

namespace LanneTra.Nodes.Storage.Chat.ICQold
{
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    public class ICQold_GroupNode : StorageNode, IGridNode
    {
        static List<string> propertiesColumnsNames = new List<string>();
        /// <summary>
        /// Runs once before the type is first used, so the main model's resource manager must
        /// already exist; an exception here surfaces as a TypeInitializationException and leaves
        /// the type unusable. The order uin, nickname, message counter, first name, last name is
        /// the column order.
        /// </summary>
        static ICQold_GroupNode()
        {
            propertiesColumnsNames.Add(Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_contact_uin"));
            propertiesColumnsNames.Add(Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_contact_nickname"));
            propertiesColumnsNames.Add(Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_contact_messageCounter"));
            propertiesColumnsNames.Add(Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_contact_firstname"));
            propertiesColumnsNames.Add(Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_contact_lastname"));
        }

        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public ICQold_GroupNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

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
            get { return "chat_conferences"; }
        }

        /// <summary>
        /// Always null; no sorting value creator is provided for this grid.
        /// </summary>
        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the shared static list itself, not a copy.
        /// </summary>
        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        public class ICQold_GroupNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ICQold_GroupNode(parent, storage);
            }
        }
    }
}
