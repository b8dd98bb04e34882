/*
 * Keeps the root of the hash-database subtree in step with the attached-hash records of a case.
 * The reader turns each record into a child whose node type depends on what the opened database
 * reports. AttachDatabase, CreateDatabase and DetachDatabase change those records through the case
 * provider and then clear and reread the whole subtree rather than editing children in place. The
 * deny map lets the reader skip opening a database, and MakeValid and MakeValidLastModified copy a
 * database's current Guid or timestamp back into the case record before a background reread.
 */
using System;
using System.Collections;
using System.Diagnostics;
using LanneTra.Model;
using LanneTra.Tasks;
using LanneTra.Utils;
using LanneTra.NodesLogic;
using UtilsLib;
using UtilsLib.PropertyUtils;
using System.Collections.Generic;
using dorlafen.Interfaces.CaseDB;
using static LanneTra.Model.Model;

namespace LanneTra.Nodes.Hashes
{
    /// <summary>
    /// Hashes root node, contains every nist and wsdb node
    /// </summary>
    public class HashesRootNode : BaseContainerNode
    {
        #region static fields
        static string strCategoryHashes = resourceManager.GetHeader("Hashes");
        #endregion

        #region fields
        Case _case;
        /// <summary>
        /// Maps a database path to its Guid; Denied looks only at the key, with exact
        /// case-sensitive path matching, and DenyHashDatabase overwrites an existing entry.
        /// </summary>
        Dictionary<string, string> deniedHashDatabases = new Dictionary<string,string>();
        #endregion

        #region INode Members

        protected override LanneTra.NodesLogic.IReader CreateReader()
        {
            return new HashesRootNodeReader(this);
        }

        public override LanneTra.NodesLogic.NodeCategory Category
        {
            get { return NodeCategory.Hashes; }
        }

        public override string Name
        {
            get { return resourceManager.GetHeader("Nodes.HashesRootNode.Name"); }
        }

        public override string URLName
        {
            get { return resourceManager.GetHeader("Nodes.HashesRootNode.URL"); }
        }

        public override string IconName
        {
            get { return "storages"; }
        }

        public override PropertyBag PropertyBag
        {
            get { return null; }
        }

        #endregion
        #region Constructor and overrides



        /// <summary>
        /// Children are read right away.
        /// </summary>
        public HashesRootNode(Case _case)
            : base(null)
        {
            // _case is assigned first because reading goes through Provider, which reads _case.
            this._case = _case;
            this.Read();
        }

        #endregion
        #region Reader

        internal class HashesRootNodeReader : BaseContainerNode.BaseContainerNodeReader
        {
            public HashesRootNodeReader(BaseContainerNode node)
                : base(node)
            {
            }
            /// <summary>
            /// One node for each database the case has attached, of the type the database itself
            /// stores; a denied database is not opened here and its node stays closed, and a
            /// database whose file won't open gets the wrong-database node.
            /// </summary>
            protected override void ReadNodes()
            {
                HashesRootNode ParentNode = (HashesRootNode)node;
                // Clearing before the rebuild keeps a reread from duplicating children.
                node.Nodes.Clear();
                foreach (AttachedHash attachedHash in ParentNode.Provider.GetAttachedHashes())
                {
                    // User is the fallback: a denied database is not opened here, so it keeps this
                    // type and is shown as a TablesRootNode even if it is a Wetstone store.
                    DatabaseType type = DatabaseType.User;
                    try
                    {
                        if (!ParentNode.Denied(attachedHash))
                        {
                            // The provider stays open only long enough to read the database type
                            // and is disposed at the end of the using.
                            using (IDataProvider provider = MainModel.DataProviderManager.Open(attachedHash.Path))
                                type = provider.GetHashProperties().databaseType;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to open the file or read its properties is logged, and the
                        // record still appears, as a WrongDatabase node, before the loop moves on.
                        Trace.WriteLine(ex.Message, strCategoryHashes);
                        node.Nodes.Add(new WrongDatabase(node, attachedHash));
                        continue;
                    }
                    if (type == DatabaseType.Wetstone)
                        node.Nodes.Add(new WetstoneRootNode(node, attachedHash));
                    else
                        node.Nodes.Add(new TablesRootNode(node, attachedHash, type));
                }
            }
        }


        #endregion

        #region public methods

        
        internal bool Denied(AttachedHash attachedHash)
        {
            string hash;
            return this.deniedHashDatabases.TryGetValue(attachedHash.Path, out hash);
        }

        internal void DenyHashDatabase(DatabaseRootNode database)
        {
            this.deniedHashDatabases[database.AttachedHash.Path] = database.AttachedHash.Guid;
        }

