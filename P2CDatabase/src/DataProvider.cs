/*
 * Reads and writes a Firebird database through the base class's ExecuteNonQuery, ExecuteScalar and
 * ExecuteReader. Each method names a stored procedure or a literal SQL statement, fills FbCommand
 * parameters in a delegate, and copies reader rows into lists before returning them. The case side
 * covers properties, logs, branched URLs, mount points with their binary data, a bookmark folder
 * tree, attached hash links, and the index of folders and files. The hash side covers MD5 groups
 * and an NSRL import. A new file needs CreateNewCase or CreateHashesDatabase before any other
 * call, and only ImportFromNIST uses the base connection directly, to batch its inserts in
 * transactions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;


namespace P2CDatabase
{
    /// <summary>
    /// The case database, and also a hash database opened by path: both are reached through
    /// IDataProvider, each on its own file.
    /// </summary>
    public class DataProvider : TasksDataProvider, IDataProvider
    {
        /// <summary>
        /// Only hands dbPath to the base class; no schema exists until CreateNewCase or
        /// CreateHashesDatabase runs.
        /// </summary>
        public DataProvider(string dbPath)
            : base(dbPath)
        {
        }

        #region Case info

        /// <summary>
        /// The schema written by CreateNewCase; it is stored as the "Version" property.
        /// </summary>
        public const int CaseVersion = 2;

        public void CreateNewCase()
        {
            // Runs before the case script and the tasks database, so p2c_Properties, which
            // GetCaseInfo reads, exists first.
            ExecuteNonQueryScript("CreateProperties");
            ExecuteNonQueryScript("CreateNewCase");
            CreateTasksDatabase();
        }

        /// <summary>
        /// Every accepted version (CaseVersion and up) shares this one schema, so there is nothing
        /// to convert.
        /// </summary>
        public void ChechVersionConvertor(CaseInfo info)
        {
        }

        /// <summary>
        /// Loads every property row into a dictionary first, then maps the named ones onto
        /// CaseInfo. If two rows share a name, the last one read wins.
        /// </summary>
        public CaseInfo GetCaseInfo()
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            ExecuteReader("select \"Name\", \"Value\" from \"p2c_Properties\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    // A NULL Value becomes null through "as string", where a direct cast would
                    // throw.
                    properties[(string)reader["Name"]] = reader["Value"] as string;
                }
            });

            CaseInfo info = new CaseInfo();
            string value;
            // Without a Version row, info.Version keeps its default value; a non-numeric value
            // makes Int32.Parse throw.
            if (properties.TryGetValue("Version", out value)) info.Version = Int32.Parse(value);
            info.CaseName = GetProperty(properties, "CaseName");
            info.Product = GetProperty(properties, "Product");
            info.InvestigatorName = GetProperty(properties, "InvestigatorName");
            info.CaseDescription = GetProperty(properties, "CaseDescription");
            info.AgencyCompany = GetProperty(properties, "AgencyCompany");
            info.Address = GetProperty(properties, "Address");
            info.Phone = GetProperty(properties, "Phone");
            info.Fax = GetProperty(properties, "Fax");
            info.Email = GetProperty(properties, "Email");
            info.Comments = GetProperty(properties, "Comments");
            // Unlike the fields read through GetProperty, a missing UsersPersonalInfo is left
            // null, because TryGetValue sets the out value to its default on a miss.
            properties.TryGetValue("UsersPersonalInfo", out info.UsersPersonalInfo);
            // The lists are stored as XML; a case without them gets empty ones.
            info.VfsDetected = properties.TryGetValue("VfsDetected", out value) && !string.IsNullOrEmpty(value)
                ? SerializableList.Deserialize(value) : new SerializableList();
            info.OpenedTabs = properties.TryGetValue("OpenedTabs", out value) && !string.IsNullOrEmpty(value)
                ? Serializer<List<string>>.Deserialize(value) : new List<string>();
            return info;
        }

        /// <summary>
        /// Missing names and NULL values both come back as "", so the text fields set through this
        /// method are never null.
        /// </summary>
        private static string GetProperty(Dictionary<string, string> properties, string name)
        {
            string value;
            return properties.TryGetValue(name, out value) && value != null ? value : "";
        }

        /// <summary>
        /// Delegates entirely to UpdateCaseInfo, so adding and updating write the same property
        /// rows.
        /// </summary>
        public void AddCaseInfo(CaseInfo info)
        {
            UpdateCaseInfo(info);
        }

        /// <summary>
        /// Writes every field but Version, which only CreateNewCase sets.
        /// </summary>
        public void UpdateCaseInfo(CaseInfo info)
        {
            AddProperty("CaseName", info.CaseName);
            AddProperty("Product", info.Product);
            AddProperty("InvestigatorName", info.InvestigatorName);
            AddProperty("CaseDescription", info.CaseDescription);
            AddProperty("AgencyCompany", info.AgencyCompany);
            AddProperty("Address", info.Address);
            AddProperty("Phone", info.Phone);
            AddProperty("Fax", info.Fax);
            AddProperty("Email", info.Email);
            AddProperty("Comments", info.Comments);
            AddProperty("UsersPersonalInfo", info.UsersPersonalInfo);
            // Null lists are written as null rather than as empty XML; GetCaseInfo turns such a
            // value back into an empty list.
            AddProperty("VfsDetected", info.VfsDetected != null ? info.VfsDetected.Serialize() : null);
            AddProperty("OpenedTabs", info.OpenedTabs != null ? Serializer<List<string>>.Serialize(info.OpenedTabs) : null);
        }
        #endregion

        #region Logs

        public void AddLogRecord(DateTime date, string category, byte[] text)
        {
            // text is stored as raw bytes, so its encoding is up to the caller; date and category
            // are bound as typed parameters.
            ExecuteNonQuery("p2c_AddLogRecord", delegate(FbCommand command)
            {
                command.Parameters.Add("@Date", FbDbType.TimeStamp).Value = date;
                command.Parameters.Add("@Category", FbDbType.VarChar, 255).Value = category;
                command.Parameters.Add("@Text", FbDbType.Binary).Value = text;
            });
        }

        /// <summary>
        /// Hands every LogRecord, oldest first, to del.
        /// </summary>
        public void GetLogs(ResultDataDelegate del)
        {
            // Unlike GetIndexMD5, del is called from inside the reader loop, once per row, before
            // the next row is read.
            ExecuteReader("select \"Id\", \"Date\", \"Category\", \"Text\" from \"p2c_Logs\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    del(new LogRecord(reader));
                }
            });
        }
        #endregion

        #region Branched URLs

        public List<BranchedURL> GetBranchedURLs()
        {
            List<BranchedURL> urls = new List<BranchedURL>();
            ExecuteReader("select \"Id\", \"URL\", \"ParentId\" from \"p2c_BranchedURLs\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    BranchedURL url = new BranchedURL();
                    // Id, URL and ParentId are cast directly, so a NULL in any of them throws.
                    url.Id = (int)reader["Id"];
                    url.URL = (string)reader["URL"];
                    url.ParentId = (int)reader["ParentId"];
                    urls.Add(url);
                }
            });
            return urls;
        }

        public int AddBranchedURL(string url, int parentId)
        {
            // Returns the new row's id, taken from the procedure's scalar result.
            return (int)ExecuteScalar("p2c_AddBranchedURL", delegate(FbCommand command)
            {
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = url;
                command.Parameters.Add("@ParentId", FbDbType.Integer).Value = parentId;
            });
        }

        /// <summary>
        /// Also deletes the URLs branched from this one.
        /// </summary>
        public void DeleteBranchedURLById(int id)
        {
            ExecuteNonQuery("p2c_DeleteBranchedURLById", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        public void DeleteBranchedURL(string url, int parentId)
        {
            // Matches the row by URL and ParentId instead of by id.
            ExecuteNonQuery("p2c_DeleteBranchedURL", delegate(FbCommand command)
            {
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = url;
                command.Parameters.Add("@ParentId", FbDbType.Integer).Value = parentId;
            });
        }
        #endregion

        #region Mount points

        public List<MountPoint> GetMountPoints()
        {
            List<MountPoint> mountPoints = new List<MountPoint>();
            // select * hands whole rows to the MountPoint constructor, so it receives every column
            // the table holds.
            ExecuteReader("select * from \"p2c_MountPoints\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    mountPoints.Add(new MountPoint(reader));
                }
            });
            return mountPoints;
        }

        /// <summary>
        /// The new mount point is not saved: DeleteNotSavedMountPoints removes it unless
        /// SaveAllMountPoints runs first.
        /// </summary>
        public int AddMountPoint(string name, string source, int sourceType, string pluginId, string address, int port, string contextParams)
        {
            // contextParams is bound as Text, while the other strings have fixed VarChar lengths,
            // such as 1000 for the name and 4000 for the source.
            return (int)ExecuteScalar("p2c_AddMountPoint", delegate(FbCommand command)
            {
                command.Parameters.Add("@Name", FbDbType.VarChar, 1000).Value = name;
                command.Parameters.Add("@Source", FbDbType.VarChar, 4000).Value = source;
                command.Parameters.Add("@SourceType", FbDbType.Integer).Value = sourceType;
                command.Parameters.Add("@PluginId", FbDbType.VarChar, 255).Value = pluginId;
                command.Parameters.Add("@Address", FbDbType.VarChar, 255).Value = address;
                command.Parameters.Add("@Port", FbDbType.Integer).Value = port;
                command.Parameters.Add("@ContextParams", FbDbType.Text).Value = contextParams;
            });
        }

        public void UpdateMountPointParams(int id, string contextParams)
        {
            ExecuteNonQuery("p2c_UpdateMountPointParams", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@ContextParams", FbDbType.Text).Value = contextParams;
            });
        }

        public void UpdateMountPointSource(int id, string source)
        {
            ExecuteNonQuery("p2c_UpdateMountPointSource", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Source", FbDbType.VarChar, 4000).Value = source;
            });
        }

        /// <summary>
        /// The mount point's binary data goes with it.
        /// </summary>
        public void DeleteMountPoint(int id)
        {
            ExecuteNonQuery("p2c_DeleteMountPoint", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        public void SaveAllMountPoints()
        {
            // Marks every mount point, old and new, as saved; after this,
            // DeleteNotSavedMountPoints removes none of them.
            ExecuteNonQuery("update \"p2c_MountPoints\" set \"Saved\" = 1");
        }

        public void DeleteNotSavedMountPoints()
        {
            // The cast tells the compiler which ExecuteNonQuery overload a bare null belongs to;
            // no parameters are set.
            ExecuteNonQuery("p2c_DeleteNotSavedMountPoints", (FbCommandDelegate)null);
        }
        #endregion

        #region Binary data

        public int AddBinaryData(int mountPointId, byte[] data)
        {
            // Returns the new row's id; the row is tied to mountPointId, which is also the key
            // DeleteBinariesForMountPoint uses.
            return (int)ExecuteScalar("p2c_AddBinaryData", delegate(FbCommand command)
            {
                command.Parameters.Add("@MountPoint_Id", FbDbType.Integer).Value = mountPointId;
                command.Parameters.Add("@Data", FbDbType.Binary).Value = data;
            });
        }

        public void UpdateBinaryData(int id, byte[] data)
        {
            ExecuteNonQuery("p2c_UpdateBinaryData", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Data", FbDbType.Binary).Value = data;
            });
        }

        /// <summary>
        /// Null when no row has this id or its data is empty.
        /// </summary>
        public byte[] GetBinaryData(int id)
        {
            // "as byte[]" turns any non-binary scalar, such as DBNull, into null instead of
            // throwing.
            return ExecuteScalar("p2c_GetBinaryData", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            }) as byte[];
        }

        public void RemoveBinary(int id)
        {
            ExecuteNonQuery("p2c_RemoveBinary", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        public void DeleteBinariesForMountPoint(int mountPointId)
        {
            ExecuteNonQuery("p2c_DeleteBinariesForMountPoint", delegate(FbCommand command)
            {
                command.Parameters.Add("@MountPoint_Id", FbDbType.Integer).Value = mountPointId;
            });
        }
        #endregion

        #region Bookmarks

        /// <summary>
        /// Folder 0 is the root: its children are the top-level folders.
        /// </summary>
        public List<BookmarkFolder> GetBookmarkFolders(int folderId)
        {
            // Lists only the direct children of folderId; DeleteBookmarkFolder goes deeper by
            // calling this method once per level.
            List<BookmarkFolder> folders = new List<BookmarkFolder>();
            ExecuteReader("p2c_GetBookmarkFolders", delegate(FbCommand command)
            {
                command.Parameters.Add("@Parent_Id", FbDbType.Integer).Value = folderId;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    folders.Add(new BookmarkFolder(reader));
                }
            });
            return folders;
        }

        public List<Bookmark> GetBookmarks(int folderId)
        {
            List<Bookmark> bookmarks = new List<Bookmark>();
            // Returns only the bookmarks directly in folderId, not those in its subfolders.
            ExecuteReader("p2c_GetBookmarks", delegate(FbCommand command)
            {
                command.Parameters.Add("@Parent_Id", FbDbType.Integer).Value = folderId;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    bookmarks.Add(new Bookmark(reader));
                }
            });
            return bookmarks;
        }

        public List<Bookmark> GetAllBookmarks()
        {
            List<Bookmark> bookmarks = new List<Bookmark>();
            // Reads the whole table in Id order, whatever folder each bookmark is in.
            ExecuteReader("select \"Id\", \"FolderId\", \"Data\" from \"p2c_Bookmarks\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    bookmarks.Add(new Bookmark(reader));
                }
            });
            return bookmarks;
        }

        public int GetBookmarkCount()
        {
            // Convert.ToInt32 accepts whatever integer type count(*) comes back as, whereas an
            // (int) cast of a boxed value needs exactly int.
            return Convert.ToInt32(ExecuteScalar("select count(*) from \"p2c_Bookmarks\""));
        }

        public int GetBookmarkFolderCount()
        {
            return Convert.ToInt32(ExecuteScalar("select count(*) from \"p2c_BookmarkFolders\""));
        }

        public int AddBookmarkFolder(int folderId, string name)
        {
            // Returns the new folder's id; a folderId of 0 puts the folder at the top level.
            return (int)ExecuteScalar("p2c_AddBookmarkFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@FolderId", FbDbType.Integer).Value = folderId;
                command.Parameters.Add("@Name", FbDbType.VarChar, 1000).Value = name;
            });
        }

        /// <summary>
        /// Moves folder id into folderId under the given name.
        /// </summary>
        public void UpdateBookmarkFolder(int id, int folderId, string name)
        {
            ExecuteNonQuery("p2c_UpdateBookmarkFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@FolderId", FbDbType.Integer).Value = folderId;
                command.Parameters.Add("@Name", FbDbType.VarChar, 1000).Value = name;
            });
        }

        /// <summary>
        /// Deletes the folder with everything in it, subfolders first.
        /// </summary>
        public void DeleteBookmarkFolder(int id)
        {
            // Recursion deletes each subfolder tree before this folder, so for A holding B holding
            // C the order is C, B, A. Each level reads its children again before deleting them.
            foreach (BookmarkFolder folder in GetBookmarkFolders(id))
            {
                DeleteBookmarkFolder(folder.Id);
            }
            ExecuteNonQuery("p2c_DeleteBookmarkFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        /// <summary>
        /// Everything but the id and folder is stored as the bookmark's XML; both times are now.
        /// </summary>
        public int AddBookmark(int folderId, string name, string url, string description, string data, string source,
            Bookmark.BookmarkDataType dataType, List<KeyPair> dataProperties)
        {
            Bookmark bookmark = new Bookmark();
            bookmark.Name = name;
            bookmark.URL = url;
            bookmark.Description = description;
            bookmark.AttachedData = data;
            bookmark.Source = source;
            bookmark.DataType = dataType;
            bookmark.DataProperties = dataProperties;
            // Created and Modified get the same DateTime.Now value, so a new bookmark shows no
            // later change.
            bookmark.BookmarkCreated = DateTime.Now;
            bookmark.BookmarkModified = bookmark.BookmarkCreated;

            // Only the folder id and the serialized XML reach the database; the method returns the
            // new bookmark's id.
            return (int)ExecuteScalar("p2c_AddBookmark", delegate(FbCommand command)
            {
                command.Parameters.Add("@FolderId", FbDbType.Integer).Value = folderId;
                command.Parameters.Add("@Data", FbDbType.Text).Value = bookmark.GetXMLDataString();
            });
        }

        /// <summary>
        /// The stored DataProperties are kept; the modified time becomes now.
        /// </summary>
        public void UpdateBookmark(int id, int folderId, string name, string url, string description, string source,
            string data, DateTime created, Bookmark.BookmarkDataType dataType)
        {
            Bookmark bookmark = null;
            // The stored bookmark is read first so that fields this method does not set, such as
            // DataProperties, survive in the rewritten XML.
            ExecuteReader("p2c_GetBookmark", delegate(FbCommand command)
            {
                command.Parameters.Add("@Bookmark_Id", FbDbType.Integer).Value = id;
            }, delegate(DbDataReader reader)
            {
                if (reader.Read())
                {
                    bookmark = new Bookmark(reader);
                }
            });
            // When no row has this id, a fresh Bookmark is used, and its DataProperties are
            // whatever a new Bookmark starts with.
            if (bookmark == null)
            {
                bookmark = new Bookmark();
            }
            bookmark.Name = name;
            bookmark.URL = url;
            bookmark.Description = description;
            bookmark.Source = source;
            bookmark.AttachedData = data;
            // created comes from the caller, so the stored creation time is replaced with that
            // value rather than read back.
            bookmark.BookmarkCreated = created;
            bookmark.BookmarkModified = DateTime.Now;
            bookmark.DataType = dataType;

            ExecuteNonQuery("p2c_UpdateBookmark", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@FolderId", FbDbType.Integer).Value = folderId;
                command.Parameters.Add("@Data", FbDbType.Text).Value = bookmark.GetXMLDataString();
            });
        }

        public void DeleteBookmark(int id)
        {
            ExecuteNonQuery("p2c_DeleteBookmark", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }
        #endregion

        #region Attached hash databases and external links

        public List<AttachedHash> GetAttachedHashes()
        {
            List<AttachedHash> hashes = new List<AttachedHash>();
            // select * passes whole rows to AttachedHash; ordering by Id lists the hashes in the
            // order of the bits they own.
            ExecuteReader("select * from \"p2c_AttachedHashes\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    hashes.Add(new AttachedHash(reader));
                }
            });
            return hashes;
        }

        /// <summary>
        /// The hash gets the lowest free id, since its id is its bit in each ExternalLink.
        /// </summary>
        public void AddAttachedHash(AttachedHash hash)
        {
            // The scalar result is discarded, so hash.Id is not updated; GetAttachedHashes returns
            // the assigned id.
            ExecuteScalar("p2c_AddAttachedHash", delegate(FbCommand command)
            {
                command.Parameters.Add("@Path", FbDbType.VarChar, 4000).Value = hash.Path;
                command.Parameters.Add("@Guid", FbDbType.VarChar, 100).Value = hash.Guid;
                command.Parameters.Add("@LastModified", FbDbType.VarChar, 100).Value = hash.LastModified;
            });
        }

        public void UpdateAttachedHash(AttachedHash hash)
        {
            // Rewrites the path, guid and last-modified value of row hash.Id; the id, and so its
            // bit, stays the same.
            ExecuteNonQuery("p2c_UpdateAttachedHash", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = hash.Id;
                command.Parameters.Add("@Path", FbDbType.VarChar, 4000).Value = hash.Path;
                command.Parameters.Add("@Guid", FbDbType.VarChar, 100).Value = hash.Guid;
                command.Parameters.Add("@LastModified", FbDbType.VarChar, 100).Value = hash.LastModified;
            });
        }

        public void MakeValidAttachedHash(int id, string guid, string lastModified)
        {
            ExecuteNonQuery("p2c_MakeValidAttachedHash", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Guid", FbDbType.VarChar, 100).Value = guid;
                command.Parameters.Add("@LastModified", FbDbType.VarChar, 100).Value = lastModified;
            });
        }

        /// <summary>
        /// Detaches the hash database and frees its id.
        /// </summary>
        public void ResetAttachedHash(int id)
        {
            ExecuteNonQuery("p2c_ResetAttachedHash", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        /// <summary>
        /// Adds the bits of link to every indexed file with this MD5.
        /// </summary>
        public void AddExternalLink(string md5, int link)
        {
            // Every indexed file with a matching MD5 gets the bits in one call, so all copies of
            // the same content are linked together.
            ExecuteNonQuery("p2c_AddMd5ExternalLink", delegate(FbCommand command)
            {
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
                command.Parameters.Add("@Link", FbDbType.Integer).Value = link;
            });
        }

        /// <summary>
        /// Adds the bits of link to the indexed file id.
        /// </summary>
        public void AddExternalLink(int id, int link)
        {
            ExecuteNonQuery("p2c_AddExternalLink", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Link", FbDbType.Integer).Value = link;
            });
        }

        /// <summary>
        /// A full update replaces the file's link; otherwise the bits of link are added to it.
        /// </summary>
        public void UpdateExternalLink(int id, int link, bool fullUpdate)
        {
            ExecuteNonQuery("p2c_UpdateExternalLink", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Link", FbDbType.Integer).Value = link;
                command.Parameters.Add("@FullUpdate", FbDbType.SmallInt).Value = fullUpdate ? 1 : 0;
            });
        }

        /// <summary>
        /// Clears the bit of attached hash attachedHashId from every indexed file.
        /// </summary>
        public void ResetExternalLink(int attachedHashId)
        {
            ExecuteNonQuery("p2c_ResetExternalLink", delegate(FbCommand command)
            {
                command.Parameters.Add("@Hash_Id", FbDbType.Integer).Value = attachedHashId;
            });
        }
        #endregion

        #region Index folders and results

        /// <summary>
        /// A folder already stored under this URL keeps its id, which is returned.
        /// </summary>
        public int AddIndexFolder(int evidenceId, IndexFolder folder)
        {
            // The parent URL is the text before the last '/': "a/b/c" gives "a/b", while "c" or
            // "/c" gives "".
            int slash = folder.URL.LastIndexOf('/');
            return (int)ExecuteScalar("p2c_AddIndexFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@Evidence_Id", FbDbType.Integer).Value = evidenceId;
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = folder.URL;
                command.Parameters.Add("@ParentURL", FbDbType.VarChar, 4000).Value = slash == -1 ? "" : folder.URL.Substring(0, slash);
                command.Parameters.Add("@Name", FbDbType.VarChar, 1000).Value = folder.Name;
            });
        }

        public void AddIndexCheckpoint(string url)
        {
            ExecuteNonQuery("p2c_AddIndexCheckpoint", delegate(FbCommand command)
            {
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = url;
            });
        }

        public void UpdateFolderData(string url, IndexFolder folder)
        {
            ExecuteNonQuery("p2c_UpdateFolderData", delegate(FbCommand command)
            {
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = url;
                // The folder's data is loaded into one buffer and stored as binary against the row
                // found by url, which does not have to equal folder.URL.
                command.Parameters.Add("@FolderData", FbDbType.Binary).Value = folder.folderData.LoadDataIntoBuffer();
            });
        }

        /// <summary>
        /// Null when no folder has this URL.
        /// </summary>
        public IndexFolder GetFolder(string url)
        {
            // When several rows match, the first one returned wins.
            List<IndexFolder> folders = ReadFolders("p2c_GetFolder", url);
            return folders.Count > 0 ? folders[0] : null;
        }

        /// <summary>
        /// 0 when no folder has this URL.
        /// </summary>
        public int GetIndexFolderId(string url)
        {
            IndexFolder folder = GetFolder(url);
            return folder != null ? folder.Id : 0;
        }

        public bool IsIndexCheckpoint(string url)
        {
            // A missing folder counts as not a checkpoint.
            IndexFolder folder = GetFolder(url);
            return folder != null && folder.IsCheckpoint;
        }

        /// <summary>
        /// The folders one level below url.
        /// </summary>
        public List<IndexFolder> GetSubfolders(string url)
        {
            return ReadFolders("p2c_GetSubfolders", url);
        }

        private List<IndexFolder> ReadFolders(string procName, string url)
        {
            List<IndexFolder> folders = new List<IndexFolder>();
            ExecuteReader(procName, delegate(FbCommand command)
            {
                command.Parameters.Add("@FolderURL", FbDbType.VarChar, 4000).Value = url;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    folders.Add(new IndexFolder(reader));
                }
            });
            return folders;
        }

        /// <summary>
        /// The MD5 (upper-case hex) of each checkpoint folder URL of the evidence, taken over the
        /// URL's UTF-16 text.
        /// </summary>
        public List<string> SelectIndexedFoldersHashes(int evidenceId)
        {
            List<string> hashes = new List<string>();
            // One MD5 instance hashes every row and is disposed after the reader finishes.
            using (MD5 md5 = MD5.Create())
            {
                ExecuteReader("p2c_SelectIndexedFolders", delegate(FbCommand command)
                {
                    command.Parameters.Add("@Evidence_Id", FbDbType.Integer).Value = evidenceId;
                }, delegate(DbDataReader reader)
                {
                    while (reader.Read())
                    {
                        // Encoding.Unicode is UTF-16 little-endian, so "ab" is hashed as the four
                        // bytes 61 00 62 00.
                        byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes((string)reader["URL"]));
                        // BitConverter gives text such as "0A-FF-..."; removing the dashes leaves
                        // 32 upper-case hex characters.
                        hashes.Add(BitConverter.ToString(hash).Replace("-", ""));
                    }
                });
            }
            return hashes;
        }

        /// <summary>
        /// Deletes the folder, the folders below it and their indexed files.
        /// </summary>
        public void DeleteIndexFolder(string url)
        {
            ExecuteNonQuery("p2c_DeleteIndexFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = url;
            });
        }

        /// <summary>
        /// TypesToAdd is stored as its bytes' values separated by spaces, as Types reads it.
        /// </summary>
        public void AddIndexResult(IndexResultData data)
        {
            // For TypesToAdd {3, 17} the text is "3 17"; a null or empty TypesToAdd gives "".
            StringBuilder types = new StringBuilder();
            if (data.TypesToAdd != null)
            {
                foreach (byte type in data.TypesToAdd)
                {
                    if (types.Length > 0) types.Append(' ');
                    types.Append(type);
                }
            }

            ExecuteNonQuery("p2c_AddIndexResult", delegate(FbCommand command)
            {
                command.Parameters.Add("@Folder_Id", FbDbType.Integer).Value = data.FolderId;
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = data.MD5;
                command.Parameters.Add("@SHA1", FbDbType.VarChar, 40).Value = data.SHA1;
                command.Parameters.Add("@Name", FbDbType.VarChar, 1000).Value = data.Name;
                command.Parameters.Add("@URLName", FbDbType.VarChar, 1000).Value = data.URLName;
                command.Parameters.Add("@StorageType", FbDbType.VarChar, 255).Value = data.StorageType;
                command.Parameters.Add("@URL", FbDbType.VarChar, 4000).Value = data.URL;
                command.Parameters.Add("@Path", FbDbType.VarChar, 4000).Value = data.Path;
                command.Parameters.Add("@Size", FbDbType.BigInt).Value = data.Size;
                // A null time is sent as DBNull; the cast to object lets ?? choose between the
                // boxed value and DBNull.
                command.Parameters.Add("@CreationTime", FbDbType.TimeStamp).Value = (object)data.CreationTime ?? DBNull.Value;
                command.Parameters.Add("@LastAccessTime", FbDbType.TimeStamp).Value = (object)data.LastAccessTime ?? DBNull.Value;
                command.Parameters.Add("@LastModificationTime", FbDbType.TimeStamp).Value = (object)data.LastModificationTime ?? DBNull.Value;
                command.Parameters.Add("@Types", FbDbType.VarChar, 1000).Value = types.ToString();
                command.Parameters.Add("@FileAttributes", FbDbType.Integer).Value = data.FileAttributes;
                // The flag is stored as the character "1" or "0" in a Char(1) column.
                command.Parameters.Add("@ValidExtension", FbDbType.Char, 1).Value = data.ValidExtension ? "1" : "0";
                command.Parameters.Add("@Thumbnail", FbDbType.Binary).Value = data.Thumbnail;
            });
        }

        public List<IndexResultData> SelectByFolder(string url)
        {
            return ReadIndexResults("p2c_SelectByFolder", delegate(FbCommand command)
            {
                command.Parameters.Add("@FolderURL", FbDbType.VarChar, 4000).Value = url;
            });
        }

        /// <summary>
        /// The indexed files whose Types hold groupId.
        /// </summary>
        public List<IndexResultData> SelectByGroup(int groupId)
        {
            return ReadIndexResults("p2c_SelectByGroup", delegate(FbCommand command)
            {
                command.Parameters.Add("@GroupId", FbDbType.Integer).Value = groupId;
            });
        }

        /// <summary>
        /// Both list queries read rows through this method, and each IndexResultData is built with
        /// the base class's timeConvertor.
        /// </summary>
        private List<IndexResultData> ReadIndexResults(string procName, FbCommandDelegate commandPrepare)
        {
            List<IndexResultData> results = new List<IndexResultData>();
            ExecuteReader(procName, commandPrepare, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    results.Add(new IndexResultData(reader, timeConvertor));
                }
            });
            return results;
        }

        /// <summary>
        /// The number of indexed files in each type group found in Types.
        /// </summary>
        public List<GroupCount> SelectGroupsCounts()
        {
            Dictionary<int, GroupCount> counts = new Dictionary<int, GroupCount>();
            // Counting happens here rather than in SQL: every row's Types text is split and
            // tallied.
            ExecuteReader("select \"Types\" from \"p2c_IndexResults\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    foreach (string typeStr in ((string)reader["Types"]).Split(' '))
                    {
                        // Splitting "" or text with doubled spaces yields empty pieces, which are
                        // skipped. "3 17" adds one each to groups 3 and 17, while "3 3" adds two
                        // to group 3.
                        if (typeStr.Length == 0) continue;
                        int type = Int32.Parse(typeStr);
                        GroupCount count;
                        if (!counts.TryGetValue(type, out count))
                        {
                            count = new GroupCount();
                            count.GroupId = type;
                            counts.Add(type, count);
                        }
                        count.Count++;
                    }
                }
            });
            // The list follows the dictionary's order, not group id order.
            return new List<GroupCount>(counts.Values);
        }

        /// <summary>
        /// Fills in what the list queries leave out: URL, Path and Thumbnail.
        /// </summary>
        public void GetIndexResultData(IndexResultData data)
        {
            // When no row matches data.Id, data is left unchanged.
            ExecuteReader("p2c_GetIndexResultData", delegate(FbCommand command)
            {
                command.Parameters.Add("@Result_Id", FbDbType.Integer).Value = data.Id;
            }, delegate(DbDataReader reader)
            {
                if (reader.Read())
                {
                    data.URL = (string)reader["URL"];
                    // URL is cast directly and so must not be NULL; a NULL Path or Thumbnail
                    // becomes null.
                    data.Path = reader["Path"] as string;
                    data.Thumbnail = reader["Thumbnail"] as byte[];
                }
            });
        }

        public void DeleteIndexResource(int id)
        {
            ExecuteNonQuery("p2c_DeleteIndexResource", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        /// <summary>
        /// 0 when nothing is indexed.
        /// </summary>
        public int LastIndexMD5Id()
        {
            // coalesce turns the max of an empty table into 0, which GetIndexMD5 can take as
            // lastId to start from the first rows.
            return (int)ExecuteScalar("select coalesce(max(\"Id\"), 0) from \"p2c_IndexResults\"");
        }

        /// <summary>
        /// Hands the MD5s after lastId, up to maxCount of them in id order, to del until it clears
        /// _continue, and returns how many it was given. The batch is read before del runs, so del
        /// may write to this provider.
        /// </summary>
        public int GetIndexMD5(GetIndexMD5Delegate del, int lastId, int maxCount)
        {
            List<IndexMd5> md5s = new List<IndexMd5>();
            ExecuteReader("p2c_GetIndexMD5", delegate(FbCommand command)
            {
                command.Parameters.Add("@Last_Id", FbDbType.Integer).Value = lastId;
                command.Parameters.Add("@MaxCount", FbDbType.Integer).Value = maxCount;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    md5s.Add(new IndexMd5(reader));
                }
            });

            // count includes the MD5 on which del cleared _continue: a batch of 3 stopped on the
            // second gives 2, and an empty batch gives 0.
            int count = 0;
            bool _continue = true;
            foreach (IndexMd5 md5 in md5s)
            {
                count++;
                del(md5, ref _continue);
                if (!_continue) break;
            }
            return count;
        }
        #endregion

        #region Hash database

        /// <summary>
        /// The group ImportFromNIST puts its records in.
        /// </summary>
        public const string NISTGroup = "NIST";

        public void CreateHashesDatabase(DatabaseType databaseType)
        {
            // Same order as CreateNewCase: the properties script first, then the hash schema, then
            // the hash properties for databaseType.
            ExecuteNonQueryScript("CreateProperties");
            ExecuteNonQueryScript("CreateHashesDatabase");
            CreateHashProperties(databaseType);
        }

        public List<string> GetGroups()
        {
            List<string> groups = new List<string>();
            ExecuteReader("select \"Name\" from \"p2c_Groups\" order by \"Name\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    groups.Add((string)reader["Name"]);
                }
            });
            return groups;
        }

        public void AddGroup(string group)
        {
            ExecuteScalar("p2c_AddGroup", delegate(FbCommand command)
            {
                command.Parameters.Add("@Name", FbDbType.VarChar, 255).Value = group;
            });
        }

        /// <summary>
        /// The group is created when missing; the MD5 is stored upper-case.
        /// </summary>
        public void AddGroupMD5(string group, string md5, string description)
        {
            AddGroupMD5(group, md5, description, null);
        }

        /// <summary>
        /// A null transaction leaves the command without one; ImportFromNIST passes its open
        /// transaction so its rows commit together at each progress point.
        /// </summary>
        private void AddGroupMD5(string group, string md5, string description, FbTransaction transaction)
        {
            ExecuteNonQuery("p2c_AddGroupMD5", delegate(FbCommand command)
            {
                command.Transaction = transaction;
                command.Parameters.Add("@Group", FbDbType.VarChar, 255).Value = group;
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
                command.Parameters.Add("@Description", FbDbType.VarChar, 1000).Value = description;
            });
        }

        public void DeleteGroup(string group)
        {
            ExecuteNonQuery("p2c_DeleteGroup", delegate(FbCommand command)
            {
                command.Parameters.Add("@Name", FbDbType.VarChar, 255).Value = group;
            });
        }

        public void DeleteAllGroups()
        {
            // The MD5 rows are cleared before the groups that hold them, as two separate
            // statements.
            ExecuteNonQuery("delete from \"p2c_Md5s\"");
            ExecuteNonQuery("delete from \"p2c_Groups\"");
        }

        public void RebalanceIndices()
        {
            ExecuteNonQueryScript("RebalanceIndices");
        }

        /// <summary>
        /// How many records hold this MD5, in any letter case.
        /// </summary>
        public int CheckMd5(string md5)
        {
            // The count is cast straight to int, unlike the counts read through Convert.ToInt32.
            return (int)ExecuteScalar("p2c_CheckMd5", delegate(FbCommand command)
            {
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
            });
        }

        public List<HashMd5Info> GetMD5Info(string md5)
        {
            List<HashMd5Info> infos = new List<HashMd5Info>();
            ExecuteReader("p2c_GetMD5Info", delegate(FbCommand command)
            {
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    infos.Add(new HashMd5Info(reader));
                }
            });
            return infos;
        }

        /// <summary>
        /// Up to maxCount records of the group in MD5 order, from startMd5 to endMd5 (both
        /// included); an empty bound or description pattern (LIKE) is no filter.
        /// </summary>
        public List<Md5Item> GetGroupMd5s(string group, string exprDescription, string startMd5, string endMd5,
            bool descending, int maxCount)
        {
            List<Md5Item> items = new List<Md5Item>();
            ExecuteReader("p2c_GetGroupMd5s", delegate(FbCommand command)
            {
                command.Parameters.Add("@Group", FbDbType.VarChar, 255).Value = group;
                command.Parameters.Add("@ExprDescription", FbDbType.VarChar, 1000).Value = exprDescription;
                command.Parameters.Add("@StartMd5", FbDbType.VarChar, 32).Value = startMd5;
                command.Parameters.Add("@EndMd5", FbDbType.VarChar, 32).Value = endMd5;
                command.Parameters.Add("@Descending", FbDbType.SmallInt).Value = descending ? 1 : 0;
                command.Parameters.Add("@MaxCount", FbDbType.Integer).Value = maxCount;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    Md5Item item = new Md5Item();
                    // Id, Value and Description are cast directly, so a NULL in any of them
                    // throws.
                    item.Id = (int)reader["Id"];
                    item.Value = (string)reader["Value"];
                    item.Description = (string)reader["Description"];
                    items.Add(item);
                }
            });
            return items;
        }

        public void EditMD5Description(int id, string description)
        {
            ExecuteNonQuery("p2c_EditMD5Description", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
                command.Parameters.Add("@Description", FbDbType.VarChar, 1000).Value = description;
            });
        }

        public void DeleteMD5(int id)
        {
            ExecuteNonQuery("p2c_DeleteMD5", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        /// <summary>
        /// Imports an NSRL file ("SHA-1","MD5","CRC32","FileName",...) from byte startOffset into
        /// the NISTGroup group, the file name as description, and returns the records added. Every
        /// progressIntervalMs the records so far are committed and NISTProgress is raised, which
        /// can stop the import; a malformed line raises NISTError, a failed insert
        /// ProcessException, and both go on with the next line.
        /// </summary>
        public long ImportFromNIST(string filePath, long startOffset, int progressIntervalMs)
        {
            // Counts successful inserts only, not lines read.
            long rowsAdded = 0;
            bool _continue = true;
            // Errors and progress are reported through the shared DataProviderManager.Self instead
            // of being thrown.
            DataProviderManager manager = DataProviderManager.Self;

            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Read once and sent with every progress report, together with pos.
                long fileSize = file.Length;
                // pos counts bytes from startOffset onward, so after each line it is the offset
                // just past that line; a later call can pass it back as startOffset.
                long pos = startOffset;
                file.Position = startOffset;
                // Bytes are read one at a time through the buffer, and pos is tracked by hand
                // because the buffer reads ahead of the file position.
                BufferedStream input = new BufferedStream(file);
                DateTime lastProgress = DateTime.Now;
                // Inserts join this transaction until the next progress point commits it.
                FbTransaction transaction = connection.BeginTransaction();
                try
                {
                    string line;
                    while (_continue && (line = ReadNISTLine(input, ref pos)) != null)
                    {
                        // Splitting on "," into at most 5 parts leaves the MD5 in fields[1] and
                        // the file name at the start of fields[3]. For the line
                        // "s","m","c","a.txt",10,"x","y", fields[3] is a.txt",10,"x and nameEnd is
                        // 5, which yields a.txt.
                        string[] fields = line.Split(new string[] { "\",\"" }, 5, StringSplitOptions.None);
                        int nameEnd = fields.Length == 5 ? fields[3].IndexOf("\",") : -1;
                        // A line with fewer than four separators, no closing quote and comma after
                        // the name, or an MD5 that is not exactly 32 characters is rejected.
                        if (nameEnd == -1 || fields[1].Length != 32)
                        {
                            // The header line, which starts with "SHA-1", is skipped without
                            // reporting an error.
                            if (!line.StartsWith("\"SHA-1\""))
                            {
                                // pos here is the offset just after the bad line.
                                manager.OnNISTError(string.Format("Wrong NIST record before position {0}: {1}", pos, line));
                            }
                        }
                        else
                        {
                            try
                            {
                                AddGroupMD5(NISTGroup, fields[1], fields[3].Substring(0, nameEnd), transaction);
                                rowsAdded++;
                            }
                            catch (Exception exc)
                            {
                                // A failed insert is reported and not counted; the transaction
                                // stays open for the lines that follow.
                                manager.OnProcessException(exc);
                            }
                        }

                        // With progressIntervalMs at 0 this commits after every line; at 1000 it
                        // commits about once a second.
                        if ((DateTime.Now - lastProgress).TotalMilliseconds >= progressIntervalMs)
                        {
                            transaction.Commit();
                            transaction.Dispose();
                            // A fresh transaction is opened before the callback, so a stop request
                            // leaves only an empty transaction for the final Commit.
                            transaction = connection.BeginTransaction();
                            manager.OnNISTProgress(pos, fileSize, ref _continue);
                            lastProgress = DateTime.Now;
                        }
                    }
                    // Commits whatever the last interval added, including after a stop.
                    transaction.Commit();
                }
                finally
                {
                    // Also runs when an exception escapes, in which case the lines of the current
                    // interval are never committed.
                    transaction.Dispose();
                }
                // A last progress report after the loop, whether the file ran out or the callback
                // stopped it; the _continue value it sets is not used.
                manager.OnNISTProgress(pos, fileSize, ref _continue);
            }

            // Reached only when no exception escaped the import.
            UpdateLastModifiedProperty();
            return rowsAdded;
        }

        /// <summary>
        /// Reads one line without its line break and moves pos past it; null at the end of input.
        /// </summary>
        private static string ReadNISTLine(Stream input, ref long pos)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = input.ReadByte()) != -1)
            {
                pos++;
                // Only a line feed ends a line, and carriage returns are dropped wherever they
                // occur, so the bytes a, b, CR, LF give "ab" and move pos by 4.
                if (b == '\n') break;
                if (b != '\r') bytes.Add((byte)b);
            }
            // An empty line still returns "", and a last line without a line feed is still
            // returned; null comes only at the end of input with no bytes read.
            if (b == -1 && bytes.Count == 0) return null;
            // The whole line is decoded at once, so multi-byte UTF-8 characters are never split.
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
        #endregion
    }
}
