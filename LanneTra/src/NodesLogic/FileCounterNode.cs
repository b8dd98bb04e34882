/*
 * Adds item counting to storage folders. It tracks how many countable files a folder holds and the
 * total across its sub-folders, and restores or saves those totals through the mount point's
 * evidence context data. EndInit restores saved counts, ReadMessageCount recomputes them from the
 * children, saves them and notifies listeners, and the nested reader counts child folders once a
 * read finishes. Forced computation is delegated to a DefaultCounterManager built for this node.
 */
using System;

using UtilsLib;

using LanneTra.CounterLogic;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.PluginContexts;

namespace LanneTra.NodesLogic
{
    public class FileCounterNode : StorageFolderNode, ICounterContainer, ICounterManager
    {
        public FileCounterNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            // The counter manager receives this node, and the ICounterManager members below simply
            // forward to it.
            this.counterManager = new DefaultCounterManager(this);
        }

        /// <summary>
        /// -1 means child folders have not been counted yet; SubFoldersReaded treats exactly 0 as
        /// done.
        /// </summary>
        protected int childFoldersCounter = -1;

        public event ICounterContainerDelegate CountUpdated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.countUpdated += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.countUpdated -= value; }
        }

        /// <summary>
        /// Restores saved counts before base initialisation. A negative saved ItemsCount leaves
        /// messageCount null, which matches SaveTotalCounts writing -1 for a null count; for
        /// example a save of (-1, 12) restores as null and 12.
        /// </summary>
        internal override void EndInit()
        {
            if (this.MountPointNode != null && this.MountPointNode.EvidenceContextData != null)
            {
                ContextData cd = this.MountPointNode.EvidenceContextData.JustGetContextData(this.URL);
                if (cd != null)
                {
                    CounterParams cp = cd[typeof(CounterParams)] as CounterParams;
                    if (cp != null)
                    {
                        this.savedTotalCount = true;
                        this.childFoldersCounter = 0;
                        // Zero is a valid restored count; only negative values mean not counted.
                        if (cp.ItemsCount >= 0)
                        {
                            this.messageCount = cp.ItemsCount;
                        }
                        this.subFoldersMessageCount = cp.TotalItemsCount;
                    }
                }
            }

            base.EndInit();
        }

        /// <summary>
        /// Null means the files have not been counted; MessageCount then reports 0 and
        /// MessagesReaded reports false.
        /// </summary>
        protected int? messageCount = null;

        protected int subFoldersMessageCount = 0;

        /// <summary>
        /// True once counts were saved or restored; it makes SetNodeIsReaded skip counting child
        /// folders.
        /// </summary>
        protected bool savedTotalCount = false;

        /// <summary>
        /// Writes the current counts into this URL's context data, replacing any earlier
        /// CounterParams, with -1 standing for a null message count.
        /// </summary>
        private void SaveTotalCounts()
        {
            this.savedTotalCount = true;
            int count = -1;
            if (messageCount.HasValue)
            {
                count = messageCount.Value;
            }

            if (this.MountPointNode != null && this.MountPointNode.EvidenceContextData != null)
            {
                MountPointNode.EvidenceContextData.GetContextData(this.URL).ReplaceParameter(new CounterParams(count, this.subFoldersMessageCount));
            }
        }

        /// <summary>
        /// Each subscriber is started separately through BeginInvoke, so the caller does not wait
        /// for handlers and the order in which they finish is not fixed.
        /// </summary>
        protected void OnCountUpdated()
        {
            if (this.countUpdated != null)
            {
                foreach (Delegate d in this.countUpdated.GetInvocationList())
                {
                    ((ICounterContainerDelegate)d).BeginInvoke(this, null, null);
                }
            }
        }

        private ICounterContainerDelegate countUpdated;

        public int MessageCount
        {
            get
            {
                if (this.messageCount.HasValue)
                {
                    return this.messageCount.Value;
                }
                return 0;
            }
        }

        public bool MessagesReaded
        {
            get
            {
                return this.messageCount.HasValue;
            }
        }

        /// <summary>
        /// Recounts from the current children under the nodes lock. Worked example: three countable
        /// files plus one child folder with MessageCount 5 and SubFoldersMessageCount 2 gives
        /// messageCount 3 and subFoldersMessageCount 7. A child that has not been counted
        /// contributes 0. Saving and notifying happen after the lock is released.
        /// </summary>
        public virtual void ReadMessageCount()
        {
            lock (nodes)
            {
                this.subFoldersMessageCount = 0;
                this.messageCount = 0;

                foreach (INode nd in this.nodes)
                {
                    LanneTra.Nodes.Storage.StorageFileNode sfNode = nd as LanneTra.Nodes.Storage.StorageFileNode;
                    if (sfNode != null && sfNode.CanBeCounted)
                    {
                        this.messageCount++;
                    }

                    FileCounterNode attNode = nd as FileCounterNode;
                    if (attNode != null)
                    {
                        // Adds the child's own count plus its sub-folder total, so totals roll up
                        // one level per call.
                        this.subFoldersMessageCount += attNode.MessageCount + attNode.SubFoldersMessageCount;
                    }
                }
            }

            this.SaveTotalCounts();
            this.OnCountUpdated();
        }

        public int SubFoldersMessageCount
        {
            get
            {
                return this.subFoldersMessageCount;
            }
        }

        public bool SubFoldersReaded
        {
            get
            {
                return this.childFoldersCounter == 0;
            }
        }

        public bool FoldersReaded
        {
            get
            {
                return this.nodesReaded;
            }
        }

        /// <summary>
        /// Reads synchronously, and only when the children have not been read yet; the reader is
        /// created under the same lock AddVirtualFolderNodes uses.
        /// </summary>
        public void ReadFolders()
        {
            lock (synchNodesReaded)
            {
                if (this.reader == null)
                {
                    this.reader = CreateReader();
                }
            }

            if (!this.nodesReaded)
            {
                this.reader.Read();
            }
        }

        /// <summary>
        /// Unlike ReadFolders, this calls StartRead without checking nodesReaded.
        /// </summary>
        public void BeginReadFolders()
        {
            lock (synchNodesReaded)
            {
                if (this.reader == null)
                {
                    this.reader = CreateReader();
                }
            }

            this.reader.StartRead();
        }

        internal class FileCounterNodeReader : StorageFolderNodeReader
        {
            public FileCounterNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// Marks the node as read and, unless counts were restored or already started, counts
            /// child FileCounterNodes. When there are none, CountUpdated is raised at once. The
            /// SynchNodesReaded lock is taken before the Nodes lock.
            /// </summary>
            protected override void SetNodeIsReaded()
            {
                FileCounterNode fcNode = (FileCounterNode)storageNode;

                lock (node.SynchNodesReaded)
                {
                    node.nodesReaded = true;

                    // if count calculating was forced, or subdirs count has been saved into a checkpoint.
                    if (fcNode.savedTotalCount || fcNode.childFoldersCounter != -1) return;

                    // Counting starts from 0, so a folder with no child folders ends at 0 and
                    // SubFoldersReaded becomes true.
                    fcNode.childFoldersCounter = 0;

                    lock (node.Nodes)
                    {
                        foreach (INode nd in node.Nodes)
                        {
                            FileCounterNode fsNode = nd as FileCounterNode;
                            if (fsNode != null)
                            {
                                fcNode.childFoldersCounter++;
                            }
                        }
                    }

                    if (fcNode.childFoldersCounter <= 0)
                    {
                        fcNode.OnCountUpdated();
                    }
                }
            }
        }


        /// <summary>
        /// The forced-computation state and controls all come from the counter manager.
        /// </summary>
        public bool ForceComputingCompleted
        {
            get
            {
                return this.counterManager.ForceComputingCompleted;
            }
        }
        
        public bool ForceComputingRunning
        {
            get
            {
                return this.counterManager.ForceComputingRunning;
            }
        }
        
        public void StartForceCompute()
        {
            this.counterManager.StartForceCompute();
        }
        
        public void StopForceCompute()
        {
            this.counterManager.StopForceCompute();
        }

        private ICounterManager counterManager;

        /// <summary>
        /// Looked up again on every access rather than cached.
        /// </summary>
        public string ProcessedString
        {
            get
            {
                return Model.Model.MainModel.ResourceManager.GetMessage("ComputingTask.FilesProcessed");
            }
        }

    }
}
