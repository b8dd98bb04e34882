/*
 * Tree node for a contact record that extends the counter node. It takes its message count from
 * one dedicated stream instead of the base handling, shows a birth date value as a short date
 * string, and gives the resource prefix under which its property headers are looked up.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib;
using LanneTra.CounterLogic;

namespace LanneTra.Nodes.Storage.Chat.ICQold
{
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
   public class ICQold_ContactNode : CounterStorageNode
    {
        /// <summary>
        /// Создает новый экземпляк класса
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="storage"></param>
        public ICQold_ContactNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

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
            get { return "chat_contact"; }
        }

        /// <summary>
        /// Same prefix as the column header keys built by ICQold_GroupNode, e.g.
        /// "Properties.ICQ_99_2003a." followed by "icq99_03a_contact_uin".
        /// </summary>
        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.ICQ_99_2003a.";
            }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            // The cast unboxes, so the stream value must be a boxed int; a boxed long or a null
            // throws here. Every other stream name goes to the base handler unchanged.
            if (stream.Name == "icq99_03a_contact_messageCounter")
                messageCount = (int)stream.Value;
            else
                base.ProcessStream(stream);
        }

        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            var displayValue = val;
            switch (propertyName)
            {
                case "icq99_03a_contact_birth":
                    // Only a DateTimeCaster is converted, to its UTC value as a current-culture
                    // short date with the time dropped; any other value under this name is shown
                    // as it is.
                    var tmp = val as DateTimeCaster;
                    if (tmp != null)
                        displayValue = tmp.ValueUtc.ToShortDateString();
                    break;
            }
            return base.CreatePropertySpec(propertyName, category, displayValue);
        }

        public class ICQold_ContactNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ICQold_ContactNode(parent, storage);
            }
        }
    }
}
