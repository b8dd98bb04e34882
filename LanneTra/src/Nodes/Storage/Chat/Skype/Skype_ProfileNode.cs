/*
 * Shows a chat profile whose properties get readable values: gender codes become localized words,
 * birthdays become short dates, and indexed e-mail keys get a one-based number. The message
 * counter stream is absorbed into the inherited counter instead of becoming a property, and a
 * nested generator creates the node.
 */
using LanneTra.CounterLogic;
using LanneTra.Nodes.Storage.Chat.Skype;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.PropertyUtils;
using LanneTra.Utils;

namespace LanneTra.Nodes.Storage.Chat.Skype
{
    [NodeType("CHAT"), NodeType("ContainsNoBinaryData")]
    public class Skype_ProfileNode : CounterStorageNode
    {

        /// <summary>
        /// Read once when the class is initialized; these keys share the Properties.Skype.contact_
        /// prefix that PropertyResourcePrefics returns.
        /// </summary>
        private static string strUnknownGender = BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.unknown");
        private static string strMale = BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.male");
        private static string strFemale = BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.female");

        public Skype_ProfileNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class Skype_ProfileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Skype_ProfileNode(parent, storage);
            }
        }

        public override bool CanBeIndexed { get { return false; } }

        public override string IconName
        {
            get { return "chat_profile"; }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Skype.contact_";
            }
        }

        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object value = val;

            switch (propertyName)
            {
                case "gender":
                    // The value must be a boxed int; 1 maps to male, 2 to female, and any other
                    // code, including 0, to unknown.
                    int valInt = (int)val;
                    if (valInt == 1)
                        value = strMale;
                    else if (valInt == 2)
                        value = strFemale;
                    else
                        value = strUnknownGender;
                    break;
                case "birthday":
                    DateTimeCaster dtc = val as DateTimeCaster;
                    if (dtc != null)
                    {
                        // Only a DateTimeCaster is reformatted, from its UTC value into the
                        // current culture's short date form; any other value is shown unchanged.
                        value = dtc.ValueUtc.ToShortDateString();
                    }
                    break;
            }
            if (propertyName.StartsWith("email_"))
            {
                string strIndex = propertyName.Substring("email_".Length);
                // The suffix after email_ must be an integer, so email_0 gives index 1; a
                // non-numeric suffix makes int.Parse throw.
                int index = int.Parse(strIndex);
                index++;

                return CreatePropertySpecDirectFormatted("email_", category, value, index);
            }

            return base.CreatePropertySpec(propertyName, category, value);
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            // В ноде не стоит отображать сообщения, так как их потом в целом списке видно.
            if (stream.Name == "messagesCounter")
            {
                // messageCount is inherited; returning here keeps the stream from reaching the
                // base handling.
                messageCount = (int)stream.Value;
                return;
            }
            base.ProcessStream(stream);
        }
    }
}
