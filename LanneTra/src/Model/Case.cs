/*
 * Opens or creates a case database through the data provider manager, then owns that provider
 * together with the case, bookmark, types and lazily built hashes root nodes until Dispose
 * releases them in order, with the provider last. While the case is open, a nested trace listener
 * stores every Trace message as an encrypted log record in the case database, so logging depends
 * on the provider staying alive. The changed flag is read and written under syncChanged, and Save
 * and SaveAs persist info and the case node under that same lock. Branched URLs are cached in a
 * list that mirrors the provider's rows and is locked on itself. Attached hash databases are
 * reconciled with the registry defaults and checked for validity, and changed ones are queued for
 * an index-linking task.
 */
namespace LanneTra.Model
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Diagnostics;
    using LanneTra.Nodes;
    using LanneTra.Nodes.Hashes;
    using LanneTra.Nodes.Types;
    using LanneTra.Tasks;
    using LanneTra.Utils;
    using LanneTra.NativeWrappers;
    using dorlafen.Interfaces.CaseDB;
    using static LanneTra.Model.Model;

    #region CaseClosedException
    /// <summary>
    /// Выбрасывается когда проект закрыт
    /// </summary>
    public class CaseClosedException : Exception
    {
        public CaseClosedException() : base() { }
    }
    #endregion

    public class Case : IDisposable, IUserInfoProvider
    {
        #region Event handlers
        /// <summary>
        /// Routes every Trace message into the case's log table; all overloads funnel into
        /// WriteLine(string, string), which stamps local time and encrypts the text.
        /// </summary>
        public class CaseTraceListener : TraceListener
        {
            public CaseTraceListener(Case _case)
            {
                this._case = _case;
            }
            public override void Write(string message)
            {
                // Write without a newline is stored as a complete record, so each call becomes its
                // own log row under the common category.
                this.WriteLine(message, commonCategory);
            }
            public override void WriteLine(string message)
            {
                this.WriteLine(message, commonCategory);
            }
            public override void Write(string message, string category)
            {
                this.WriteLine(message, category);
            }
            public override void WriteLine(string message, string category)
            {
                try
                {
                    // If the write to the case database throws, for example because the provider
                    // is gone, the exception is passed on to the file listeners below instead of
                    // being raised to the tracing code.
                    _case.Provider.AddLogRecord(DateTime.Now, category, LogCryptor.Encrypt(message));
                }
                catch (Exception ex)
                {
                    // Only TextWriterTraceListener instances receive the failure, which also keeps
                    // this listener, not being a text writer, from calling itself again; their own
                    // errors are swallowed.
                    foreach (TraceListener listener in Trace.Listeners)
                        if (listener is TextWriterTraceListener)
                            try { listener.WriteLine(ex, errorCategory); }
                            catch (Exception) { } //На нет и суда нет
                }
            }
            public override void WriteLine(object o)
            {
                if (o == null) return;
                // Exceptions go to the error category; other objects go through their ToString
                // under the common category.
                if (o is Exception)
                    this.WriteLine(o, errorCategory);
                else
                    this.WriteLine(o.ToString());
            }
            public override void WriteLine(object o, string category)
            {
                if (o == null) return;

                // Only the exception's Message is logged, under an "Exception:" header line; the
                // stack trace and inner exceptions are dropped.
                Exception ex = o as Exception;
                if (ex != null)
                    this.WriteLine(string.Format("Exception:\r\n{0}", ex.Message), category);
                else
                    this.WriteLine(o.ToString(), category);
            }

            private Case _case;
            /// <summary>
            /// Category names are read from the resources once, when the listener type is first
            /// used, and are shared by all cases.
            /// </summary>
            static string commonCategory = MainModel.ResourceManager.GetHeader( "CommonLog.Category.Common" );
            static string errorCategory = MainModel.ResourceManager.GetHeader( "CommonLog.Category.Error" );
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Opens an existing case: checks its stored version, fills in a missing product, hooks
        /// logging into the case, clears unsaved mount points and builds the root nodes and the
        /// branched URL cache.
        /// </summary>
        public Case(string path)
        {
            provider = MainModel.DataProviderManager.Open(path);
            provider.TimeConvertor = LanneTra.Model.Model.MainModel.TimeConvertor;
            info = provider.GetCaseInfo();
            // Cases below version 2 are rejected; the provider is disposed first, and because the
            // throw sits in finally the version error is raised even when Dispose itself fails.
            if ( info.Version < 2 )
            {
                try
                {
                    provider.Dispose();
                    provider = null;
                }
                finally { throw new Exception( string.Format( strWrongVersion, info.Version ) ); }
            }

            provider.ChechVersionConvertor( info);

            //if P2C 3.8 add default product 
            if( info.Product == "" )
            {
				// An empty product is replaced with ProjectsDefinition.Product and the info is
				// read again, so info holds the stored value.
				provider.AddProperty( "Product", ProjectsDefinition.Product );
                info = provider.GetCaseInfo();
            }

            // The listener is registered only after the version check passes, so a rejected case
            // never logs into its own database; Dispose removes it again.
            caseTraceListener = new CaseTraceListener(this);
            Trace.Listeners.Add(caseTraceListener);

            // A failure to drop unsaved mount points is reported through OnProcessException and
            // does not stop the case from opening.
            try
            {
                provider.DeleteNotSavedMountPoints();
            }
            catch (Exception ex)
            {
                LanneTra.Model.Model.MainModel.OnProcessException(ex);
            }
            caseNode = new CaseNode(this);
            rootBookmarkFolderNode = new BookmarkFolderNode(null, provider);
            typesRootNode = new TypesRootNode(null);

            // Replaces the list object from the field initializer, which later methods lock on,
            // with the provider's rows; this runs before the constructor returns.
            branchedURLs = provider.GetBranchedURLs();
        }

        /// <summary>
        /// Builds a brand-new case in a database already created by Create: initializes it through
        /// CreateNewCase and stores the given info. Unlike the opening constructor, it skips the
        /// version check and mount point cleanup, and branchedURLs stays the empty initial list.
        /// </summary>
        private Case(string casePath, CaseInfo info)
        {
            provider = LanneTra.Model.Model.MainModel.DataProviderManager.Open(casePath);
            provider.TimeConvertor = LanneTra.Model.Model.MainModel.TimeConvertor;
            provider.CreateNewCase();
            provider.AddCaseInfo(info);
            this.info = info;

            caseTraceListener = new CaseTraceListener(this);
            Trace.Listeners.Add(caseTraceListener);

            caseNode = new CaseNode(this);
            rootBookmarkFolderNode = new BookmarkFolderNode(null, provider);
            typesRootNode = new TypesRootNode(null);
        }
        #endregion

        #region Create
        /// <summary>
        /// Creates the database file first, because the private constructor only opens the path
        /// before initializing it.
        /// </summary>
        public static Case Create(string path, CaseInfo info)
        {
            MainModel.DataProviderManager.CreateDatabase( path );
            Case _case = new Case( path, info );
            return _case;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases everything under a lock on the case: the task pool is told first, then the
        /// types, hashes, case and bookmark roots are disposed, and the provider goes last after
        /// unsaved mount points are dropped. Each field is nulled after disposal, so a second call
        /// skips what is already released. Any exception is reported through OnProcessException and
        /// not rethrown.
        /// </summary>
        public void Dispose()
        {
            lock(this)
            {
                try
                {
                    MainModel.TaskPool.ActiveCaseClosing(this);
                    if (typesRootNode != null)
                    {
                        typesRootNode.Dispose();
                        typesRootNode = null;
                    }
                    if (hashesRootNode != null)
                    {
                        hashesRootNode.Dispose();
                        hashesRootNode = null;
                    }
                    if (caseNode != null)
                    {

                        // Context data parameters are updated while the case node and provider are
                        // still alive.
                        caseNode.UpdateContextDataParameters();
                        caseNode.Dispose();
                        caseNode = null;
                    }
                    if (rootBookmarkFolderNode != null)
                    {
                        rootBookmarkFolderNode.Dispose();
                        rootBookmarkFolderNode = null;
                    }
                    if (provider != null)
                    {
                        try
                        {
                            provider.DeleteNotSavedMountPoints();
                        }
                        catch (Exception ex)
                        {
                            LanneTra.Model.Model.MainModel.OnProcessException(ex);
                        }

                        // The trace listener is removed before the provider is disposed, so no log
                        // record is written to a closed database.
                        if (caseTraceListener != null)
                            Trace.Listeners.Remove(caseTraceListener);
                        provider.Dispose();
                        provider = null;
                    }
                    MainModel.ConnectionManager.FreeFreeLocalSystemNodes();

                    RefCounterChecker.CheckObjects();
                }
                catch (Exception ex)
                {
                    LanneTra.Model.Model.MainModel.OnProcessException(ex);
                }
            }

            // Не вызываем финалайзер, тк при сей операции временной интервал
            // между созданием и уничтожением некоторых объектов оказывается меньше,
            // чем число переключений потоков (Native Data Provider's Query
            // и потоки для обработки запросов). Это приводит к их неуничтожению, тк
            // остаются наборы незакрепленных данных. Следим за этим вручную.
            GC.SuppressFinalize(this);
            // Forces a collection, waits for the finalizers it queued, then collects again so
            // objects freed by those finalizers are reclaimed as well.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Runs the same Dispose if the case was never disposed explicitly; an explicit Dispose
        /// suppresses this finalizer.
        /// </summary>
        ~Case()
        {
            Dispose();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Built on first access rather than in the constructors, and disposed and nulled by
        /// Dispose.
        /// </summary>
        public HashesRootNode HashesRootNode
        {
            get
            {
                if( hashesRootNode == null )
                    hashesRootNode = new HashesRootNode( this );
                return hashesRootNode;
            }
        }

        public CaseInfo Info
        {
            get { return info; }
        }

        public CaseNode CaseNode
        {
            get { return caseNode; }
        }

        public BookmarkFolderNode RootBookmarkFolderNode
        {
            get { return rootBookmarkFolderNode; }
        }

        public TypesRootNode TypesRootNode
        {
            get { return typesRootNode; }
        }

        public IDataProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// The lock makes the read wait for any Save, SaveAs or SetChanged that is updating the
        /// flag.
        /// </summary>
        public bool Changed
        {
            get
            {
                object objChanged;
                bool result;
                lock (objChanged = syncChanged)
                {
                    result = changed;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy; the lock covers only reading the reference,
        /// so enumerating the result sees later adds and removes.
        /// </summary>
        public IEnumerable<BranchedURL> BranchedURLs
        {
            get
            {
                IEnumerable<BranchedURL> result;
                lock (branchedURLs)
                {
                    result = branchedURLs;
                }
                return result;
            }
        }
        /// <summary>
        /// Путь к проекту
        /// </summary>
        public string Path
        {
            get { return provider.DBPath; }
        }

        public bool IsClosing
        {
            get { return isClosing; }
        }

        /// <summary>
        /// Changes only the in-memory info; it reaches the database on the next Save or SaveAs
        /// through UpdateCaseInfo.
        /// </summary>
        public string UsersPersonalInfo
        {
            get
            {
                return info.UsersPersonalInfo;
            }
            set
            {
                info.UsersPersonalInfo = value;
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// One-way flag: nothing here clears it once set.
        /// </summary>
        public void SetIsClosing()
        {
            isClosing = true;
        }

        /// <summary>
        /// Try to find default DBs for dismissing
        /// </summary>
        private void CheckRecommendedHashes()
        {
            // Get the default nist db and analyser db from the registry
            List<HashDatabaseInfo> recommendedHashes = RegistryChecker.GetRecommendedHashes();
            // Keyed by each database's Guid string; Add throws on a duplicate Guid, so the
            // recommended list and the defaults queued later must not repeat a key.
            Dictionary<string, HashDatabaseInfo> requiredDatabases = new Dictionary<string, HashDatabaseInfo>();

            // Put the default NIST and Analyzer hash db in a Dictionary<Guid, HashDatabaseInfo> for easy retrieval and removal
            if (recommendedHashes != null && recommendedHashes.Count > 0)
            {
                foreach (HashDatabaseInfo hdi in recommendedHashes)
                {
                    requiredDatabases.Add(hdi.Guid, hdi);
                }
            }
            
            // Now check the attached databases
            HashDatabaseInfo databaseInfo;
            // First pass: for each attached database that is also recommended, the path is
            // repointed only when all three hold: it differs from the registry path, the attached
            // file is missing, and the registry file exists. For example, an attached path that no
            // longer exists, with the registry path present, is rewritten and saved. Either way
            // the Guid leaves requiredDatabases, so it is not attached twice.
            foreach (AttachedHash attachedHash in provider.GetAttachedHashes())
            {
                databaseInfo = null;

                // Check if this is one of the recommended Db's (NIST, Analyzer)
                if (requiredDatabases.TryGetValue(attachedHash.Guid, out databaseInfo))
                {
                    // Check if the path from the registry is different, and if the current path isn't valid
                    if (attachedHash.Path != databaseInfo.Path && !File.Exists(attachedHash.Path) && File.Exists(databaseInfo.Path))
                    {
                        // The Db is recommended and the path from the registry is valid, but the hash db path is not...
                        attachedHash.Path = databaseInfo.Path;
                        provider.UpdateAttachedHash(attachedHash);
                    }

                    // The Case file already has a Nist Db, we don't need it in the Dictionary
                    requiredDatabases.Remove(attachedHash.Guid);
                }
            }

            // Recheck existing databases
            {
                // Second pass re-reads the attachments so the paths fixed above are used. Each
                // database is opened through a temporary provider to read its type; a NIST or
                // Wetstone database whose path differs from the configured default is detached and
                // the default queued, and one with no configured default is detached. Other types
                // are left alone.
                bool nistDatabaseFound = false, wsDatabaseFound = false;
                foreach (AttachedHash attachedHash in provider.GetAttachedHashes())
                {
                    try
                    {
                        // Get one existing db and read it's properties
                        using (IDataProvider tempProvider = LanneTra.Model.Model.MainModel.DataProviderManager.Open(attachedHash.Path))
                        {
                            bool removeDb = false;
                            HashProperties prop = tempProvider.GetHashProperties();

                            // If its NIST and there is a default NIST db, then remove the db from the case and add the default NIST
                            if (prop.databaseType == DatabaseType.NIST)
                            {
                                if (RegistryChecker.DefaultNistDatabase.Path.Length > 0)
                                {
                                    // Found is set whenever a default exists, even if this
                                    // attachment is being replaced, because the replacement
                                    // default has just been queued; the check after the loop then
                                    // does not queue it again.
                                    nistDatabaseFound = true;
                                    if (attachedHash.Path != RegistryChecker.DefaultNistDatabase.Path)
                                    {
                                        removeDb = true;
                                        requiredDatabases.Add(RegistryChecker.DefaultNistDatabase.Guid, RegistryChecker.DefaultNistDatabase);
                                    }
                                }
                                else
                                {
                                    removeDb = true;
                                }
                            }
                            // and the same thing for the Analyzer Db
                            else if (prop.databaseType == DatabaseType.Wetstone)
                            {
                                if (RegistryChecker.DefaultWetstoneDatabase.Path.Length > 0)
                                {
                                    wsDatabaseFound = true;
                                    if (attachedHash.Path != RegistryChecker.DefaultWetstoneDatabase.Path)
                                    {
                                        removeDb = true;
                                        requiredDatabases.Add(RegistryChecker.DefaultWetstoneDatabase.Guid, RegistryChecker.DefaultWetstoneDatabase);
                                    }
                                }
                                else
                                {
                                    removeDb = true;
                                }
                            }

                            if (removeDb)
                            {
                                // Detaching clears both the attached hash entry and its external
                                // link by the same id.
                                provider.ResetAttachedHash(attachedHash.Id);
                                provider.ResetExternalLink(attachedHash.Id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one attachment, such as opening it or a duplicate key when
                        // queuing a default, is traced, and that attachment is left as it was.
                        Trace.WriteLine(ex);
                    }
                }

                // go through the remaining databases and add them to the case

                if ((!nistDatabaseFound) && RegistryChecker.DefaultNistDatabase.Path.Length > 0)
                {
                    requiredDatabases.Add(RegistryChecker.DefaultNistDatabase.Guid, RegistryChecker.DefaultNistDatabase);
                }
                if ((!wsDatabaseFound) && RegistryChecker.DefaultWetstoneDatabase.Path.Length > 0)
                {
                    requiredDatabases.Add(RegistryChecker.DefaultWetstoneDatabase.Guid, RegistryChecker.DefaultWetstoneDatabase);
                }

                // Everything still queued is attached as a new entry with LastModified cleared.
                foreach (KeyValuePair<string, HashDatabaseInfo> kv in requiredDatabases)
                {
                    AttachedHash attachedHash = new AttachedHash();
                    attachedHash.Guid = kv.Value.Guid;
                    attachedHash.Path = kv.Value.Path;
                    attachedHash.LastModified = "";
                    provider.AddAttachedHash(attachedHash);
                }
            }
        }

        /// <summary>
        /// Two steps: connected databases that are no longer valid are reported through
        /// OnFoundNotValidHashes, then have their provider disabled and are denied; afterwards,
        /// connected databases that are invalid or changed are reported and queued for a partial
        /// index update. Exceptions are reported through OnProcessException and not raised.
        /// </summary>
        public void CheckAttachedHashes()
        {
            try
            {
                // unvalid HashesRootNode
                List<DatabaseRootNode> exceptionNodes = new List<DatabaseRootNode>();
                foreach (DatabaseRootNode node in HashesRootNode.Nodes)
                {
                    if (node.IsConnected && !node.IsValid)
                        exceptionNodes.Add(node);
                }

                if (exceptionNodes.Count > 0)
                {
                    MainModel.OnFoundNotValidHashes(exceptionNodes);

                    // Nodes are collected before any is denied, so the Nodes enumeration is
                    // finished before DenyHashDatabase runs.
                    foreach (DatabaseRootNode node in exceptionNodes)
                    {
                        node.DisableProvider();
                        hashesRootNode.DenyHashDatabase(node);
                    }
                }

                // re-check existing databases
                HashesRootNode.CheckConnectedWSDatabases();
                // Changed databases are relinked only when the provider's LastIndexMD5Id is above
                // zero; at zero nothing is queued.
                if (provider.LastIndexMD5Id() > 0)
                {
                    List<DatabaseRootNode> nodes = new List<DatabaseRootNode>();
                    foreach (DatabaseRootNode node in HashesRootNode.Nodes)
                        if (node.IsConnected)
                            if (!node.IsValid || node.Changed)
                                nodes.Add(node);
                    
                    if (nodes.Count > 0)
                    {
                        MainModel.OnFoundChangedHashes(nodes);
                        // The count is checked again because the event handlers receive this same
                        // list object and can empty it.
                        if (nodes.Count > 0)
                            MainModel.TaskPool.Add(new ITask[] { new IndexLinkingTask(
                                0, nodes, IndexLinkingTask.LinkingMode.PartialUpdate) });
                    }
                }
            }
            catch (Exception ex)
            {
                MainModel.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Writes info and the case node and clears changed under syncChanged, then notifies
        /// listeners outside the lock.
        /// </summary>
        public void Save()
        {
            object obj;
            lock (obj = syncChanged)
            {
                provider.UpdateCaseInfo(info);
                caseNode.Save();
                changed = false;
            }
            MainModel.OnCaseDataChanged(this);
        }

        public bool SaveAs(string newPath)
        {
            // Saving to the current path only saves the case node: info is not written, changed is
            // not cleared and no notification is raised.
            if (provider.DBPath == newPath)
            {
                caseNode.Save();
                return true;
            }

            bool result = true;
            object obj;
            lock (obj = syncChanged)
            {
                //copy CaseDB from old location to new

                FileInfo newInfo = new FileInfo(newPath);
                IDataProvider oldProvider = null, newProvider = null;
                
                oldProvider = provider;
                try
                {
                    //если уже существует файл в месте назначения - удаляем его
                    if (newInfo.Exists)
                        newInfo.Delete();
                    File.Copy(oldProvider.DBPath, newPath, true);
                    newProvider = LanneTra.Model.Model.MainModel.DataProviderManager.Open(newPath);
                    provider = newProvider;
                    rootBookmarkFolderNode.UpdateProvider(provider);
                    LanneTra.Model.Model.MainModel.TaskPool.UpdateProvider(provider);
                }
                catch
                {
                    // On any failure the new provider is disposed, the partial copy is deleted if
                    // present and the exception is rethrown, so the method either returns true or
                    // throws.
                    if ( newProvider != null ) newProvider.Dispose();
                    result = false;
                    try
                    {
                        if (newInfo.Exists)
                            newInfo.Delete();
                    }
                    catch { }
                    throw;
                    
                }
                //update fields
                if (result)
                {
                    try
                    {
                        provider.UpdateCaseInfo(info);
                        caseNode.Save();
                        changed = false;
                        MainModel.OnCaseDataChanged(this);
                    }
                    finally
                    {
                        // The old provider is disposed here after its unsaved mount points are
                        // dropped, even if saving into the new database fails.
                        oldProvider.DeleteNotSavedMountPoints();
                       oldProvider.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Notifies even when changed is set to false, and asks the model to recheck indexed files
        /// before raising OnCaseDataChanged.
        /// </summary>
        public void SetChanged(bool changed)
        {
            object obj;
            lock (obj = syncChanged)
            {
                this.changed = changed;
            }
            MainModel.NeedCheckCaseHasIndexedFiles();

            MainModel.OnCaseDataChanged(this);
        }

        public void SetChangedUserInfo(bool changed)
        {
            SetChanged(changed);
        }

        /// <summary>
        /// The provider assigns the id, so the database row exists before the cached entry is
        /// added.
        /// </summary>
        public int AddBranchedURL(string URL, int ParentId)
        {
            var burl = new BranchedURL();
            burl.URL = URL;
            burl.ParentId = ParentId;
            burl.Id = provider.AddBranchedURL(URL, ParentId);
            lock (branchedURLs)
            {
                branchedURLs.Add(burl);
            }
            return burl.Id;
        }

        /// <summary>
        /// Each pass removes the first cached entry with this id or with this id as parent, then
        /// calls itself again until nothing matches; the break is needed because continuing a
        /// foreach after removing from a List throws. For entries 5 and 7 (parent 5), removing 5
        /// drops 5, then 7, then stops; an entry whose parent is 7 stays. The lock is re-entered on
        /// each recursion, which Monitor allows on the same thread, and the provider delete is
        /// repeated each time.
        /// </summary>
        public void RemoveBranchedURLById(int id)
        {
            var deleted = false;
            provider.DeleteBranchedURLById(id);
            lock (branchedURLs)
            {
                foreach (var burl in branchedURLs)
                {
                    if (burl.Id == id || burl.ParentId == id)
                    {
                        branchedURLs.Remove(burl);
                        deleted = true;
                        break;
                    }
                }
                if (deleted)
                    RemoveBranchedURLById(id);
            }
        }

        /// <summary>
        /// Removes the provider row, then only the first cached entry with the same URL and parent.
        /// </summary>
        public void RemoveBranchedURL(string url, int parentid)
        {
            provider.DeleteBranchedURL(url, parentid);
            lock (branchedURLs)
            {
                foreach (var burl in branchedURLs)
                {
                    if (burl.URL == url && burl.ParentId == parentid)
                    {
                        branchedURLs.Remove(burl);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The index resource is deleted only when an index result is given; the model then
        /// rechecks whether the case still has indexed files.
        /// </summary>
        public void ClearIndexing(string url, IndexResultData indexResult)
        {
            provider.DeleteIndexFolder(url);
            if (indexResult != null)
                provider.DeleteIndexResource(indexResult.Id);
            MainModel.NeedCheckCaseHasIndexedFiles();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Format string for the version error, read once from resources; the version is inserted
        /// at {0}.
        /// </summary>
        private static string strWrongVersion = MainModel.ResourceManager.GetMessage( "WrongCaseVersion" );
        private CaseTraceListener caseTraceListener;
        /// <summary>
        /// Guards changed; Save and SaveAs also hold it while persisting.
        /// </summary>
        private object syncChanged = new object();
        private IDataProvider provider;
        private CaseInfo info;
        private CaseNode caseNode;
        private BookmarkFolderNode rootBookmarkFolderNode;
        private TypesRootNode typesRootNode;
        private HashesRootNode hashesRootNode;
        private bool changed = false;
        private bool isClosing = false;
        /// <summary>
        /// Serves as both the lock object and the cache; the opening constructor replaces it with
        /// the provider's list.
        /// </summary>
        private List<BranchedURL> branchedURLs = new List<BranchedURL>();
        #endregion
    }
}
