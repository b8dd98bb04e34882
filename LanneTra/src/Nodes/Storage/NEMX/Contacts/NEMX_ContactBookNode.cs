using System.Collections.Generic;

namespace LanneTra.Nodes.Storage.NEMX.Contacts
{
    using NativeWrappers;
    using NodesLogic;
    using UtilsLib.Generic;
    using Model;

    /// <summary>
    /// Address book folder in a mail store. It adds the fixed contact column names shown for its
    /// items.
    /// </summary>
    [NodeType("SkipItem")]
    [NodeType("NEMX")]
    public class NEMX_ContactBookNode : NEMX_FolderNode
    {
        private static List<string> propertiesColumnsNames;

        static NEMX_ContactBookNode()
        {
            // The column headers are loaded once for all instances, in the current resource
            // language. The order here is the column order.
            propertiesColumnsNames = new List<string>();
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_nick_name"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_email"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_first_name"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_last_name"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_country"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_city"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NEMX.contacts_address"));
        }

        public class NEMX_ContactBookNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(NodesLogic.INode parent, NativeWrappers.StorageWrapper storage)
            {
                return new NEMX_ContactBookNode(parent, storage);
            }
        }

        public NEMX_ContactBookNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override string IconName
        {
            get
            {
                return "mailcontacts";
            }
        }

        /// <summary>
        /// A null value means the contact book gives no custom sorting for its items.
        /// </summary>
        public LanneTra.NodesLogic.ISortingValueCreator SortingValueCreator
        {
            get 
            { 
               return null;
            }
        }

        #region IPropertiesColumns Members

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        #endregion
    }
}
