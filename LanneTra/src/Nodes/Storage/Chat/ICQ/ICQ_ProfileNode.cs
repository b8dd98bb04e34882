/*
 * Profile node for chat storages. It is excluded from indexing, turns numeric gender values into
 * localized text, and takes the messages counter from its streams. For storage types starting with
 * "chat/miranda", CreatePropertySpec regroups owner properties into per-protocol categories and
 * the grid gains an extra email column; both members branch on that same prefix. The static
 * constructor builds the localized column lists from two name arrays and fills categoriesMap.
 * ProcessStream keeps the "ContactMessagesCounter" value in messageCount and passes every other
 * stream to the base class.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.Chat.ICQ
{
    [NodeType("ContainsNoBinaryData")]
    [NodeType("CHAT")]
    public class ICQ_ProfileNode : CounterLogic.CounterStorageNode, IGridNode
    {
        public ICQ_ProfileNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {

        }

        /// <summary>
        /// Nodes of this type report that they cannot be indexed.
        /// </summary>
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
                return "chat_profile";
            }
        }

        public class ICQ_ProfileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ICQ_ProfileNode(parent, storage);
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.ICQ.";
            }
        }

        /// <summary>
        /// Gender labels are looked up from the Properties.Skype resource keys.
        /// </summary>
        private static string strUnknownGender = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.unknown");
        private static string strMale = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.male");
        private static string strFemale = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.Skype.contact_gender.female");

        static Dictionary<string, string> categoriesMap = new Dictionary<string, string>();

        /// <summary>
        /// Localized headers used as the values in categoriesMap, one per chat protocol.
        /// </summary>
        internal static string ICQCategory = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ.icq_properties");
        internal static string AIMCategory = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ.aim_properties");
        internal static string MSNCategory = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ.msn_properties");
        internal static string IRCCategory = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ.irc_properties");
        internal static string JABBERCategory = NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ.jabber_properties");

        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object paramVal = val;
            string paramCategory = category;
            // The value must be a boxed int; any other boxed type, or null, makes the unboxing
            // cast throw. Example: 1 becomes the female label, 2 the male label, and 0 or 7 the
            // unknown label.
            if (propertyName == "owner_icq_gender" || propertyName == "ContactGender")
            {
                int intVal = (int)val;
                if (intVal == 1)
                {
                    paramVal = strFemale;
                }
                else if (intVal == 2)
                {
                    paramVal = strMale;
                }
                else
                {
                    paramVal = strUnknownGender;
                }
            }

            // For Miranda storages the category comes from categoriesMap; a name not in the map
            // keeps the passed-in category.
            if (storageType.StartsWith("chat/miranda"))
            {
                // On a miss, TryGetValue sets paramCategory to null, so it is restored from
                // category.
                if (!categoriesMap.TryGetValue(propertyName, out paramCategory))
                    paramCategory = category;
                return base.CreatePropertySpec(propertyName, paramCategory, paramVal);
            }
            // Storages other than Miranda ignore categoriesMap and keep the passed-in category.
            return base.CreatePropertySpec(propertyName, category, paramVal);
        }

        /// <summary>
        /// Resource key suffixes under "Properties.ICQ."; their order is the grid column order.
        /// </summary>
        static string[] propertiesNames = new string[] 
        {
            "ContactNickName",
            "ContactUIN",
            "ContactMessagesCounter",
            "ContactFirstName",
            "ContactLastName",
            "ContactAge",
            "ContactGender"
        };

        /// <summary>
        /// The same columns plus ContactEmail; used for Miranda storages.
        /// </summary>
        static string[] propertiesNamesEx = new string[] 
        {
            "ContactNickName",
            "ContactUIN",
            "ContactMessagesCounter",
            "ContactFirstName",
            "ContactLastName",
            "ContactAge",
            "ContactGender",
            "ContactEmail"
        };

        /// <summary>
        /// Filled once by the static constructor with the localized headers of the two name arrays
        /// above.
        /// </summary>
        static List<string> propertiesColumnsNames = new List<string>();
        static List<string> propertiesColumnsNamesEx = new List<string>();

        /// <summary>
        /// Static field initializers, including the name arrays and the lists declared below, run
        /// before this body, so all of them are ready here. Dictionary.Add throws on a repeated
        /// key, so each property name may appear only once.
        /// </summary>
        static ICQ_ProfileNode()
        {
            foreach (string name in propertiesNames)
            {
                propertiesColumnsNames.Add(NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ." + name));
            }

            foreach (string name in propertiesNamesEx)
            {
                propertiesColumnsNamesEx.Add(NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.ICQ." + name));
            }

            // Seventeen ICQ owner fields, then four AIM, three MSN, three IRC and four Jabber
            // fields: 31 entries in all.
            categoriesMap.Add("owner_icq_age", ICQCategory);
            categoriesMap.Add("owner_icq_city", ICQCategory);
            categoriesMap.Add("owner_icq_email", ICQCategory);
            categoriesMap.Add("owner_icq_external_ip", ICQCategory);
            categoriesMap.Add("owner_icq_first_name", ICQCategory);
            categoriesMap.Add("owner_icq_gender", ICQCategory);
            categoriesMap.Add("owner_icq_internal_ip", ICQCategory);
            categoriesMap.Add("owner_icq_language1", ICQCategory);
            categoriesMap.Add("owner_icq_language2", ICQCategory);
            categoriesMap.Add("owner_icq_language3", ICQCategory);
            categoriesMap.Add("owner_icq_last_name", ICQCategory);
            categoriesMap.Add("owner_icq_nick", ICQCategory);
            categoriesMap.Add("owner_icq_register_time", ICQCategory);
            categoriesMap.Add("owner_icq_uin", ICQCategory);
            categoriesMap.Add("owner_icq_birth_day", ICQCategory);
            categoriesMap.Add("owner_icq_birth_month", ICQCategory);
            categoriesMap.Add("owner_icq_birth_year", ICQCategory);

            categoriesMap.Add("owner_aim_uin", AIMCategory);
            categoriesMap.Add("owner_aim_nick", AIMCategory);
            categoriesMap.Add("owner_aim_first_name", AIMCategory);
            categoriesMap.Add("owner_aim_last_name", AIMCategory);

            categoriesMap.Add("owner_msn_nick", MSNCategory);
            categoriesMap.Add("owner_msn_first_name", MSNCategory);
            categoriesMap.Add("owner_msn_last_name", MSNCategory);

            categoriesMap.Add("owner_irc_nick", IRCCategory);
            categoriesMap.Add("owner_irc_first_name", IRCCategory);
            categoriesMap.Add("owner_irc_last_name", IRCCategory);

            categoriesMap.Add("owner_jabber_uin", JABBERCategory);
            categoriesMap.Add("owner_jabber_nick", JABBERCategory);
            categoriesMap.Add("owner_jabber_first_name", JABBERCategory);
            categoriesMap.Add("owner_jabber_last_name", JABBERCategory);
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case "ContactMessagesCounter":
                    // The stream value must be a boxed int for this cast.
                    messageCount = (int)stream.Value;
                    break;
                default:
                    base.ProcessStream(stream);
                    break;
            }
        }

        #region IGridNode Members

        public ISortingValueCreator SortingValueCreator
        {
            // No sorting value creator is supplied for this grid.
            get { return null; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get
            {
                // Must match the prefix check in CreatePropertySpec so that Miranda storages get
                // the column list that includes the email field.
                if (storageType.StartsWith("chat/miranda"))
                {
                    return propertiesColumnsNamesEx;
                }
                return propertiesColumnsNames;
            }
        }

        #endregion
    }
}