        /// <summary>
        /// Returns false at the first UTF-16 unit of 128 or above; e.g. C:\café.db fails at 'é'
        /// (233). An empty string passes.
        /// </summary>
        private bool IsASCIIString(string path)
        {
            for (int i = 0, len = path.Length; i < len; i++)
            {
                if (path[i] >= 128)
                    return false;
            }
            return true;
        }

        public void AttachDatabase(string path)
        {
            // Paths beginning with two backslashes or two forward slashes count as network paths
            // and are refused, e.g. \\server\share\h.db.
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
                throw new Exception(MainModel.ResourceManager.GetMessage("Exception.CannotAttachNetworkHashesDatabase"));

            if (!IsASCIIString(path))
                throw new Exception(MainModel.ResourceManager.GetMessage("Exception.CannotAttachUnicodeNameHashesDatabase"));

            // Duplicates are found by exact path comparison, so the same file in a different
            // letter case is not caught. The foreach casts each child to DatabaseRootNode.
            foreach (DatabaseRootNode n in Nodes)
            {
                if (n.AttachedHash.Path == path)
                {
                    throw new Exception(
                        string.Format(MainModel.ResourceManager.GetMessage
                        ("Exception.CannotAttachHashesDatabaseAlreadyAttached"),path));
                }
            }

            using (IDataProvider provider = MainModel.DataProviderManager.Open(path))
            {
                HashProperties hProperties = provider.GetHashProperties();
                // A default NIST database counts as configured when its path is non-empty.
                bool isDefaultDBExist = MainModel.Config.DefaultNistDatabase.Path.Length > 0;
                if(hProperties.databaseType == DatabaseType.NIST)
                {
                    // try to override default database
                    if(isDefaultDBExist)
                    {
                        // If OnIsReplaceDatabase returns false, the method returns before anything
                        // is recorded and the using still disposes the provider. Otherwise the old
                        // default is detached first, which itself rereads the tree and raises
                        // OnHashesDatabaseChanged.
                        if (!MainModel.OnIsReplaceDatabase(hProperties.databaseType))
                            return;

                        DetachDatabase(MainModel.Config.DefaultNistDatabase.Path);
                    }
                    // Any NIST database attached here becomes the configured default, whether or
                    // not one existed before.
                    MainModel.Config.DefaultNistDatabase = new HashDatabaseInfo(path,hProperties.Guid);
                }
                // The attached-hash record is added to the case and the tree is reread, as in
                // CreateDatabase.
                _case.Provider.AddAttachedHash(hProperties.CreateAttachedHash(path));
                Trace.WriteLine(string.Format("Hash database attached \"{0}\" Guid=\"{1}\"", path, hProperties.Guid), strCategoryHashes);
                this.Clear();
                this.Read();
            }
        }
        
