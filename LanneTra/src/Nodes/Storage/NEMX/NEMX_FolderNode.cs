using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib;
using LanneTra.Model;
using UtilsLib.PropertyUtils;


namespace LanneTra.Nodes.Storage.NEMX
{
    /// <summary>
    /// Mailbox folder node whose icon is chosen once, from its storage type, at construction.
    /// </summary>
    [NodeType(NodesLogic.NodeType.SkipItem)]
    [NodeType(NodesLogic.NodeType.NEMX)]
    [NodeType(NodesLogic.NodeType.GridOptions, Data = typeof(NEMX_Config))]
    public class NEMX_FolderNode : NEMX_MailboxNode
    {
        #region Variables-----------------------------------------------------
        /// <summary>
        /// Fallback icon for any storage type not matched in the constructor switch.
        /// </summary>
        string iconName = "mailfolder";
        #endregion -----------------------------------------------------

        #region Constructor-----------------------------------------------------
        public NEMX_FolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            // Matching is exact and case-sensitive on the full storage type string; an unlisted
            // folder keeps the generic "mailfolder" icon.
            switch (storageType)
            {
                case "NEMX/Folder/Sent Items":
                    iconName = "mailsent";
                    break;
                case "NEMX/Folder/Calendar":
                    iconName = "mailcalendar";
                    break;
                case "NEMX/Folder/Contacts":
                    iconName = "mailcontacts";
                    break;
                case "NEMX/Folder/Drafts":
                    iconName = "maildrafts";
                    break;
                case "NEMX/Folder/Journal":
                    iconName = "mailjournal";
                    break;
                case "NEMX/Folder/Notes":
                    iconName = "mailnotes";
                    break;
                case "NEMX/Folder/Tasks":
                    iconName = "mailtasks";
                    break;
                // Trash and Deleted Items share one icon, so both kinds of folder look the same in
                // the tree.
                case "NEMX/Folder/Trash":
                    iconName = "mailtrash";
                    break;
                case "NEMX/Folder/Deleted Items":
                    iconName = "mailtrash";
                    break;
                case "NEMX/Folder/Inbox":
                    iconName = "mailinbox";
                    break;
                case "NEMX/Folder/Outbox":
                    iconName = "mailoutbox";
                    break;
            }
		}

        
        #endregion -----------------------------------------------------

        #region Properties ------------------------------------------------

        public override string IconName
        {
            get
            {
                return iconName;
            }
        }

        #endregion -----------------------------------------------------



        #region NEMX_FolderNodeGenerator class -----------------
        /// <summary>
        /// Factory the storage node factory uses to build this node for a given storage.
        /// </summary>
        public class NEMX_FolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_FolderNode(parent, storage);
            }

        }
        #endregion -----------------
    }
}
