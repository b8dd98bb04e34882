using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.XPath;
using dorlafen.Interfaces.CaseDB;
using dorlafen.Interfaces.Email;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Archive;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.Nodes.Storage.Chat.Hello;
using LanneTra.Nodes.Storage.Chat.ICQold;
using LanneTra.Nodes.Storage.Chat.Skype;
using LanneTra.Nodes.Storage.Chrome;
using LanneTra.Nodes.Storage.EXT;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage.Firefox;
using LanneTra.Nodes.Storage.HFS;
using LanneTra.Nodes.Storage.IECache;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.Nodes.Storage.OLEStorage;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Storage;
using LanneTra.Nodes.Smart_Analyser;

using UtilsLib.Generic;
using UtilsLib.Utills;
using P2CTypes;
using System.Drawing;
using UtilsLib;
using dorlafen.Framework.File;

namespace LanneTra.Reports
{
    /// <summary>
    /// Report of type HTML_Investigator. Several methods test `this is CsvReport` and, for such an
    /// instance, gather items into lists that are written after the Count element instead of
    /// writing each item as soon as it is found. Any change to the order of elements written here
    /// therefore has to be checked for both output forms.
    /// </summary>
    class HTMLReport : ReportBase
    {
        /// <summary>
        /// Passes the report type to ReportBase and gives the base the stylesheet name and the
        /// output extension. Both come from the constants declared just below.
        /// </summary>
        public HTMLReport()
            : base(ReportTypes.HTML_Investigator)
        {
            xsltStyleSheet = stylesheetName;
            fileExt = ext;
        }

        private const string stylesheetName = "html_report.xslt";
        private const string ext = ".html";
        /// <summary>
        /// The two flags are recomputed at the start of each FSProcess call and read by
        /// RecursiveReadFS for every child it visits. They therefore always describe the source
        /// currently being walked, and calling RecursiveReadFS without FSProcess first would reuse
        /// the previous source's values.
        /// </summary>
        private bool includeAllFs = false;
        private bool includeCheckedFs = false;

        /// <summary>
        /// Localized headers read once, when the type is initialized. They serve both as display
        /// text and as lookup keys, because the report settings hold selected properties as these
        /// same header strings and the code compares against them with Contains and TryGetValue.
        /// </summary>
        public static string strFsSize = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Size");
        public static string strFsCreated = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.CreationTime");
        public static string strLastAccess = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.LastAccessTime");
        public static string strLastModified = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.LastModificationTime");
        public static string strReadOnly = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.ReadOnly");
        public static string strDeleted = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Deleted");
        public static string strAllocSize = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.AllocatedLength");
        public static string strDirectory = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Directory");
        public static string strArchive = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Archive");
        public static string strHidden = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Hidden");

        /// <summary>
        /// NTFS-specific headers. They are the keys of fsNTFSPropertyMap, so
        /// NTFSInfoPropertiesToAdd must hold exactly these strings for a property to be placed in
        /// the grid.
        /// </summary>
        public static string strCompleteSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.complete_size");
        public static string strCompressed = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.compressed");
        public static string strMftNumber = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.mft_number");
        public static string strFsEncrypted = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.encrypted");
        public static string strLastChanged = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.last_change_time");
        public static string strNotContentIndexed = Model.Model.MainModel.ResourceManager.GetHeader("Nodes.Properties.FileAttributes.NotContentIndexed");
        public static string strOffline = Model.Model.MainModel.ResourceManager.GetHeader("Nodes.Properties.FileAttributes.Offline");
        public static string strDOS = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.dos");
        public static string strIsLink = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.is_link");
        public static string strSparseFile = Model.Model.MainModel.ResourceManager.GetHeader("Nodes.Properties.FileAttributes.SparseFile");
        public static string strNamespace = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NTFS.namespace");

        /// <summary>
        /// FAT-specific headers, the keys of fsFATPropertyMap, matched against
        /// FATInfoPropertiesToAdd.
        /// </summary>
        public static string strShortName = Model.Model.MainModel.ResourceManager.GetHeader("Properties.FAT.short_name");
        public static string strCheckSum = Model.Model.MainModel.ResourceManager.GetHeader("Properties.FAT.check_sum");
        public static string strCluster = Model.Model.MainModel.ResourceManager.GetHeader("Properties.FAT.cluster");
        public static string strIsRecursive = Model.Model.MainModel.ResourceManager.GetHeader("Properties.FAT.is_recursive");

        /// <summary>
        /// HFS-specific headers, the keys of fsHFSPropertyMap, matched against
        /// HFSInfoPropertiesToAdd. The field names keep their spellings as they stand.
        /// </summary>
        public static string strHfsFileClass = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.general_file_class");
        public static string strHfsFileSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.general_file_size");
        public static string strHfsFilePhisicalSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.general_phisical_size");
        public static string strHfsFileStartCluster = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.general_start_cluster");
        public static string strHfsFileCreationTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.creation_time");
        public static string strHfsFileAccessTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.last_access_time");
        public static string strHfsFileModificationTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.last_modification_time");
        public static string strHfsFileBsdSecurity = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.BSD_security");
        public static string strHfsFileBsdUid = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.BSD_UID");
        public static string strHfsFileBsdGid = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.BSD_GID");
        public static string strHfsFileId = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.file_id");
        public static string strHfsFileType = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.file_type");
        public static string strHfsFileCreator = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.file_creator");
        public static string strHfsFileLocked = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.locked");
        public static string strHfsFileNameLocked = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.name_locked");
        public static string strHfsFileInvisible = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.invisible");
        public static string strHfsFileValance = Model.Model.MainModel.ResourceManager.GetHeader("Properties.HFS.valence");

        /// <summary>
        /// EXT-specific headers, the keys of fsEXTPropertyMap, matched against
        /// EXTInfoPropertiesToAdd.
        /// </summary>
        public static string strExtFileSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.file_size");
        public static string strExtAllocatedSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.allocated_size");
        public static string strExtIsDirectory = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.is_directory");
        public static string strExtIsDeleted = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.is_deleted");
        public static string strExtAccessTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.last_access_time");
        public static string strExtModificationTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.last_modification_time");
        public static string strExtCreationTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.creation_time");
        public static string strExtRecursive = Model.Model.MainModel.ResourceManager.GetHeader("Properties.EXT.is_recursive");

        /// <summary>
        /// Serves as a set of header names. Only key presence is tested in BuildFSProperties, and a
        /// common property selected in the settings but not listed here takes no cell.
        /// </summary>
        private static Dictionary<string, bool> fsCommonPropertyMap =
            new Dictionary<string, bool>();
        /// <summary>
        /// The four file-system maps give each selected header a {row, column} cell. The row is
        /// counted from the first row after the common row, and the column is always 0 to 2.
        /// </summary>
        private static Dictionary<string, int[]> fsNTFSPropertyMap =
            new Dictionary<string, int[]>();
        private static Dictionary<string, int[]> fsFATPropertyMap =
            new Dictionary<string, int[]>();
        private static Dictionary<string, int[]> fsHFSPropertyMap =
            new Dictionary<string, int[]>();
        private static Dictionary<string, int[]> fsEXTPropertyMap =
            new Dictionary<string, int[]>();

        /// <summary>
        /// The plain names (strChatTo, strChatReceived) are the setting entries that switch a field
        /// on. The *Disp names are the texts searched for inside message property names when those
        /// fields are filled.
        /// </summary>
        public static string strChatFrom = Model.Model.MainModel.ResourceManager.GetHeader("Properties.Trillian.MessageFrom");
        public static string strChatTo = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.ChatDBEvidencesPage.PropertyTo");
        public static string strChatToDisp = Model.Model.MainModel.ResourceManager.GetHeader("Properties.Trillian.MessageTo");
        public static string strChatTime = Model.Model.MainModel.ResourceManager.GetHeader("Properties.Trillian.message time");
        public static string strChatReceived = Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.ChatDBEvidencesPage.PropertyReceived");
        public static string strChatReceivedDisp = Model.Model.MainModel.ResourceManager.GetHeader("Properties.ICQ_99_2003a.icq99_03a_message_if_received");
        public static string strChatText = Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.message text");

        /// <summary>
        /// Holds the NEMXStorage element while ProcessEmail runs. This lets ProcessEmail add the
        /// AdditionalInfo element to the block ProcessNode opened for the current mail source.
        /// </summary>
        private ElementGuard mailstorage;
        /// <summary>
        /// Each of these three holds the storage object of the source being read. The owner creates
        /// it, the recursive reader adds folders or records to it, and it is then serialized and
        /// reset to null. The readers therefore throw if they are called without that setup.
        /// </summary>
        private HTMLReportClasses.RegistryStorage regstorage;
        private HTMLReportClasses.OleStorage olestorage;
        private HTMLReportClasses.IEStorage iestorage;

        /// <summary>
        /// With the OleGeneral setting, RecursiveReadOle reports only OLE properties whose name
        /// equals one of these eight headers. Each property is matched against the list and added
        /// at most once.
        /// </summary>
        protected static string[] GeneralOleProperties = new string[]
        {
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_TITLE"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_AUTHOR"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_LASTAUTHOR"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_APPNAME"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_CREATE_DTM"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_LASTSAVE_DTM"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_PAGECOUNT"),
            Model.Model.MainModel.ResourceManager.GetHeader("PIDSI_CHARCOUNT")
        };

        /// <summary>
        /// Bookmark property headers, compared against BookmarksPropertiesToAdd in BookmarkRead.
        /// The private ones are used only inside this class.
        /// </summary>
        private static string strCategoryDates = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.FileProperties");
        private static string strBookmarkName = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Name");
        private static string strURL = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.URL");
        private static string strDescription = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Description");
        private static string strData = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Data");
        private static string strCreated = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Created");
        private static string strModified = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Modified");
        private static string strSource = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.Source");
        private static string strFileCreationTime = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.FileCreationTime");
        private static string strFileLastModificationTime = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.FileLastModificationTime");
        private static string strFileLastChangeTime = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.FileLastChangeTime");
        private static string strFileLastAccessedTime = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.FileLastAccessedTime");
        private static string strMessageCreated = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.MessageCreated");
        private static string strMessageSent = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.MessageSent");
        private static string strMessageReceived = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.MessageReceived");
        private static string strMessageModified = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.MessageModified");
        private static string strMessageDeleted = Model.Model.MainModel.ResourceManager.GetHeader("Bookmark.MessageDeleted");

        /// <summary>
        /// Mail headers. Some are public so that other report code can refer to them; most are keys
        /// of nemxPropertyMap, while subject, from and the recipient headers are handled as
        /// separate message fields.
        /// </summary>
        protected static string strPriority = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.priority");
        protected static string strClass = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.message_class");
        protected static string strSoftDeleted = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.soft_deleted");
        public static string strSubject = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.subject");
        public static string strFrom = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.from");
        public static string strBody = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.body");
        public static string strTo = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.to");
        public static string strCc = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.cc");
        public static string strBcc = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.bcc");
        protected static string strEmailCreated = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.creation_date");
        protected static string strEmailSend = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.send_date");
        protected static string strEmailReceived = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.received_date");
        protected static string strEmailModified = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.modification_date");
        protected static string strEmailDeleted = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.deleted_date");
        public static string strSize = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.message_size");
        protected static string strRead = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.read");
        protected static string strEncrypted = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.encrypted");
        protected static string strInfo = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.aux_info");
        protected static string strInternetId = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.internet_message_id");
        protected static string strImportance = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.importance");
        protected static string strSensetivity = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.sensitivity");
        protected static string strFromMe = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.from_me");
        protected static string strReplyReq = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.reply_requested");
        protected static string strUnmodified = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.unmodified");
        protected static string strSenderAddressType = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.sender_addr_type");
        protected static string strSenderName = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.sender_name");
        protected static string strSenderEmail = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.sender_email");
        /// <summary>
        /// Display words for importance levels. BuildNemxProp uses these three for both importance
        /// and priority values.
        /// </summary>
        protected static string strImportanceHigh = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.importance.High");
        protected static string strImportanceNormal = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.importance.Normal");
        protected static string strImportanceLow = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.importance.Low");
        protected static string strPriorityHigh = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.priority.High");
        protected static string strPriorityNormal = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.priority.Normal");
        protected static string strPriorityLow = Model.Model.MainModel.ResourceManager.GetHeader("Properties.NEMX.priority.Low");

        /// <summary>
        /// Protected so that derived reports can use the same cell layout for messages.
        /// BuildNemxProp allocates exactly enough rows for the entries added in the static
        /// constructor.
        /// </summary>
        protected static Dictionary<string, int[]> nemxPropertyMap =
            new Dictionary<string, int[]>();

        /// <summary>
        /// Set by ProcessType before RecursiveGetType runs. When true, every type group is reported
        /// whatever its check state.
        /// </summary>
        private bool includeAllTypes;