        public void CreateDatabase(string path, DatabaseType databaseType)
        {
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
                throw new Exception(MainModel.ResourceManager.GetMessage("Exception.CannotCreateNetworkHashesDatabase"));
            if (!IsASCIIString(path))
                throw new Exception(MainModel.ResourceManager.GetMessage("Exception.CannotCreateUnicodeNameHashesDatabase"));
            
            // An existing file at the path is deleted, so creating over it replaces the old
            // database.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            else
            {
                // if file doest exist and directories not exists
                // create directories to file
                int separatorIndex = path.LastIndexOf('\\');
                if (separatorIndex > 0)
                {
                    string directoryPath = path.Substring(0,separatorIndex);
                    if (!System.IO.Directory.Exists(directoryPath))
                        System.IO.Directory.CreateDirectory(directoryPath);
                }
            }
            MainModel.DataProviderManager.CreateDatabase(path);
            
            // Each branch opens the new file, creates its schema and hash properties, and records
            // the attachment in the case. Wetstone and NIST also replace the configured default
            // for their type; unlike AttachDatabase, no confirmation is asked and the previous
            // default stays attached. Any other type value leaves the file created but unattached.
            if (databaseType == DatabaseType.Wetstone)
            {
                using (IWetStoneProvider provider = MainModel.DataProviderManager.OpenWetstoneDatabase(path))
                {
                    provider.CreateWetStoneDatabase();
                    provider.CreateHashProperties();
                    HashProperties hProperties = provider.GetHashProperties();
                    _case.Provider.AddAttachedHash(hProperties.CreateAttachedHash(path));

                    MainModel.Config.DefaultWetstoneDatabase = new HashDatabaseInfo(path, hProperties.Guid);
                    Trace.WriteLine(string.Format("WetStone Hash database created \"{0}\" Guid=\"{1}\"", path, hProperties.Guid), strCategoryHashes);
                }
            }
                
            else if (databaseType == DatabaseType.NIST)
            {
                using (IDataProvider provider = MainModel.DataProviderManager.Open(path))
                {
                    provider.CreateHashesDatabase(databaseType);
                    HashProperties hProperties = provider.GetHashProperties();
                    _case.Provider.AddAttachedHash(hProperties.CreateAttachedHash(path));
                    MainModel.Config.DefaultNistDatabase = new HashDatabaseInfo(path, hProperties.Guid);
                    Trace.WriteLine(string.Format("Default NIST database created \"{0}\" Guid=\"{1}\"", path, hProperties.Guid), strCategoryHashes);
                }
            }
                
            else if (databaseType == DatabaseType.User)
            {
                using (IDataProvider provider = MainModel.DataProviderManager.Open(path))
                {
                    provider.CreateHashesDatabase(databaseType);
                    HashProperties hProperties = provider.GetHashProperties();
                    _case.Provider.AddAttachedHash(hProperties.CreateAttachedHash(path));
                    Trace.WriteLine(string.Format("Hash database created \"{0}\" Guid=\"{1}\"", path, hProperties.Guid), strCategoryHashes);
                }
            }
            this.Clear();
            this.Read();
        }
        public void DetachDatabase(string path)
        {
            // The first child with an exactly matching path is taken, found under the nodes lock.
            AttachedHash hash = null;
            lock (nodes)
            {
                foreach (DatabaseRootNode node in nodes)
                    if (node.AttachedHash.Path == path)
                    {
                        hash = node.AttachedHash;
                        break;
                    }
            }
            if (hash != null)
            {
                // The attached-hash record and its external link are both reset by record Id
                // before the tree is rebuilt.
                _case.Provider.ResetAttachedHash(hash.Id);
                _case.Provider.ResetExternalLink(hash.Id);
                this.Clear();
                this.Read();
                Trace.WriteLine(string.Format("Hash database detached \"{0}\" Guid=\"{1}\"",path,hash.Guid), strCategoryHashes);

            }
            // Raised whether or not a matching node was found.
            MainModel.OnHashesDatabaseChanged();
        }
        public void RelinkAll()
        {
            // Only connected databases are collected; if none are, no task is queued. Otherwise
            // one IndexLinkingTask in FullUpdate mode covers them all.
            List<DatabaseRootNode> toLink = new List<DatabaseRootNode>();
            foreach (DatabaseRootNode node in this.nodes)
            {
                if (node.IsConnected)
                    toLink.Add(node);
            }
            if (toLink.Count > 0)
                MainModel.TaskPool.Add(new IndexLinkingTask(0, toLink, IndexLinkingTask.LinkingMode.FullUpdate));

        }
        public void CheckConnectedWSDatabases()
        {
            // Becomes true as soon as one Wetstone child is both connected and holds data; other
            // node types drop out through the as-cast.
            bool hasWSData = false;
            foreach (DatabaseRootNode databaseNode in this.Nodes)
            {
                WetstoneRootNode wetstoneNode = databaseNode as WetstoneRootNode;
                if (wetstoneNode != null && wetstoneNode.IsConnected && wetstoneNode.HasData)
                {
                    hasWSData = true;
                    break;
                }
            }
            MainModel.OnWetstoneDatabaseChanged(hasWSData);
        }
        #endregion
        #region checksum validation
        /// <summary>
        /// Refreshes each node's properties from its database, then stores both the current Guid
        /// and LastModified in the case record so the two match again; one reread starts after the
        /// loop.
        /// </summary>
        public void MakeValid(IEnumerable<DatabaseRootNode> nodes)
        {
            foreach (DatabaseRootNode databaseNode  in nodes)
            {
                databaseNode.UpdateHashProperties();
                this.Provider.MakeValidAttachedHash(databaseNode.AttachedHash.Id,
                    databaseNode.HashProperties.Guid, databaseNode.HashProperties.LastModified);
            }

            this.BeginReRead();
        }
        /// <summary>
        /// Same as MakeValid except that the Guid already stored in the case record is kept and
        /// only LastModified is updated.
        /// </summary>
        public void MakeValidLastModified(IEnumerable<DatabaseRootNode> nodes)
        {
            foreach (DatabaseRootNode databaseNode in nodes)
            {
                databaseNode.UpdateHashProperties();  
                this.Provider.MakeValidAttachedHash(databaseNode.AttachedHash.Id, databaseNode.AttachedHash.Guid, databaseNode.HashProperties.LastModified);
            }
            this.BeginReRead();
        }
        #endregion

        internal IDataProvider Provider { get { return _case.Provider; } }
    }
}
