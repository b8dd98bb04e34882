using System;
using System.Collections.Generic;

namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// The case database: case information, evidence, index results, bookmarks, attached hash
    /// databases, tasks and the case log.
    /// </summary>
    public interface IDataProvider : ITasksProvider, IDisposable
    {
        string DBPath { get; }

        /// <summary>
        /// Converts the times the database keeps.
        /// </summary>
        ITimeConvertor TimeConvertor { get; set; }

        #region Case

        void CreateNewCase();

        void AddCaseInfo(CaseInfo info);

        CaseInfo GetCaseInfo();

        void UpdateCaseInfo(CaseInfo info);

        /// <summary>
        /// Brings a case of an older version up to date.
        /// </summary>
        void ChechVersionConvertor(CaseInfo info);

        void AddProperty(string name, string value);

        /// <summary>
        /// Adds a record to the case log; text is already encrypted.
        /// </summary>
        void AddLogRecord(DateTime date, string category, byte[] text);

        /// <summary>
        /// Hands every LogRecord of the case log to del.
        /// </summary>
        void GetLogs(ResultDataDelegate del);

        #endregion

        #region Evidence

        List<MountPoint> GetMountPoints();

        /// <summary>
        /// Returns the id of the new mount point.
        /// </summary>
        int AddMountPoint(string name, string source, int sourceType, string pluginId, string address, int port, string contextParams);

        void DeleteMountPoint(int id);

        void UpdateMountPointParams(int id, string contextParams);

        void UpdateMountPointSource(int id, string source);

        /// <summary>
        /// Keeps the mount points added since the case was opened.
        /// </summary>
        void SaveAllMountPoints();

        /// <summary>
        /// Drops the mount points added but never saved.
        /// </summary>
        void DeleteNotSavedMountPoints();

        /// <summary>
        /// Returns the id of the new binary item of a mount point.
        /// </summary>
        int AddBinaryData(int mountPointId, byte[] data);

        void UpdateBinaryData(int id, byte[] data);

        byte[] GetBinaryData(int id);

        void RemoveBinary(int id);

        void DeleteBinariesForMountPoint(int mountPointId);

        List<BranchedURL> GetBranchedURLs();

        /// <summary>
        /// Returns the id of the new branched URL.
        /// </summary>
        int AddBranchedURL(string url, int parentId);

        void DeleteBranchedURL(string url, int parentId);

        void DeleteBranchedURLById(int id);

        #endregion

        #region Index

        void AddIndexResult(IndexResultData indexResult);

        /// <summary>
        /// Fills the details of indexResult from the database.
        /// </summary>
        void GetIndexResultData(IndexResultData indexResult);

        List<IndexResultData> SelectByFolder(string url);

        List<IndexResultData> SelectByGroup(int groupId);

        List<GroupCount> SelectGroupsCounts();

        /// <summary>
        /// Returns the id of the new index folder.
        /// </summary>
        int AddIndexFolder(int parentId, IndexFolder folder);

        IndexFolder GetFolder(string url);

        List<IndexFolder> GetSubfolders(string url);

        int GetIndexFolderId(string url);

        void UpdateFolderData(string url, IndexFolder folder);

        void AddIndexCheckpoint(string url);

        bool IsIndexCheckpoint(string url);

        void DeleteIndexFolder(string url);

        void DeleteIndexResource(int id);

        List<string> SelectIndexedFoldersHashes(int evidenceId);

        /// <summary>
        /// The id of the last MD5 stored; 0 when nothing is indexed.
        /// </summary>
        int LastIndexMD5Id();

        /// <summary>
        /// Hands at most maxCount MD5 records after lastId to del, which may stop the batch;
        /// returns the number handed.
        /// </summary>
        int GetIndexMD5(GetIndexMD5Delegate del, int lastId, int maxCount);

        /// <summary>
        /// Sets the hash database bits of an MD5 record.
        /// </summary>
        void AddExternalLink(int id, int link);

        /// <summary>
        /// Sets the hash database bits of every indexed file with this MD5.
        /// </summary>
        void AddExternalLink(string md5, int link);

        void UpdateExternalLink(int id, int link, bool fullUpdate);

        #endregion

        #region Bookmarks

        List<Bookmark> GetAllBookmarks();

        List<Bookmark> GetBookmarks(int folderId);

        List<BookmarkFolder> GetBookmarkFolders(int folderId);

        int GetBookmarkCount();

        int GetBookmarkFolderCount();

        /// <summary>
        /// Returns the id of the new bookmark.
        /// </summary>
        int AddBookmark(int folderId, string name, string url, string description, string data, string source,
            Bookmark.BookmarkDataType dataType, List<KeyPair> dataProperties);

        void UpdateBookmark(int id, int folderId, string name, string url, string description, string source,
            string data, DateTime created, Bookmark.BookmarkDataType dataType);

        void DeleteBookmark(int id);

        /// <summary>
        /// Returns the id of the new bookmark folder.
        /// </summary>
        int AddBookmarkFolder(int parentId, string name);

        void UpdateBookmarkFolder(int id, int folderId, string name);

        void DeleteBookmarkFolder(int id);

        #endregion

        #region Hashes

        /// <summary>
        /// Adds the hash tables to a new database.
        /// </summary>
        void CreateHashesDatabase(DatabaseType databaseType);

        HashProperties GetHashProperties();

        /// <summary>
        /// Imports a NIST NSRL file from byte startOffset, reporting every progressIntervalMs;
        /// returns the records added.
        /// </summary>
        long ImportFromNIST(string filePath, long startOffset, int progressIntervalMs);

        List<AttachedHash> GetAttachedHashes();

        void AddAttachedHash(AttachedHash attachedHash);

        void UpdateAttachedHash(AttachedHash attachedHash);

        void ResetAttachedHash(int id);

        /// <summary>
        /// Clears the links of the indexed files to an attached hash database.
        /// </summary>
        void ResetExternalLink(int id);

        void MakeValidAttachedHash(int id, string guid, string lastModified);

        /// <summary>
        /// Writes a new modification time into the hash properties.
        /// </summary>
        void UpdateLastModifiedProperty();

        List<string> GetGroups();

        void AddGroup(string group);

        void AddGroupMD5(string group, string md5, string description);

        void DeleteGroup(string group);

        void DeleteAllGroups();

        void RebalanceIndices();

        /// <summary>
        /// Returns the number of records with this MD5; 0 when it is unknown.
        /// </summary>
        int CheckMd5(string md5);

        List<HashMd5Info> GetMD5Info(string md5);

        /// <summary>
        /// Up to maxCount records of the group in MD5 order between startMd5 and endMd5; an empty
        /// bound or description pattern is no filter.
        /// </summary>
        List<Md5Item> GetGroupMd5s(string group, string exprDescription, string startMd5, string endMd5,
            bool descending, int maxCount);

        void EditMD5Description(int id, string description);

        void DeleteMD5(int id);

        #endregion
    }
}
