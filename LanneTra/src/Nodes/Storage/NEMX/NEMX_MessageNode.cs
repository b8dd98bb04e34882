/*
 * Models one stored email message. The storage layer feeds named streams to ProcessStream, which
 * caches each value in a field, and the IEmailMessage properties return those fields directly.
 * CreatePropertySpec turns raw codes into localized labels and files each property under a
 * category from the static categoriesMap. Child parts and nested messages come from the
 * NEMX_MessageNodeReader built by CreateReader, so those properties are null until a reader
 * exists. A nested message can promote its parent message to a container and raise
 * AttachedMessageSelected on it. Dispose nulls the cached strings after base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using dorlafen.Interfaces.Email;
using UtilsLib;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using static LanneTra.Nodes.Storage.NEMX.Names;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.NEMX
{

    [NodeType("SkipItem")]
    [NodeType("NEMX")]
	public partial class NEMX_MessageNode : StorageNode, IEmailMessage
    {
		/// <summary>
		/// Each field keeps the default below until ProcessStream receives the stream of the same
		/// name, so a false, zero or empty value can also mean the stream never arrived.
		/// </summary>
		private bool encrypted = false;
        private bool fromMe = false;
        private bool hasAttachments = false;
        /// <summary>
        /// Set only by the constructor, which moves a true hasAttachments here for soft-deleted
        /// items from the pst_import plugin.
        /// </summary>
        private bool hadAttachments = false;
        private int importance = 0;
        private int messageSize = 0;
        private int priority = 0;
        private bool read = false;
        private bool replyRequested = false;
        private int sensitivity = 0;
        private bool softDeleted = false;
        /// <summary>
        /// Fed by the is_flaged stream and exposed as IsFlaged.
        /// </summary>
        private bool isFalged = false;
        private bool unmodified = false;
        private bool has_unicode_rfc = false;
        /// <summary>
        /// Left at the enum's default value when no item_class stream is processed.
        /// </summary>
        private ItemClass itemClass;
        /// <summary>
        /// Set only by SetMessageAsContainer and never reset, so a message once promoted stays a
        /// container and CanBeCleaned stays false for it.
        /// </summary>
        private bool isContainer = false;

        private string from = String.Empty;
        private string internetMessageId = String.Empty;
        private string messageClass = String.Empty;
        private string auxInfo = String.Empty;
        private string to = String.Empty;
        private string senderEmail = String.Empty;
        private string senderName = String.Empty;
        private string representSenderEmail = String.Empty;
        private string representSenderName = String.Empty;
        /// <summary>
        /// Null means no attachments_count stream was processed; zero is a real count.
        /// </summary>
        private int? attachmentsCount = null;
        /// <summary>
        /// Filled from the grp_to, grp_cc and grp_bcc streams. Unlike to, these are stored as
        /// given, so they can become null.
        /// </summary>
        private string to_with_groups = String.Empty;
        private string cc_with_groups = String.Empty;
        private string bcc_with_groups = String.Empty;

        /// <summary>
        /// DateTime.MinValue marks a date whose stream never arrived.
        /// </summary>
        private DateTime creationDate = DateTime.MinValue;
        private DateTime sentDate = DateTime.MinValue;
        private DateTime receivedDate = DateTime.MinValue;
        private DateTime modificationDate = DateTime.MinValue;
        private DateTime deletedDate = DateTime.MinValue;
        private string subject = String.Empty;

        /// <summary>
        /// Localized labels are looked up once, in static field initializers that run before the
        /// static constructor reads them.
        /// </summary>
        static string strCategoryNEMX = resourceManager.GetHeader("Properties.Category.NEMX");
        static string strCategorySender = resourceManager.GetHeader("Properties.Category.NEMX.Sender");
        static string strCategoryRecipients = resourceManager.GetHeader("Properties.Category.NEMX.Recipients");
        static string strCategorySubject = resourceManager.GetHeader("Properties.Category.NEMX.Subject");
        static string strCategoryMessageFlags = resourceManager.GetHeader("Properties.Category.NEMX.MessageFlags");
        static string strCategoryDates = resourceManager.GetHeader("Properties.Category.NEMX.Dates");
        static string strCategoryAdditionalInfo = resourceManager.GetHeader("Properties.Category.NEMX.AdditionalInfo");
        static string strCategoryRepresentSender = resourceManager.GetHeader("Properties.Category.NEMX.RepresentSender");

        static string strPriorityHigh = resourceManager.GetHeader("Properties.NEMX.priority.High");
        static string strPriorityNormal = resourceManager.GetHeader("Properties.NEMX.priority.Normal");
        static string strPriorityLow = resourceManager.GetHeader("Properties.NEMX.priority.Low");

        static string strImportanceHigh = resourceManager.GetHeader("Properties.NEMX.importance.High");
        static string strImportanceNormal = resourceManager.GetHeader("Properties.NEMX.importance.Normal");
        static string strImportanceLow = resourceManager.GetHeader("Properties.NEMX.importance.Low");

        static string strSensitivityPersonal = resourceManager.GetHeader("Properties.NEMX.sensitivity.Personal");
        static string strSensitivityPrivate = resourceManager.GetHeader("Properties.NEMX.sensitivity.Private");
        static string strSensitivityConfidential = resourceManager.GetHeader("Properties.NEMX.sensitivity.Confidential");
        static string strSensitivityNormal = resourceManager.GetHeader("Properties.NEMX.sensitivity.Normal");
        static string strSensitivitySecret = resourceManager.GetHeader("Properties.NEMX.sensitivity.Secret");
        static string strSensitivityTopSecret = resourceManager.GetHeader("Properties.NEMX.sensitivity.TopSecret");
        static string strSensitivityForYourEyesOnly = resourceManager.GetHeader("Properties.NEMX.sensitivity.ForYourEyesOnly");

        /// <summary>
        /// Maps a stream or property name to the category it is shown under. Names not listed keep
        /// the category the caller passes to CreatePropertySpec.
        /// </summary>
        protected static Dictionary<string, string> categoriesMap = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so adding a name twice here would make the type
        /// fail to initialize.
        /// </summary>
        static NEMX_MessageNode()
        {
            categoriesMap.Add("from_me", strCategorySender);
            categoriesMap.Add("from", strCategorySender);
            categoriesMap.Add("sender_addr_type", strCategorySender);
            categoriesMap.Add("sender_email", strCategorySender);
            categoriesMap.Add("sender_name", strCategorySender);

            categoriesMap.Add("to", strCategoryRecipients);
            categoriesMap.Add("cc", strCategoryRecipients);
            categoriesMap.Add("bcc", strCategoryRecipients);

            categoriesMap.Add("subject", strCategorySubject);

            categoriesMap.Add("read", strCategoryMessageFlags);
            categoriesMap.Add("importance", strCategoryMessageFlags);
            categoriesMap.Add("has_attachments", strCategoryMessageFlags);
            categoriesMap.Add("unmodified", strCategoryMessageFlags);
            categoriesMap.Add("soft_deleted", strCategoryMessageFlags);
            categoriesMap.Add("is_flaged", strCategoryMessageFlags);
            categoriesMap.Add("encrypted", strCategoryMessageFlags);
            categoriesMap.Add("reply_requested", strCategoryMessageFlags);
            categoriesMap.Add("sensitivity", strCategoryMessageFlags);
            categoriesMap.Add("priority", strCategoryMessageFlags);

            categoriesMap.Add("creation_date", strCategoryDates);
            categoriesMap.Add("deleted_date", strCategoryDates);
            categoriesMap.Add("send_date", strCategoryDates);
            categoriesMap.Add("received_date", strCategoryDates);
            categoriesMap.Add("modification_date", strCategoryDates);

            categoriesMap.Add("message_class", strCategoryAdditionalInfo);
            categoriesMap.Add("internet_message_id", strCategoryAdditionalInfo);
            categoriesMap.Add("aux_info", strCategoryAdditionalInfo);
            categoriesMap.Add("message_size", strCategoryAdditionalInfo);

            categoriesMap.Add("represent_sender_email", strCategoryRepresentSender);
            categoriesMap.Add("represent_sender_name", strCategoryRepresentSender);
        }

        /// <summary>
        /// The check can only see true flags if streams were already delivered during the base
        /// constructor through the virtual ProcessStream. Field initializers run before the base
        /// constructor, so such values are not reset afterwards. When it applies, HasAttachments
        /// reads false and HadAttachments true, which changes CanBeCleaned and
        /// CanContainSortedItems because both read hasAttachments.
        /// </summary>
        public NEMX_MessageNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            if (hasAttachments && softDeleted && this.PluginId == "pst_import")
            {
                hadAttachments = true;
                hasAttachments = false;
            }
        }

        /// <summary>
        /// The child-part properties below cast the base reader back to NEMX_MessageNodeReader, so
        /// the reader must be of this type.
        /// </summary>
        protected override IReader CreateReader()
        {
            return new NEMX_MessageNodeReader(this);
        }

        /// <summary>
        /// A message may be cleaned only when it has no attachments, has not been promoted to a
        /// container, and is not itself nested inside another message.
        /// </summary>
        protected override bool CanBeCleaned
        {
            get { return (!this.hasAttachments) && (!this.isContainer) && !(this.Parent is NEMX_MessageNode); }
        }

        public override bool IsContainer
        {
            get { return isContainer; }
        }

        /// <summary>
        /// Only a message flagged as having attachments accepts sorted items.
        /// </summary>
        public override bool CanContainSortedItems
        {
            get { return this.hasAttachments; }
        }

        public override string IconName
        {
            get { return "mail"; }
        }

        /// <summary>
        /// Top-level messages minimize native memory; messages nested inside another message do
        /// not.
        /// </summary>
        protected override bool MinimizeNativeMemory
        {
            get { return !(this.Parent is NEMX_MessageNode); }
        }

        #region properties stuff

        internal override string PropertyResourcePrefics
        {
            get { return "Properties.NEMX."; }
        }

        internal override string DefaultPropertyCategory
        {
            get
            {
                return strCategoryNEMX;
            }
        }

        /// <summary>
        /// Turns the raw stream value into the shown value, then picks the category. Priority uses
        /// -1/0/1 for Low/Normal/High, while importance uses 0/1/2 for Low/Normal/High, so priority
        /// 0 and importance 1 both read Normal. Sensitivity maps 0 to Normal and 1 through 6 to
        /// Personal, Private, Confidential, Secret, TopSecret and ForYourEyesOnly. A code outside
        /// these ranges, such as priority 2, is shown as the raw integer. The casts throw if the
        /// boxed value is not exactly an int or a bool.
        /// </summary>
        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object objValue = val;
            switch (propertyName)
            {
                case "priority":
                    int pr = (int)val;
                    if (pr == 1)
                        objValue = strPriorityHigh;
                    else if (pr == 0)
                        objValue = strPriorityNormal;
                    else if (pr == -1)
                        objValue = strPriorityLow;
                    break;
                case "importance":
                    int i = (int)val;
                    if (i == 0)
                        objValue = strImportanceLow;
                    else if (i == 1)
                        objValue = strImportanceNormal;
                    else if (i == 2)
                        objValue = strImportanceHigh;
                    break;
                case "sensitivity":
                    int sens = (int)val;
                    if (sens == 0)
                        objValue = strSensitivityNormal;
                    else if (sens == 1)
                        objValue = strSensitivityPersonal;
                    else if (sens == 2)
                        objValue = strSensitivityPrivate;
                    else if (sens == 3)
                        objValue = strSensitivityConfidential;
                    else if (sens == 4)
                        objValue = strSensitivitySecret;
                    else if (sens == 5)
                        objValue = strSensitivityTopSecret;
                    else if (sens == 6)
                        objValue = strSensitivityForYourEyesOnly;
                    break;
                case "unmodified":
                    // Shown inverted: a stored unmodified of true is displayed as false, while the
                    // Unmodified property still returns the stored value.
                    objValue = !((bool)val);
                    break;
            }
            // TryGetValue sets cat to null when the name is missing, so the caller's category must
            // be restored afterwards. For example, subject maps to the Subject label, while grp_to
            // keeps the category that was passed in.
            string cat = category;
            if (!categoriesMap.TryGetValue(propertyName, out cat))
                cat = category;
            return base.CreatePropertySpec(propertyName, cat, objValue);
        }

        #endregion



        /// <summary>
        /// Each known stream name stores its value and returns, so base.ProcessStream only sees
        /// names not handled here. The from, to and subject strings, and the sender and
        /// represent-sender strings, turn null into an empty string. internet_message_id,
        /// message_class, aux_info and the grp_ strings are stored as given and may be null. The
        /// int and bool casts throw when the value has a different boxed type.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case "creation_date":
                    // The double cast first unboxes to DateTimeCaster, then applies its conversion
                    // to DateTime.
                    creationDate = (DateTime)(DateTimeCaster)stream.Value;
                    return;
                case "encrypted":
                    encrypted = (bool)stream.Value;
                    return;
                case "from":
                    from = (string)stream.Value;
                    if (from == null)
                        from = String.Empty;
                    return;
                case "from_me":
                    fromMe = (bool)stream.Value;
                    return;
                case "has_attachments":
                    hasAttachments = (bool)stream.Value;
                    return;
                case "importance":
                    importance = (int)stream.Value;
                    return;
                case "internet_message_id":
                    internetMessageId = (string)stream.Value;
                    return;
                case "message_class":
                    messageClass = (string)stream.Value;
                    return;
                case "message_size":
                    messageSize = (int)stream.Value;
                    return;
                case "modification_date":
                    modificationDate = (DateTime)(DateTimeCaster)stream.Value;
                    return;
                case "priority":
                    priority = (int)stream.Value;
                    return;
                case "read":
                    read = (bool)stream.Value;
                    return;
                case "reply_requested":
                    replyRequested = (bool)stream.Value;
                    return;
                case "sensitivity":
                    sensitivity = (int)stream.Value;
                    return;
                case "soft_deleted":
                    softDeleted = (bool)stream.Value;
                    return;
                case "is_flaged":
                    isFalged = (bool)stream.Value;
                    return;
                case "unmodified":
                    unmodified = (bool)stream.Value;
                    return;
                case "send_date":
                    sentDate = (DateTime)(DateTimeCaster)stream.Value;
                    return;
                case "received_date":
                    receivedDate = (DateTime)(DateTimeCaster)stream.Value;
                    return;
                case "deleted_date":
                    deletedDate = (DateTime)(DateTimeCaster)stream.Value;
                    return;
                case "aux_info":
                    auxInfo = (string)stream.Value;
                    return;
                case "to":
                    to = (string)stream.Value;
                    if (to == null)
                        to = String.Empty;
                    return;
                case "grp_to":
                    to_with_groups = (string)stream.Value;
                    return;
                case "grp_cc":
                    cc_with_groups = (string)stream.Value;
                    return;
                case "grp_bcc":
                    bcc_with_groups = (string)stream.Value;
                    return;
                case "subject":
                    subject = (string)stream.Value;
                    if (subject == null)
                        subject = String.Empty;
                    return;
                case "sender_email":
                    senderEmail = (string)stream.Value;
                    if (senderEmail == null)
                        senderEmail = String.Empty;
                    return;
                case "sender_name":
                    senderName = (string)stream.Value;
                    if (senderName == null)
                        senderName = String.Empty;
                    return;
                case "represent_sender_email":
                    representSenderEmail = (string)stream.Value;
                    if (representSenderEmail == null)
                        representSenderEmail = String.Empty;
                    return;
                case "represent_sender_name":
                    representSenderName = (string)stream.Value;
                    if (representSenderName == null)
                        representSenderName = String.Empty;
                    return;
                case "attachments_count":
                    // Unboxed as int and then widened to int?, so the property stays null only
                    // while no attachments_count stream has arrived.
                    attachmentsCount = (int)stream.Value;
                    return;
                case "has_unicode_rfc":
                    has_unicode_rfc = (bool)stream.Value;
                    return;
                case "item_class":
                    itemClass = (ItemClass)stream.Value;
                    return;
            }
            base.ProcessStream(stream);
        }

        /// <summary>
        /// Soft-deleted messages take the configured deleted-item color unless they belong to an
        /// index checkpoint; everything else uses the base color.
        /// </summary>
        public override Color Color
        {
            get
            {
                if (this.softDeleted && !this.BelongsToIndexCheckpoint)
                    return Model.Model.MainModel.Config.DeletedItemColor;
                else
                    return base.Color;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Base cleanup runs first. Afterwards the string properties return null instead of the
        /// empty strings they held before disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            from = null;
            internetMessageId = null;
            messageClass = null;
            auxInfo = null;
            to = null;
            senderEmail = null;
            senderName = null;
            representSenderEmail = null;
            representSenderName = null;
            to_with_groups = null;
            cc_with_groups = null;
            bcc_with_groups = null;
            subject = null;
        }
        #endregion

        public DateTime CreationDate
        {
            get { return creationDate; }
        }

        public bool Encrypted
        {
            get { return encrypted; }
        }

        public string From
        {
            get { return from; }
        }

        public bool FromMe
        {
            get { return fromMe; }
        }

        public bool HasAttachments
        {
            get { return hasAttachments; }
        }

        /// <summary>
        /// True only for items adjusted by the constructor's pst_import rule.
        /// </summary>
        public bool HadAttachments
        {
            get { return hadAttachments; }
        }

        public int Importance
        {
            get { return importance; }
        }

        public string InternetMessageId
        {
            get { return internetMessageId; }
        }

        public string MessageClass
        {
            get { return messageClass; }
        }

        public ItemClass ItemClass
        {
            get { return itemClass; }
        }

        public int MessageSize
        {
            get { return messageSize; }
        }

        public DateTime ModificationDate
        {
            get { return modificationDate; }
        }

        public int Priority
        {
            get { return priority; }
        }

        public bool Read
        {
            get { return read; }
        }

        public bool ReplyRequested
        {
            get { return replyRequested; }
        }

        public int Sensitivity
        {
            get { return sensitivity; }
        }

        public bool SoftDeleted
        {
            get { return softDeleted; }
        }
        public bool IsFlaged
        {
            get { return isFalged; }
        }
        /// <summary>
        /// Returns the stored flag, not the inverted value shown in the property grid.
        /// </summary>
        public bool Unmodified
        {
            get { return unmodified; }
        }

        public string AuxInfo
        {
            get { return auxInfo; }
        }

        public string To
        {
            get { return to; }
        }

        public string ToWithGroups
        {
            get { return to_with_groups; }
        }
        public string CcWithGroups
        {
            get { return cc_with_groups; }
        }
        public string BccWithGroups
        {
            get { return bcc_with_groups; }
        }

        public string RepresentSenderEmail
        {
            get { return representSenderEmail; }
        }

        public string RepresentSenderName
        {
            get { return representSenderName; }
        }

        public string SenderEmail
        {
            get { return senderEmail; }
        }

        public string SenderName
        {
            get { return senderName; }
        }

        public int? AttachmentsCount
        {
            get { return attachmentsCount; }
        }
        public DateTime SentDate
        {
            get { return sentDate; }
        }

        public DateTime ReceivedDate
        {
            get { return receivedDate; }
        }
        public DateTime DeletedDate
        {
            get { return deletedDate; }
        }

        public string Subject
        {
            get { return subject; }
        }

        public bool HasUnicodeRFC
        {
            get { return has_unicode_rfc; }
        }

        /// <summary>
        /// Mirrors the base NodesReaded flag.
        /// </summary>
        public bool IsReaded
        {
            get { return NodesReaded; }
        }

        /// <summary>
        /// Null while no reader exists. Each slot inside the reader stays null until ReadNodes has
        /// found a matching child.
        /// </summary>
        public IRecipients Recipients
        {
            get { return reader == null ? null : ((NEMX_MessageNodeReader)reader).Recipients; }
        }

        /// <summary>
        /// The header node is exposed through the IBody interface.
        /// </summary>
        public IBody Header
        {
            get { return reader == null ? null : ((NEMX_MessageNodeReader)reader).Header; }
        }

        public IBodies Bodies
        {
            get { return reader == null ? null : ((NEMX_MessageNodeReader)reader).Bodies; }
        }

        public NEMX_AttachmentsNode Attachments
        {
            get { return reader == null ? null : ((NEMX_MessageNodeReader)reader).Attachments; }
        }

        /// <summary>
        /// Returns the reader's own collection, not a copy.
        /// </summary>
        public INodeCollection AttachedMessages
        {
            get { return reader == null ? null : ((NEMX_MessageNodeReader)reader).AttachedMessages; }
        }

        /// <summary>
        /// Raised on a parent message when one of its nested messages calls
        /// SetParentMessageAsContainer, with that nested message as the argument.
        /// </summary>
        public event INodeDelegate AttachedMessageSelected;

        /// <summary>
        /// The event is null when nobody has subscribed, so the check avoids a
        /// NullReferenceException.
        /// </summary>
        internal void OnAttachedMessageSelected(NEMX_MessageNode attachedMessage)
        {
            if (AttachedMessageSelected != null)
                AttachedMessageSelected(attachedMessage);
        }


        #region attached message stuff
        /// <summary>
        /// Only the first call flips isContainer and notifies the parent through OnInsert. The
        /// parent must be a BaseContainerNode, or the cast throws.
        /// </summary>
        internal void SetMessageAsContainer()
        {
            if (!isContainer)
            {
                isContainer = true;
                if (Parent != null)
                    ((BaseContainerNode)Parent).OnInsert(this);
            }
        }

        /// <summary>
        /// Does nothing unless the parent is a message. Otherwise the parent is promoted to a
        /// container first and then raises AttachedMessageSelected with this message, so handlers
        /// already see the parent as a container.
        /// </summary>
        public void SetParentMessageAsContainer()
        {
            NEMX_MessageNode node = Parent as NEMX_MessageNode;
            if (node != null)
            {
                node.SetMessageAsContainer();
                node.OnAttachedMessageSelected(this);
            }
        }
        #endregion

        #region node generator
		/// <summary>
		/// Factory through which storage builds message nodes; each call yields a fresh node for
		/// the given parent and storage.
		/// </summary>
		public class NEMX_MessageNodeGenerator : IStorageNodeGenerator
        {
            #region INodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_MessageNode(parent, storage);
            }
            #endregion
        }
        #endregion
    }
}