        /// <summary>
        /// Each map fixes the cell where a selected property appears, as {row, column} in a
        /// 3-column grid. fsCommonPropertyMap only lists which headers belong in the common row.
        /// </summary>
        static HTMLReport()
        {
            // Dictionary.Add throws on a repeated key. If two of these headers resolved to the
            // same text, the type initializer would fail and HTMLReport could not be used at all,
            // so the headers used as keys in one map must stay distinct.
            fsCommonPropertyMap.Add(strFsCreated, true);
            fsCommonPropertyMap.Add(strLastAccess, true);
            fsCommonPropertyMap.Add(strLastModified, true);
            fsCommonPropertyMap.Add(strReadOnly, true);
            fsCommonPropertyMap.Add(strDeleted, true);
            fsCommonPropertyMap.Add(strDirectory, true);
            fsCommonPropertyMap.Add(strArchive, true);
            fsCommonPropertyMap.Add(strHidden, true);

            // NTFS cells fill rows 0 to 3 of the block, with row 3 holding two cells.
            // BuildFSProperties adds four rows for NTFS nodes, so a new entry at row 4 would need
            // that count raised too.
            fsNTFSPropertyMap.Add(strCompleteSize, new int[] { 0, 0 });
            fsNTFSPropertyMap.Add(strCompressed, new int[] { 0, 1 });
            fsNTFSPropertyMap.Add(strMftNumber, new int[] { 0, 2 });
            fsNTFSPropertyMap.Add(strFsEncrypted, new int[] { 1, 0 });
            fsNTFSPropertyMap.Add(strLastChanged, new int[] { 1, 1 });
            fsNTFSPropertyMap.Add(strNotContentIndexed, new int[] { 1, 2 });
            fsNTFSPropertyMap.Add(strOffline, new int[] { 2, 0 });
            fsNTFSPropertyMap.Add(strDOS, new int[] { 2, 1 });
            fsNTFSPropertyMap.Add(strIsLink, new int[] { 2, 2 });
            fsNTFSPropertyMap.Add(strSparseFile, new int[] { 3, 0 });
            fsNTFSPropertyMap.Add(strNamespace, new int[] { 3, 1 });

            // FAT uses row 0 fully and only the first cell of row 1. BuildFSProperties still adds
            // three rows for FAT nodes, and the cells nobody selects are left as MultiRow created
            // them.
            fsFATPropertyMap.Add(strShortName, new int[] { 0, 0 });
            fsFATPropertyMap.Add(strCheckSum, new int[] { 0, 1 });
            fsFATPropertyMap.Add(strCluster, new int[] { 0, 2 });
            fsFATPropertyMap.Add(strIsRecursive, new int[] { 1, 0 });

            // HFS has the largest layout: 17 entries over rows 0 to 5. This is why
            // BuildFSProperties adds six rows for HFS nodes.
            fsHFSPropertyMap.Add(strHfsFileSize, new int[] { 0, 0 });
            fsHFSPropertyMap.Add(strHfsFileCreationTime, new int[] { 0, 1 });
            fsHFSPropertyMap.Add(strHfsFileAccessTime, new int[] { 0, 2 });
            fsHFSPropertyMap.Add(strHfsFileModificationTime, new int[] { 1, 0 });
            fsHFSPropertyMap.Add(strHfsFileClass, new int[] { 1, 1 });
            fsHFSPropertyMap.Add(strHfsFilePhisicalSize, new int[] { 1, 2 });
            fsHFSPropertyMap.Add(strHfsFileStartCluster, new int[] { 2, 0 });
            fsHFSPropertyMap.Add(strHfsFileBsdSecurity, new int[] { 2, 1 });
            fsHFSPropertyMap.Add(strHfsFileBsdUid, new int[] { 2, 2 });
            fsHFSPropertyMap.Add(strHfsFileBsdGid, new int[] { 3, 0 });
            fsHFSPropertyMap.Add(strHfsFileId, new int[] { 3, 1 });
            fsHFSPropertyMap.Add(strHfsFileType, new int[] { 3, 2 });
            fsHFSPropertyMap.Add(strHfsFileCreator, new int[] { 4, 0 });
            fsHFSPropertyMap.Add(strHfsFileLocked, new int[] { 4, 1 });
            fsHFSPropertyMap.Add(strHfsFileNameLocked, new int[] { 4, 2 });
            fsHFSPropertyMap.Add(strHfsFileInvisible, new int[] { 5, 0 });
            fsHFSPropertyMap.Add(strHfsFileValance, new int[] { 5, 1 });

            // EXT has 8 entries over rows 0 to 2. They fit the three rows BuildFSProperties adds
            // for EXT nodes.
            fsEXTPropertyMap.Add(strExtFileSize, new int[] { 0, 0 });
            fsEXTPropertyMap.Add(strExtCreationTime, new int[] { 0, 1 });
            fsEXTPropertyMap.Add(strExtAccessTime, new int[] { 0, 2 });
            fsEXTPropertyMap.Add(strExtModificationTime, new int[] { 1, 0 });
            fsEXTPropertyMap.Add(strExtIsDirectory, new int[] { 1, 1 });
            fsEXTPropertyMap.Add(strExtIsDeleted, new int[] { 1, 2 });
            fsEXTPropertyMap.Add(strExtAllocatedSize, new int[] { 2, 0 });
            fsEXTPropertyMap.Add(strExtRecursive, new int[] { 2, 1 });

            // Nineteen mail cells over rows 0 to 6, with row 6 holding only priority. Subject,
            // sender and recipients have no entry because they are written as separate message
            // fields.
            nemxPropertyMap.Add(strEmailCreated, new int[] { 0, 0 });
            nemxPropertyMap.Add(strEmailSend, new int[] { 0, 1 });
            nemxPropertyMap.Add(strEmailReceived, new int[] { 0, 2 });
            nemxPropertyMap.Add(strEmailModified, new int[] { 1, 0 });
            nemxPropertyMap.Add(strEmailDeleted, new int[] { 1, 1 });
            nemxPropertyMap.Add(strSize, new int[] { 1, 2 });
            nemxPropertyMap.Add(strClass, new int[] { 2, 0 });
            nemxPropertyMap.Add(strEncrypted, new int[] { 2, 1 });
            nemxPropertyMap.Add(strUnmodified, new int[] { 2, 2 });
            nemxPropertyMap.Add(strReplyReq, new int[] { 3, 0 });
            nemxPropertyMap.Add(strFromMe, new int[] { 3, 1 });
            nemxPropertyMap.Add(strSensetivity, new int[] { 3, 2 });
            nemxPropertyMap.Add(strRead, new int[] { 4, 0 });
            nemxPropertyMap.Add(strSoftDeleted, new int[] { 4, 1 });
            nemxPropertyMap.Add(strImportance, new int[] { 4, 2 });
            nemxPropertyMap.Add(strSenderAddressType, new int[] { 5, 0 });
            nemxPropertyMap.Add(strSenderEmail, new int[] { 5, 1 });
            nemxPropertyMap.Add(strSenderName, new int[] { 5, 2 });
            nemxPropertyMap.Add(strPriority, new int[] { 6, 0 });
        }

        /// <summary>
        /// Filled lazily by fillChatProperties the first time a thumbnail node is met, then reused
        /// for the rest of the report. It holds header texts, which are compared against property
        /// names.
        /// </summary>
        List<string> thumbnailProperties = new List<string>();

        /// <summary>
        /// Starts true. RecursiveReadNEMX clears it while a checked node's messages are being
        /// exported, and restores it afterwards.
        /// </summary>
        protected bool innerExport = true;

        /// <summary>
        /// Walks an IE cache tree through DeterminatedRead. Each included IECacheRecordNode becomes
        /// an IERecord in iestorage, and any other included child is read recursively into the same
        /// storage. ProcessNode must have created iestorage before the call.
        /// </summary>
        protected virtual void ReadIE(INode node)
        {
            // Nodes that cannot be read child by child produce nothing and are not recursed into.
            IDeterminatedNode inode = node as IDeterminatedNode;
            if (inode == null) return;

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            // sc and sn are the same cast done twice. A node that is not a StorageNode is read
            // without the reference count being touched.
            StorageNode sc = node as StorageNode;
            try
            {
                // AddRef before reading, with FreeForCleaning in finally, keeps the node's native
                // data loaded during the walk. Both run around each recursion level.
                if (sc != null)
                    sc.AddRef();

                // The callback is invoked for each child in turn. It never sets _continue, so no
                // child is skipped by the enumeration itself; only the inclusion test below
                // filters.
                inode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
                {
                    // Because && binds tighter than ||, this reads as (checked and Checked mode)
                    // or All mode. An unchecked container is skipped in Checked mode, together
                    // with its children.
                    if (child.IsChecked && reportSettings.IncludeIE == Including.Checked || reportSettings.IncludeIE == Including.All)
                    {
                        IECacheRecordNode ie = child as IECacheRecordNode;
                        if (ie != null)
                        {
                            // The "internet_explorer" string names the record kind. ProcessNode
                            // requests the icon of the same name before calling ReadIE.
                            HTMLReportClasses.IERecord f = new HTMLReportClasses.IERecord("internet_explorer");
                            iestorage.Records.Add(f);

                            // The properties shown are those named in IEPropertiesToAdd, laid out
                            // three per row by BuildIEProp in selection order.
                            f.Properties = BuildIEProp(child, reportSettings.IEPropertiesToAdd);

                            // A picture needs three conditions: images enabled for this report,
                            // binary content in the record, and IE pictures selected. If any is
                            // missing, the record keeps only its properties.
                            if (withImages)
                                if (ie.HasBinaryStream)
                                {
                                    if (reportSettings.IncludeIEPics)
                                    {
                                        string fileName;
                                        // ExportStorageFile writes the record's content under
                                        // filePath and returns the file name it used. That name,
                                        // not the record's own name, goes into the link.
                                        fileName = ExportStorageFile(ie, filePath);
                                        // The image path is relative to the report file, under
                                        // "<caseName>_files\", the folder ExportStorageFile was
                                        // given.
                                        f.Image = String.Format("{0}{1}{2}", caseName, "_files\\", fileName);
                                    }
                                }
                        }
                        else
                        {
                            // A child that is not a record, such as a cache folder, is read
                            // recursively. Its records join the same iestorage, so all folders end
                            // up as one flat record list.
                            ReadIE(child);
                        }
                    }
                });
            }
            finally
            {
                StorageNode sn = node as StorageNode;
                if (sn != null)
                    sn.FreeForCleaning();
            }
        }

