/*
 * Tree node for a case that holds its evidence sources as MountPointNode children in the inherited
 * nodes list and keeps them in step with the mount point records stored by the case provider. The
 * constructor wires the property bag handlers, which map localized property names to case info
 * fields. It then rebuilds the children from stored records through ReMountEvidences, which, like
 * CreateMountPoint, goes through TryMountPoint. DeleteMountPoint only drops a child and queues it;
 * Save later deletes the queued records, writes the case info and reconciles stored records with
 * the live children. Access to nodes and to the delete queue is guarded by locks on those lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.Model;
using LanneTra.PluginContexts;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using UtilsLib.Utills;

namespace LanneTra.Nodes
{
    /// <summary>
    /// Представляет кейс и управляет источниками
    /// </summary>
    public class CaseNode : BaseContainerNode
    {
        #region Constants

        /// <summary>
        /// The specified file was not found.
        /// </summary>
        const int ERROR_FILE_NOT_FOUND = 2;

        #endregion

        #region Fields

        /// <summary>
        /// Свойства
        /// </summary>
        
        private PropertyBag propertyBag = new PropertyBag();

        /// <summary>
        /// Кейс, представляемый данной нодой (никогда не равен null)
        /// </summary>
        private Model.Case _case;

        /// <summary>
        /// Ресурсы текущей локали
        /// </summary>
        private Dictionary<string, string> rs;

        /// <summary>
        /// Объект для синхронизации вызовов к БД
        /// </summary>
        private Object getEvidenceLock = new Object();

        /// <summary>
        /// Children removed by DeleteMountPoint whose stored records still exist; Save drains this
        /// queue under a lock on the list and deletes each record from the provider.
        /// </summary>
        private List<MountPointNode> mountPointsToDelete = new List<MountPointNode>();
        #endregion

        #region Constructors

        /// <summary>
        /// Создаёт ноду, связанную с кейсом
        /// </summary>
        /// <param name="_case">Кейс, к которому создаётся нода</param>
        public CaseNode(Model.Case _case)
            : base(null)
        {
            this._case = _case;
            // Both handlers work by comparing the incoming property name with the localized names
            // produced by the indexer below, so they depend on rs being loaded first.
            propertyBag.SetValue += new PropertySpecEventHandler(propertyBag_SetValue);
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
            // Must run before anything reads or writes a property, because it fills rs, which the
            // indexer dereferences on every lookup.
            FillPropertyBag();

            // Children are built during construction, so a new node already holds children for the
            // case's stored mount points, including placeholder nodes for sources that could not
            // be checked.
            ReMountEvidences();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Кейс, представляемый данной нодой (никогда не равен null)
        /// </summary>
        public Model.Case Case
        {
            get { return _case; }
        }

        #endregion

        #region Read

        protected override IReader CreateReader()
        {
            // Returns null; the case node has no content of its own to read, only mount point
            // children.
            return null;
        }

        #endregion

        #region Resources

        internal override void FreeResources()
        {
            // While not disposed, this asks each child to free its resources and leaves the
            // children in the list; only after disposal does it defer to the base implementation.
            // Clear routes here as well.
            if(!disposed)
            {
                // The foreach casts every child to BaseContainerNode, so a child of any other type
                // would raise InvalidCastException.
                foreach (BaseContainerNode node in nodes)
                    node.FreeResources();
            }
            else
                base.FreeResources();
        }

        public override void Dispose()
        {
            // Base disposal runs first. Afterwards the handlers are detached and PropertyBag
            // returns null.
            base.Dispose();

            if (propertyBag != null)
            {
                // Removing with a new delegate instance works because delegates compare equal when
                // their target and method match.
                propertyBag.SetValue -= new PropertySpecEventHandler(propertyBag_SetValue);
                propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);

                propertyBag.Properties.Clear();
                propertyBag = null;
            }
        }

        #endregion
        #region Implementation of Node

        /// <summary>
        /// Категория ноды
        /// </summary>
        public override NodeCategory Category
        {
            get { return NodeCategory.Case; }
        }

        /// <summary>
        /// Имя иконки внутри сборки
        /// </summary>
        public override string IconName
        {
            get { return "case"; }
        }

        /// <summary>
        /// Имя ноды
        /// </summary>
        public override string Name
        {
            get { return _case.Info.CaseName; }
        }

        /// <summary>
        /// Свойства ноды для отображения в PropertyGrid
        /// </summary>
        public override PropertyBag PropertyBag
        {
            // Null once Dispose has run.
            get { return propertyBag; }
        }

        #endregion

        #region Property bag

        /// <summary>
        /// Localizes a key by returning the resource text for it, or the key itself when the locale
        /// has no entry. For example, this["Fax"] gives "Fax" when rs lacks that key.
        /// </summary>
        private string this[string name]
        {
            get
            {
                string result;
                if (!rs.TryGetValue(name, out result))
                    result = name;
                return result;
            }
        }

        private void FillPropertyBag()
        {
            // Loads the localized names that the indexer reads. Every spec name and category
            // below, and every later handler comparison, comes from this dictionary.
            rs = resourceManager.GetAllHeaders("Nodes.CaseNode.Properties.");

            PropertySpec sp = new PropertySpec(this["Name"], typeof(string), this["Category.CaseInfo"]);
            // The name is marked read-only so the property grid does not offer to edit it,
            // although SetValue still has a branch for it.
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);

            propertyBag.Properties.Add(new PropertySpec(this["Investigator"], typeof(string), this["Category.CaseInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["Description"],  typeof(string), this["Category.CaseInfo"]));

            // Contact details go into a separate category from the core case info above.
            propertyBag.Properties.Add(new PropertySpec(this["Address"],      typeof(string), this["Category.AdditionalInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["AgencyCompany"],typeof(string), this["Category.AdditionalInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["Comments"],     typeof(string), this["Category.AdditionalInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["Email"],        typeof(string), this["Category.AdditionalInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["Fax"],          typeof(string), this["Category.AdditionalInfo"]));
            propertyBag.Properties.Add(new PropertySpec(this["Phone"],        typeof(string), this["Category.AdditionalInfo"]));

        }

        private void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            // The first matching branch wins, so if two keys localize to the same text, only the
            // earlier field is reached. A name matching no branch leaves e.Value untouched.
            string key = e.Property.Name;
            if (key == this["Name"])
                e.Value = _case.Info.CaseName;

            else if (key == this["Investigator"])
                e.Value = _case.Info.InvestigatorName;
            else if (key == this["Description"])
                e.Value = _case.Info.CaseDescription;

            else if (key == this["Address"])
                e.Value = _case.Info.Address;
            else if (key == this["AgencyCompany"])
                e.Value = _case.Info.AgencyCompany;
            else if (key == this["Comments"])
                e.Value = _case.Info.Comments;
            else if (key == this["Email"])
                e.Value = _case.Info.Email;
            else if (key == this["Fax"])
                e.Value = _case.Info.Fax;
            else if (key == this["Phone"])
                e.Value = _case.Info.Phone;
        }

        private void propertyBag_SetValue(object sender, PropertySpecEventArgs e)
        {
            // Each value is cast to string, so a null value is stored as null and a non-string
            // value throws InvalidCastException.
            string key = e.Property.Name;
            if (key == this["Name"])
                _case.Info.CaseName = (string)e.Value;

            else if (key == this["Investigator"])
                _case.Info.InvestigatorName = (string)e.Value;
            else if (key == this["Description"])
                _case.Info.CaseDescription = (string)e.Value;

            else if (key == this["Address"])
                _case.Info.Address = (string)e.Value;
            else if (key == this["AgencyCompany"])
                _case.Info.AgencyCompany = (string)e.Value;
            else if (key == this["Comments"])
                _case.Info.Comments = (string)e.Value;
            else if (key == this["Email"])
                _case.Info.Email = (string)e.Value;
            else if (key == this["Fax"])
                _case.Info.Fax = (string)e.Value;
            else if (key == this["Phone"])
                _case.Info.Phone = (string)e.Value;

            // The case is marked changed after every call, even when the name matched no field.
            _case.SetChanged(true);
        }
        #endregion
        #region MountPoints

        /// <summary>
        /// Rebuilds the children from the provider's stored mount points. Each record is mounted in
        /// restoring mode over its own connection, then marked saved and given its stored id. A
        /// failure for one record is reported through OnProcessException and the loop moves on; an
        /// InterruptedException is dropped without any report.
        /// </summary>
        public void ReMountEvidences()
        {
            // Calls the base implementation rather than the override above, whose non-disposed
            // branch only frees each child.
            base.FreeResources();

            try
            {
                // Создаём коренной элемент - похоже на каталог, в который вмонтирован весь источник
                foreach (MountPoint mountPoint in _case.Provider.GetMountPoints())
                {
                    try
                    {
                        // The using block disposes this connection once the current mount point
                        // has been processed.
                        using (Connection connection = Model.Model.MainModel.ConnectionManager.GetConnection(mountPoint.Address, mountPoint.Port))
                        {
                            try
                            {
                                // The holder lets TryMountPoint hand back the node it created and
                                // added as a child.
                                ObjectRef<MountPointNode> nodeHolder = new ObjectRef<MountPointNode>(null);

                                TryMountPoint(nodeHolder, mountPoint.Source, mountPoint.Name,
                                    (MountSourceType)mountPoint.SourceType, mountPoint.PluginId,
                                    connection, mountPoint.ContextParams, true, mountPoint.Id);

                                // On normal return TryMountPoint has stored a node in the holder
                                // on every path, placeholder nodes included.
                                nodeHolder.Value.SetSaved(true);
                                nodeHolder.Value.SetId(mountPoint.Id);

                                // When the mount reports that it obtained parameters, the
                                // serialized context data is written back at once, keyed by the
                                // stored id.
                                if (nodeHolder.Value.LastMountGotParameters)
                                {
                                    //Just update serialized data
                                    _case.Provider.UpdateMountPointParams(mountPoint.Id,
                                                                            nodeHolder.Value.EvidenceContextData.GetSerializedString());
                                }
                            }
                            catch (InterruptedException) { }
                            catch (OpenFailedException ex) { Model.Model.MainModel.OnProcessException(ex); }
                            catch (NotSupportedNativeException ex)
                            {
                                // A not-supported result is reported with the
                                // MountFailedZeroResult message, formatted with the source path.
                                string text = String.Format(Model.Model.MainModel.ResourceManager.GetMessage(
                                                                "Exception.MountFailedZeroResult"),
                                                            mountPoint.Source);
                                Model.Model.MainModel.OnProcessException(new Exception(text, ex));
                            }
                            catch (BaseNativeException ex)
                            {
                                string message = ex.Message;
                                if (ex is NotSupportedNativeException)
                                    message = Model.Model.MainModel.ResourceManager.GetMessage(
                                        "EvidenceOpenFailed");
                                // Other native errors are wrapped in the AddingEvidenceFailed
                                // message, formatted with the source and the error text.
                                Model.Model.MainModel.OnProcessException(
                                    new Exception(
                                        String.Format(Model.Model.MainModel.ResourceManager.GetMessage(
                                                          "Exception.AddingEvidenceFailed"),
                                                      mountPoint.Source, message), ex));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches errors outside the per-source handlers, such as those from
                        // GetConnection; the error is reported and the next mount point is tried.
                        Model.Model.MainModel.OnProcessException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when enumerating the stored mount points itself fails; any remaining
                // records are skipped.
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Asks the model through OnGetEvidenceName for a display name for the source and returns
        /// whatever the handler left in the holder. TryMountPoint turns a null result into an
        /// InterruptedException.
        /// </summary>
        private void GetEvidenceName(string name, out string outName)
        {
            ObjectRef<string> _names = new ObjectRef<string>("");
            Model.Model.MainModel.OnGetEvidenceName(name, _names);

            outName = _names.Value;
        }

        /// <summary>
        /// Expands a stored source path. A path with the four-character prefix \\?\ is treated as
        /// relative to the case path, and the remainder goes to RestoreFullPath. For example,
        /// \\?\img\d.e01 becomes RestoreFullPath(casePath, "img\d.e01"). Null and unprefixed paths
        /// are returned unchanged.
        /// </summary>
        public string GetRealSourcePath(string path)
        {
            if (path == null)
                return path;

            if (!path.StartsWith("\\\\?\\"))
                return path;
            return RelativePathsBuilder.RestoreFullPath(_case.Path, path.Substring(4));
        }

        /// <summary>
        /// Produces the form stored in records: a \\?\ prefix plus the GetUniqueReminder result,
        /// but only when the case path is a UNC path and the source lies on the same
        /// \\server\share\. A null path, an already prefixed path or any other path is returned
        /// unchanged.
        /// </summary>
        public string GetRelelativeSourcePath(string path)
        {
            if (path == null)
                return path;

            if (path.StartsWith("\\\\?\\"))
                return path;

            // Searching from index 2 skips the leading pair of backslashes and finds the one that
            // ends the server name.
            int posS = _case.Path.IndexOf('\\', 2);
            if (posS == -1 || !_case.Path.StartsWith("\\\\"))
                return path;
            int posE = posS + 1;
            // This finds the backslash ending the share name. For the case path \\srv\cases\c1.db,
            // posS is 11 and uncStart is "\\SRV\CASES\".
            posS = _case.Path.IndexOf('\\', posE);
            if (posS == -1)
                return path;

            string uncStart = _case.Path.Substring(0, posS+1).ToUpper();

            // The prefix check ignores case because both sides are upper-cased. With the example
            // above, \\srv\cases\img\d.e01 matches, while C:\x and \\srv\other\x are returned as
            // given.
            if (!path.ToUpper().StartsWith(uncStart))
                return path;

            return "\\\\?\\" + RelativePathsBuilder.GetUniqueReminder(_case.Path, path);
        }

        private void TryChangeEvidenceSource(MountPointNode node)
        {
            // Passes a node whose source could not be mounted to the model's
            // OnUpdateEvidenceSource; the caller still adds the node as a child.
            Model.Model.MainModel.OnUpdateEvidenceSource(node);
        }

        /// <summary>
        /// Creates and adds one mount point child. restoringMode separates reopening a saved case,
        /// which tolerates bad sources by adding placeholder nodes, from adding new evidence, where
        /// every failure reaches the caller. An empty mapName is filled from GetEvidenceName.
        /// </summary>
        private void TryMountPoint(ObjectRef<MountPointNode> newMountPoint, String source, String mapName, MountSourceType mountSourceType,
            String pluginId, Connection connection, string contextParameters, bool restoringMode, int mountPointId)
        {
            // Stored relative paths are expanded first, so CanBeMounted, Mount and any placeholder
            // node all receive the full path.
            source = GetRealSourcePath(source);

            // Проверяем источник на корректность
            MountPointNode newEvidenceMount = null;
            bool mountPointIsAllowed = false;
            try
            {
                mountPointIsAllowed = MountPointNode.CanBeMounted(connection, source, pluginId, mountSourceType);
            }
            catch (Win32FailNativeException ex)
            {
                if (!restoringMode)
                    throw;

                // => нужно дать возможность открыть кейс
                // Так что игнорим ошибку и создаём MountPointNode, чтобы юзер мог исправить ссылку на источник
                Trace.WriteLine(String.Format("Bad source: \"{0}\" - {1}", source, ex.Message),
                    Model.Model.MainModel.ResourceManager.GetHeader("Warning"));

                // The placeholder only records the source parameters, without mounting, and keeps
                // the stored id so later saves and source updates target the same record.
                newEvidenceMount = new MountPointNode(this, mapName, connection, contextParameters);
                newEvidenceMount.SetMountPointParams(source, mountSourceType, pluginId);
                newEvidenceMount.SetId(mountPointId);

                TryChangeEvidenceSource(newEvidenceMount);
            }

            if (mountPointIsAllowed)
            {
                // Получаем имя источника, если оно не было задано в параметрах
                if (String.IsNullOrEmpty(mapName))
                {
                    // Serializes the name request and the uniqueness check between concurrent
                    // calls.
                    lock (getEvidenceLock)
                    {
                        string evidenceName;
                        GetEvidenceName(source, out evidenceName);
                        // A null name aborts the mount with InterruptedException, which
                        // ReMountEvidences drops without a report.
                        if (evidenceName == null)
                            throw new InterruptedException(IntPtr.Zero);
                        
                        // A name already used by a mount point child aborts the mount. Names
                        // supplied by the caller never reach this check.
                        if (!CheckUniqueMapName(evidenceName))
                            throw new MountPointNode.MountPointAlreadyExistsException();

                        mapName = evidenceName;
                    }
                }

                newEvidenceMount = new MountPointNode(this, mapName, connection, contextParameters);
                try
                {
                    newEvidenceMount.Mount(source, mountSourceType, pluginId);
                }
                catch(NotSupportedNativeException)
                {
                    //If source is partition and something wrong with it, mount with source
                    if (mountSourceType == MountSourceType.FolderDrive && (restoringMode == true))
                    {
                        // When restoring, a FolderDrive source whose Mount call failed is kept:
                        // the node gets its stored id and is passed on so its source can be
                        // changed. Any other case rethrows.
                        newEvidenceMount.SetId(mountPointId);
                        TryChangeEvidenceSource(newEvidenceMount);
                    }
                    else
                        throw;
                }
            }
            else if(!mountPointIsAllowed && !restoringMode)
            {
                // When adding new evidence, a source that CanBeMounted rejects fails here, and
                // CreateMountPoint passes the exception on to its caller.
                throw new NotSupportedNativeException(IntPtr.Zero);
            }
            else if (newEvidenceMount == null)
            {
                // Reached only when restoring and CanBeMounted returned false without throwing. A
                // Win32 failure has already built its placeholder above, and the null test keeps
                // that placeholder from being replaced.
                newEvidenceMount = new MountPointNode(this, mapName, connection, contextParameters);
                newEvidenceMount.SetMountPointParams(source, mountSourceType, pluginId);
                newEvidenceMount.SetId(mountPointId);

                TryChangeEvidenceSource(newEvidenceMount);
            }

            // Every path reaching this point has a non-null node. It is added under the nodes
            // lock, returned through the holder when one is given, and announced with OnUpdate.
            lock (nodes)
                nodes.Add(newEvidenceMount);
            if (newMountPoint != null)
                newMountPoint.Value = newEvidenceMount;
            OnUpdate();
        }

        /// <summary>
        /// Collects every stored bookmark whose URL starts with the node's URL. It only gathers
        /// them; DeleteBookmarks removes them.
        /// </summary>
        public List<Bookmark> AssociatedBookmarks(MountPointNode mountPointNode)
        {
            List<Bookmark> deleteBookmarks = new List<Bookmark>();
            foreach (Bookmark b in _case.Provider.GetAllBookmarks())
            {
                if (b.URL.StartsWith(mountPointNode.URL))
                {
                    deleteBookmarks.Add(b);
                }
            }

            return deleteBookmarks;
        }

        public void DeleteBookmarks(System.Collections.Generic.List<Bookmark> evidenceBookmarks)
        {
            foreach (Bookmark b in evidenceBookmarks)
            {
                // Bookmarks are deleted one by one by id; the folder tree is reread once, after
                // the whole list has been processed.
                _case.Provider.DeleteBookmark(b.Id);
            }

            _case.RootBookmarkFolderNode.BeginReRead();
        }

        /// <summary>
        /// Отключить источник от кейса
        /// </summary>
        /// <param name="mountPointNode">Нода источника</param>
        public void DeleteMountPoint(MountPointNode mountPointNode)
        {
            // The stored record is not deleted here; Save later removes it together with the
            // node's VfsDetected entries.
            lock (mountPointsToDelete)
            {
                mountPointsToDelete.Add(mountPointNode);
            }
            
            lock(nodes)
                nodes.Remove(mountPointNode);
            _case.SetChanged(true);

            // OnRemove is raised before Dispose, while OnEvidenceDeleted receives the node after
            // it has been disposed.
            OnRemove(mountPointNode);
            mountPointNode.Dispose();
            Model.Model.MainModel.NeedCheckCaseHasIndexedFiles();

            Model.Model.MainModel.OnEvidenceDeleted(mountPointNode);
        }

        public void UpdateMountPointSource(MountPointNode mountPointNode, String source)
        {
            // The provider is given the node's Source property as read back after SetSource, under
            // the node's id.
            mountPointNode.SetSource(source);
            _case.Provider.UpdateMountPointSource(mountPointNode.Id,mountPointNode.Source);
            _case.SetChanged(true);
        }

        public bool CheckUniqueMapName(string mapName)
        {
            // Returns false when any mount point child has exactly this name, compared with ==.
            // Children of other types are ignored, and an empty list gives true.
            lock (nodes)
                foreach (INode node in nodes)
                {
                    MountPointNode evidenceNode = node as MountPointNode;
                    if (evidenceNode != null)
                        if (evidenceNode.Name == mapName)
                            return false;
                }

            return true;
        }

        /// <summary>
        /// Adds new evidence. It mounts in non-restoring mode with id -1 and no context parameters,
        /// then inserts a provider record and gives the node the id the provider returns.
        /// Exceptions from either step reach the caller.
        /// </summary>
        public void CreateMountPoint(string source, String mapName, MountSourceType mountSourceType,
            String address, Int32 port, String pluginId, ObjectRef<MountPointNode> newMountPoint)
        {
            //Exceptions gathering and processing are not here, so you must gather and process it.

            using(Connection connection = Model.Model.MainModel.ConnectionManager.GetConnection(address, port))
            {
                TryMountPoint(newMountPoint, source, mapName, mountSourceType, pluginId, connection, null, false, -1);
                
                // The node is read back from the caller's holder, which TryMountPoint filled.
                MountPointNode newEvidenceMount = newMountPoint.Value;
                // The record stores the relative form of the source and the connection's address
                // and port. Context data is serialized, or an empty string is stored when there is
                // none.
                newEvidenceMount.SetId(_case.Provider.AddMountPoint(newEvidenceMount.Name, newEvidenceMount.RelelativeSource,
                    (int)newEvidenceMount.MountSourceType, newEvidenceMount.PluginId,
                    newEvidenceMount.Connection.IpAddress, newEvidenceMount.Connection.Port,
                    newEvidenceMount.EvidenceContextData != null ? newEvidenceMount.EvidenceContextData.GetSerializedString() : ""));
                _case.SetChanged(true);
            }
        }

        /// <summary>
        /// Очищает ноду
        /// </summary>
        public override void Clear()
        {
            FreeResources();
        }
        #endregion
        #region MountPointNode callbacks

        /// <summary>
        /// Removes and disposes the child without queueing its record. Because the child is gone,
        /// the reconcile step of the next Save deletes that record as an orphan.
        /// </summary>
        internal void MountPointDisconnected(MountPointNode mountPointNode)
        {
            try
            {
                lock (nodes)
                {
                    nodes.Remove(mountPointNode);
                    mountPointNode.Dispose();
                }
            }
            finally
            {
                // OnUpdate runs even when removal or Dispose throws.
                OnUpdate();
            }
        }
        #endregion

        /// <summary>
        /// Deletes the queued records, writes the case info, saves all mount points, then
        /// reconciles the stored records with the live children. Matched children are marked saved
        /// and have changed context strings written back; children with id -1 are only logged.
        /// Every record without a matching child is deleted.
        /// </summary>
        internal void Save()
        {
            bool needRecalculateHashesDatabaseItems = false;
            
            lock (mountPointsToDelete)
            {
                needRecalculateHashesDatabaseItems = mountPointsToDelete.Count > 0;
                
                // Both loops iterate over copies because the list and the VfsDetected pairs are
                // modified inside them.
                foreach (MountPointNode curNode in mountPointsToDelete.ToArray())
                {
                    foreach (KeyPair pair in Case.Info.VfsDetected.ToArray())
                        if (pair.Key.StartsWith(curNode.URL))
                            Case.Info.VfsDetected.RemovePair(pair);
                    _case.Provider.DeleteMountPoint(curNode.Id);
                    mountPointsToDelete.Remove(curNode);
                    System.Diagnostics.Trace.WriteLine(String.Format("Evidence \"{0}\" source=\"{1}\" deleted", curNode.Name, curNode.Source));
                }
                // The case info is written on every save, even when the queue is empty.
                _case.Provider.UpdateCaseInfo(_case.Info);
            }
            
            // The hashes database notification is sent outside the lock, and only when at least
            // one record was deleted.
            if (needRecalculateHashesDatabaseItems)
                Model.Model.MainModel.OnHashesDatabaseChanged();

            _case.Provider.SaveAllMountPoints();
            
            // Built after SaveAllMountPoints. Dictionary.Add throws if two records share an id.
            Dictionary<int, MountPoint> mountPoints = new Dictionary<int, MountPoint>();
            foreach (MountPoint mp in _case.Provider.GetMountPoints())
            {
                mountPoints.Add(mp.Id, mp);
            }

            lock (nodes)
            {
                foreach (INode node in nodes)
                {
                    MountPointNode curNode = node as MountPointNode;
                    
                    if (curNode != null)
                    {
                        string curContextParams = curNode.EvidenceContextData != null ? curNode.EvidenceContextData.GetSerializedString() : "";

                        if (curNode.Id == -1)
                        {
                            // An id of -1 means the child never received a provider record, so
                            // there is nothing to update.
                            System.Diagnostics.Trace.WriteLine( new Exception(String.Format("Evidence \"{0}\" is not saved in case", curNode)), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                        }
                        else
                        {
                            MountPoint curMountPoint = null;
                            if (mountPoints.TryGetValue(curNode.Id, out curMountPoint))
                            {
                                curNode.SetSaved(true);
                                if (curContextParams != curMountPoint.ContextParams)
                                {
                                    _case.Provider.UpdateMountPointParams(curNode.Id, curContextParams);
                                }

                                // Matched ids are removed, so the dictionary ends up holding only
                                // records that no child represents.
                                mountPoints.Remove(curNode.Id);
                            }
                        }
                    }
                }
            }

            // The leftover records are deleted, including those of children removed by
            // MountPointDisconnected.
            foreach (MountPoint mountPoint in mountPoints.Values)
                _case.Provider.DeleteMountPoint(mountPoint.Id);

            Trace.WriteLine(String.Format(Model.Model.MainModel.ResourceManager.GetMessage("CaseSaved"), _case.Info.CaseName));
        }

        /// <summary>
        /// For each mount point child that has a stored, non-empty context string, rebuilds the
        /// context data from that string and passes the child's current data to
        /// UpdateSomeContextParameters. When that returns true, the rebuilt object's serialized
        /// form is written back. An error for one child is reported, and the loop continues.
        /// </summary>
        internal void UpdateContextDataParameters()
        {
            Dictionary<int, MountPoint> mountPoints = new Dictionary<int, MountPoint>();
            foreach (MountPoint mp in _case.Provider.GetMountPoints())
            {
                mountPoints.Add(mp.Id, mp);
            }

            lock (nodes)
            {
                MountPointNode curNode;
                MountPoint curMountPoint;
                EvidenceContextData newContextData;
                foreach (INode node in nodes)
                {
                    curNode = node as MountPointNode;
                    curMountPoint = null;

                    // Children without a stored record, or whose stored string is null or empty,
                    // are skipped.
                    if (curNode != null && (mountPoints.TryGetValue(curNode.Id, out curMountPoint)) &&
                        curMountPoint.ContextParams != null && curMountPoint.ContextParams != "")
                    {
                        try
                        {
                            newContextData = EvidenceContextData.Create(curMountPoint.ContextParams, _case.Provider);

                            if (newContextData.UpdateSomeContextParameters(curNode.EvidenceContextData))
                            {
                                _case.Provider.UpdateMountPointParams(curNode.Id, newContextData.GetSerializedString());
                            }
                        }
                        catch (Exception ex)
                        {
                            Model.Model.MainModel.OnProcessException(ex);
                        }
                    }
                }
            }
        }
    }
}
