/*
 * Implements a storage folder node that can mount virtual folders, meaning child storages produced
 * by plugins through the storage processor, next to its normal children. AddVirtualFolderNodes
 * creates those children, tags them with the "VFM" stream name and inserts them at the start of
 * the list. It flags the nested reader with VtfAdded and HasPseuvdoVFM and gives it receiver
 * handles to destroy when it is disposed. During a re-read, the reader keeps the "VFM" children
 * while replacing the others, regroups them under one pseudo stream node, and remounts folders
 * recorded in the evidence context data. The node also answers detection queries with fixed folder
 * values and sets its icon and colour from the deleted and recovered streams.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using UtilsLib;
using UtilsLib.Generic;

using dorlafen.Interfaces;

using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.PluginContexts;

namespace LanneTra.Nodes.Storage
{
    /// <summary>
    /// CreateReader in subclasses must return a StorageFolderNodeReader or a derived type, because
    /// AddVirtualFolderNodes and VTFAdded cast the reader to that type.
    /// </summary>
    public class StorageFolderNode : StorageNode, IDetectingNode
        , IDetectManagerProvider
        , IVirtualFolderMounter
    {
        // Constructors

        public StorageFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            // Each folder owns its own detect manager, exposed through DetectManager.
            detectManager = new NodeDetectManager(this);
        }

        protected override IReader CreateReader()
        {
            return new StorageFolderNodeReader(this);
        }

        public class StorageFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new StorageFolderNode(parent, storage);
            }
        }

        internal class StorageFolderNodeReader : StorageNodeReader
        {
            public StorageFolderNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// Before a re-read, every child except "VFM" virtual-folder nodes is removed, and
            /// removed storage nodes are recorded by URLName for the base comparison. A duplicate
            /// URLName makes Dictionary.Add throw ArgumentException.
            /// </summary>
            protected override void PreparePrevNodes(Dictionary<string, StorageNode> prevNodesMap)
            {
                lock (node.Nodes)
                {
                    // The loop walks a copy of the children because it removes items from
                    // node.Nodes while iterating.
                    System.Collections.IEnumerator enm = (new INodeCollection(node.Nodes)).GetEnumerator();
                    try
                    {
                        while (enm.MoveNext())
                        {
                            INode nd = (INode)enm.Current;

                            StorageNode sNode = nd as StorageNode;
                            if (sNode == null || sNode.SourceStreamName != "VFM")
                            {
                                // Non-storage children are removed but not recorded, so they
                                // cannot be matched after the read.
                                if (sNode != null) prevNodesMap.Add(nd.URLName, sNode);
                                node.Nodes.Remove(nd);
                            }
                        }
                    }
                    finally { if (enm is IDisposable) ((IDisposable)enm).Dispose(); } 
                }
            }
            /// <summary>
            /// After the base check, any surviving "VFM" children are collected, and a pseudo
            /// stream node grouping them is appended so they show under one "VFM" entry.
            /// </summary>
            protected override void CheckPrevNodes(Dictionary<string, StorageNode> prevNodesMap)
            {
                base.CheckPrevNodes(prevNodesMap);

                INodeCollection newNodes = new INodeCollection();

                lock (node.Nodes)
                {
                    foreach (INode nd in node.Nodes)
                    {
                        StorageNode sNode = nd as StorageNode;
                        if (sNode != null && sNode.SourceStreamName == "VFM")
                        {
                            newNodes.Add(nd);
                        }
                    }

                    // With no virtual-folder children, no pseudo node is added and the flag keeps
                    // its value.
                    if (newNodes.Count > 0)
                    {
                        PseudoStreamNode psn = new PseudoStreamNode(storageNode, "VFM", newNodes);
                        lock (hasPseuvdoVFM)
                        {
                            node.Nodes.Add(psn);
                            hasPseuvdoVFM.Value = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Runs before the storages are read, and only when a mount point exists. It either
            /// reuses virtual folders already added or remounts a folder recorded as virtual in the
            /// evidence context. It then announces the mounted children and merges indexing for
            /// each of them.
            /// </summary>
            protected override void BeforeReadStorages()
            {
                if (storageNode.MountPointNode != null)
                {
                    INodeCollection mountedNodes = null;
                    // vtfAdded is both the lock object and the flag, so the check and the mount
                    // happen atomically against AddVirtualFolderNodes setting it.
                    lock (vtfAdded)
                    {
                        // When virtual folders were already added, all current children are
                        // treated as the mounted set.
                        if (vtfAdded.Value)
                        {
                            mountedNodes = new INodeCollection(node.Nodes);
                        }
                        else
                        {
                            List<string> vfmPlugins = null;
                            // IsVirtualFolder fills vfmPlugins with the plugin names stored for
                            // this URL when it returns true.
                            if (storageNode.MountPointNode.EvidenceContextData.IsVirtualFolder(node.URL, ref vfmPlugins))
                            {
                                try
                                {
                                    mountedNodes = ((StorageFolderNode)storageNode).AddVirtualFolderNodes(vfmPlugins);
                                }
                                catch (Exception e)
                                {
                                    // A failed mount is only logged when a listener exists;
                                    // reading of the normal storages continues either way.
                                    if (fileListener != null)
                                        fileListener.WriteLine(new Exception(String.Format("Failed to mount virtual folder \"{0}\"", node.Name), e));
                                }
                            }
                        }
                    }

                    if (mountedNodes != null && mountedNodes.Count > 0)
                    {
                        node.OnAddedChilds(mountedNodes);

                        foreach (INode nd in mountedNodes)
                        {
                            StorageNode subNode = nd as StorageNode;
                            if (subNode != null)
                            {
                                // Each mounted storage child gets indexing merged as it is
                                // announced; non-storage children such as the pseudo node are
                                // skipped.
                                MergeIndexingWhileReading(subNode);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Resets both flags so that a later mount or re-read starts clean. It then hands each
            /// stored receiver to the storage processor for destruction.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();

                lock (vtfAdded)
                {
                    vtfAdded.Value = false;
                }

                lock (hasPseuvdoVFM)
                {
                    hasPseuvdoVFM.Value = false;
                }


                // The finally block clears the list even if a destroy call throws; receivers after
                // the failing one are then not passed to the processor.
                try
                {
                    foreach (IntPtr ptr in destroyReceivers)
                    {
                        storageNode.Connection.StorageProcessor.OnDestroyVirtualFolderCall(ptr);
                    }
                }
                finally
                {
                    destroyReceivers.Clear();
                }

                
            }

            /// <summary>
            /// ObjectRef gives a stable reference object that serves as the lock target and also
            /// holds a mutable flag that the node can read through VtfAdded.
            /// </summary>
            protected ObjectRef<bool> vtfAdded = new ObjectRef<bool>(false);
            internal ObjectRef<bool> VtfAdded { get { return vtfAdded; } }

            /// <summary>
            /// True once a "VFM" pseudo stream node has been added, so AddVirtualFolderNodes does
            /// not add a second one.
            /// </summary>
            private ObjectRef<bool> hasPseuvdoVFM = new ObjectRef<bool>(false);
            internal ObjectRef<bool> HasPseuvdoVFM { get { return hasPseuvdoVFM; } }

            /// <summary>
            /// Receiver handles returned by MountVirtualFolder; the reader keeps them until Dispose
            /// destroys them.
            /// </summary>
            private List<IntPtr> destroyReceivers = new List<IntPtr>();
            internal List<IntPtr> DestroyReceivers { get { return destroyReceivers; } }
        }

        private NodeDetectManager detectManager;

        /// <summary>
        /// Static, so the header is looked up once when the type is initialised.
        /// </summary>
        protected static string strMountingFolder = resourceManager.GetHeader("Nodes.MountingFolder");

        protected bool isDeleted = false;
        protected bool isRecovered = false;
        /// <summary>
        /// Set only by the "free_space_folder" stream and never reset here.
        /// </summary>
        public bool freeSpaceFolder = false;

        // Properties

        public override string IconName
        {
            // Deleted takes priority over recovered when both flags are set.
            get => this.isDeleted ? "folder_deleted"
                  : this.isRecovered ? "folder_recovered" : "folder";
        }

        // Methods
        
        protected override void ProcessStream(IStreamValue stream)
        {
            // "is_deleted" and "is_recovered" carry a boxed bool whose value is copied, so a false
            // value clears the flag.
            if (stream.Name == "is_deleted")
            {
                this.isDeleted = (bool)stream.Value;
                return;
            }
            else if (stream.Name == "is_recovered")
            {
                this.isRecovered = (bool)stream.Value;
                return;
            }
            else if (stream.Name == "free_space_folder")
            {
                // Presence of this stream alone marks the folder; its value is not read.
                this.freeSpaceFolder = true;
                return;
            }

            base.ProcessStream(stream);
        }

        public override System.Drawing.Color Color
        {
            get
            {
                // Falls back to the base colour when the folder is not deleted.
                return isDeleted ? Model.Model.MainModel.Config.DeletedItemColor : base.Color;
            }
        }

        // Interface IDetectManagerProvider members

        public IDetectManager DetectManager
        {
            get
            {
                return this.detectManager;
            }
        }

        // Interface IDetectingNode members

        public bool IsP2cStorage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Folders always report themselves as detected, with no thumbnail, size -1 and no numeric
        /// types.
        /// </summary>
        public bool IsDetected
        {
            get
            {
                return true;
            }
        }

        // NODE TYPE

        public virtual IEnumerable<string> StrTypes
        {
            get
            {
                return new string[] { resourceManager.GetHeader("Nodes.FileType.Folder") };
            }
        }

        /// <summary>
        /// A new empty array is returned on every call.
        /// </summary>
        public virtual IEnumerable<int> Types
        {
            get
            {
                return new int[] { };
            }
        }

        // DETECTION
        
        private DetectedDelegate detected;

        public event DetectedDelegate Detected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.detected += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.detected -= value; }
        }

        /// <summary>
        /// Raises Detected synchronously with this node as the argument; it does nothing when there
        /// are no subscribers.
        /// </summary>
        public void Detect()
        {
            if (detected != null) detected(this);
        }

        public Image Thumbnail
        {
            get
            {
                return null;
            }
        }

        public long Size
        {
            get
            {
                return -1;
            }
        }

        // that should called by plugins detectors,
        // if they found some type of file
        public void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, long size)
        {
        }

        public bool MountVirtualFolder()
        {
            return MountVirtualFolder(null);
        }

        /// <summary>
        /// Returns false without mounting while the node is being read. A null plugin list is
        /// passed through to the storage processor unchanged.
        /// </summary>
        public bool MountVirtualFolder(List<string> vfmPlugins)
        {
            if (this.IsReading)
            {
                return false;
            }

            INodeCollection mountedNodes = AddVirtualFolderNodes(vfmPlugins);
            if (mountedNodes != null && mountedNodes.Count > 0)
            {
                // Selects the first new node, which is the first mounted storage; the pseudo node,
                // when added, comes last.
                OnSelect(mountedNodes[0]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the new child nodes, or null when the node is disposed or nothing was mounted.
        /// Ownership of the storage wrappers passes to the created nodes only on full success;
        /// otherwise the finally block disposes every wrapper still listed.
        /// </summary>
        private INodeCollection AddVirtualFolderNodes(List<string> vfmPlugins)
        {
            StorageFolderNodeReader reader = null;
            // The reader is fetched or created under synchNodesReaded, the same lock ReadFolders
            // uses, so only one reader is ever created.
            lock (synchNodesReaded)
            {
                if (disposed)
                {
                    return null;
                }

                if (this.reader == null)
                {
                    this.reader = CreateReader();
                }

                // The cast throws InvalidCastException if a subclass's CreateReader returns a
                // reader of another type.
                reader = (StorageFolderNodeReader)this.reader;
            }

            List<StorageWrapper> vfmStorages = null;
            IntPtr ptrReceiver = IntPtr.Zero;
            try
            {
                // ptrReceiver is filled by reference and later handed to the reader for
                // destruction at Dispose.
                vfmStorages = Connection.StorageProcessor.MountVirtualFolder(UserContext, this.Storage, vfmPlugins, ref ptrReceiver, this.URL);

                INodeCollection newNodes = null;
                if (vfmStorages != null && vfmStorages.Count > 0)
                {
                    newNodes = new INodeCollection();
                    foreach (StorageWrapper storageW in vfmStorages)
                    {
                        if (disposed)
                        {
                            return null;
                        }

                        // The factory picks the node class from the wrapper's storage type.
                        StorageNode sn = Model.Model.MainModel.StorageNodeFactory.CreateNode(storageW.StorageType, this, storageW);
                        // The "VFM" tag is what lets PreparePrevNodes keep this node across
                        // re-reads and CheckPrevNodes regroup it.
                        sn.SetAsStreamResult("VFM");
                        sn.EndInit();

                        newNodes.Add(sn);
                    }

                    // At most one pseudo "VFM" node exists per reader; for example mounting two
                    // storages on a fresh reader gives [s1, s2, pseudo], while a second mount
                    // gives only its storages.
                    lock (reader.HasPseuvdoVFM)
                    {
                        if (!reader.HasPseuvdoVFM.Value)
                        {
                            PseudoStreamNode psn = new PseudoStreamNode(this, "VFM", newNodes);
                            newNodes.Add(psn);
                            reader.HasPseuvdoVFM.Value = true;
                        }
                    }

                    lock (nodes)
                    {
                        // Virtual-folder nodes go to the start of the child list, ahead of the
                        // normal children.
                        nodes.AddRangeToBegin(newNodes);
                    }

                    lock (reader.VtfAdded)
                    {
                        reader.VtfAdded.Value = true;
                    }

                    // Nulling the list keeps the finally block from disposing wrappers now owned
                    // by the created nodes.
                    vfmStorages.Clear();
                    vfmStorages = null;
                }

                return newNodes;
            }
            finally
            {
                // Reached on an early disposed return or an exception; all wrappers still listed
                // are disposed.
                if (vfmStorages != null)
                {
                    foreach (StorageWrapper storageW in vfmStorages)
                    {
                        storageW.Dispose();
                    }
                    vfmStorages = null;
                }

                // A receiver handle is kept for destruction whenever one was returned, even if
                // mounting then failed.
                if (ptrReceiver != IntPtr.Zero)
                {
                    reader.DestroyReceivers.Add(ptrReceiver);
                }
            }
        }

        /// <summary>
        /// Only drops the evidence context data stored for this URL; nodes already mounted are not
        /// removed here.
        /// </summary>
        public void RemoveVirtualFolder()
        {
            MountPointNode.EvidenceContextData.RemoveContextData(URL);
        }

        public List<string> CheckVFMPlugins(List<string> pluginNames)
        {
            return MountPointNode.EvidenceContextData.CheckVFMPlugins(URL, pluginNames);
        }

        /// <summary>
        /// Records the plugins against this URL first, so later reads remount the folder in
        /// BeforeReadStorages, and then mounts right away. An empty list does nothing. Exceptions
        /// are logged only when a listener exists and are never rethrown.
        /// </summary>
        public void AddDetectedVirtualFolder(List<string> pluginNames)
        {
            INodeCollection mountedNodes = null;
            try
            {
                if (pluginNames.Count > 0)
                {
                    MountPointNode.EvidenceContextData.AddVirtualFolder(URL, pluginNames);
                    OnProgress(new string[] { strMountingFolder, "", "" }, true);

                    mountedNodes = AddVirtualFolderNodes(pluginNames);
                }
            }
            catch (Exception e)
            {
                if (fileListener != null)
                    fileListener.WriteLine(new Exception(String.Format("Failed to mount virtual folder \"{0}\"", Name), e));
            }
            finally
            {
                // Selection runs in finally but only when nodes were mounted, so a failed mount
                // selects nothing.
                if (mountedNodes != null && mountedNodes.Count > 0)
                {
                    OnSelect(mountedNodes[0]);
                }
            }
        }

        public virtual bool AllowVFM
        {
            get
            {
                return true;
            }
        }

        public bool VTFAdded
        {
            get
            {
                // Returns false when no reader exists yet or the reader is not a
                // StorageFolderNodeReader.
                StorageFolderNodeReader reader = this.reader as StorageFolderNodeReader;
                if (reader == null)
                {
                    return false;
                }

                bool vtfAdded = false;
                lock (reader.VtfAdded)
                {
                    vtfAdded = reader.VtfAdded.Value;
                }
                return vtfAdded;
            }
        }
    }
}