        /// <summary>
        /// Reads the direct children of a FirefoxCacheRootNode or FirefoxPlacesRootNode into
        /// iestorage as IERecords marked "firefox". It does not recurse, and inclusion follows the
        /// IncludeIE setting shared by all browser sources.
        /// </summary>
        protected virtual void ReadFireFox(INode node)
        {
            IDeterminatedNode inode = node as IDeterminatedNode;
            if (inode == null) return;

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            inode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
            {
                if (child.IsChecked && reportSettings.IncludeIE == Including.Checked || reportSettings.IncludeIE == Including.All)
                {
                    // Children of other types, folders included, are ignored, because this reader
                    // does not descend below the first level.
                    if (child is FirefoxPlacesRecordNode || child is FirefoxCacheRecordNode)
                    {
                        HTMLReportClasses.IERecord f = new HTMLReportClasses.IERecord("firefox");
                        iestorage.Records.Add(f);

                        f.Properties = BuildIEProp(child, reportSettings.FirefoxPropertiesToAdd);

                        // Only cache records can carry a picture. Places records get properties
                        // only.
                        if (child is FirefoxCacheRecordNode)
                            if (withImages)
                            {
                                if (reportSettings.IncludeIEPics)
                                {
                                    String tmp = child.Name.ToLower();
                                    // Only cache entries whose name mentions a common image
                                    // extension are exported. The match is a plain substring test,
                                    // so "x.png.tmp" also matches.
                                    if (tmp.Contains(".jpg") || tmp.Contains(".bmp") || tmp.Contains(".gif") || tmp.Contains(".jpeg") || tmp.Contains(".png"))
                                    {
                                        string fileName;
                                        fileName = ExportStorageFile((FirefoxCacheRecordNode)child, filePath);
                                        f.Image = String.Format("{0}{1}{2}", caseName, "_files\\", fileName);
                                    }
                                }
                            }
                    }
                }
            });
        }

        /// <summary>
        /// Entry point for a ChromeRootNode. In All mode the tree is read from workNode. In Checked
        /// mode the parent must be checked, and then each checked sibling is read as its own tree;
        /// the siblings include workNode, since it sits in its parent's Nodes.
        /// </summary>
        protected void ReadChrome(INode workNode)
        {
            // The icon is requested before any record refers to it, including when no record turns
            // out to be included.
            GetImageFromResource("chrome");

            if (reportSettings.IncludeIE == Including.All)
            {
                RecursiveReadChrome(workNode, 0);
            }
            else if (reportSettings.IncludeIE == Including.Checked && workNode.Parent.IsChecked)
            {
                // A sibling that is unchecked is skipped together with everything below it, even
                // if some of its descendants are checked.
                foreach (INode n in workNode.Parent.Nodes)
                {
                    if (n.IsChecked)
                    {
                        RecursiveReadChrome(n, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a Chrome element for the node, adds an IERecord to iestorage for each included
        /// child tagged "Item", and queues the other included children. The queued children are
        /// read recursively while the element is still open, so their Chrome elements nest inside
        /// this one.
        /// </summary>
        protected void RecursiveReadChrome(INode node, int indent)
        {
            if (Aborted)
                throw new AbortReadingException();

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            StorageNode sn = node as StorageNode;

            try
            {
                if (sn != null)
                    sn.AddRef();

                // The element is opened on currentWriter, which GenerateReport sets, so these
                // elements go to the same writer as the other storage blocks.
                using (ElementGuard el = new ElementGuard(currentWriter, "Chrome"))
                {
                    List<HTMLReportClasses.IERecord> newfolders = new List<HTMLReportClasses.IERecord>();
                    List<INode> newnodes = new List<INode>();

                    SafeReadNode(node);

                    foreach (INode n in node.Nodes)
                    {
                        if (n.IsChecked &&
                            reportSettings.IncludeIE == Including.Checked
                            ||
                            reportSettings.IncludeIE == Including.All
                            )
                        {
                            // The "Item" node-type tag marks leaf records. Anything without it is
                            // treated as a container and read after this level's records have been
                            // added.
                            if (NodeTypeAttribute.ContainsNodeType(n, "Item"))
                            {
                                HTMLReportClasses.IERecord f = new HTMLReportClasses.IERecord("Chrome");
                                iestorage.Records.Add(f);
                                f.Properties = BuildIEProp(n, reportSettings.ChromePropertiesToAdd);
                            }
                            else
                            {
                                newnodes.Add(n);
                            }
                        }
                    }

                    // newfolders is never filled, so an empty list is serialized. The Chrome
                    // records themselves go into iestorage.
                    el.SerializeObject(newfolders);
                    newfolders.Clear();

                    foreach (INode n in newnodes)
                    {
                        RecursiveReadChrome(n, indent + 1);
                    }
                }
            }


            finally
            {
                StorageNode sn2 = node as StorageNode;
                if (sn2 != null)
                    sn2.FreeForCleaning();
            }
        }

        /// <summary>
        /// Builds the property grid for one browser record. It gathers every property as text, then
        /// emits one cell per selected name, in selection order, grouped three per row. A node with
        /// no properties at all yields an empty list, even when properties were selected.
        /// </summary>
        private List<HTMLReportClasses.MultiRow> BuildIEProp(
            INode n,
            List<string> propToAdd)
        {
            List<HTMLReportClasses.MultiRow> mrList = new List<HTMLReportClasses.MultiRow>();
            Dictionary<string, string> allProp = new Dictionary<string, string>();

            // GetValueDirect(p).ToString() is called for every property, selected or not, because
            // the selection is applied afterwards from the dictionary.
            foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
            {
                // The first value wins for a repeated name. Properties that were selected but not
                // found still get an empty cell, so every record has the same columns.
                if (!allProp.ContainsKey(p.Name))
                    allProp.Add(p.Name, n.PropertyBag.GetValueDirect(p).ToString());
            }

            if (allProp.Count > 0)
            {
                List<Item> iList = new List<Item>();
                string tmp;

                // Only the five item node types that GetChromeTypeString recognizes get a leading
                // Type cell. Records from other sources get null and start directly with the
                // selected properties, which shifts where the row breaks fall.
                string mayBeTypeString = GetChromeTypeString(n);
                if (mayBeTypeString != null)
                    iList.Add(new Item("Type", mayBeTypeString));

                foreach (string item in propToAdd)
                {
                    if (allProp.TryGetValue(item, out tmp))
                    {
                        iList.Add(new Item(item, tmp));
                    }
                    else
                        iList.Add(new Item(item, ""));

                    // Cells are grouped three to a row. With the optional Type item first, 5
                    // selected properties give rows of [Type, p1, p2], [p3, p4, p5].
                    if (iList.Count >= 3)
                    {
                        mrList.Add(new HTMLReportClasses.MultiRow(iList.ToArray()));
                        iList.Clear();
                    }
                }
                if (iList.Count > 0)
                {
                    mrList.Add(new HTMLReportClasses.MultiRow(iList.ToArray()));
                }
            }
            return mrList;
        }

        /// <summary>
        /// Maps each recognized item node type to a fixed English label that is not localized. Any
        /// other node returns null, and BuildIEProp reads null as meaning no Type cell.
        /// </summary>
        private string GetChromeTypeString(INode node)
        {
            string s = null;
            if (node is ChromeHistoryItemNode)
                s = "History item";
            else if (node is ChromeAutofillItemsItemNode)
                s = "Autofill item";
            else if (node is ChromeCookiesItemNode)
                s = "Cookie";
            else if (node is ChromeKeywordsItemNode)
                s = "Keyword item";
            else if (node is ChromeLoginsItemNode)
                s = "Login item";

            return s;
        }

        /// <summary>
        /// Writes the file-system part of one source. In All mode it either lists files grouped by
        /// type from the case index or walks the folder tree. In Checked mode it needs the parent
        /// checked and then works from the mount point or from the checked siblings. A Smart
        /// Analyser root in the last child position is reported afterwards in every mode, as a
        /// registry block.
        /// </summary>
        protected virtual void FSProcess(INode workNode)
        {
            // The icon names are passed as one comma-separated string. The file and folder entries
            // written below refer to these icons as images\folder, images/deleted and so on, so
            // the names must match.
            GetImageFromResource("folder,deleted,filesystem,document");
            // The inclusion flags are recomputed for each source. The archive setting applies only
            // when the work node is an archive root, otherwise the file-system setting applies.
            includeAllFs = (reportSettings.IncludeArchive == Including.All
                                           && workNode is ArchiveRootNode
                                           || reportSettings.IncludeFS == Including.All);

            includeCheckedFs = (reportSettings.IncludeArchive == Including.Checked
                                           && workNode is ArchiveRootNode
                                           || reportSettings.IncludeFS == Including.Checked);

            if (includeAllFs)
            {
                if (reportSettings.FSShowByTypes)
                {
                    // Every type group of the active case is visited. Only groups whose Id is a
                    // key in FSFilesToAdd produce a folder element, and the element is named after
                    // the group.
                    foreach (TypesGroupNode node in Model.Model.MainModel.ActiveCase.TypesRootNode.Nodes)
                    {
                        if (reportSettings.FSFilesToAdd.ContainsKey(node.Id))
                        {
                            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));
                            using (ElementGuard newfolder = new ElementGuard(currentWriter, "FsFolder"))
                            {
                                newfolder.WriteElement("Icon", @"images\folder");
                                newfolder.WriteElement("FsFolderName", node.NameOnly);
                                newfolder.RememberPosition();
                                // SelectByGroup returns the group's files from the whole case.
                                // ReadIndexedFiles keeps those whose URL starts with the parent's
                                // URL: with a parent URL "img1", a file at "img1/dir/a.txt" is
                                // kept and one at "img2/a.txt" is not.
                                List<IndexResultData> child = Model.Model.MainModel.ActiveCase.Provider.SelectByGroup(node.Id);
                                ReadIndexedFiles(node, workNode.Parent.URL, newfolder, child);
                            }
                        }
                    }
                }
                else
                    RecursiveReadFS(workNode, 0);
            }

            else if (includeCheckedFs && workNode.Parent.IsChecked)
            {
                // In checked mode the work node must be a StorageNode, or this cast throws.
                MountPointNode mNode = ((StorageNode)workNode).MountPointNode;

                // ByTypesProcessInChecked tests the mount point's own check state for each group,
                // in addition to the parent check done just above.
                if (reportSettings.FSShowByTypes)
                {
                    ByTypesProcessInChecked(mNode);
                }
                else
                {
                    // Each checked sibling of the work node, the node itself included, becomes a
                    // separate top-level tree at indent 0 and so gets the filesystem icon.
                    foreach (INode n in workNode.Parent.Nodes)
                    {
                        if (n.IsChecked)
                        {
                            RecursiveReadFS(n, 0);
                        }
                    }
                }
            }

            //SA
            if (workNode.Nodes.Count > 0 && workNode.Nodes[workNode.Nodes.Count - 1] is SARootNode)
            {
                // The Smart Analyser root is looked for only in the last child position.
                // RecursiveReadFS skips such roots during the folder walk, so one in another
                // position is not reported as a registry block from here.
                INode saNode = workNode.Nodes[workNode.Nodes.Count - 1];

                // The Smart Analyser block follows the registry setting, not the file-system one.
                // It therefore runs even when the file-system inclusion tests above added nothing.
                if ((reportSettings.IncludeRegistry == Including.Checked && saNode.IsChecked)
                    || (reportSettings.IncludeRegistry == Including.All))
                {
                    ProcessRegSA(saNode);
                }
            }
        }

        /// <summary>
        /// Writes one FsFolder element for each folder, in this order: indent, name, icon, property
        /// grid, the included attributes and files, Count, and the CSV lists. Only after that does
        /// it recurse into the subfolders it queued, opening their elements inside this one.
        /// </summary>
        protected void RecursiveReadFS(INode node, int indent)
        {

            if (Aborted)
                throw new AbortReadingException();

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            StorageNode sn = node as StorageNode;

            try
            {
                if (sn != null)
                    sn.AddRef();

                using (ElementGuard newfolder = new ElementGuard(currentWriter, "FsFolder"))
                {
                    // Count covers only files that passed every test. Attributes, subfolders and
                    // skipped children are not counted.
                    int Count = 0;

                    // Indent is the depth below the tree root given to FSProcess, starting at 0.
                    // The indent value 0 also decides the filesystem icon below.
                    newfolder.WriteElement("Indent", indent.ToString());
                    newfolder.WriteElement("FsFolderName", node.Name);
                    newfolder.RememberPosition();

                    if (indent == 0)
                    {
                        newfolder.WriteElement("Icon", @"images\filesystem");
                    }
                    else
                    {
                        newfolder.WriteElement("Icon", @"images\folder");
                    }

                    // Folders tagged "FSFolder" get the fixed file-system grid. Any other
                    // container, such as an archive or a mount point, gets a plain list of all its
                    // properties, three per row.
                    if (NodeTypeAttribute.ContainsNodeType(node, "FSFolder"))
                    {
                        newfolder.SerializeObject(BuildFSProperties(node));
                    }
                    else
                    {
                        newfolder.SerializeObject(BuildProp(node, 3));
                    }

                    List<HTMLReportClasses.File> serilizeArray;
                    List<HTMLReportClasses.File> serilizeArray2;
                    serilizeArray = new List<HTMLReportClasses.File>();
                    serilizeArray2 = new List<HTMLReportClasses.File>();

                    List<INode> newnodes = new List<INode>();

                    SafeReadNode(node);

                    foreach (INode n in node.Nodes)
                    {
                        try
                        {
                            // This test groups as (checked and Checked mode) or All mode. In All
                            // mode every child is considered, whatever its check state.
                            if (n.IsChecked && includeCheckedFs || includeAllFs)
                            {
                                if (n is NTFSAttributeNode)
                                {
                                    // NTFS attribute nodes are listed only when FSIncludeAttr is
                                    // set. They are never queued for recursion in either case.
                                    if (reportSettings.FSIncludeAttr)
                                    {
                                        HTMLReportClasses.File f = new HTMLReportClasses.File();

                                        f.Name = n.Name;
                                        // The icon is requested for every attribute. The fixed
                                        // path on the next line must match the name passed here.
                                        GetImageFromResource("ntfsattributebinary");
                                        f.Icon = "images/ntfsattributebinary";
                                        f.Type = new Item("Type", "ATTRIBUTE");

                                        f.Prop = BuildProp(n, 3);

                                        // A CSV report gathers rows and writes them after Count.
                                        // An HTML report streams each one as it is found, so
                                        // memory stays flat for large folders.
                                        if (this is CsvReport)
                                            serilizeArray2.Add(f);
                                        else
                                            newfolder.SerializeObject(f);
                                    }
                                }
                                else if (n is DetectingFileNode)
                                {
                                    long length = 0;
                                    // length and type are filled through ref by GetFileCategory.
                                    // type[0] is the detected type used for the description and
                                    // for the image test further down.
                                    int[] type = new int[1];

                                    bool hasFilesToAdd = false;
                                    bool hasFilesToExpot = false;

                                    // A file is added when any of its categories is selected for
                                    // adding, and marked for export when any is selected for
                                    // export. The export happens only inside the adding branch, so
                                    // a file selected for export alone is neither listed nor
                                    // exported.
                                    foreach (DetectCategoryType ct in GetFileCategory((StorageFileNode)n, ref length, ref type))
                                    {
                                        if (reportSettings.FSFilesToAdd.ContainsValue(ct))
                                        {
                                            hasFilesToAdd = true;
                                        }
                                        if (reportSettings.FSFilesToExport.ContainsValue(ct))
                                        {
                                            hasFilesToExpot = true;
                                        }
                                    }

                                    // The date filter applies only when FSUseFilters is on.
                                    // CheckByFilter must then accept at least one of the file's
                                    // timestamps.
                                    if (hasFilesToAdd)
                                        if (!reportSettings.FSUseFilters ||
                                                CheckByFilter(n))
                                        {
                                            HTMLReportClasses.File f = new HTMLReportClasses.File();
                                            f.Name = n.Name;

                                            f.Icon = GetFileIcon(n);

                                            // Files inside archives get the plain property list,
                                            // because BuildFSProperties builds a layout only for
                                            // HFS, EXT, NTFS and FAT nodes.
                                            f.InArchive = (n is ArchiveFileNode);

                                            if (f.InArchive)
                                            {
                                                f.Prop = BuildProp(n, 3);
                                            }
                                            else
                                            {
                                                f.Prop = BuildFSProperties(n);
                                            }

                                            // Only the description of the first detected type is
                                            // shown, even when GetFileCategory found several
                                            // types.
                                            f.Type = new Item("Type", GetFileTypeDescr(type)[0]);

                                            // Size and allocated size are attached only when their
                                            // common header is selected. Their Item names keep the
                                            // raw property name, so "File Size (bytes)" appears as
                                            // written in the node. Archive files never get a size
                                            // from this loop.
                                            foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
                                            {

                                                // The deleted flag and the size values are read from
                                                // the file itself.
                                                if (p.Name == "Is Deleted" && n.PropertyBag.GetValueDirect(p).ToString() != "No")
                                                    f.Icon = "images/deleted";
                                                else if ((p.Name == "Allocated Size" || p.Name == "Allocated Size (bytes)" || p.Name == "Allocated Length")
                                                    && reportSettings.CommonFSPropertiesToAdd.Contains(strAllocSize))
                                                    f.AllocatedSize = new Item(p.Name, n.PropertyBag.GetValueDirect(p).ToString());

                                                else if ((p.Name == "File Size" || p.Name == "File Size (bytes)" || p.Name == "Size (bytes)")
                                                && !(n is ArchiveFileNode)
                                                && reportSettings.CommonFSPropertiesToAdd.Contains(strFsSize))
                                                    f.Size = new Item(p.Name, n.PropertyBag.GetValueDirect(p).ToString());
                                            }

                                            f.ExportedFile = null;
                                            if (hasFilesToExpot)
                                            {
                                                string fileName;
                                                // The file is written with the path prefix filePath
                                                // + "exported_". The link assumes it lands in the
                                                // exported_<caseName>_files folder under filePath,
                                                // so the prefix and the link format must change
                                                // together.
                                                fileName = ExportStorageFile((StorageNode)n, filePath + "exported_");
                                                f.ExportedFile = String.Format(@"file://{0}\exported_{1}_files\{2}", filePath, caseName, fileName);
                                            }

                                            // A thumbnail needs both FSIncludeGraphix and a type
                                            // listed in FileTypes.ImagesTypesMap. It is written
                                            // under filePath and linked relative to the report.
                                            if (reportSettings.FSIncludeGraphix)
                                                if (FileTypes.ImagesTypesMap.ContainsKey(type[0]))
                                                {
                                                    string fileName;
                                                    fileName = ExportStorageFile((StorageNode)n, filePath);
                                                    f.Image = String.Format("{0}{1}{2}", caseName, "_files\\", fileName);
                                                    // Image files are linked as thumbnails in the
                                                    // "_files" folder, and the exported-file link set
                                                    // above is cleared. The file may still have been
                                                    // written to the exported folder.
                                                    f.ExportedFile = null;
                                                }

                                            if (this is CsvReport)
                                                serilizeArray.Add(f);
                                            else
                                                newfolder.SerializeObject(f);

                                            // Count is raised after the file has been written or
                                            // queued, so it matches the number of file entries for
                                            // this folder.
                                            Count++;
                                        }
                                }
                                else if (n is SARootNode)
                                {
                                    // Smart Analyser roots are skipped in the folder walk.
                                    // FSProcess reports the last child of that type separately,
                                    // through ProcessRegSA.
                                    continue;
                                }
                                else
                                {
                                    newnodes.Add(n);
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        {
                            // Thread aborts, native network failures and user aborts are rethrown,
                            // so the whole report stops. Only other exceptions are contained to a
                            // single child.
                            throw;
                        }
                        catch (GeneralNetworkNativeException)
                        {
                            throw;
                        }
                        catch (AbortReadingException)
                        {
                            throw;
                        }
                        catch (Exception e)

                        {
                            // Any other error for one child is traced, and that child is left out.
                            // The remaining children of the folder are still reported.
                            Trace.WriteLine(e);
                        }
                    }
                    //end foreach node.Nodes

                    newfolder.WriteElement("Count", Count.ToString());
                    // In CSV mode the attribute rows come before the file rows. In HTML mode both
                    // lists are empty here, because each item was written as soon as it was found.
                    newfolder.SerializeObject(serilizeArray2);
                    newfolder.SerializeObject(serilizeArray);
                    serilizeArray.Clear();

                    // Subfolders are recursed only after this folder's own files are written and
                    // the listing is finished. Each folder's files are therefore grouped before
                    // its children appear.
                    foreach (INode n in newnodes)
                    {
                        RecursiveReadFS(n, indent + 1);
                    }
                }
            }

            finally
            {
                StorageNode sn2 = node as StorageNode;
                if (sn2 != null)
                    sn2.FreeForCleaning();
            }

        }

        /// <summary>
        /// Checked-mode form of the by-type listing. For each selected type group it writes one
        /// FsFolder and fills it from every checked child of the mount point whose URL lies under
        /// the mount point's URL. An unchecked mount point writes nothing at all, because
        /// mNode.IsChecked is part of the group test.
        /// </summary>
        protected void ByTypesProcessInChecked(MountPointNode mNode)
        {
            foreach (TypesGroupNode node in Model.Model.MainModel.ActiveCase.TypesRootNode.Nodes)
            {
                if (mNode.IsChecked && reportSettings.FSFilesToAdd.ContainsKey(node.Id))
                {
                    OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));
                    using (ElementGuard newfolder = new ElementGuard(currentWriter, "FsFolder"))
                    {
                        newfolder.WriteElement("Icon", @"images\folder");
                        newfolder.WriteElement("FsFolderName", node.NameOnly);
                        newfolder.RememberPosition();

                        // mNode.Nodes is enumerated as it stands. No SafeReadNode call is made on
                        // the mount point here.
                        foreach (INode res in mNode.Nodes)
                        {
                            // Only checked children whose URL is under the mount point's URL are
                            // searched. Each of them re-runs the group query, so a group listed
                            // under several children is queried once per child.
                            if (res.URL.StartsWith(mNode.URL) && res.IsChecked)
                            {
                                List<IndexResultData> child = Model.Model.MainModel.ActiveCase.Provider.SelectByGroup(node.Id);
                                // Each ReadIndexedFiles call writes its own Count and file list
                                // into newfolder. A group with two matching children therefore has
                                // two such pairs in one folder element.
                                ReadIndexedFiles(node, res.URL, newfolder, child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns one type group's index results into File entries inside the given folder element.
        /// Each result under urlPrefix that passes the filters gets properties, type, deleted icon,
        /// size and hashes, and optionally an export and a thumbnail. Count follows the files.
        /// </summary>
        protected void ReadIndexedFiles(TypesGroupNode typeNode, string urlPrefix, ElementGuard newfolder, List<IndexResultData> results)
        {
            int FilesCount = 0;
            // OpenStorageByURL hands back wrapper objects through this list, and each iteration's
            // finally releases them. The variable is shared across the loop, so it holds whatever
            // the last open returned.
            List<IDisposable> objectsToDispose = null;
            List<HTMLReportClasses.File> serilizeArray;
            serilizeArray = new List<HTMLReportClasses.File>();

            foreach (IndexResultData child in results)
            {
                // IndexResultNode wraps an index row so that URL, name, filtering and the property
                // bag can be read as for any other node.
                IndexResultNode n = new IndexResultNode(typeNode, child, Model.Model.MainModel.ActiveCase.Provider);

                // Index results come from the whole case. The URL prefix keeps only files
                // belonging to the current source.
                if (n.URL.StartsWith(urlPrefix))
                {
                    if (!reportSettings.FSUseFilters ||
                        CheckByFilter(n))
                    {
                        HTMLReportClasses.File f = new HTMLReportClasses.File();
                        f.Name = n.Name;
                        f.Icon = @"images\document";

                        try
                        {
                            // Properties are first read from the storage opened at the file's URL.
                            // When that fails, for example because the image is not mounted, the
                            // reduced index record is used instead.
                            try
                            {
                                using (StorageWrapper obj = URLNavigator.OpenStorageByURL(n.URL, out objectsToDispose))
                                {
                                    using (StorageNode stn = Model.Model.MainModel.StorageNodeFactory.CreateNode(obj.StorageType, null, obj))
                                    {
                                        // InjectionInit gives the new node the local connection
                                        // and the file's URL before its properties are read for
                                        // the grid.
                                        stn.InjectionInit(Model.Model.MainModel.ConnectionManager.LocalConnection, n.URL);
                                        f.Prop = BuildFSProperties(stn);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                f.Prop = BuildFSProperties(n);
                            }
                        }
                        finally
                        {
                            // Wrappers that OpenStorageByURL hands back in objectsToDispose are
                            // released whether the open succeeded or not.
                            URLNavigator.ClearObjectsToDispose(objectsToDispose);
                        }

                        int type = 0;
                        // Only the first detected type is used. A file with no types keeps 0.
                        foreach (int t in n.Types)
                        {
                            type = t;
                            break;
                        }

                        f.Type = new Item("Type", GetFileTypeDescr(new int[] { type })[0]);

                        foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
                        {

                            // The deleted flag is read from the type group node's property bag,
                            // not the file's.
                            if (p.Name == "Is Deleted" && typeNode.PropertyBag.GetValueDirect(p).ToString() != "No")
                                f.Icon = "images/deleted";
                            else if ((p.Name == "File size" || p.Name == "Size" || p.Name == "Size (bytes)") && reportSettings.CommonFSPropertiesToAdd.Contains(strFsSize))
                                f.Size = new Item(strFsSize, n.PropertyBag.GetValueDirect(p).ToString());
                            else if (p.Name == "MD5")
                                f.MD5 = new Item("MD5", n.PropertyBag.GetValueDirect(p).ToString());
                            else if (p.Name == "SHA1")
                                f.SHA1 = new Item("SHA1", n.PropertyBag.GetValueDirect(p).ToString());
                        }

                        // Export is decided by the type group's Id being a key in FSFilesToExport,
                        // not by the file's own categories as in RecursiveReadFS. So every file of
                        // an exported group is written out.
                        if (reportSettings.FSFilesToExport.ContainsKey(typeNode.Id))
                            ExportFileByUrl(n.URL, n.Path, n.Name, filePath + "exported_");

                        if (reportSettings.FSIncludeGraphix)
                            if (FileTypes.ImagesTypesMap.ContainsKey(type))
                            {
                                // The thumbnail is exported under filePath and linked as
                                // <caseName>_files\<name>, the same relative form used for
                                // thumbnails elsewhere in this class.
                                string fileName = ExportFileByUrl(n.URL, n.Path, n.Name, filePath);
                                f.Image = String.Format("{0}{1}{2}", caseName, @"_files\", fileName);
                            }

                        FilesCount++;

                        if (this is CsvReport)
                            serilizeArray.Add(f);
                        else
                            newfolder.SerializeObject(f);
                    }
                }
            }
            // Count comes after the file entries. In CSV mode the collected list follows Count; in
            // HTML mode that list is empty.
            newfolder.WriteElement("Count", FilesCount.ToString());
            newfolder.SerializeObject(serilizeArray);
        }

        /// <summary>
        /// Maps the file's detected category to an icon name, requests that icon, and returns the
        /// relative path used in the report. Categories not named in the switch keep "document",
        /// and Image and Video share one icon.
        /// </summary>
        protected string GetFileIcon(INode node)
        {
            string iconName = "document";

            // The node must be a StorageFileNode or this cast throws. RecursiveReadFS calls this
            // only for DetectingFileNode children.
            DetectCategoryType ctype = GetFileCategory((StorageFileNode)node);
            switch (ctype)
            {
                case DetectCategoryType.Chat:
                    iconName = "chat";
                    break;
                case DetectCategoryType.Text:
                    iconName = "text";
                    break;
                case DetectCategoryType.Archive:
                    iconName = "storage";
                    break;
                case DetectCategoryType.Mail:
                    iconName = "mail";
                    break;
                case DetectCategoryType.Agents:
                    iconName = "agents";
                    break;
                case DetectCategoryType.Image:
                case DetectCategoryType.Video:
                    iconName = "oiviewer2";
                    break;
                case DetectCategoryType.Columns:
                    iconName = "columns";
                    break;
            }

            // The icon is requested on every call, once for each file listed.
            GetImageFromResource(iconName);

            return @"images/" + iconName;
        }

        /// <summary>
        /// Builds the fixed-layout grid for a file-system node. Row 0 holds the selected common
        /// properties in selection order. It is followed by a block of three-cell rows whose cells
        /// are placed by the map of the node's file system. Any exception is traced, and the rows
        /// built so far are returned, so a failing node still gets a partial grid.
        /// </summary>
        protected List<HTMLReportClasses.MultiRow> BuildFSProperties(INode n)
        {
            List<HTMLReportClasses.MultiRow> mrList = new List<HTMLReportClasses.MultiRow>();
            Dictionary<string, string> allProp = new Dictionary<string, string>();

            try
            {
                foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
                {
                    if (!allProp.ContainsKey(p.Name))
                        allProp.Add(p.Name, n.PropertyBag.GetValueDirect(p).ToString());
                }

                // Row 0 holds the common properties in one cell per selected setting. Settings
                // absent from fsCommonPropertyMap consume no cell, so trailing cells stay empty.
                mrList.Add(new HTMLReportClasses.MultiRow(reportSettings.CommonFSPropertiesToAdd.Count));

                bool strParam;
                int[] location = null;

                // i is the next free cell in row 0. It advances only for selections that appear in
                // fsCommonPropertyMap.
                int i = 0;
                int ii;
                // Example: with CommonFSPropertiesToAdd holding the size, creation and hidden
                // headers, the size header is not a key of fsCommonPropertyMap. Creation and
                // hidden fill cells 0 and 1, and cell 2 stays as MultiRow created it.
                foreach (string item in reportSettings.CommonFSPropertiesToAdd)
                {
                    if (fsCommonPropertyMap.TryGetValue(item, out strParam))
                    {
                        if (allProp.ContainsKey(item))
                            mrList[0].Cells[i++] = new Item(item, allProp[item]);
                        else
                            mrList[0].Cells[i++] = new Item(item, "");
                    }
                }

                // ii is the index of the first row after the common row. File-system rows are
                // placed at location[0] + ii, below the common row.
                ii = mrList.Count;

                if (n is HFSPlusFileNode || n is HFSPlusFolderNode)
                {
                    // HFS needs 6 rows because fsHFSPropertyMap reaches row 5 ({5, 1}), NTFS 4
                    // ({3, 1}), EXT and FAT 3.
                    for (int u = 0; u < 6; u++)
                    {
                        mrList.Add(new HTMLReportClasses.MultiRow(3));
                    }

                    foreach (string item in reportSettings.HFSInfoPropertiesToAdd)
                    {
                        location = null;
                        // Selected names with no entry in the HFS map are ignored, so a selection
                        // meant for another file system places nothing here.
                        if (fsHFSPropertyMap.TryGetValue(item, out location))
                        {
                            // Example: the BSD GID header maps to {3, 0}. With the single common
                            // row, ii is 1, so the cell goes to mrList[4].Cells[0].
                            if (allProp.ContainsKey(item))
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, allProp[item]);
                            else
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, "");
                        }
                    }
                }

                else if (n is EXTFolderNode || n is EXTFileNode)
                {
                    for (int u = 0; u < (3); u++)
                    {
                        mrList.Add(new HTMLReportClasses.MultiRow(3));
                    }

                    foreach (string item in reportSettings.EXTInfoPropertiesToAdd)
                    {
                        location = null;
                        if (fsEXTPropertyMap.TryGetValue(item, out location))
                        {
                            if (allProp.ContainsKey(item))
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, allProp[item]);
                            else
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, "");
                        }
                    }
                }

                else if (n is NTFSFolderNode || n is NTFSFileNode)
                {
                    for (int u = 0; u < (4); u++)
                    {
                        mrList.Add(new HTMLReportClasses.MultiRow(3));
                    }

                    foreach (string item in reportSettings.NTFSInfoPropertiesToAdd)
                    {
                        location = null;
                        if (fsNTFSPropertyMap.TryGetValue(item, out location))
                        {
                            if (allProp.ContainsKey(item))
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, allProp[item]);
                            else
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, "");
                        }
                    }
                }

                else if (n is FATFolderNode || n is FATFileNode)
                {
                    for (int u = 0; u < (3); u++)
                    {
                        mrList.Add(new HTMLReportClasses.MultiRow(3));
                    }

                    foreach (string item in reportSettings.FATInfoPropertiesToAdd)
                    {
                        location = null;
                        if (fsFATPropertyMap.TryGetValue(item, out location))
                        {
                            if (allProp.ContainsKey(item))
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, allProp[item]);
                            else
                                mrList[location[0] + ii].Cells[location[1]] = new Item(item, "");
                        }
                    }
                }

                else
                {
                    // Any other node type keeps only row 0, and this trace line is the only record
                    // of it. Archive files never reach this, because RecursiveReadFS gives them
                    // BuildProp instead.
                    Trace.WriteLine("FSProcess not FS node", "Debug");
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            return mrList;
        }

        /// <summary>
        /// Date filter for files. It reads creation, modification and last-access times from either
        /// a DetectingFileNode or an IndexResultNode, then tests them against the matching
        /// FsFilters ranges.
        /// </summary>
        protected bool CheckByFilter(INode node)
        {
            FsFilters filter = reportSettings.FsFilters;
            DateTime? createTime = null;
            DateTime? lastModificationTime = null;
            DateTime? lastAccessedTime = null;

            // A DetectingFileNode exposes the times directly. Each time is copied only when
            // present, so a missing time stays null and its range is skipped below.
            if (node is DetectingFileNode)
            {
                DetectingFileNode file = (DetectingFileNode)node;

                if (file.CreationTime != null)
                    createTime = (DateTime)file.CreationTime;

                if (file.LastModificationTime != null)
                    lastModificationTime = (DateTime)file.LastModificationTime;

                if (file.LastAccessTime != null)
                    lastAccessedTime = (DateTime)file.LastAccessTime;
            }
            else
            {
                // Any node that is not a DetectingFileNode is cast to IndexResultNode. Other node
                // types throw InvalidCastException here.
                IndexResultNode file = (IndexResultNode)node;

                if (file.IndexResult.CreationTime.HasValue)
                    createTime = file.IndexResult.CreationTime.Value;

                if (file.IndexResult.LastModificationTime.HasValue)
                    lastModificationTime = file.IndexResult.LastModificationTime.Value;

                if (file.IndexResult.LastAccessTime.HasValue)
                    lastAccessedTime = file.IndexResult.LastAccessTime.Value;
            }

            // The filter checks creation, then modification, then last access. It accepts as soon
            // as one present timestamp falls inside its range; a timestamp outside its range falls
            // through to the next one.
            if (createTime != null)
            {
                // As named, createToTimeChecked holds the lower-bound result and
                // createFromTimeChecked the upper-bound one. Both must be true for the creation
                // time to accept. The modification and access blocks follow the same naming.
                bool createToTimeChecked = true;
                bool createFromTimeChecked = true;

                // A null bound leaves that side unlimited. Nullable comparisons with a null
                // operand are false, so the null checks are what keep an unset bound from
                // rejecting.
                if (filter.CreatedFrom != null)
                    createToTimeChecked = (createTime >= filter.CreatedFrom);

                if (filter.CreatedTo != null)
                    createFromTimeChecked = (createTime <= filter.CreatedTo);

                // Example: with CreatedFrom set to day 10 and no CreatedTo, a file created on day
                // 12 is accepted at once. A file created on day 3 falls through to the
                // modification test.
                if (createFromTimeChecked && createToTimeChecked)
                {
                    if (createFromTimeChecked && createToTimeChecked)
                    {
                        return createFromTimeChecked && createToTimeChecked;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (lastModificationTime != null)
            {
                bool lastModifiedToTimeChecked = true;
                bool lastModifiedFromTimeChecked = true;

                if (filter.ModifiedFrom != null)
                    lastModifiedToTimeChecked = (lastModificationTime >= filter.ModifiedFrom);

                if (filter.ModifiedTo != null)
                    lastModifiedFromTimeChecked = (lastModificationTime <= filter.ModifiedTo);

                if (lastModifiedFromTimeChecked && lastModifiedToTimeChecked)
                {
                    if (lastModifiedFromTimeChecked && lastModifiedToTimeChecked)
                    {
                        return lastModifiedFromTimeChecked && lastModifiedToTimeChecked;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (lastAccessedTime != null)
            {
                bool lastAccessedToTimeChecked = true;
                bool lastAccessedFromTimeChecked = true;

                if (filter.LastAccessedFrom != null)
                    lastAccessedToTimeChecked = (lastAccessedTime >= filter.LastAccessedFrom);

                if (filter.LastAccessedTo != null)
                    lastAccessedFromTimeChecked = (lastAccessedTime <= filter.LastAccessedTo);

                if (lastAccessedFromTimeChecked && lastAccessedToTimeChecked)
                {
                    if (lastAccessedFromTimeChecked && lastAccessedToTimeChecked)
                    {
                        return lastAccessedFromTimeChecked && lastAccessedToTimeChecked;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // A file whose present timestamps are all out of range is rejected. A file with no
            // timestamps at all is rejected as well, even when no range is set.
            return false;
        }

        /// <summary>
        /// Fills thumbnailProperties with the five thumbnail headers once. Later calls see a
        /// non-empty list and leave it as it is.
        /// </summary>
        private void fillChatProperties()
        {
            if (thumbnailProperties.Count == 0)
            {
                thumbnailProperties.AddRange(
                    new string[]
                    {
                        Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.thumbnail_sender"),
                        Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.thumbnail_recipient"),
                        Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.thumbnail_name"),
                        Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.thumbnail_file_size"),
                        Model.Model.MainModel.ResourceManager.GetHeader("Properties.Hello.thumbnail_message time")
                    }
                );

            }
        }

        /// <summary>
        /// Chat entry point, with the same shape as ReadChrome. In All mode the tree is read from
        /// workNode. In Checked mode the parent must be checked, and each checked sibling is read
        /// as its own tree at indent 0.
        /// </summary>
        protected virtual void ChatProcess(INode workNode)
        {
            GetImageFromResource("chat_contact,chat_message");

            if (reportSettings.IncludeChat == Including.All)
            {
                RecursiveReadChat(workNode, 0);
            }
            else if (reportSettings.IncludeChat == Including.Checked && workNode.Parent.IsChecked)
            {
                // The siblings include workNode itself. An unchecked sibling is skipped together
                // with everything below it.
                foreach (INode n in workNode.Parent.Nodes)
                {
                    if (n.IsChecked)
                    {
                        RecursiveReadChat(n, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one ChatFolder element for each node, in this order: optional icon, indent, name,
        /// the included messages, thumbnails and transfer or history records, Count, the folder's
        /// own properties and the CSV lists. Queued subfolders are then read inside the open
        /// element.
        /// </summary>
        protected void RecursiveReadChat(INode node, int indent)
        {
            if (Aborted)
                throw new AbortReadingException();

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            StorageNode sn = node as StorageNode;

            try
            {
                if (sn != null)
                    sn.AddRef();

                using (ElementGuard el = new ElementGuard(currentWriter, "ChatFolder"))
                {
                    int count = 0;

                    // The icon is written only when images are enabled. It is requested under the
                    // node's own IconName, so the folder icon varies with the node type.
                    if (withImages)
                    {
                        GetImageFromResource(node.IconName);
                        el.WriteElement("Icon", @"images/" + node.IconName);
                    }

                    el.WriteElement("Indent", indent.ToString());
                    el.WriteElement("ChatFolderName", node.Name);
                    el.RememberPosition();

                    List<HTMLReportClasses.ChatHistoryItem> serilizeChatHistory;
                    List<ImageItem> serilizeThumbs;
                    serilizeChatHistory = new List<HTMLReportClasses.ChatHistoryItem>();
                    serilizeThumbs = new List<ImageItem>();

                    List<INode> newnodes = new List<INode>();

                    SafeReadNode(node);

                    foreach (INode n in node.Nodes)
                    {
                        if (n.IsChecked && reportSettings.IncludeChat == Including.Checked
                            ||
                            reportSettings.IncludeChat == Including.All
                            )
                        {
                            // count rises for every included child, before its type is checked.
                            // Subfolders, stream pseudo-nodes and messages with no selected
                            // properties are all counted.
                            count++;

                            if (n is IChatMessageNode)
                            {
                                //dialog
                                if (reportSettings.ChatPropertiesToAdd.Count > 0)
                                {
                                    // A message reached while ChatPropertiesToAdd is empty is
                                    // counted above but not written.
                                    IChatMessageNode dialog = (IChatMessageNode)n;

                                    HTMLReportClasses.ChatHistoryItem chatHistoryItem = new HTMLReportClasses.ChatHistoryItem();

                                    // Sender, time and text come from typed members of the
                                    // message, each only when its header is selected. The time
                                    // uses the default DateTime-style ToString of TimeStamp.
                                    if (reportSettings.ChatPropertiesToAdd.Contains(strChatFrom))
                                        chatHistoryItem.Sender = new Item(strChatFrom, dialog.NickName);

                                    if (reportSettings.ChatPropertiesToAdd.Contains(strChatTime))
                                        chatHistoryItem.Time = new Item(strChatTime, dialog.TimeStamp.ToString());

                                    if (reportSettings.ChatPropertiesToAdd.Contains(strChatText))
                                        chatHistoryItem.Text = new Item(strChatText, dialog.MessageText);

                                    // Received and To come from the property bag instead. The
                                    // selection is tested by the setting header, and the property
                                    // is found by its display header appearing inside the property
                                    // name. When several names contain it, the last one in bag
                                    // order wins.
                                    foreach (UtilsLib.PropertyUtils.PropertySpec ps in dialog.PropertyBag.Properties)
                                    {
                                        if (reportSettings.ChatPropertiesToAdd.Contains(strChatReceived)
                                            && ps.Name.Contains(strChatReceivedDisp))
                                            chatHistoryItem.Received = new Item(strChatReceivedDisp, dialog.PropertyBag.GetValueDirect(ps).ToString());
                                        else if (reportSettings.ChatPropertiesToAdd.Contains(strChatTo)
                                            && ps.Name.Contains(strChatToDisp))
                                            chatHistoryItem.To = new Item(strChatToDisp, dialog.PropertyBag.GetValueDirect(ps).ToString());
                                    }

                                    if (this is CsvReport)
                                        serilizeChatHistory.Add(chatHistoryItem);
                                    else
                                        el.SerializeObject(chatHistoryItem);
                                }
                            }


                            else if (n is Hello_ThumbnailNode)
                            {
                                ImageItem ImageItem;

                                // With ChatIncludeHelloPicture off, the item is still written with
                                // an empty path, so the thumbnail's properties appear without the
                                // picture.
                                if (reportSettings.ChatIncludeHelloPicture)
                                {
                                    string fileName;
                                    fileName = ExportStorageFile((StorageNode)n, filePath);
                                    ImageItem = new ImageItem(String.Format(@"{0}_files\{1}", caseName, fileName), "");
                                }
                                else
                                {
                                    ImageItem = new ImageItem("", "");
                                }

                                // The thumbnail header list is built on first use. The matching
                                // properties then go one per row, in the node's property order.
                                fillChatProperties();
                                ImageItem.Properties = new List<HTMLReportClasses.MultiRow>();

                                foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
                                {
                                    if (thumbnailProperties.Contains(p.Name))
                                    {
                                        ImageItem.Properties.Add(
                                            new HTMLReportClasses.MultiRow(new Item[] {
                                                new Item(p.Name, n.PropertyBag.GetValueDirect(p).ToString())
                                                })
                                            );
                                    }
                                }


                                if (this is CsvReport)
                                    serilizeThumbs.Add(ImageItem);
                                else
                                    el.SerializeObject(ImageItem);
                            }

                            else if (n is Skype_TransferNode || n is Skype_HistoryRecordNode)
                            {
                                HTMLReportClasses.ChatHistoryItem fileItem = new HTMLReportClasses.ChatHistoryItem();

                                // Transfer and history records carry their full property list, two
                                // per row, instead of the sender, time and text fields.
                                fileItem.Prop = BuildProp(n, 2);

                                if (this is CsvReport)
                                    serilizeChatHistory.Add(fileItem);
                                else
                                    el.SerializeObject(fileItem);
                            }

                            else if (!(n is PseudoStreamNode))
                            {
                                // Any included child that is not a message, thumbnail, record or
                                // stream pseudo-node is treated as a subfolder and read after this
                                // folder's own items.
                                newnodes.Add(n);
                            }
                        }
                    }

                    el.WriteElement("Count", count.ToString());

                    // Nodes tagged "Reports_NotIncludeProperties" leave out their own property
                    // grid. Otherwise it is written after Count and before the CSV lists.
                    if (!NodeTypeAttribute.ContainsNodeType(
                        node, "Reports_NotIncludeProperties"))
                    {
                        el.SerializeObject(BuildProp(node, 2));
                    }

                    el.SerializeObject(serilizeChatHistory);
                    el.SerializeObject(serilizeThumbs);

                    serilizeThumbs.Clear();
                    serilizeChatHistory.Clear();

                    foreach (INode n in newnodes)
                    {
                        RecursiveReadChat(n, indent + 1);
                    }
                }
            }
            finally
            {
                StorageNode sn2 = node as StorageNode;
                if (sn2 != null)
                    sn2.FreeForCleaning();
            }
        }

        /// <summary>
        /// Returns the bookmarks under node as a flat list in tree order. Each carries its depth in
        /// Indent, and the first one output from a folder also carries that folder's path. Along
        /// the way it exports the bookmarked data according to the bookmark's data type, and for
        /// search bookmarks it generates a separate search report.
        /// </summary>
        protected System.Collections.Generic.List<HTMLReportClasses.Bookmark> BookmarkRead(INode node, int indent, string parentPath)
        {
            System.Collections.Generic.List<HTMLReportClasses.Bookmark> bkmList = new System.Collections.Generic.List<HTMLReportClasses.Bookmark>();
            foreach (INode n in node.Nodes)
            {
                // In Checked mode, folders and the root's direct children are always walked so
                // that checked bookmarks nested under unchecked folders are still found. A
                // bookmark itself is output only when it is checked.
                if (reportSettings.IncludeBookmarks == Including.All
                    || reportSettings.IncludeBookmarks == Including.Checked && (n.IsChecked || node == bookmarksRootNode || n is BookmarkFolderNode)
                    )
                {
                    // Each visited node is read through SafeReadNode before its type is checked
                    // and before its Nodes count decides on recursion.
                    SafeReadNode(n);

                    // Folders and other non-bookmark nodes pass the outer test but add no entry.
                    // They only contribute their children through the recursion at the end of the
                    // loop.
                    if (n is BookmarkNode)
                    {
                        if (reportSettings.IncludeBookmarks == Including.All || n.IsChecked)
                        {
                            BookmarkNode ch = (BookmarkNode)n;
                            HTMLReportClasses.Bookmark b = new HTMLReportClasses.Bookmark();

                            // The folder path is attached only to the first bookmark output from a
                            // folder and then cleared. Later siblings in the same folder carry no
                            // heading.
                            if (parentPath != "")
                            {
                                // FolderHierarchi holds the slash-joined folder names from the
                                // root, for example "/Case/Images" for a bookmark two folders
                                // down.
                                b.FolderHierarchi = parentPath;
                                parentPath = "";
                            }

                            b.Indent = indent;
                            string strXPath = "";

                            // Bulid bookmark properties
                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strBookmarkName))
                                b.BkmrkProperties.Add(new Item(strBookmarkName, ch.Name));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strURL))
                                b.BkmrkProperties.Add(new Item(strURL, ch.URL));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strSource))
                                b.BkmrkProperties.Add(new Item(strSource, ch.Source));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strDescription))
                                b.BkmrkProperties.Add(new Item(strDescription, ch.Description));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strData))
                            {
                                b.BkmrkProperties.Add(new Item(strData, ch.Data));
                                // strXPath starts as the bookmark data, or as the name when the
                                // data is empty. The data-type cases below replace it with the
                                // name used for the exported file.
                                strXPath = ch.Data;

                                if (strXPath.Length == 0)
                                    strXPath = ch.Name;

                                // Most exports depend on BookmarksAllToExternal. The File
                                // thumbnail path also runs when only BookmarksInsertThumbnails and
                                // images are on.
                                switch (ch.Datatype)
                                {
                                    case dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType.File:
                                        strXPath = ch.Name;
                                        // Bookmarks on a file's "/text" or "/thumbnail" view
                                        // export the file itself. For example, "doc.pdf/text"
                                        // becomes "doc.pdf".
                                        if (strXPath.ToLower().EndsWith("/text")
                                            ||
                                            strXPath.ToLower().EndsWith("/thumbnail")
                                            )
                                        {
                                            strXPath = strXPath.Remove(strXPath.LastIndexOf("/"));
                                        }

                                        // extName is the expected location of the exported copy,
                                        // "<caseName>_files\<name>". It is shown as link text and
                                        // is the fallback for thumbnail links.
                                        string extName = String.Format(@"{0}_files\{1}", caseName, strXPath);

                                        if (reportSettings.BookmarksAllToExternal)
                                        {
                                            // tmpName is the name ExportFileByUrl actually used,
                                            // which can differ from strXPath. Links use tmpName,
                                            // while LinkText shows extName.
                                            string tmpName = ExportFileByUrl(ch.URL, ch.Path, strXPath, filePath);

                                            string lowTmpName = strXPath.ToLower();
                                            // The same substring test for picture extensions as in
                                            // ReadFireFox: any name containing one of the five
                                            // extensions counts as an image.
                                            if (lowTmpName.Contains(".jpg")
                                                ||
                                                lowTmpName.Contains(".bmp")
                                                ||
                                                lowTmpName.Contains(".gif")
                                                ||
                                                lowTmpName.Contains(".jpeg")
                                                ||
                                                lowTmpName.Contains(".png")
                                                )
                                            {
                                                // An image bookmark shows either as an inline image
                                                // or as a link, depending on
                                                // BookmarksInsertThumbnails. Non-image files always
                                                // become links.
                                                if (reportSettings.BookmarksInsertThumbnails)
                                                {
                                                    b.Image = String.Format(@"{0}_files\{1}", caseName, tmpName);
                                                }
                                                else
                                                {
                                                    b.LinkText = extName;
                                                    b.Link = String.Format(@"{0}_files\{1}", caseName, tmpName);
                                                }
                                            }
                                            else
                                            {
                                                b.LinkText = extName;
                                                b.Link = String.Format(@"{0}_files\{1}", caseName, tmpName);
                                            }
                                        }

                                        // This block also runs when BookmarksAllToExternal is off,
                                        // so thumbnails can be produced for image bookmarks
                                        // without exporting every file.
                                        if (reportSettings.BookmarksInsertThumbnails && withImages)
                                        {
                                            string lowTmpName = strXPath.ToLower();
                                            if (lowTmpName.Contains(".jpg")
                                                ||
                                                lowTmpName.Contains(".bmp")
                                                ||
                                                lowTmpName.Contains(".gif")
                                                ||
                                                lowTmpName.Contains(".jpeg")
                                                ||
                                                lowTmpName.Contains(".png")
                                                )
                                            {
                                                // When files were already exported above, tmpName2
                                                // stays empty, and the link and image fall back to
                                                // extName, the "<caseName>_files\<name>" path.
                                                if (reportSettings.BookmarksInsertThumbnails)
                                                {
                                                    string tmpName2 = "";
                                                    if (!reportSettings.BookmarksAllToExternal)
                                                    {
                                                        tmpName2 = ExportFileByUrl(ch.URL, ch.Path, strXPath, filePath);
                                                    }

                                                    b.LinkText = b.Link = b.Image = extName;

                                                    if (tmpName2 != "")
                                                    {
                                                        b.Link = b.Image = String.Format(@"{0}_files\{1}", caseName, tmpName2);
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    case dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType.Link:
                                        // Link bookmarks export each source URL and list it as a
                                        // separate link. Both the link text and the target are the
                                        // name ExportByUrl returned.
                                        if (reportSettings.BookmarksAllToExternal)
                                            foreach (string col in ch.SourceURL)
                                            {
                                                string strName = ExportByUrl(col, strXPath, filePath);
                                                b.Links.Add(new Item(strName, strName));
                                            }
                                        break;
                                    case dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType.MultipleMail:
                                        if (reportSettings.BookmarksAllToExternal)
                                        {
                                            // With several source URLs, each message is exported
                                            // on its own and linked by the file name the export
                                            // chose. With one, the bookmark's own URL is exported
                                            // and the escaped display name becomes the link.
                                            if (ch.SourceURL.Count > 1)
                                            {
                                                foreach (string col in ch.SourceURL)
                                                {
                                                    string filesFolder = @caseName + "_files\\";
                                                    ObjectRef<string> arbitraryName = new ObjectRef<string>(string.Empty);
                                                    strXPath = ExportMailStorage(CorrectUrl(col),
                                                        NameChecker.PathCombine(filePath, filesFolder), arbitraryName, reportSettings.ExportType);
                                                    string userName = NameChecker.FixWinName(strXPath);
                                                    // This link is an absolute path under filePath,
                                                    // unlike the relative "<caseName>_files\" links the
                                                    // other branches build.
                                                    string fileXPath = @filePath + @caseName + "_files\\" + arbitraryName.Value;
                                                    b.Links.Add(new Item(userName, fileXPath));
                                                }
                                            }
                                            else
                                            {
                                                b.Link = @caseName + "_files\\";
                                                strXPath = ExportMailStorage(CorrectUrl(ch.URL), 
                                                    NameChecker.PathCombine(filePath, b.Link), null, reportSettings.ExportType);
                                                string userName = NameChecker.FixWinName(strXPath);
                                                b.LinkText += userName;
                                                // EscapeDataString turns spaces and other reserved
                                                // characters into %XX escapes so the name works
                                                // inside a link. For example, "a b.msg" becomes
                                                // "a%20b.msg".
                                                b.Link += System.Uri.EscapeDataString(userName);
                                            }
                                        }
                                        break;
                                    case dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType.SingleMail:
                                        if (reportSettings.BookmarksAllToExternal)
                                        {
                                            b.Link = @caseName + "_files\\";
                                            string strURL = CorrectUrl(ch.URL);
                                            strXPath = ch.Name;
                                            string fileName = NameChecker.FixWinName(strXPath);
                                            string filePath2 = NameChecker.PathCombine(filePath, @b.Link);
                                            // URLs containing "att" are exported as plain files;
                                            // all others go through the mail-storage export, which
                                            // reports the name it chose through nameRef.
                                            if (strURL.Contains("att"))
                                            {
                                                // The attachment is written under the sanitized
                                                // bookmark name, and that same name is used for the
                                                // link.
                                                ExportFileByUrl(strURL, ch.Path, fileName, filePath2);
                                            }
                                            else
                                            {
                                                ObjectRef<string> nameRef = new ObjectRef<string>("");
                                                // For a message, the export chooses the file name
                                                // and returns the display text separately. LinkText
                                                // and Link may therefore differ.
                                                strXPath = ExportMailStorage(strURL, filePath2, nameRef, reportSettings.ExportType);
                                                fileName = nameRef.Value;
                                            }
                                            
                                            b.LinkText += strXPath;
                                            b.Link += System.Uri.EscapeDataString(fileName);
                                        }
                                        break;
                                }

                                // Without images the link text becomes the absolute path of the
                                // link under filePath.
                                if (!withImages && b.LinkText != null && b.LinkText.Length > 0)
                                {
                                    b.LinkText = b.Link.Insert(0, filePath);
                                }
                            }


                            // These are added after the data block, so their order in
                            // BkmrkProperties is fixed by this code: name, URL, source,
                            // description, data, created, modified. The selection order does not
                            // change it.
                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strCreated))
                                b.BkmrkProperties.Add(new Item(strCreated, ch.Bookmark.BookmarkCreated.ToString()));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strModified))
                                b.BkmrkProperties.Add(new Item(strModified, ch.Bookmark.BookmarkModified.ToString()));

                            if (reportSettings.BookmarksPropertiesToAdd.Contains(strCategoryDates))
                                foreach (KeyPair kp in ch.Bookmark.DataProperties)
                                {
                                    b.DataProperties.Add(new Item(kp.Key, kp.Value));
                                }

                            // Processing SearchTask bookmarks
                            if (ch.URL.StartsWith("emx://*"))
                            {
                                // Page and item counts are captured but only the id is used. A URL
                                // that starts with the search prefix but does not match the whole
                                // pattern is kept as an ordinary bookmark.
                                Regex rx = new Regex(@"^emx://\*search&id=(\d+)&page=(\d+)&items=(\d+)$");
                                Match m = rx.Match(ch.URL);
                                if (m.Success)
                                {
                                    int taskId = Convert.ToInt32(m.Groups[1].Value);
                                    SearchTask searchTask = Model.Model.MainModel.TaskPool.FindTaskByID(taskId) as SearchTask;
                                    if (searchTask == null)
                                    {
                                        Trace.WriteLine("Cannot find task: " + taskId, "Debug");
                                        // When the search task is no longer in the pool, the
                                        // bookmark is dropped from the list entirely, not just its
                                        // link.
                                        continue;
                                    }

                                    // The nested report uses this report's investigator info and
                                    // writes under search_<id>\ below FilePath. Two bookmarks on
                                    // the same task therefore write to the same folder.
                                    HTMLSearchResultReport searchReport = new HTMLSearchResultReport();

                                    searchReport.FilePath = FilePath + String.Format(@"search_{0}\", taskId);

                                    searchReport.SearchProcessor = searchTask.SearchProcessor;
                                    searchReport.ExportFiles = reportSettings.BookmarksAllToExternal;
                                    searchReport.IncludeInfo = true;
                                    searchReport.InvestigatorInfo = InvestigatorInfo;
                                    // IncludeInfo is set twice, and the setting-driven value
                                    // assigned last is the one that applies.
                                    searchReport.IncludeInfo = reportSettings.IncludeInvInfo;

                                    b.Link = String.Format(@"file://{0}{1}.html", searchReport.FilePath, caseName);
                                    b.LinkText = b.Link;

                                    // Each search bookmark writes its own report to
                                    // "search_<id>\". The generation runs synchronously inside the
                                    // bookmark walk.
                                    searchReport.GenerateReport();
                                }
                            }

                            bkmList.Add(b);
                        }
                    }

                    // Children are walked even for unchecked bookmark nodes. The folder path grows
                    // by "/<name>" at each level.
                    if (n.Nodes.Count > 0)
                    {
                        // Recursion happens for any visited node with children, including a
                        // checked bookmark that has child nodes. Each level adds 1 to indent.
                        bkmList.AddRange(BookmarkRead(n, indent + 1, parentPath + "/" + n.Name));
                    }
                }

            }
            return bkmList;
        }

        /// <summary>
        /// Produces the whole report. It writes the main document and the separate evidence file,
        /// merges them, and then cleans up and saves whatever was produced, even after a failure.
        /// </summary>
        public override void GenerateReport()
        {
            try
            {
                // caseName is set before any export, because every exported path below is built as
                // "<caseName>_files\..." or "exported_<caseName>_files\...".
                caseName = investigatorInfo.CaseName;
                // filePath is used as a prefix, so it is expected to end with a directory
                // separator. Otherwise the temporary file lands beside the folder rather than
                // inside it.
                using (FileStream fos = File.Create(filePath + @"report.tmp"))
                {
                    using (mainXmlWriter = GetWriter(fos, Encoding.Unicode))
                    {
                        // currentWriter starts as the main writer. The ElementGuard blocks in the
                        // readers are opened on whatever currentWriter holds when they run.
                        currentWriter = mainXmlWriter;

                        using (ElementGuard rk = new ElementGuard(currentWriter, "ReportKeeper"))
                        {
                            // This assumes p2cVersion contains "v."; IndexOf returns -1 without
                            // it, and Substring(0, -1) throws before any evidence is written.
                            rk.WriteElement("ProductName", p2cVersion.Substring(0, p2cVersion.IndexOf("v.")));

                            // The timestamp uses the current culture's default DateTime format, so
                            // its text depends on the machine producing the report.
                            rk.WriteElement("DateTime", DateTime.Now.ToString());
                            rk.WriteElement("p2cVersion", p2cVersion);

                            rk.WriteElement("OutPath", filePath);
                            rk.WriteElement("Case", Model.Model.MainModel.ActiveCase.Path);

                            // Investigator details are written only when IncludeInvInfo is set.
                            // They come before the bookmarks in the ReportKeeper element.
                            if (reportSettings.IncludeInvInfo)
                                rk.SerializeObject(investigatorInfo);

                            #region Read bookmarks and begin making report

                            // Bookmarks
                            SafeReadNode(bookmarksRootNode);
                            // The bookmark block is left out when the root has no children, when
                            // bookmarks are excluded, or when the walk returns no bookmark.
                            if (bookmarksRootNode.Nodes.Count > 0 && reportSettings.IncludeBookmarks != Including.No)
                            {
                                OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Bookmarks"));
                                List<HTMLReportClasses.Bookmark> bookmarkFolders = BookmarkRead(bookmarksRootNode, 0, String.Empty);
                                if (bookmarkFolders.Count != 0)
                                {
                                    rk.SerializeObject(bookmarkFolders);
                                }
                            }
                            #endregion

                            // Evidences
                            ProcessSupAndLogs(null, rk);

                            #region General resources

                            GetImageFromResource("p2cman.jpg,gradient.jpg");
                            #endregion

                            // File systems, mail, chat, browser and registry sources are written
                            // to report_vfs.tmp through vfsXmlWriter while the main writer stays
                            // open. That split keeps the bookmark and investigator sections first
                            // in report.tmp and the evidence after them.
                            using (FileStream fos2 = File.Create(filePath + @"report_vfs.tmp"))
                            {
                                using (vfsXmlWriter = GetWriter(fos2, Encoding.Unicode))
                                {
                                    // Each source node is processed in the order of sourceNodes,
                                    // and each usually produces one storage block.
                                    foreach (INode n in sourceNodes)
                                    {
                                        ProcessNode(n);
                                    }

                                    // The pairs are copied into a new list before the loop, so the
                                    // enumeration is not disturbed if vfspairs changes while
                                    // ProcessVfsNodes runs.
                                    if (reportSettings.IncludeVfs && vfspairs.Count > 0)
                                        foreach (KeyPair kvp in new List<KeyPair>(vfspairs))
                                            ProcessVfsNodes(kvp, ProcessNode);

                                    // ProcessType writes through mainXmlWriter directly, even
                                    // though it runs while the second file is open.
                                    if (reportSettings.IncludeSortedFiles != Including.No)
                                        ProcessType();
                                }
                            }
                            // The second file is reopened only after the using block of its writer
                            // has ended.
                            using (FileStream info = File.Open(NameChecker.PathCombine(filePath, @"report_vfs.tmp"), FileMode.Open))
                            {
                                // A zero-length file means nothing was written there, and nothing
                                // is appended.
                                if (info.Length > 0)
                                {
                                    // Appending needs the main stream's position at its end.
                                    // WriteRaw goes through mainXmlWriter, so this seek only lines
                                    // up the underlying stream; the writer's own buffer decides
                                    // where the text actually lands.
                                    fos.Seek(0, SeekOrigin.End);
                                    info.Seek(0, SeekOrigin.Begin);

                                    using (StreamReader sr = new StreamReader(info))
                                    {
                                        // The 128,000-character buffer bounds memory while the
                                        // file-system part, written to a separate temporary file,
                                        // is appended raw into the main document. A raw copy does
                                        // no escaping, so that file must already hold well-formed
                                        // XML fragments in the same encoding.
                                        char[] charBuf = new char[128 * 1000];
                                        int nRead;
                                        do
                                        {
                                            // The last pass reads 0 characters and writes an empty
                                            // range, which ends the copy. A 300,000-character file
                                            // is copied in passes of 128,000, 128,000 and 44,000,
                                            // then a final 0.
                                            nRead = sr.Read(charBuf, 0, charBuf.Length);
                                            mainXmlWriter.WriteRaw(charBuf, 0, nRead);
                                        } while (nRead > 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The temporary file-system document is removed even after a failure, and any
                // error from the delete is swallowed. Cleanup then never hides the exception that
                // ended report generation.
                try { File.Delete(NameChecker.PathCombine(filePath, @"report_vfs.tmp")); }
                catch { }
                OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Saving"));

                // The double collection with a wait for finalizers in between releases native
                // storage wrappers left from the walk before the report is saved.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                // SaveReportFromGuard runs in the finally block, so a report is saved even when
                // reading was aborted or failed part way.
                SaveReportFromGuard();
            }
        }

        /// <summary>
        /// Decides whether a source is reported as a file system. That holds for a node tagged "FS"
        /// that is not an archive root and is included by the FS setting, for any node with a Smart
        /// Analyser, or for a node tagged "Archive" that is included by the archive setting.
        /// </summary>
        private bool UseFsProcess(INode workNode)
        {
            bool useNormalProc = NodeTypeAttribute.ContainsNodeType(workNode, "FS")
                                  && !(workNode is ArchiveRootNode)
                                  && (reportSettings.IncludeFS == Including.All
                                      || (workNode.IsChecked && reportSettings.IncludeFS == Including.Checked));

            if (!useNormalProc)
            {
                IHasSmartAnalyzerNode smartNode = workNode as IHasSmartAnalyzerNode;
                // A node with a Smart Analyser is routed to FSProcess whatever the FS setting, so
                // that its registry block can be reported there.
                if (smartNode != null && smartNode.HasSmartAnalyzer)
                {
                    useNormalProc = true;
                }
            }

            // Archive roots are kept out of the FS test above, so they can only qualify through
            // this archive test and its setting.
            bool useArchiveProc = NodeTypeAttribute.ContainsNodeType(workNode, "Archive")
                                  && (reportSettings.IncludeArchive == Including.All
                                      || (workNode.IsChecked && reportSettings.IncludeArchive == Including.Checked));

            return useNormalProc || useArchiveProc;
        }
        /// <summary>
        /// Describes one source node and sends it to the matching reader. It works out three texts
        /// (Source, Name and Description) and the node to read, then tries mail, file system, chat,
        /// OLE, the three browser kinds and registry, in that order. The first branch whose test
        /// passes handles the source.
        /// </summary>
        protected void ProcessNode(INode node)
        {
            SafeReadNode(node);

            // A source with no children produces nothing. Below, a mount point uses its first
            // child as the storage to describe.
            if (node.Nodes.Count == 0)
                return;

            // inode is the node the readers work on. It is the first child for a mount point and
            // is replaced by the node itself in the other branch.
            INode inode = node.Nodes[0];

            string name = "";
            string source = "";
            string desc = "";
            string strPath = "";

            // For a mount point, desc is the mount point's name, source is its Source text, and
            // name is built from the first child's evidence description.
            if (node is MountPointNode)
            {
                desc = node.Name;
                source = ((MountPointNode)node).Source;

                StorageNode sn = (StorageNode)inode;
                name = GetEvidenceDescription(sn);
                
                // strPath joins the mount point's special properties as "Name: value" pairs
                // separated by "; ", for example "Size: 10; Label: X". It becomes the
                // ExtendedDescription element.
                StringBuilder strBldr = new StringBuilder();
                bool isFirst = true;
                foreach (UtilsLib.PropertyUtils.PropertySpec p in ((MountPointNode)node).specialProperties)
                {
                    if (!isFirst)
                    {
                        strBldr.Append("; ");
                    }

                    strBldr.Append(p.Name);
                    strBldr.Append(": ");
                    strBldr.Append(node.PropertyBag.GetValueDirect(p).ToString());
                    isFirst = false;
                }

                strPath = strBldr.ToString();
            }
            // Not a MountPoint — NTFS File, Directory or ePST Message, Attachment, Note, Contact, etc
            else
            {
                NTFSAttributeNode attr = node.Parent as NTFSAttributeNode;
                if (attr != null)
                {
                    string pth = node.Parent.NamePath;
                    // For a node under an NTFS attribute, desc is the path segment before the last
                    // one. An alternate data stream keeps everything from that segment to the end.
                    // For example, "/a/file/$DATA" gives "file" for a regular attribute and
                    // "file/$DATA" for a stream.
                    int end = pth.LastIndexOf("/");
                    if (end != -1 && end > 0)
                    {
                        int begin = pth.LastIndexOf("/", end - 1);
                        if (begin != -1)
                        {
                            if (attr.IsADS)
                                desc = pth.Substring(begin + 1);
                            else
                                desc = pth.Substring(begin + 1, (end - begin - 1));
                        }
                    }
                }
                else
                {
                    // Other nodes show their parent's name as the Name element.
                    desc = node.Parent.Name;
                }

                // A Smart Analyser root given as a source is reported only as a registry block,
                // written by ProcessRegSA, and no storage element is opened for it.
                if (node is SARootNode)
                {
                    if ((reportSettings.IncludeRegistry == Including.Checked && node.IsChecked)
                        || (reportSettings.IncludeRegistry == Including.All))
                    {
                        ProcessRegSA(node);
                    }

                    return;
                }

                // Sources that are not storage nodes produce nothing beyond the reads already
                // done.
                if (!(node is StorageNode))
                    return;

                source = ((StorageNode)node).NamePath;
                // This cuts the path before the last '$', and one more character, which is assumed
                // to be a separator. A '$' at index 0 makes the length -1 and throws.
                if(source.Contains("$"))
                    source = source.Substring(0, source.LastIndexOf('$') - 1);

                if (source.Contains("/OLE Storage") && NodeTypeAttribute.ContainsNodeType(node, "OLE"))
                    source = ((StorageNode)node.Parent).NamePath;
               
                // The storage type becomes the suffix of the evidence-type key. Mail sources and
                // ICQold_MainNode sources with a plugin id replace it with that id.
                name = ((StorageNode)node).StorageType;
                inode = node;

                if (node is NEMX_DatabaseNode || node is NEMX_MailboxNode)
                {
                    // For mail sources the evidence type comes from the first child's plugin id.
                    // That child must be a StorageNode.
                    name = ((StorageNode)node.Nodes[0]).PluginId;
                }
                else if (node is ICQold_MainNode && ((StorageNode)node).PluginId != null)
                {
                    name = ((StorageNode)node).PluginId;
                }
            }
            // The evidence-type key is "Reports.EvidenceTypes.<storage type or plugin id>".
            name = Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes." + name);

            SafeReadNode(inode);

            // Exact type checks are used here, so subclasses of the mail node types are not
            // treated as mail.
            if ((inode.GetType() == typeof(NEMX_DatabaseNode) || (inode.GetType() == typeof(NEMX_MailboxNode)))
                && reportSettings.IncludeNEMX != Including.No)
            {
                // mailstorage is assigned for the duration of ProcessEmail so that it can add the
                // AdditionalInfo element to this block.
                using (mailstorage = new ElementGuard(currentWriter, "NEMXStorage"))
                {
                    mailstorage.WriteElement("Source", source);
                    mailstorage.WriteElement("Name", desc);

                    mailstorage.WriteElement("Description", name);
                    ProcessEmail(inode);
                }
            }

            else if (UseFsProcess(inode))
            {
                // Source, Name and Description are written in the same order for every storage
                // kind in this method.
                using (ElementGuard fsstorage = new ElementGuard(currentWriter, "FSStorage"))
                {
                    fsstorage.WriteElement("Source", source);
                    fsstorage.WriteElement("Name", desc);
                    fsstorage.WriteElement("Description", name);

                    // Only mount points fill strPath, so only they get an ExtendedDescription.
                    if (strPath.Length != 0)
                    {
                        fsstorage.WriteElement("ExtendedDescription", strPath);
                    }

                    FSProcess(inode);
                }
            }
            else if (NodeTypeAttribute.ContainsNodeType(inode, "CHAT")
                && inode.IsChecked && reportSettings.IncludeChat == Including.Checked
                || reportSettings.IncludeChat == Including.All)
            {
                // The chat block gets the same three descriptive elements as the other storage
                // kinds before ChatProcess fills it.
                using (ElementGuard cstorage = new ElementGuard(currentWriter, "ChatStorage"))
                {
                    cstorage.WriteElement("Source", source);
                    cstorage.WriteElement("Name", desc);

                    cstorage.WriteElement("Description", name);
                    ChatProcess(inode);
                }
            }
            else if (NodeTypeAttribute.ContainsNodeType(inode, "OLE")
                && (inode.IsChecked && reportSettings.IncludeOle == Including.Checked
                    || reportSettings.IncludeOle == Including.All))
            {
                GetImageFromResource("propertysetsfolder");
                // OLE storages are built in memory and serialized as one object after
                // RecursiveReadOle has filled their folders.
                olestorage = new HTMLReportClasses.OleStorage();
                olestorage.Name = desc;
                olestorage.Source = source;
                olestorage.Description = name;

                // Reading starts at depth 0 with no parent folder. Folders found below are
                // attached to olestorage.Folders.
                RecursiveReadOle(null, inode, 0);

                currentWriter.SerializeObject(olestorage);
                olestorage = null;
            }
            else if (inode is IECacheRootNode
                && (inode.IsChecked && reportSettings.IncludeIE == Including.Checked
                    || reportSettings.IncludeIE == Including.All))
            {
                GetImageFromResource("internet_explorer");
                // The three browser branches share iestorage and the IncludeIE setting. Each
                // creates a fresh storage, serializes it, and clears it.
                iestorage = new HTMLReportClasses.IEStorage(source, desc, name);

                ReadIE(inode);

                currentWriter.SerializeObject(iestorage);
                iestorage = null;
            }
            else if ((inode is FirefoxCacheRootNode || inode is FirefoxPlacesRootNode)
                && (inode.IsChecked && reportSettings.IncludeIE == Including.Checked
                    || reportSettings.IncludeIE == Including.All))
            {
                GetImageFromResource("firefox");
                iestorage = new HTMLReportClasses.IEStorage(source, desc, name);

                ReadFireFox(inode);

                currentWriter.SerializeObject(iestorage);
                iestorage = null;
            }
            else if (inode is ChromeRootNode
                && (inode.IsChecked && reportSettings.IncludeIE == Including.Checked
                    || reportSettings.IncludeIE == Including.All))
            {
                GetImageFromResource("chrome");
                iestorage = new HTMLReportClasses.IEStorage(source, desc, name);

                ReadChrome(inode);

                currentWriter.SerializeObject(iestorage);
                iestorage = null;
            }
            else if (NodeTypeAttribute.ContainsNodeType(inode, "Registry"))
            {
                // This test sits inside the "Registry" tag check, so a registry source that is not
                // included produces nothing and goes to no other branch.
                if (inode.IsChecked && reportSettings.IncludeRegistry == Including.Checked
                    || reportSettings.IncludeRegistry == Including.All)
                {
                    GetImageFromResource("registry,regsz,regdw,folder");
                    regstorage = new HTMLReportClasses.RegistryStorage(source, desc, name);

                    // Registry reading starts from the source node itself unless its first child
                    // is the registry root.
                    if (!(inode is RegistryRootNode))
                        inode = node;

                    RecursiveReadRegistry(inode, 0);

                    currentWriter.SerializeObject(regstorage);
                    regstorage = null;
                }
            }
        }

        /// <summary>
        /// Flattens an OLE tree into olestorage.Folders. Every included container becomes an
        /// OleFolder at its depth, its OLE properties are attached to that folder, and stream nodes
        /// are skipped entirely.
        /// </summary>
        protected void RecursiveReadOle(HTMLReportClasses.OleFolder parentFolder, INode node, int indent)
        {
            if (Aborted)
                throw new AbortReadingException();

            SafeReadNode(node);
            foreach (INode n in node.Nodes)
            {
                // In All mode every child is included. In any other mode, including No, only
                // checked children are.
                if (n.IsChecked || reportSettings.IncludeOle == Including.All)
                {
                    if (n is OLEPropertyNode)
                    {
                        OLEPropertyNode on = n as OLEPropertyNode;

                        // With OleGeneral set, only properties named in GeneralOleProperties are
                        // kept. Otherwise every property is kept, and array properties expand into
                        // one item per element named "Property:Element", so a property Keywords
                        // with elements 0 and 1 gives "Keywords:0" and "Keywords:1".
                        if (reportSettings.OleGeneral)
                        {
                            foreach (string item in GeneralOleProperties)
                                if (on.PropertyName == item)
                                {
                                    parentFolder.Properties.Add(new Item(item, on.StrValue));
                                    break;
                                }
                        }
                        else
                        {
                            if (on.Nodes.Count > 0)
                            {
                                foreach (OLEPropertyArrayItemNode oarr in on.Nodes)
                                {
                                    parentFolder.Properties.Add(new Item(on.PropertyName + ":" + oarr.Name, oarr.StrValue));
                                }
                            }
                            else
                            {
                                parentFolder.Properties.Add(new Item(on.PropertyName, on.StrValue));
                            }
                        }
                        // Count rises for every included property node, even when OleGeneral
                        // leaves it out of Properties.
                        parentFolder.Count++;
                    }
                    else
                    {
                        if (n is OLEStorageStreamNode)
                        {
                            continue;
                        }
                        else
                        {

                            HTMLReportClasses.OleFolder folder = new HTMLReportClasses.OleFolder();

                            folder.Name = n.Name;
                            folder.Indent = indent;
                            folder.Icon = "images/propertysetsfolder";

                            // The folder is added before its children are read, so Folders stays
                            // in tree order with parents first and Indent shows the nesting.
                            olestorage.Folders.Add(folder);

                            RecursiveReadOle(folder, n, indent + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists every property, size per row, with no name filter.
        /// </summary>
        public List<HTMLReportClasses.MultiRow> BuildProp(INode n, int size)
        {
            return BuildProp(n, size, null);
        }

        /// <summary>
        /// Lays out the node's properties in bag order, size cells per row, optionally limited to
        /// the names in checkMap. The last row may be shorter than size.
        /// </summary>
        public List<HTMLReportClasses.MultiRow> BuildProp(INode n, int size, Dictionary<string, object> checkMap)
        {
            List<HTMLReportClasses.MultiRow> mrList = new List<HTMLReportClasses.MultiRow>();

            if (n.PropertyBag.Properties.Count > 0 && size > 0)
            {
                List<Item> iList = new List<Item>();

                foreach (UtilsLib.PropertyUtils.PropertySpec p in n.PropertyBag.Properties)
                {
                    // A null checkMap includes every property; otherwise only names present as
                    // keys are included, and the values are ignored.
                    if (checkMap == null || checkMap.ContainsKey(p.Name))
                    {
                        iList.Add(new Item(p.Name, n.PropertyBag.GetValueDirect(p).ToString()));
                        // size is the column count per row. For example, 7 properties with size 3
                        // give rows of 3, 3 and 1. A size of 0 or less yields no rows at all.
                        if (iList.Count >= size)
                        {
                            mrList.Add(new HTMLReportClasses.MultiRow(iList.ToArray()));
                            iList.Clear();
                        }
                    }
                }
                if (iList.Count > 0)
                {
                    mrList.Add(new HTMLReportClasses.MultiRow(iList.ToArray()));
                }
            }
            return mrList;
        }


        /// <summary>
        /// Adds a RegistryFolder for node to regstorage, then reads its children. Subkeys recurse
        /// and add their folders after this one, values become RegistryRecords in this folder, and
        /// security nodes are left out of the listing.
        /// </summary>
        protected virtual void RecursiveReadRegistry(INode node, int indent)
        {

            if (Aborted)
                throw new AbortReadingException();

            IDeterminatedNode inode = node as IDeterminatedNode;
            if (inode == null)
                return;

            HTMLReportClasses.RegistryFolder newfolder = new HTMLReportClasses.RegistryFolder();
            newfolder.Name = node.Name;
            newfolder.Indent = indent;
            newfolder.Icon = @"images\" + node.IconName;
            // Key properties go through BuildProp with a name set built from the selection, three
            // per row. With nothing selected, Properties is left unset.
            if (reportSettings.RegistryKeyPropertiesToAdd.Count > 0)
            {
                Dictionary<string,object> checkMap = new Dictionary<string,object>();
                foreach(string ps in reportSettings.RegistryKeyPropertiesToAdd)
                {
                    checkMap.Add(ps,null);
                }

                newfolder.Properties = BuildProp(node, 3, checkMap);
            }
            // The folder is added before its children, so regstorage.Folders is in depth-first
            // order and Indent gives the nesting.
            regstorage.Folders.Add(newfolder);

            StorageNode sn = node as StorageNode;

            try
            {
                if (sn != null)
                    sn.AddRef();

                OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

                inode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
                {
                    // Count counts every included child. The security nodes below are subtracted
                    // again, so they never appear in the folder total.
                    if (child.IsChecked || reportSettings.IncludeRegistry == Including.All)
                    {
                        newfolder.Count++;

                        // Items is created on the first included child of any kind. A key whose
                        // only included children are subkeys therefore gets an empty list rather
                        // than null.
                        if (newfolder.Items == null)
                        {
                            newfolder.Items = new List<HTMLReportClasses.RegistryRecord>();
                        }

                        if (NodeTypeAttribute.ContainsNodeType(child, "RegistryKey"))
                        {
                            RecursiveReadRegistry(child, indent + 1);
                        }

                        else if (child is RegistryValueNode)
                        {
                            HTMLReportClasses.RegistryRecord rec = new HTMLReportClasses.RegistryRecord();

                            rec.Name = new Item("Name", ((RegistryValueNode)child).VariableName);

                            // Values without an icon name fall back to the regdw icon, one of
                            // those requested before registry reading starts.
                            if (child.IconName != "")
                            {
                                rec.Icon = @"images\" + child.IconName;
                            }
                            else
                            {
                                rec.Icon = @"images\regdw";
                            }

                            // Data, Type, MD5 and SHA1 are each added only when selected by their
                            // exact property name. All other properties of a value are ignored.
                            foreach (UtilsLib.PropertyUtils.PropertySpec p in child.PropertyBag.Properties)
                            {
                                switch (p.Name)
                                {
                                    case "Data":
                                        if (reportSettings.RegistryValuePropertiesToAdd.Contains(p.Name))
                                            rec.Data = new Item(p.Name, child.PropertyBag.GetValueDirect(p).ToString());
                                        break;
                                    case "Type":
                                        if (reportSettings.RegistryValuePropertiesToAdd.Contains(p.Name))
                                            rec.Type = new Item(p.Name, child.PropertyBag.GetValueDirect(p).ToString());
                                        break;
                                    case "MD5":
                                        if (reportSettings.RegistryValuePropertiesToAdd.Contains(p.Name))
                                            rec.MD5 = new Item(p.Name, child.PropertyBag.GetValueDirect(p).ToString());
                                        break;
                                    case "SHA1":
                                        if (reportSettings.RegistryValuePropertiesToAdd.Contains(p.Name))
                                            rec.SHA1 = new Item(p.Name, child.PropertyBag.GetValueDirect(p).ToString());
                                        break;
                                }
                            }

                            newfolder.Items.Add(rec);
                        }

                        else if (child is RegistryACESecurityNode)
                        {
                            newfolder.Count--;
                        }
                        else if (child is RegistrySecurityNode)
                        {
                            newfolder.Count--;
                        }
                    }
                });
            }

            finally
            {
                StorageNode sn2 = node as StorageNode;
                if (sn2 != null)
                    sn2.FreeForCleaning();
            }
        }

        /// <summary>
        /// Reports a Smart Analyser root as a registry storage whose Source is the parent's path
        /// and whose Description is the registry evidence-type header. regstorage is cleared in
        /// finally even when reading fails, so a later registry source starts with a new object.
        /// </summary>
        protected void ProcessRegSA(INode saNode)
        {
            try
            {
                // The registry and Smart Analyser icons are requested in one call, before any
                // folder or value refers to them.
                GetImageFromResource("registry,regsz,regdw,folder,RegSmartAnalyser,SA_Autorun,SA_Drivers,SA_Explorer,SA_KnownDlls,SA_Programs,SA_Services,SA_UsbStor,SA_User,UsersInfo");

                regstorage = new HTMLReportClasses.RegistryStorage();
                // The parent's NamePath is used because the Smart Analyser root sits under the
                // storage it analyses.
                regstorage.Source = saNode.Parent.NamePath;
                regstorage.Name = saNode.Name;
                regstorage.Description = Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes.Registry/Root");
                
                RecursiveReadRegistry(saNode, 0);

                // The Smart Analyser registry block is written through vfsXmlWriter. This works
                // only while the file-system document is open in GenerateReport.
                vfsXmlWriter.SerializeObject(regstorage);
            }
            finally
            {
                regstorage = null;
            }
        }

        /// <summary>
        /// Reads a mail source in All or Checked mode. When MailExportMessagesToFolder is set, it
        /// also records in the AdditionalInfo element of mailstorage where the exported messages
        /// went.
        /// </summary>
        protected virtual void ProcessEmail(INode workNode)
        {
            GetImageFromResource("mailbox,mailfolder,mail,attach,deleted");

            if (reportSettings.IncludeNEMX == Including.All)
            {
                // In All mode the walk starts at the mailbox itself, so every folder and message
                // below it is included.
                RecursiveReadNEMX(workNode, 0);

                if (reportSettings.MailExportMessagesToFolder)
                {
                    string fileName = "";

                    // In All mode the whole mailbox is exported once, here. In Checked mode the
                    // export happens per checked node inside RecursiveReadNEMX.
                    ExportMessages((StorageNode)workNode, ref fileName,reportSettings.ExportType);
                    // With images the path is relative to the report; without them it is an
                    // absolute path under filePath.
                    if (withImages)
                        mailstorage.WriteElement("AdditionalInfo", @"exported_messages");
                    else
                        mailstorage.WriteElement("AdditionalInfo", filePath + @"exported_messages");
                }
            }
            else if (reportSettings.IncludeNEMX == Including.Checked && workNode.Parent.IsChecked)
            {
                // Each checked sibling, workNode included, is read as a separate tree at indent 0.
                // Exports happen per checked node inside RecursiveReadNEMX.
                foreach (INode n in workNode.Parent.Nodes)
                {
                    if (n.IsChecked)
                    {
                        RecursiveReadNEMX(n, 0);
                    }
                }

                if (reportSettings.MailExportMessagesToFolder)
                {
                    if (withImages)
                        mailstorage.WriteElement("AdditionalInfo", @"exported_messages");
                    else
                        mailstorage.WriteElement("AdditionalInfo", filePath + @"exported_messages");
                }
            }
        }

        /// <summary>
        /// Returns null when the list is missing, when the header is not selected, or when no
        /// recipient has a name or an address. The message field then stays unset.
        /// </summary>
        protected Item BuildRecipients(string strItem, System.Collections.IEnumerable col)
        {
            if (col == null || !reportSettings.MailPropertiesToAdd.Contains(strItem))
                return null;

            StringBuilder strBldr = new StringBuilder();

            foreach (IRecipient n in col)
            {
                string tmp = "";

                // Empty names and addresses are skipped, so a recipient with neither adds nothing,
                // not even a separator.
                if (n.EmailName != null && n.EmailName != "")
                    tmp = n.EmailName;

                if (n.EmailAddress != null && n.EmailAddress != "")
                {
                    if (tmp != "")
                        tmp += " ";
                    // A recipient is formatted as "Name <address>", or as just one of those parts.
                    // For example, two recipients give "A <a@x>, <b@y>", with the final ", "
                    // removed.
                    tmp += String.Format("<{0}>", n.EmailAddress);
                }

                if (tmp != "")
                {
                    strBldr.Append(tmp);
                    strBldr.Append(", ");
                }
            }

            if (strBldr.Length > 2)
            {
                strBldr.Remove(strBldr.Length - 2, 2);
            }

            if (strBldr.Length > 0)
            {
                return new Item(strItem, strBldr.ToString());
            }

            return null;
        }

        /// <summary>
        /// Writes one NEMXFolder element for each mail folder: indent, name and icon, then each
        /// included message with its fields, grid, attachments and attached messages, then Count
        /// and the CSV list. Subfolders are read inside the callback, so their elements nest in
        /// this one while its messages are still being written.
        /// </summary>
        protected virtual void RecursiveReadNEMX(INode node, int indent)
        {
            if (Aborted)
                throw new AbortReadingException();

            IDeterminatedNode inode = node as IDeterminatedNode;
            if (inode == null)
                return;

            currentNode = node;
            OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));

            StorageNode sn = node as StorageNode;

            try
            {
                if (sn != null)
                    sn.AddRef();

                using (ElementGuard newfolder = new ElementGuard(currentWriter, "NEMXFolder"))
                {
                    var count = 0;

                    newfolder.WriteElement("Indent", indent.ToString());
                    newfolder.WriteElement("NemxFolderName", node.Name);
                    newfolder.RememberPosition();

                    // This is an exact type match, so only the mailbox node itself gets the
                    // mailbox icon and subclasses get the folder icon.
                    if (node.GetType() == typeof(NEMX_MailboxNode))
                    {
                        newfolder.WriteElement("Icon", @"images\mailbox");
                    }
                    else
                    {
                        newfolder.WriteElement("Icon", @"images\mailfolder");
                    }

                    List<HTMLReportClasses.Message> serilizeMessages;
                    serilizeMessages = new List<HTMLReportClasses.Message>();

                    inode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
                    {
                        // innerExporting records whether this callback invocation cleared the
                        // latch, and is checked in the finally at the end of the callback.
                        bool innerExporting = false;
                        try
                        {
                            if (child.IsChecked && reportSettings.IncludeNEMX == Including.Checked
                              || reportSettings.IncludeNEMX == Including.All
                              )
                            {
                                string fileName = "";

                                // innerExport works as a re-entrancy latch. Only the outermost
                                // checked node on the current path exports its messages to the
                                // folder, and nested checked children are skipped because their
                                // messages are already inside the parent's export.
                                if (child.CheckState == NodeCheckState.Checked && innerExport && reportSettings.MailExportMessagesToFolder)
                                {
                                    ExportMessages((StorageNode)child, ref fileName,reportSettings.ExportType);
                                    innerExporting = true;
                                    // The latch is cleared before recursion, and the finally block
                                    // below restores it only in the frame that set it. An
                                    // exception in a child therefore cannot leave exporting
                                    // switched off for later siblings.
                                    innerExport = false;
                                }

                                NEMX_MessageNode n = child as NEMX_MessageNode;
                                if (n != null)
                                {
                                    // count covers messages only. Subfolders and excluded children
                                    // are not counted.
                                    count++;

                                    SafeReadNode(n);

                                    HTMLReportClasses.Message message = new HTMLReportClasses.Message();
                                    message.Icons.Add("images/mail");

                                    if (reportSettings.MailPropertiesToAdd.Contains(HTMLReport.strSubject))
                                        message.Subject = new Item(HTMLReport.strSubject, n.Subject);

                                    if (reportSettings.MailPropertiesToAdd.Contains(HTMLReport.strFrom))
                                        message.From = new Item(HTMLReport.strFrom, n.From);

                                    if (n.Recipients != null)
                                    {
                                        // Group-expanded recipient strings win over the plain
                                        // recipient lists. The group strings are not checked
                                        // against the selected properties, but the plain lists
                                        // are, inside BuildRecipients.
                                        if (n.ToWithGroups.Length > 0)
                                        {
                                            message.To = new Item(strTo, n.ToWithGroups);
                                        }
                                        else if (n.Recipients.To != null && n.Recipients.To.Count != 0)
                                        {
                                            message.To = BuildRecipients(strTo, n.Recipients.To);
                                        }

                                        if (n.CcWithGroups.Length > 0)
                                        {
                                            message.CC = new Item(strCc, n.CcWithGroups);
                                        }
                                        else if (n.Recipients.Cc != null && n.Recipients.Cc.Count != 0)
                                        {
                                            message.CC = BuildRecipients(strCc, n.Recipients.Cc);
                                        }

                                        if (n.BccWithGroups.Length > 0)
                                        {
                                            message.BCC = new Item(strBcc, n.BccWithGroups);
                                        }
                                        else if (n.Recipients.Bcc != null && n.Recipients.Bcc.Count != 0)
                                        {
                                            message.BCC = BuildRecipients(strBcc, n.Recipients.Bcc);
                                        }
                                    }

                                    // Auxiliary info and the internet message id are separate
                                    // message fields, each added only when selected.
                                    if (reportSettings.MailPropertiesToAdd.Contains(HTMLReport.strInfo))
                                        message.AuxInfo = new Item(HTMLReport.strInfo, n.AuxInfo);

                                    if (reportSettings.MailPropertiesToAdd.Contains(HTMLReport.strInternetId))
                                        message.InternetID = new Item(HTMLReport.strInternetId, n.InternetMessageId);
                                    
                                    // Priority icons are added only with images on and priority
                                    // selected. The mail icon added first stays the first icon in
                                    // the list.
                                    if (reportSettings.MailPropertiesToAdd.Contains(HTMLReport.strPriority) && withImages)
                                    {
                                        GetImageFromResource("mailprioritylow,mailpriorityhigh");
                                        // Negative priority gets the low icon and positive
                                        // priority the high icon; 0 gets neither.
                                        if (n.Priority < 0)
                                            message.Icons.Add("images/mailprioritylow");
                                        if (n.Priority > 0)
                                            message.Icons.Add("images/mailpriorityhigh");
                                    }

                                    // The grid holds the dates, size and flags placed by
                                    // nemxPropertyMap. Subject, sender and recipients are the
                                    // separate fields filled above.
                                    message.Prop = BuildNemxProp(n);

                                    if (n.Attachments != null)
                                    {
                                        foreach (NEMX_AttachmentNode an in n.Attachments.Nodes)
                                        {
                                            long length = 0;
                                            // length is filled through ref. type[0] is the type
                                            // used for both the description and the image test
                                            // below.
                                            int[] type = GetFileTypes(an, ref length);

                                            string file_type = GetFileTypeDescr(type)[0];

                                            // An attachment whose type cannot be described gets
                                            // the fallback label "unknown format".
                                            if (file_type == "")
                                                file_type = "unknown format";

                                            message.Atts.Add(new HTMLReportClasses.Attachment(an.Name, file_type, length.ToString()));


                                            // Image attachments get a thumbnail exported under
                                            // filePath when MailIncludeGraphix is on, linked with
                                            // the attachment's name as caption.
                                            if (FileTypes.ImagesTypesMap.ContainsKey(type[0]) && reportSettings.MailIncludeGraphix)
                                            {
                                                string imageUrl = ExportStorageFile(an, filePath);
                                                message.Thumbs.Add(
                                                    new ImageItem(
                                                        String.Format(@"{0}_files\{1}", caseName, imageUrl),
                                                        an.Name
                                                        )
                                                    );
                                            }
                                        }
                                    }

                                    if (n.AttachedMessages != null)
                                    {
                                        foreach (NEMX_MessageNode an in n.AttachedMessages)
                                        {
                                            string strName = an.Name;

                                            if (strName.Contains("/"))
                                                strName = strName.Substring(strName.LastIndexOf("/") + 1);

                                            // ExtName starts as the destination folder, filePath +
                                            // "<caseName>_files\", and ExportMessages replaces it
                                            // with the exported file's name.
                                            string ExtName = String.Format(@"{0}{1}_files\", filePath, caseName);

                                            // ExtName is passed by ref and comes back as the
                                            // exported message's file name used in the link.
                                            ExportMessages(an, ref ExtName,reportSettings.ExportType);
                                            message.Atts.Add(
                                                new HTMLReportClasses.Attachment(
                                                    an.Name,
                                                    "Embedded message",
                                                    an.MessageSize.ToString(),
                                                    String.Format(@"{0}_files\{1}", caseName, ExtName)
                                                    )
                                                );
                                        }
                                    }

                                    if (this is CsvReport)
                                        serilizeMessages.Add(message);
                                    else
                                        newfolder.SerializeObject(message);
                                }
                                else
                                {
                                    // Any included child that is not a message is read as a
                                    // subfolder at indent + 1, inside this folder's element.
                                    RecursiveReadNEMX(child, indent + 1);
                                }
                            }
                        }
                        finally
                        {
                            // This is restored only when this delegate call did the export. A
                            // frame that found the latch already cleared must leave it cleared for
                            // its ancestor.
                            if (innerExporting)
                                innerExport = true;
                        }
                    });

                    newfolder.WriteElement("Count", count.ToString());

                    newfolder.SerializeObject(serilizeMessages);

                    serilizeMessages.Clear();
                }
            }
            catch (AccessViolationException e)
            {
                // An access violation while reading this folder is traced and the rest of its
                // output is dropped. The finally still releases the node.
                Trace.WriteLine(e);
            }
            finally
            {
                StorageNode sn2 = node as StorageNode;
                if (sn2 != null)
                    sn2.FreeForCleaning();
            }
        }

        /// <summary>
        /// Builds a fixed grid of three-cell rows for one message. It turns every property value
        /// into text, normalizing dates, importance and priority, then places each selected
        /// property that has a map entry at its row and column.
        /// </summary>
        protected List<HTMLReportClasses.MultiRow> BuildNemxProp(NEMX_MessageNode messageNode)
        {
            List<HTMLReportClasses.MultiRow> mrList = new List<HTMLReportClasses.MultiRow>();

            // There are 7 rows of 3 cells, which matches nemxPropertyMap: its highest location is
            // {6, 0}, so row index 6 must exist. A new map entry past row 6 or column 2 needs more
            // rows here.
            for (int u = 0; u < 7; u++)
            {
                mrList.Add(new HTMLReportClasses.MultiRow(3));
            }

            // Values are keyed by property name, the same header strings used in nemxPropertyMap
            // and MailPropertiesToAdd.
            Dictionary<string, string> allProp = new Dictionary<string, string>();

            foreach (UtilsLib.PropertyUtils.PropertySpec p in messageNode.PropertyBag.Properties)
            {
                // Only the first value of a repeated property name is kept. Dictionary.Add would
                // throw on a duplicate.
                if (!allProp.ContainsKey(p.Name))
                {
                    string value = messageNode.PropertyBag.GetValueDirect(p).ToString();
                    // Values in the "Dates" category are re-formatted through DateTime.ToString so
                    // they follow the current culture. Values that fail to parse keep their raw
                    // text.
                    if (p.Category == "Dates")
                    {
                        DateTime dtTmp = DateTime.MinValue;
                        if (DateTime.TryParse(value, out dtTmp))
                        {
                            value = dtTmp.ToString();
                        }
                    }
                    else if (p.Name == strImportance)
                    {
                        // Importance 1 maps to Normal and 2 to High; any other value, including 0
                        // and negative values, is shown as Low.
                        string importance = strImportanceLow;
                        if (messageNode.Importance == 1)
                        {
                            importance = strImportanceNormal;
                        }
                        else if (messageNode.Importance == 2)
                        {
                            importance = strImportanceHigh;
                        }
                        value = importance;
                    }
                    else if (p.Name == strPriority)
                    {
                        // Priority is one lower than importance: 0 maps to Normal, 1 to High, and
                        // anything else, such as -1, to Low. The words come from the importance
                        // headers, not the priority ones.
                        string priority = strImportanceLow;
                        if (messageNode.Priority == 0)
                        {
                            priority = strImportanceNormal;
                        }
                        else if (messageNode.Priority == 1)
                        {
                            priority = strImportanceHigh;
                        }
                        value = priority;
                    }
                    allProp.Add(p.Name, value);
                }
            }

            int[] location = null;

            //Location is [x][y], y from 0 to 2, x = 2 means third row

            foreach (string item in reportSettings.MailPropertiesToAdd)
            {
                // Selections with no map entry are ignored, and cells nobody selects stay as
                // MultiRow(3) created them. For example, selecting only the size header fills row
                // 1, column 2.
                location = null;
                if (nemxPropertyMap.TryGetValue(item, out location))
                {
                    if (allProp.ContainsKey(item))
                        mrList[location[0]].Cells[location[1]] = new Item(item, allProp[item]);
                    else
                        mrList[location[0]].Cells[location[1]] = new Item(item, "");
                }
            }

           return mrList;
        }

        /// <summary>
        /// Builds the by-type section from the case's type groups. It writes it once, through
        /// mainXmlWriter, and only when at least one group produced output.
        /// </summary>
        protected void ProcessType()
        {
            GetImageFromResource("type,document");

            // Set here, before RecursiveGetType reads it for every group.
            includeAllTypes = reportSettings.IncludeSortedFiles == Including.All;

            List<HTMLReportClasses.Type> types = new List<HTMLReportClasses.Type>();

            // Top-level groups start at indent 0, and each nested level adds 1 in
            // RecursiveGetType.
            foreach (TypesGroupNode node in Model.Model.MainModel.ActiveCase.TypesRootNode.Nodes)
            {
                types.AddRange(
                    RecursiveGetType(node, 0)
                    );
            }
            if (types.Count != 0)
            {
                mainXmlWriter.SerializeObject(types);
            }
        }
        /// <summary>
        /// Returns this group's entries followed by those of its descendants, each with its indent.
        /// An included group with no files anywhere below it returns an empty list.
        /// </summary>
        List<HTMLReportClasses.Type> RecursiveGetType(TypesGroupNode type, int indent)
        {
            List<HTMLReportClasses.Type> serilizeArrayTypes = new List<HTMLReportClasses.Type>();

            // A checked or included group with no files anywhere below it is left out. A parent
            // heading is added once, before its first child branch that has content.
            if (includeAllTypes || type.IsChecked)
            {
                if (type.Nodes.Count == 0)
                {
                    HTMLReportClasses.Type newtype = GetTypes(type, false);
                    if (newtype != null)
                    {
                        newtype.Indent = indent;
                        serilizeArrayTypes.Add(newtype);
                    }
                }
                else
                {
                    // Subgroups are read even when the parent has no files of its own. The parent
                    // heading is built with allowEmpty set, so it is always kept.
                    foreach (TypesGroupNode subtype in type.Nodes)
                    {
                        var tmpTypes = RecursiveGetType(subtype, indent + 1);
                        if (tmpTypes.Count != 0)
                        {
                            if (serilizeArrayTypes.Count == 0)
                                serilizeArrayTypes.Add(GetTypes(type, true));
                            serilizeArrayTypes.AddRange(tmpTypes);
                        }
                    }
                }
            }
            return serilizeArrayTypes;
        }

        /// <summary>
        /// Builds one Type entry from the case index. Items lists every file of the group in the
        /// whole case, not only the files of one source.
        /// </summary>
        HTMLReportClasses.Type GetTypes(TypesGroupNode type, bool allowEmpty)
        {
            List<IndexResultData> child = Model.Model.MainModel.ActiveCase.Provider.SelectByGroup(type.Id);

            // Leaf groups with no files are dropped. Parent headings are kept even when they have
            // no files of their own.
            if (child.Count == 0 && !allowEmpty)
                return null;

            return new HTMLReportClasses.Type
            {
                Icon = @"images\type",
                Name = type.NameOnly,
                Items = WriteFilesOfType(type, child)
            };
        }

        /// <summary>
        /// Turns index rows into File entries with hashes, size, type, the three times, path and
        /// URL. It optionally exports each file: images become thumbnails and other files become
        /// links, both under exported_&lt;caseName&gt;_files.
        /// </summary>
        protected List<HTMLReportClasses.File> WriteFilesOfType(TypesGroupNode typeNode, List<IndexResultData> results)
        {
            List<HTMLReportClasses.File> files =  new List<HTMLReportClasses.File>();

            foreach (IndexResultData indexResult in results)
            {
                HTMLReportClasses.File f = new HTMLReportClasses.File();
                f.Name = indexResult.Name;
                f.Icon = @"images\document";

                // Hashes and size come from the summary row, before the full record is loaded
                // below.
                f.MD5 = new Item("MD5", indexResult.MD5);
                f.SHA1 = new Item("SHA1", indexResult.SHA1);
                f.Size = new Item("Size", indexResult.Size.ToString());

                // Only the first detected type is described.
                f.Type = new Item("Type", GetFileTypeDescr(new int[] { indexResult.Types[0] })[0]);
                f.CreationTime = new Item("CreationTime", indexResult.CreationTime.ToString());
                f.LastModificationTime = new Item("LastModificationTime", indexResult.LastModificationTime.ToString());
                f.LastAccessTime = new Item("LastAccessTime", indexResult.LastAccessTime.ToString());
                // The full record is loaded before Path and URL are read. The earlier fields come
                // from the summary row.
                Model.Model.MainModel.ActiveCase.Provider.GetIndexResultData(indexResult);
                f.Path = new Item("Path", indexResult.Path);
                f.URL = new Item("URL", indexResult.URL);

                files.Add(f);

                // ExportSortedFiles exports every file of the listed groups, so the export volume
                // grows with the whole case, not with one source.
                if (reportSettings.ExportSortedFiles)
                {
                    // Files with no types use type 0 here. The Type lookup above reads Types[0]
                    // directly and throws for them.
                    int firstType = (indexResult.Types.Count > 0 ? indexResult.Types[0] : 0);
                    if (FileTypes.ImagesTypesMap.ContainsKey(firstType))
                    {
                        string fileName = ExportFileByUrl(indexResult.URL, indexResult.Path, indexResult.Name, filePath + "exported_");
                        f.Image = String.Format(@"exported_{0}_files\{1}", caseName, fileName);
                    }
                    else
                    {
                        string fileName = ExportFileByUrl(indexResult.URL, indexResult.Path, indexResult.Name, filePath + "exported_");
                        f.ExportedFile = String.Format(@"exported_{0}_files\{1}", caseName, fileName);
                    }
                }
            }

            return files;
        }
    }
}
