/*
 * Represents one mounted evidence source inside a case: it holds a reference-counted connection,
 * mounts the source through the storage processor into child storage nodes, and shows their
 * properties, plus drive or volume details, in its own read-only property bag. A per-node
 * UserContext is hooked so that plugin callbacks for EDB, NSF, GroupWise, PST, image, NTFS and
 * registry-skip parameters arrive here. Those callbacks first look for a cached answer in
 * EvidenceContextData, keyed by URL, and only ask the model (the user) when nothing usable is
 * stored. Mount, ReMount and ReLoad share one lock, and the latter two persist newly gathered
 * parameters through the case provider once the node has an id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;

using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;
using LanneTra.PluginContexts;
using LanneTra.NativeWrappers;
using UtilsLib.Utills;
using dorlafen.Framework;

namespace LanneTra.Nodes.Storage
{
    public class MountPointNode : BaseContainerNode, IContextNode
    {
        #region ===Rescources===

        /// <summary>
        /// Localized display names are looked up once, when the class is first used. They also act
        /// as the keys of the property bag, so propertyBag_GetValue and ntfsExcludeProperties
        /// compare property names against these exact strings.
        /// </summary>
        static string strName = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Name");
        static string strSource = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Source");
        static string strConnection = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Connection");
        static string strPort = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Port");
        static string strDate = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Date");

        static string strCommonCategory = resourceManager.GetHeader("Properties.Category.Common");
        static string strDriveCategory = resourceManager.GetHeader("Properties.Category.Drive");
        static string strVolumeCategory = resourceManager.GetHeader("Properties.Category.Volume");

        static string strVILabel = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Label");
        static string strVIMountPath = resourceManager.GetHeader("Nodes.MountPointNode.Properties.MountPath");
        static string strVISerial = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Serial");
        static string strVIFileSystem = resourceManager.GetHeader("Nodes.MountPointNode.Properties.FileSystem");
        static string strVITotalSize = resourceManager.GetHeader("Nodes.MountPointNode.Properties.TotalSize");
        static string strVIFreeSize = resourceManager.GetHeader("Nodes.MountPointNode.Properties.FreeSize");
        static string strVIVolumeDescription = resourceManager.GetHeader("Nodes.MountPointNode.Properties.VolumeDescription");
        static string strVICompressed = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Compressed");

        static string strDIMediaType = resourceManager.GetHeader("Nodes.MountPointNode.Properties.MediaType");
        static string strDIFriendlyName = resourceManager.GetHeader("Nodes.MountPointNode.Properties.FriendlyName");
        static string strDIVendorSerial = resourceManager.GetHeader("Nodes.MountPointNode.Properties.VendorSerial");
        static string strDIBusType = resourceManager.GetHeader("Nodes.MountPointNode.Properties.BusType");
        static string strDIReadOnly = resourceManager.GetHeader("Nodes.MountPointNode.Properties.ReadOnly");
        static string strDIBootableDisk = resourceManager.GetHeader("Nodes.MountPointNode.Properties.BootableDisk");
        static string strDICylinders = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Cylinders");
        static string strDITracksPerCylinder = resourceManager.GetHeader("Nodes.MountPointNode.Properties.TracksPerCylinder");
        static string strDISectorsPerTrack = resourceManager.GetHeader("Nodes.MountPointNode.Properties.SectorsPerTrack");
        static string strDIBytesPerSector = resourceManager.GetHeader("Nodes.MountPointNode.Properties.BytesPerSector");
        static string strDIPartition = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Partition");
        static string strDIDescription = resourceManager.GetHeader("Nodes.MountPointNode.Properties.Description");
        static string strDISize = resourceManager.GetHeader("Nodes.MountPointNode.Properties.DriveSize");

        /// <summary>
        /// Names of NTFS storage properties. Mount skips these when the source is a DrivePath,
        /// because it adds its own drive or volume details in their place.
        /// </summary>
        static string strNTFSVolumeSerialNumber = resourceManager.GetHeader("Properties.NTFS.volume_serial_number");
        static string strNTFSDiskSize = resourceManager.GetHeader("Properties.NTFS.total_disk_size");
        static string strNTFSDiskName = resourceManager.GetHeader("Properties.NTFS.disk_name");
        static string strLBASize = resourceManager.GetHeader("Properties.FS_Drive.lba_size");
        //list contains properties names which will not be added to common custom properties
        static List<string> ntfsExcludeProperties = new List<string>(new string[]
        {
            strNTFSVolumeSerialNumber,  strNTFSDiskSize,    strNTFSDiskName,    strLBASize
        });

        /// <summary>
        /// Suffixes for per-partition properties. BuildPartitionPropertyName puts the partition
        /// name in front of each one, so that every partition gets its own keys.
        /// </summary>
        static string strPartitionLetter = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionLetter");
        static string strPartitionHidden = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionHidden");
        static string strPartitionActive = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionActive");
        static string strPartitionFileSystem = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionFileSystem");
        static string strPartitionType = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionType");
        static string strPartitionStartSector = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionStartSector");
        static string strPartitionSize = resourceManager.GetHeader("Nodes.MountPointNode.Properties.PartitionSize");

        #endregion

        /// <summary>
        /// Exception type that carries nothing beyond what the base Exception provides.
        /// </summary>
        public class MountPointAlreadyExistsException : Exception
        {
            public MountPointAlreadyExistsException() : base() { }
        }

        /// <summary>
        /// Set by the provider through SetSaved; this class only stores the flag.
        /// </summary>
        bool saved = false;
        /// <summary>
        /// Provider-assigned id, or -1 until SetId is called. ReMount and ReLoad only write
        /// parameters back when it is not -1, and NTFS and image data items are stored under it.
        /// </summary>
        int id = -1;
        /// <summary>
        /// Starts as the construction time and is replaced by the stored creation time when the
        /// context parameters hold one.
        /// </summary>
        DateTime creationTime = DateTime.Now;

        string name;
        string source;
        string pluginId;
        /// <summary>
        /// source holds the path in the relative form returned by the case node. Source converts it
        /// back to a real path when it is needed.
        /// </summary>
        MountSourceType mountSourceType;

        Connection connection;
        EvidenceContextData evidenceContextData;
        UserContext userContext;
        /// <summary>
        /// Cleared at the start of every Mount and set by any callback that stores a newly supplied
        /// parameter. It tells ReMount and ReLoad whether there is anything new to persist.
        /// </summary>
        bool lastMountGotParameters = false;

        /// <summary>
        /// Appended to name to form URLName.
        /// </summary>
        string urlPostfix = "";
        internal void SetUrlPostfix(string s)
        {
            urlPostfix = s;
        }

        /// <summary>
        /// Serializes Mount, ReMount and ReLoad. ReMount and ReLoad call Mount while holding it,
        /// which works because C# lock is re-entrant on the same thread.
        /// </summary>
        object syncMount = new object();

        /// <summary>
        /// !!! Do not invoke it!!! It's for provider
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="connection"> Takes ref counter </param>
        public MountPointNode(INode parent, string name, Connection connection, string contextParameters) : base(parent)
        {
            // Takes one reference on the connection, and Dispose later disposes it. Only remote
            // connections are watched for disconnects, so connection_Disconnected only fires for
            // them.
            this.name = name;
            this.connection = connection;
            connection.IncRefCounter();
            if (connection is RemoteConnection)
                connection.Disconnected += new ConnectionDelegate(connection_Disconnected);

            // Stored context parameters are parsed with the case provider. A parse failure, or a
            // parent that is not a CaseNode, is swallowed, and a fresh context stamped with the
            // current time is used instead.
            if ((contextParameters != null) && (contextParameters != ""))
            {
                try
                {
                    evidenceContextData = EvidenceContextData.Create(contextParameters, (Parent as CaseNode).Case.Provider);
                }
                catch { }
            }

            if (evidenceContextData == null)
            {
                evidenceContextData = new EvidenceContextData();
                evidenceContextData.CreationTime = DateTime.Now;
            }
            // A stored creation time of DateTime.MinValue means none was recorded, so the default
            // set on the field is kept.
            if (EvidenceContextData.CreationTime != DateTime.MinValue)
                creationTime = EvidenceContextData.CreationTime;
            
            // The user context is tagged with this node so GetContextData can fall back to this
            // node's URL. It is hooked before any mount so that plugin callbacks raised during
            // Mount already reach the handlers below.
            userContext = new UserContext(connection);
            userContext.Tag = this;
            HookToUserContext(userContext);

            // The GetValue handler is attached before the bag is filled, so the Source entry
            // returns the live source path from the first read.
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
            FillPropertyBag();
            checkState = NodeCheckState.Unchecked;
            UpdateParentChecks(parent as BaseContainerNode);
        }

        protected override IReader CreateReader()
        {
            // Returns no reader: children are created by Mount from storage wrappers, not read.
            return null;
        }

        public override NodeCategory Category
        {
            get { return NodeCategory.Case; }
        }

        public override string Name
        {
            get { return name; }
        }

        public override string URLName
        {
            get { return name + urlPostfix; }
        }

        public override string IconName
        {
            get 
            {
                // A mount point counts as mounted as soon as it has at least one child node. A
                // mount that failed or produced no storage shows the failure icon.
                if (Mounted)
                    return "mountpoint";
                return "mountfailed"; 
            }
        }

        PropertyBag propertyBag = new PropertyBag();
        /// <summary>
        /// Drive, volume and partition properties added by Mount for DrivePath sources, kept apart
        /// from the properties copied from child storages.
        /// </summary>
        public readonly List<PropertySpec> specialProperties = new List<PropertySpec>();
        public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
        {
            get { return propertyBag; }
        }

        internal override void FreeResources()
        {
            // Until disposal, only the children are released. Each child that is still reading is
            // aborted and waited for first. A copy of the list is taken under the lock so the lock
            // is not held while waiting. Every child must be a BaseContainerNode, or the cast in
            // the loop throws.
            if (!disposed)
            {
                List<INode> nodesCopy = null;
                lock (nodes) nodesCopy = new List<INode>(nodes.Cast<INode>());
                foreach(BaseContainerNode node in nodesCopy)
                {
                    if (node.IsReading)
                        node.AbortReadingWithWait();
                    node.FreeResources();
                }
                nodesCopy.Clear();
            }
            else
                base.FreeResources();
        }

        public override void AbortReading()
        {
            // Only signals each child to abort and does not wait for it. The children lock is held
            // for the whole loop.
            lock (nodes)
            {
                foreach (BaseContainerNode node in nodes)
                    node.AbortReading();
            }
        }

        public override void Dispose()
        {
            // The base dispose runs first, but the finally block releases the user context, the
            // connection and the property bag even if it throws. Handlers are removed before each
            // object is disposed, and PropertyBag returns null afterwards.
            try
            {
                base.Dispose();
            }
            finally
            {
                if (userContext != null)
                {
                    UnhookFromUserContext(userContext);
                    userContext.Dispose();
                    userContext = null;
                }
                if (connection != null)
                {
                    if (connection is RemoteConnection)
                        connection.Disconnected -= new ConnectionDelegate(connection_Disconnected);
                    connection.Dispose();
                    connection = null;
                }
                if (propertyBag != null)
                {
                    propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                    propertyBag.Properties.Clear();
                    propertyBag = null;
                }
                if (specialProperties != null)
                    specialProperties.Clear();
            }
        }

        public override void OnUpdateCheck()
        {
            base.OnUpdateCheck();
            // After the base check logic runs, the main model is notified that a mount point's
            // check state changed.
            Model.Model.MainModel.OnMountPointCheckChanged();
        }

        void connection_Disconnected(Connection connection)
        {
            // Runs on the connection's event. Any exception, including a parent that is not a
            // CaseNode, goes to the model's exception handler instead of back into the connection.
            try
            {
                (Parent as CaseNode).MountPointDisconnected(this);
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        public bool Mounted
        {
            get { return nodes.Count > 0; }
        }

        /// <summary>
        /// Static query that does not touch any node state. It uses a temporary user context, which
        /// is disposed as soon as the storage processor answers.
        /// </summary>
        public static bool CanBeMounted(NativeWrappers.Connection connection, string path, string pluginId, MountSourceType mountSourceType)
        {
            using (UserContext userContext = new UserContext(connection))
            {
                return connection.StorageProcessor.CanMountSource(userContext, path, (int)mountSourceType, pluginId);
            }
        }

        /// <summary>
        /// Joins the partition name and property name with a space, for example "P1" and "Size"
        /// give "P1 Size".
        /// </summary>
        private string BuildPartitionPropertyName(string partitionName, string propertyName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(partitionName);
            sb.Append(" ");
            sb.Append(propertyName);

            return sb.ToString();
        }

        /// <summary>
        /// Mounts path and creates one child storage node per returned wrapper. The result is 0
        /// when no wrapper came back, and positive when at least one child was created.
        /// </summary>
        public int Mount(string path, MountSourceType mountSourceType, string pluginId)
        {
            base.FreeResources();
            int count = 0;
            lock (syncMount)
            {
                // The caller's path is kept in relative form as the node's source, while the real
                // path is what gets passed to the native mount.
                source = path;
                CaseNode case_node = Parent as CaseNode;
                if (case_node != null)
                {
                    path = case_node.GetRealSourcePath(path);
                    source = case_node.GetRelelativeSourcePath(source);
                }
                this.mountSourceType = mountSourceType;
                this.pluginId = pluginId;

                List<StorageWrapper> wrappers = null;

                lastMountGotParameters = false;
                try
                {
                    // With no plugin id given, the storage processor picks one for the path, and
                    // that id is then remembered for later remounts.
                    if ((this.pluginId == null)|| (this.pluginId == ""))
                        this.pluginId = connection.StorageProcessor.GetPluginIdSource(userContext, path, (int)mountSourceType);
                        
                    wrappers = connection.StorageProcessor.MountByPlugin(userContext, path, this.pluginId, (int)mountSourceType);
                }
                catch (LanneTra.NativeWrappers.NotFoundException)
                {
                    if (MountSourceType.FolderDrive == mountSourceType)
                        throw;
                }
                catch (LanneTra.NativeWrappers.NotSupportedNativeException)
                {
                    if (MountSourceType.FolderDrive == mountSourceType)
                        throw;
                }

                if (wrappers != null)
                {
                    count = wrappers.Count;
                    foreach (StorageWrapper wrapper in wrappers)
                    {
                        // Each child is built by the model's factory for its storage type, with
                        // this node as its parent, and is finished with EndInit before it is
                        // added.
                        StorageNode node = Model.Model.MainModel.StorageNodeFactory.CreateNode(wrapper.StorageType, this, wrapper);
                        node.EndInit();
                        nodes.Add(node);

                        // Each child property is copied into this bag as a read-only entry whose
                        // category is tagged with the child name, for example "General" becomes
                        // "General (C)". These are the child's own spec objects, so the change
                        // shows in the child's bag too. When two children share a property name,
                        // the later one replaces the earlier one.
                        foreach (PropertySpec propertySpec in node.PropertyBag.Properties)
                        {
                            if ((MountSourceType.DrivePath != this.mountSourceType) || (!ntfsExcludeProperties.Contains(propertySpec.Name)))
                            {
                                string category = propertySpec.Category;
                                if (category == null)
                                    category = node.DefaultPropertyCategory;
                                propertySpec.Category = string.Format("{0} ({1})", category, node.Name);
                                propertySpec.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
                                if (PropertyBag.Properties.Contains(propertySpec.Name))
                                    PropertyBag.Properties.Remove(propertySpec.Name);
                                PropertyBag.Properties.Add(propertySpec);
                            }
                        }
                        count++;
                    }
                }
            }

            // Drive details are collected outside the mount lock. The physical-drive prefix is
            // tested first because it also starts with the shorter volume prefix.
            if (MountSourceType.DrivePath == this.mountSourceType)
            {
                try
                {
                    List<PropertySpec> properties_to_add = new List<PropertySpec>();
                    if (source.StartsWith(@"\\.\PHYSICALDRIVE"))
                    {
                        NativeWrappers.ExtendedPhysicalDriveInfo drive_info;
                        // Fills drive_info through the agent. Any failure in this block is only
                        // traced, so a mount that succeeded still returns its count without these
                        // properties.
                        connection.AgentInfoProcessor.GetDriveInfo(source, out drive_info);
                        properties_to_add.Add(new PropertySpec(strDIFriendlyName, typeof(string), strCommonCategory, null, drive_info.FriendlyName));
                        properties_to_add.Add(new PropertySpec(strDIVendorSerial, typeof(string), strDriveCategory, null, drive_info.VendorSerial));
                        properties_to_add.Add(new PropertySpec(strDIBusType, typeof(string), strDriveCategory, null, drive_info.BussType));
                        properties_to_add.Add(new PropertySpec(strDIReadOnly, typeof(string), strDriveCategory, null, FieldUtil.FormatBool(drive_info.ReadOnly)));
                        properties_to_add.Add(new PropertySpec(strDIMediaType, typeof(string), strDriveCategory, null, drive_info.MediaType));
                        properties_to_add.Add(new PropertySpec(strDIBootableDisk, typeof(string), strDriveCategory, null, FieldUtil.FormatBool(drive_info.BootDisk)));
                        properties_to_add.Add(new PropertySpec(strDICylinders, typeof(Int64), strDriveCategory, null, drive_info.Cylinder));
                        properties_to_add.Add(new PropertySpec(strDITracksPerCylinder, typeof(Int64), strDriveCategory, null, drive_info.TracksPerCylinder));
                        properties_to_add.Add(new PropertySpec(strDISectorsPerTrack, typeof(Int64), strDriveCategory, null, drive_info.SectorsPerTrack));
                        properties_to_add.Add(new PropertySpec(strDIBytesPerSector, typeof(Int64), strDriveCategory, null, drive_info.BytesPerSector));
                        properties_to_add.Add(new PropertySpec(strDISize, typeof(string), strCommonCategory, null, DriveSizeToStringConvertor.sizeStringFromLong(drive_info.TotalSize, true)));
                        // Partitions are numbered from 1 in their category name, built from the
                        // partition header, the number and the description header. Each
                        // partition's properties are grouped under its own category.
                        int i = 1;
                        foreach (NativeWrappers.ExtendedPartitionInfo p in drive_info.PartitionsDescription)
                        {
                            StringBuilder description = new StringBuilder();
                            description.Append(strDIPartition);
                            description.Append(i);
                            description.Append(strDIDescription);
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionLetter), typeof(string), description.ToString(), null, p.Letter));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionHidden), typeof(string), description.ToString(), null, FieldUtil.FormatBool(p.Hidden)));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionActive), typeof(string), description.ToString(), null, FieldUtil.FormatBool(p.ActivePartition)));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionFileSystem), typeof(string), description.ToString(), null, p.FileSystem));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionType), typeof(string), description.ToString(), null, p.Type));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionStartSector), typeof(Int64), description.ToString(), null, p.StartSector));
                            properties_to_add.Add(new PropertySpec(BuildPartitionPropertyName(p.Name, strPartitionSize), typeof(string), description.ToString(), null, DriveSizeToStringConvertor.sizeStringFromLong(p.Size, true)));
                            i++;
                        }
                    }
                    else if (source.StartsWith(@"\\.\"))
                    {
                        NativeWrappers.LogicalDriveInfo volume_info;
                        connection.AgentInfoProcessor.GetVolumeInfo(source, out volume_info);
                        properties_to_add.Add(new PropertySpec(strVIMountPath, typeof(string), strVolumeCategory, null, volume_info.MountPath));
                        properties_to_add.Add(new PropertySpec(strVILabel, typeof(string), strCommonCategory, null, volume_info.Label));
                        properties_to_add.Add(new PropertySpec(strVIFileSystem, typeof(string), strVolumeCategory, null, volume_info.FileSystemName));
                        properties_to_add.Add(new PropertySpec(strVITotalSize, typeof(string), strVolumeCategory, null, DriveSizeToStringConvertor.sizeStringFromLong(volume_info.TotalBytes, true)));
                        properties_to_add.Add(new PropertySpec(strVIFreeSize, typeof(string), strVolumeCategory, null, DriveSizeToStringConvertor.sizeStringFromLong(volume_info.FreeBytes, true)));
                        properties_to_add.Add(new PropertySpec(strVICompressed, typeof(string), strVolumeCategory, null, FieldUtil.FormatBool(volume_info.Compressed)));
                        properties_to_add.Add(new PropertySpec(strVISerial, typeof(string), strVolumeCategory, null, volume_info.Serial));
                        properties_to_add.Add(new PropertySpec(strVIVolumeDescription, typeof(string), strVolumeCategory, null, volume_info.DriveTypeToString(volume_info.Type)));
                    }
                    // Entries left by an earlier mount under the same names are removed first, so
                    // that remounting replaces them instead of adding them twice. The new entries
                    // are made read-only.
                    foreach (PropertySpec property in properties_to_add)
                    {
                        property.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
                        propertyBag.Properties.Remove(property.Name);
                    }
                    propertyBag.Properties.AddRange(properties_to_add.ToArray());
                    specialProperties.AddRange(properties_to_add.ToArray());
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
            return count;
        }

        /// <summary>
        /// Mounts the stored source again with the remembered type and plugin. It throws if no
        /// source was ever set. It drops the NTFS data and counter parameters from every context so
        /// that plugins search for them again.
        /// </summary>
        public int ReMount()
        {
            lock(syncMount)
            {
                if(source == null)
                    throw new Exception("Source is empty");
                //delete ContextData, those are responsible for location search (in the way the plugins do it)
                foreach (ContextData contextData in evidenceContextData.contextDatas)
                {
                    contextData.DeleteParameter(typeof(ImageContext.NTFSData));
                    contextData.DeleteParameter(typeof(CounterParams));
                }
                int count = Mount(source, mountSourceType, pluginId);
                // The updated context is written back only if something mounted, a callback stored
                // new parameters, and the provider has given this node an id.
                if ((count > 0) && lastMountGotParameters && (id != -1))
                {
                    var case_node = Parent as CaseNode;
                    if ((case_node != null) && (case_node.Case.Provider != null))
                        case_node.Case.Provider.UpdateMountPointParams(id, evidenceContextData.GetSerializedString());
                }
                return count;
            }
        }

		/// <summary> Not only mount but also deletes found parameters </summary>
        public int ReLoad()
        {
            lock (syncMount)
            {
                if (source == null)
                    throw new Exception("Source is empty");
                //delete ContextData
                var case_node = Parent as CaseNode;
                evidenceContextData.Clear();
                case_node.Case.Provider.UpdateMountPointParams(id, evidenceContextData.GetSerializedString());
                case_node.Case.Provider.DeleteBinariesForMountPoint(Id);
                int count = Mount(source, mountSourceType, pluginId);
                if ((count > 0) && lastMountGotParameters && (id != -1) && (case_node != null) && (case_node.Case.Provider != null))
                {
                    case_node.Case.Provider.UpdateMountPointParams(id, evidenceContextData.GetSerializedString());
                }
                UpdateParentChecks(this);
                return count;
            }
        }

		/// <summary> If we mount new source we have to set new source </summary>
		/// <param name="path"></param>
        public void SetSource(string path)
        {
            // Stores the path in relative form when the parent is a case node, the same way Mount
            // does.
            source = path;
            var case_node = Parent as CaseNode;
            if(case_node != null)
                source = case_node.GetRelelativeSourcePath(source);
        }

        /// <summary>
        /// Sets the values that ReMount and ReLoad will use, with the source stored relative to the
        /// case, without mounting anything.
        /// </summary>
        public void SetMountPointParams(string source, MountSourceType mountSourceType, string pluginId)
        {
            this.source = source;
            this.pluginId = pluginId;
            this.mountSourceType = mountSourceType;

            var case_node = Parent as CaseNode;
            if (case_node != null)
                this.source = case_node.GetRelelativeSourcePath(this.source);
        }

        public string Source 
        {
            get 
            {
                // Converts the stored relative source back to a real path through the case node,
                // or returns it unchanged when there is no case parent.
                var case_node = Parent as CaseNode;
                if (case_node != null)
                    return case_node.GetRealSourcePath(source);
                return source;
            }
        }

        public string RelelativeSource
        {
            get { return source; }
        }

        public MountSourceType MountSourceType
        {
            get
            {
                return mountSourceType;
            }
        }

        /// <summary>
        /// The storage the evidence was mounted as: the first child that is a storage node, or
        /// null while nothing is mounted.
        /// </summary>
        public StorageNode GetStorageChild()
        {
            // Holds the children lock while scanning the children.
            lock (Nodes)
            {
                foreach (INode child in Nodes)
                {
                    StorageNode storage = child as StorageNode;
                    if (storage != null)
                        return storage;
                }
            }
            return null;
        }

        public Connection Connection
        {
            get
            {
                return connection;
            }
        }

        public EvidenceContextData EvidenceContextData
        {
            get { return evidenceContextData; }
        }
        public string PluginId
        {
            get { return pluginId; }
        }

        public UserContext UserContext
        {
            get { return userContext; }
        }

        /// <summary>
        /// These events fire when the user context creates a NEMX, image or registry-skip context.
        /// The handlers then subscribe this node to that context's parameter callbacks.
        /// </summary>
        internal void HookToUserContext(UserContext userContext)
        {
            userContext.HookToNEMXContext += new UserContext.HookToNEMXContextDelegate(userContext_HookToNEMXContext);
            userContext.HookToImageContext += new UserContext.HookToImageContextDelegate(userContext_HookToImageContext);
            userContext.HookToRegistrySkipContext += new UserContext.HookToRegistrySkipContextDelegate(userContext_HookToRegistrySkipContext);
        }

        void userContext_HookToNEMXContext(NEMXContext nemxContext)
        {
            nemxContext.GetEDBParams += new NEMXContext.GetEDBParamsDelegate(nemxContext_GetEDBParams);
            nemxContext.GetNSFParams += new NEMXContext.GetNSFParamsDelegate(nemxContext_GetNSFParams);
            nemxContext.GetGroupWiseParams += new NEMXContext.GetGroupWiseParamsDelegate(nemxContext_GetGroupWiseParams);
            nemxContext.GetPSTParams += new NEMXContext.GetPSTParamsDelegate(nemxContext_GetPSTParams);
            nemxContext.BaseCorrupted += new NEMXContext.BaseCorruptedDelegate(nemxContext_BaseCorrupted);
        }

        void userContext_HookToImageContext(ImageContext imageContext)
        {
            imageContext.GetImageParams += new ImageContext.GetImageParamsDelegate(imageContext_GetImageParams);
            imageContext.WrongArchivePassword += new ImageContext.WrongArchivePasswordDelegate(imageContext_WrongArchivePassword);
            imageContext.GetNTFSData += new ImageContext.GetNTFSDataDelegate(imageContext_GetNTFSData);
            imageContext.SetNTFSData += new ImageContext.SetNTFSDataDelegate(imageContext_SetNTFSData);
            imageContext.GetNTFSParams += new ImageContext.GetNTFSParamsDelegate(imageContext_GetNTFSParams);
            imageContext.GetImageData += new ImageContext.GetImageDataDelegate(imageContext_GetImageData);
            imageContext.SetImageData += new ImageContext.SetImageDataDelegate(imageContext_SetImageData);
        }

        void userContext_HookToRegistrySkipContext(RegistrySkipContext registrySkipContext)
        {
            registrySkipContext.ApproveFailedItems += new RegistrySkipContext.ApproveFailedItemsDelegate(registrySkipContext_ApproveFailedItems);
        }

        /// <summary>
        /// Removes this node's handlers from every context the user context recorded, then from the
        /// user context itself. Each context matches at most one type, hence the continue
        /// statements. A newly created delegate still removes the earlier one because delegates
        /// compare equal by target and method.
        /// </summary>
        internal void UnhookFromUserContext(UserContext userContext)
        {
            foreach (IDisposable context in userContext.ListToUnhook)
            {
                NEMXContext nemxContext = context as NEMXContext;
                if (nemxContext != null)
                {
                    nemxContext.GetEDBParams -= new NEMXContext.GetEDBParamsDelegate(nemxContext_GetEDBParams);
                    nemxContext.GetNSFParams -= new NEMXContext.GetNSFParamsDelegate(nemxContext_GetNSFParams);
                    nemxContext.GetGroupWiseParams -= new NEMXContext.GetGroupWiseParamsDelegate(nemxContext_GetGroupWiseParams);
                    nemxContext.GetPSTParams -= new NEMXContext.GetPSTParamsDelegate(nemxContext_GetPSTParams);
                    nemxContext.BaseCorrupted -= new NEMXContext.BaseCorruptedDelegate(nemxContext_BaseCorrupted);
                    continue;
                }
                ImageContext imgaeContext = context as ImageContext;
                if (imgaeContext != null)
                {
                    imgaeContext.GetImageParams -= new ImageContext.GetImageParamsDelegate(imageContext_GetImageParams);
                    imgaeContext.WrongArchivePassword -= new ImageContext.WrongArchivePasswordDelegate(imageContext_WrongArchivePassword);
                    imgaeContext.GetNTFSData -= new ImageContext.GetNTFSDataDelegate(imageContext_GetNTFSData);
                    imgaeContext.SetNTFSData -= new ImageContext.SetNTFSDataDelegate(imageContext_SetNTFSData);
                    imgaeContext.GetNTFSParams -= new ImageContext.GetNTFSParamsDelegate(imageContext_GetNTFSParams);
                    imgaeContext.GetImageData -= new ImageContext.GetImageDataDelegate(imageContext_GetImageData);
                    imgaeContext.SetImageData -= new ImageContext.SetImageDataDelegate(imageContext_SetImageData);
                    continue;
                }
                RegistrySkipContext registrySkipContext = context as RegistrySkipContext;
                if (registrySkipContext != null)
                {
                    registrySkipContext.ApproveFailedItems -= new RegistrySkipContext.ApproveFailedItemsDelegate(registrySkipContext_ApproveFailedItems);
                    continue;
                }
            }

            userContext.HookToNEMXContext -= new UserContext.HookToNEMXContextDelegate(userContext_HookToNEMXContext);
            userContext.HookToImageContext -= new UserContext.HookToImageContextDelegate(userContext_HookToImageContext);
            userContext.HookToRegistrySkipContext -= new UserContext.HookToRegistrySkipContextDelegate(userContext_HookToRegistrySkipContext);
        }

        /// <summary>
        /// Picks the URL that stored parameters are kept under. The context's own URL comes first,
        /// then the URL of the node tagged on its user context, and this node's URL is the
        /// fallback.
        /// </summary>
        private ContextData GetContextData(IContext context)
        {
            string url = URL;
            if (context.URL != null)
            {
                url = context.URL;
            }
            else
            {
                INode node = context.UserContext.Tag as INode;
                if (node != null)
                    url = node.URL;
            }
            return evidenceContextData.GetContextData(url);
        }

        /// <summary>
        /// Clears the remembered answer to the NTFS log-change question for that URL, so the next
        /// imageContext_GetNTFSData call asks the model again.
        /// </summary>
        public void ResetSelection(string url)
        {
            ContextData contextData = evidenceContextData.GetContextData(url);
            contextData.SetSelection(null);
        }

        public List<Object> GetLogableParams()
        {
            return evidenceContextData.GetLogableParams(URL);
        }

        /// <summary>
        /// A cached EDB parameter is reused while its STM file exists. A cached entry with an empty
        /// STM path means the user already declined, so the method returns without asking again.
        /// </summary>
        void nemxContext_GetEDBParams(NEMXContext nemxContext, string dbpath, int version, out NEMXContext.EDBParams param)
        {
            ContextData contextData = GetContextData(nemxContext);
            param = contextData[typeof(NEMXContext.EDBParams)] as NEMXContext.EDBParams;
            if ((param == null) || (!File.Exists(param.stmFilePath)))
            {
                if ((param != null) && String.IsNullOrEmpty(param.stmFilePath))
                    return; //we has already asked for parameters, but we have not them
                // The model is asked with the mount point's stored source instead of the database
                // path the plugin passed in. Any stale cached entry is deleted before the new
                // answer is stored.
                dbpath = source;

                if (param != null)
                    contextData.DeleteParameter(param.GetType());
                Model.Model.MainModel.OnGetEDBParams(nemxContext, version, dbpath, out param);
                if (param != null)
                {
                    contextData.AddParameter(param);
                    lastMountGotParameters = true;
                }
            }
            // When an STM file is available, its binary_file stream is opened and its native
            // pointer is handed to the plugin. A native failure leaves the pointer at zero.
            if ((param != null) && (!String.IsNullOrEmpty(param.stmFilePath)) && File.Exists(param.stmFilePath))
            {
                try
                {
                    using (StorageWrapper storage = StorageWrapper.OpenFileDescriptor(param.stmFilePath, null))
                    {
                        StreamWrapper stream = storage.OpenStream("binary_file");
                        param.stmStream = stream.Self;
                        stream.RemoveFromRefCounterChecker();
                    }
                }
                catch (StdNativeException ex)
                {
                    param.stmStream = IntPtr.Zero;
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }
            // The EDB path given to the plugin is always the real source path of this mount point.
            if (param != null)
                param.edbFilePath = Source;
        }

        /// <summary>
        /// A cached NSF parameter is reused only for unencrypted databases. An encrypted one
        /// prompts every time, and the new answer replaces the old one.
        /// </summary>
        void nemxContext_GetNSFParams(NEMXContext nemxContext, bool isNewNsf, bool encrypted, out NEMXContext.NSFParams param)
        {
            ContextData contextData = GetContextData(nemxContext);
            param = contextData[typeof(NEMXContext.NSFParams)] as NEMXContext.NSFParams;
            if ((param != null) && (!encrypted))
                return;
            // Once the node is disposed, the user is not prompted. For encrypted databases the
            // cached value stays in param; for others param is null.
            lock (synchNodesReaded) if (disposed) return;
            param = null;
            Model.Model.MainModel.OnGetNSFParams(nemxContext, isNewNsf, encrypted, out param);

            if (param != null)
            {
                if (encrypted)
                    contextData.DeleteParameter(param.GetType());
                contextData.AddParameter(param);
                lastMountGotParameters = true;
            }
        }
        /// <summary>
        /// GroupWise parameters are asked for once per context URL and then served from the cache.
        /// </summary>
        void nemxContext_GetGroupWiseParams(NEMXContext nemxContext, out NEMXContext.GroupWiseParams param)
        {
            ContextData contextData = GetContextData(nemxContext);
            param = contextData[typeof(NEMXContext.GroupWiseParams)] as NEMXContext.GroupWiseParams;
            if (param != null)
                return;

            Model.Model.MainModel.OnGetGroupWiseParams(nemxContext, out param);
            if (param != null)
            {
                contextData.AddParameter(param);
                lastMountGotParameters = true;
            }
        }

        /// <summary>
        /// PST parameters are asked for once per context URL and then served from the cache.
        /// </summary>
        void nemxContext_GetPSTParams(NEMXContext nemxContext, out NEMXContext.PSTParams param)
        {
            ContextData contextData = GetContextData(nemxContext);
            param = contextData[typeof(NEMXContext.PSTParams)] as NEMXContext.PSTParams;
            if (param != null)
                return;

            Model.Model.MainModel.OnGetPSTParams(nemxContext, out param);
            if (param != null)
            {
                contextData.AddParameter(param);
                lastMountGotParameters = true;
            }
        }

        void nemxContext_BaseCorrupted(NEMXContext nemxContext, string name)
        {
            Model.Model.MainModel.OnBaseCorrupted(nemxContext, name);
        }

        /// <summary>
        /// Stored image parameters are reused unless imageContext_WrongArchivePassword flagged
        /// them. In that case, and when none are stored, the model is asked and its answer replaces
        /// the stored entry.
        /// </summary>
        void imageContext_GetImageParams(ImageContext imageContext, out ImageContext.ImageParams param)
        {
            ContextData contextData = GetContextData(imageContext);
            param = contextData[typeof(ImageContext.ImageParams)] as ImageContext.ImageParams;
            if ((param != null) && (!param.wrongPassword))
                return;
            lock (synchNodesReaded) if (disposed) return;
            Model.Model.MainModel.OnGetImageParams(imageContext, out param);
            if (param != null)
            {
                contextData.ReplaceParameter(param);
                lastMountGotParameters = true;
            }
        }

        /// <summary>
        /// Marks the stored parameters as having a wrong password, so the next
        /// imageContext_GetImageParams call prompts again. Nothing happens when no parameters are
        /// stored or the node is disposed.
        /// </summary>
        void imageContext_WrongArchivePassword(ImageContext imageContext)
        {
            ContextData contextData = GetContextData(imageContext);
            ImageContext.ImageParams param = contextData[typeof(ImageContext.ImageParams)] as ImageContext.ImageParams;
            if (param == null)
                return;
            lock (synchNodesReaded) if (disposed) return;
            Model.Model.MainModel.OnWrongArhivePassword(imageContext);
            param.wrongPassword = true;
        }

        /// <summary>
        /// Decides whether the plugin may reuse stored NTFS data for this data type. A disposed
        /// node stops the search. With no stored data or item, the method returns and doSearch
        /// keeps its value.
        /// </summary>
        void imageContext_GetNTFSData(ImageContext imageContext, int type, ImageContext.NTFSDataItem param, UtilsLib.Generic.ObjectRef<bool> doSearch)
        {
            lock (synchNodesReaded)
            {
                if (disposed) 
                {
                    doSearch.Value = false;
                    return;
                }
            }

            ContextData contextData = GetContextData(imageContext);
            ImageContext.NTFSData ntfsData = contextData[typeof(ImageContext.NTFSData)] as ImageContext.NTFSData;
            if (ntfsData == null)
                return;
            var item = ntfsData.GetParam(type);
            if (item == null)
                return;


		    // reuseStoredData ends up true when the stored 16-byte log file MD5 equals the one the plugin
		    // passes. In that case the stored data is handed back without asking.
		    bool reuseStoredData = false;
            if (item.LogFileMD5 != null)
            {
                reuseStoredData = true;
                for (int i = 0; i < 16; i++)
				{
                    if (param.LogFileMD5[i] != item.LogFileMD5[i])
                    {
                        reuseStoredData = false;
                        break;
                    }
				}
            }
            // On a mismatch, or when no MD5 is stored, the user is asked once per context, and
            // that answer is reused until ResetSelection. For example, No reuses the stored data,
            // Cancel sets doSearch to false, and Yes leaves both alone so the plugin searches
            // again.
            if (!reuseStoredData)
            {
                var answer = new UtilsLib.Generic.ObjectRef<Model.DeletedFileReSearching>(Model.DeletedFileReSearching.Yes);
                if (contextData.GetSelection() == null)
                {
                    Model.Model.MainModel.OnNTFSLogFileChanged(imageContext, this, answer);
                    contextData.SetSelection(new UtilsLib.Generic.ObjectRef<Model.DeletedFileReSearching>(answer.Value));
                }
                else
                    answer.Value = contextData.GetSelection().Value;
                if (answer.Value == Model.DeletedFileReSearching.No)
                    reuseStoredData = true;
                else if (answer.Value == Model.DeletedFileReSearching.Cancel)
                    doSearch.Value = false;
            }
            if (reuseStoredData)
                param.Data = item.Data;
        }

        /// <summary>
        /// Stores the plugin's NTFS item in the context's existing NTFS data. If there is none, it
        /// creates new NTFS data bound to this mount point's id and the case provider.
        /// </summary>
        void imageContext_SetNTFSData(ImageContext imageContext, ImageContext.NTFSDataItem param)
        {
            ContextData contextData = GetContextData(imageContext);
            ImageContext.NTFSData ntfsData = contextData[typeof(ImageContext.NTFSData)] as ImageContext.NTFSData;
            if (ntfsData != null)
            {
                ntfsData.SetParam(param, Id);
                return;
            }
            contextData.AddParameter(new ImageContext.NTFSData(param, Id, (Parent as CaseNode).Case.Provider));
        }

        /// <summary>
        /// Copies stored image data for the given type into param. Unlike NTFS data, there is no
        /// check that the data is still current.
        /// </summary>
        void imageContext_GetImageData(ImageContext imageContext, int type, ImageContext.ImageDataItem param)
        {
            ContextData contextData = GetContextData(imageContext);
            ImageContext.ImageData imageData = contextData[typeof(ImageContext.ImageData)] as ImageContext.ImageData;
            if (imageData == null)
                return;
            var item = imageData.GetParam(type);
            if (item == null)
                return;
            param.Data = item.Data;
        }

        /// <summary>
        /// Stores image data the same way imageContext_SetNTFSData stores NTFS data.
        /// </summary>
        void imageContext_SetImageData(ImageContext imageContext, ImageContext.ImageDataItem param)
        {
            ContextData contextData = GetContextData(imageContext);
            ImageContext.ImageData imageData = contextData[typeof(ImageContext.ImageData)] as ImageContext.ImageData;
            if (imageData != null)
            {
                imageData.SetParam(param, Id);
                return;
            }
            contextData.AddParameter(new ImageContext.ImageData(param, Id, (Parent as CaseNode).Case.Provider));
        }

        /// <summary>
        /// The lock for this parameter type makes concurrent callers for the same context wait, so
        /// the user is asked only once and the others get the stored answer. The model is told
        /// whether this is a folder mount.
        /// </summary>
        void imageContext_GetNTFSParams(ImageContext imageContext, UtilsLib.Generic.ObjectRef<ImageContext.NTFSParams> param)
        {
            ContextData contextData = GetContextData(imageContext);
            lock (contextData.GetLockContext(typeof(ImageContext.NTFSParams)))
            {
                ImageContext.NTFSParams ntfsParams = contextData[typeof(ImageContext.NTFSParams)] as ImageContext.NTFSParams;
                if (ntfsParams != null)
                {
                    param.Value = ntfsParams;
                    return;
                }
                Model.Model.MainModel.OnGetNTFSParams(imageContext, param, mountSourceType == MountSourceType.FolderDrive);
                if (param.Value != null)
                {
                    contextData.AddParameter(param.Value);
                    lastMountGotParameters = true;
                }
            }
        }

        /// <summary>
        /// Passes both lists to the model, which handles the registry-skip failures.
        /// </summary>
        void registrySkipContext_ApproveFailedItems(RegistrySkipContext registrySkipContext, List<SkipItemInfo> failedItems, List<SkipItemInfo> approvedFailedItems)
        {
            Model.Model.MainModel.OnApproveFailedItems(registrySkipContext, failedItems, approvedFailedItems);
        }

        /// <summary>
        /// Adds the read-only Name, Source and Date entries. The Source value given here is not
        /// used, because propertyBag_GetValue always returns the live path.
        /// </summary>
        private void FillPropertyBag()
        {
            List<PropertySpec> addProperties = new List<PropertySpec>
            (
                new PropertySpec[]
                {
                    new PropertySpec(strName, typeof(string), strCommonCategory, null, name),
                    new PropertySpec(strSource, typeof(string), strCommonCategory, null, Source),
                    new PropertySpec(strDate, typeof(DateTime), strCommonCategory, null, creationTime),
                }
            );
            foreach (PropertySpec sp in addProperties)
                sp.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
            propertyBag.Properties.AddRange(addProperties.ToArray());
        }

        /// <summary>
        /// The Source entry is computed on each read so that it follows SetSource and remounts.
        /// Every other entry returns the DefaultValue it was created with.
        /// </summary>
        void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            if (e.Property.Name == strSource)
                e.Value = Source;
            else
                e.Value = e.Property.DefaultValue;
        }

        // Need in provider
        public void InitName(String newName)
        {
            name = newName;
        }

        public bool LastMountGotParameters
        {
            get { return lastMountGotParameters; }
        }

        public int Id
        {
            get { return id; }
        }
        internal void SetId(int id)
        {
            this.id = id;
        }
        public bool Saved
        {
            get
            {
                return saved;
            }
        }

        internal void SetSaved(bool saved)
        {
            this.saved = saved;
        }

        /// <summary>
        /// Both members use this node's URL as the key. Parameters stored under child URLs by the
        /// callbacks are not covered here.
        /// </summary>
        public bool HasContextData
        {
            get
            {
                return evidenceContextData.HasContextData(URL);
            }
        }

        public ContextData ContextData
        {
            get
            {
                return evidenceContextData.GetContextData(URL);
            }
        }

    }
}
