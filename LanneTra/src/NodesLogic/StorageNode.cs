/*
 * Represents one storage item as a tree node. The node is built from a native StorageWrapper,
 * whose stream buffer is parsed at construction to set the name, URL name, plugin id and skip
 * flag. The buffer stays compressed until the property bag is first requested, and is then turned
 * into read-only properties. Children are read by the nested StorageNodeReader, which pulls
 * wrappers in blocks of 100, reuses existing children with the same URL name, attaches index
 * database results to each child, and adds database-only placeholders for entries the storage did
 * not return. NavigateTillFound blocks until one named child appears, while DeterminatedRead
 * streams children one by one to a callback. A usage counter shared up the parent chain lets
 * FreeForCleaning dispose unnavigated cleanable children once no viewer holds the node, and then
 * start a fresh read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NativeWrappers;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Types;
using LanneTra.Parsers;
using LanneTra.PluginContexts;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using UtilsLib.Utills;
using dorlafen.Framework.File;

namespace LanneTra.NodesLogic
{
    public class StorageNode : CheckableNode, IIndexedFolderNode, IIndexedItemNode, INavigateTillFoundNode, IContextNode, IDeterminatedNode, ICleanableNode
    {
        /// <summary>
        /// Factory used when no specialised generator applies; it passes no connection, so the
        /// constructor takes the connection and mount point from the nearest suitable ancestor.
        /// </summary>
        public class DefaultStorageNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new StorageNode(parent, storage);
            }

            #endregion
        }

        /// <summary>
        /// Reads the children of one StorageNode. Each piece of shared state has its own lock:
        /// synRead guards the abort flag, synMovableSource the active source, stopReading the stop
        /// request and the progress flag, and urlNameToFound the navigation target and its result.
        /// The index maps built before each read are consumed entry by entry as children match
        /// them, so whatever is left at the end is in the database but not in the storage.
        /// </summary>
        internal class StorageNodeReader : BaseContainerNode.BaseContainerNodeReader
        {
            protected StorageNode storageNode;
            /// <summary>
            /// Lock for abortReading, which AbortReading sets from another thread while ReadNodes
            /// and CanProgress check it.
            /// </summary>
            private object synRead = new object();
            /// <summary>
            /// Lock for activeMovableSource, shared by ReadNodes, which publishes and clears it,
            /// and AbortReading, which aborts it.
            /// </summary>
            private object synMovableSource = new object();

            /// <summary>
            /// Passed to the storage processor whenever a source is opened; its Progress events
            /// feed node progress and give CanProgress the chance to stop the native enumeration.
            /// </summary>
            private EnumObserver enumObserver = new EnumObserver();
            /// <summary>
            /// The ObjectRef is both the stop-request flag and the lock object that also guards
            /// getProgress.
            /// </summary>
            private ObjectRef<bool> stopReading = new ObjectRef<bool>(false);

            /// <summary>
            /// URL name that a pending NavigateTillFound waits for, or null when no call waits; the
            /// instance also serves as the lock for navigateTillFoundResult.
            /// </summary>
            private ObjectRef<string> urlNameToFound = new ObjectRef<string>(null);
            /// <summary>
            /// Set when the target child is published and again whenever reading ends, so a waiting
            /// NavigateTillFound is released even when the target never appears.
            /// </summary>
            protected ManualResetEvent waitNavigateTillFound = new ManualResetEvent(false);
            protected object syncNavigateTillFound = new object();
            /// <summary>
            /// Becomes true once a progress callback gets through CanProgress in the current read;
            /// CanStopRead reports it.
            /// </summary>
            private bool getProgress = false;

            /// <summary>
            /// Index database file results for this folder, keyed by URL name;
            /// MergeIndexingWhileReading removes each entry it matches.
            /// </summary>
            private Dictionary<string, IndexResultData> indexMap;
            /// <summary>
            /// Index subfolders keyed by the last segment of their URL, consumed in the same way as
            /// indexMap.
            /// </summary>
            private Dictionary<string, IndexFolder> indexFolderMap;
            /// <summary>
            /// Child found for the current NavigateTillFound call; it is read only after
            /// waitNavigateTillFound has been set.
            /// </summary>
            private INode navigateTillFoundResult;
            private List<IndexResultData> indexResults;

            /// <summary>
            /// The three observer handlers attached here are detached again in Dispose before the
            /// observer is disposed.
            /// </summary>
            public StorageNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
                this.storageNode = storageNode;
                enumObserver.Progress += new EnumObserver.ProgressDelegate(enumObserver_Progress);
                enumObserver.ProgressExtended += new EnumObserver.ProgressExtendedDelegate(enumObserver_ProgressExtended);
                enumObserver.Finished += new EnumObserver.FinishedDelegate(enumObserver_Finished);
            }

            /// <summary>
            /// Resets the abort, stop and progress flags before each read, each under the same lock
            /// its writers use.
            /// </summary>
            protected override void PrepareForReading()
            {
                lock (synRead)
                {
                    abortReading = false;
                }
                lock (stopReading)
                {
                    stopReading.Value = false;
                    getProgress = false;
                }
            }

            /// <summary>
            /// Sets the abort flag, then aborts the native read in progress so a blocked ReadNext
            /// can return. Clearing the source also makes the loop in ReadNodes leave at its next
            /// check.
            /// </summary>
            public override void AbortReading()
            {
                lock (synRead)
                {
                    abortReading = true;
                }
                lock (synMovableSource)
                {
                    if (activeMovableSource != null)
                    {
                        activeMovableSource.AbortRead();
                        activeMovableSource = null;
                    }
                }
            }
            /// <summary>
            /// Source being read right now; it is non-null only inside ReadNodes, between opening
            /// and the inner finally.
            /// </summary>
            private MovableObjectSource activeMovableSource;

            bool abortReading;

            /// <summary>
            /// The index maps must be rebuilt first, because MergeIndexingWhileReading consumes
            /// them during the read.
            /// </summary>
            protected override void ReadNodes()
            {
                UpdateIndexMaps();
                ReadNodes(GetReadParams());
            }

            /// <summary>
            /// Releases the observer and the index data. The child nodes are not disposed here;
            /// only the name cache is emptied.
            /// </summary>
            public override void Dispose()
            {
                if (enumObserver != null)
                {
                    enumObserver.Progress -= new EnumObserver.ProgressDelegate(enumObserver_Progress);
                    enumObserver.ProgressExtended -= new EnumObserver.ProgressExtendedDelegate(enumObserver_ProgressExtended);
                    enumObserver.Finished -= new EnumObserver.FinishedDelegate(enumObserver_Finished);
                    enumObserver.Dispose();
                    enumObserver = null;
                }
                if (indexMap != null)
                {
                    indexMap.Clear();
                    indexMap = null;
                }
                if (indexFolderMap != null)
                {
                    indexFolderMap.Clear();
                    indexFolderMap = null;
                }
                if (indexResults != null)
                {
                    indexResults.Clear();
                    indexResults = null;
                }

                nodesMap.Clear();
                nodesMapFilled = false;
            }

            /// <summary>
            /// Cache of StorageNode children keyed by Name, not URLName. It is rebuilt lazily by
            /// NodesMap and invalidated at the start of each read; the dictionary itself is the
            /// lock.
            /// </summary>
            Dictionary<string, StorageNode> nodesMap = new Dictionary<string, StorageNode>();
            bool nodesMapFilled;
            public bool NodesMapFilled
            {
                get
                {
                    lock (nodesMap)
                    {
                        return nodesMapFilled;
                    }
                }
            }
            /// <summary>
            /// Rebuilds the cache from the current children on the first access after invalidation.
            /// When two children share a name, the later one in the list wins, because the indexer
            /// overwrites.
            /// </summary>
            public Dictionary<string, StorageNode> NodesMap
            {
                get
                {
                    lock (nodesMap)
                    {
                        if (!nodesMapFilled)
                        {
                            nodesMap.Clear();
                            foreach (INode item in node.Nodes)
                            {
                                StorageNode locNode = item as StorageNode;
                                if (locNode != null)
                                {
                                    nodesMap[locNode.Name] = locNode;
                                }
                            }
                            nodesMapFilled = true;
                        }
                        return nodesMap;
                    }
                }
            }

            /// <summary>
            /// Parameters handed to the storage processor when the source is opened; the base
            /// reader sends null and derived readers can supply their own.
            /// </summary>
            protected virtual byte[] GetReadParams()
            {
                return null;
            }

            /// <summary>
            /// Hook that runs after children are reset and before the first block is read.
            /// </summary>
            protected virtual void BeforeReadStorages()
            {
            }

            /// <summary>
            /// Moves the current StorageNode children into prevNodesMap, keyed by URL name, and
            /// empties the child list so the read can reuse nodes that still exist. Other child
            /// types are only dropped from the list. Dictionary.Add throws if two children share a
            /// URL name.
            /// </summary>
            protected virtual void PreparePrevNodes(Dictionary<string, StorageNode> prevNodesMap)
            {
                lock (node.Nodes)
                {
                    foreach (INode item in node.Nodes)
                    {
                        StorageNode sNode = item as StorageNode;
                        if (sNode != null)
                        {
                            prevNodesMap.Add(item.URLName, sNode);
                        }
                    }
                    node.Nodes.Clear();
                }
            }

            /// <summary>
            /// Whatever is still in prevNodesMap after reading was not returned by the storage this
            /// time, so it is disposed.
            /// </summary>
            protected virtual void CheckPrevNodes(Dictionary<string, StorageNode> prevNodesMap)
            {
                foreach (INode item in prevNodesMap.Values)
                {
                    item.Dispose();
                }
            }

            /// <summary>
            /// Main read. It snapshots the old children, opens a source, and reads blocks of up to
            /// 100 wrappers until a short block, an abort, disposal or a cleared source ends it.
            /// NotSupportedNativeException and NotFoundException end the read quietly; other
            /// exceptions propagate after leftovers are disposed and any navigation waiter is
            /// released. OnReadFinished runs only when the try completes or one of the two caught
            /// exceptions ends it, and the node is still alive.
            /// </summary>
            protected virtual void ReadNodes(byte[] sourceParameters)
            {
                Dictionary<string, StorageNode> prevNodesMap = new Dictionary<string, StorageNode>();
                try
                {
                    if(node.IsDisposed)
                    {
                        return;
                    }
                    PreparePrevNodes(prevNodesMap);
                    // Set by the processor when the source reads from a stream; each child then
                    // records it as its source stream name, which changes its Path.
                    string streamName = null;
                    using (MovableObjectSource mObjSrc = storageNode.Connection.StorageProcessor.GetMoveableObjectSource(storageNode.UserContext, storageNode.Storage, enumObserver, sourceParameters, ref streamName, node.URL))
                    {
                        try
                        {
                            // Published so that AbortReading, called on another thread, can abort
                            // this source.
                            lock (synMovableSource)
                            {
                                activeMovableSource = mObjSrc;
                            }
                            // Listeners are told the children are reset before any block is added,
                            // and the name cache is dropped because the child list is being
                            // rebuilt.
                            node.OnResetChilds();
                            BeforeReadStorages();
                            nodesMap.Clear();
                            nodesMapFilled = false;
                            // Before any block is read, the current child list is checked for the
                            // navigation target; if it is there, the waiter is released at once.
                            lock (urlNameToFound)
                            {
                                // found already readed node
                                if (urlNameToFound.Value != null)
                                {
                                    lock (node.Nodes)
                                    {
                                        foreach (INode item in node.Nodes)
                                        {
                                            if (item.URLName == urlNameToFound.Value)
                                            {
                                                navigateTillFoundResult = item;
                                                waitNavigateTillFound.Set();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Ends when the node is disposed or when AbortReading has cleared the
                            // active source.
                            while (!node.IsDisposed)
                            {
                                lock (synMovableSource)
                                {
                                    if (activeMovableSource == null)
                                    {
                                        break;
                                    }
                                }
                                // A true value after the block is processed means this was the
                                // last block.
                                bool nextBlock = true;
                                INodeCollection newNodes = new INodeCollection();
                                List<StorageWrapper> stgs = null;
                                try
                                {
                                    lock (synRead)
                                    {
                                        if (abortReading)
                                        {
                                            throw new AbortReadingException();
                                        }
                                    }
                                    // pauseAbort stays reset while ReadNext runs and is set again
                                    // in the finally, so it is unset exactly while a block is
                                    // being read.
                                    pauseAbort.Reset();
                                    stgs = mObjSrc.ReadNext(100);
                                    // A null block is treated as the end of the data.
                                    if (stgs == null)
                                    {
                                        nextBlock = true;
                                    }
                                    else
                                    {
                                        foreach (StorageWrapper stg in stgs)
                                        {
                                            if(node.IsDisposed)
                                            {
                                                return;
                                            }
                                            // The model factory picks the node class by storage
                                            // type; this node becomes the parent.
                                            StorageNode newNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(stg.StorageType, storageNode, stg);
                                            if (streamName != null)
                                            {
                                                newNode.SetAsStreamResult(streamName);
                                            }
                                            // EndInit may release the child's native wrapper to
                                            // save memory; the child's Storage property reopens it
                                            // from this node when needed.
                                            newNode.EndInit();
                                            StorageNode prevNode;
                                            // When a child with this URL name existed before, the
                                            // old node is kept, with its own children and state,
                                            // and the new one is disposed. The old node's
                                            // Navigated flag is reset, and it is removed from
                                            // prevNodesMap so CheckPrevNodes does not dispose it.
                                            if (prevNodesMap.TryGetValue(newNode.URLName, out prevNode))
                                            {
                                                newNode.Dispose();
                                                newNode = prevNode;
                                                newNode.Navigated = false;
                                                prevNodesMap.Remove(prevNode.URLName);
                                            }
                                            // Index results are attached before the child is
                                            // published, so listeners see it already marked.
                                            MergeIndexingWhileReading(newNode);
                                            newNodes.Add(newNode);
                                            // When this child is the navigation target, everything
                                            // collected in the block so far is published
                                            // immediately and the waiter is released, without
                                            // waiting for the rest of the block. newNodes is
                                            // emptied so those children are not added again below.
                                            lock (urlNameToFound)
                                            {
                                                if (newNode.URLName == urlNameToFound.Value)
                                                {
                                                    navigateTillFoundResult = newNode;

                                                    lock (node.Nodes)
                                                    {
                                                        node.Nodes.AddRange(newNodes);
                                                    }
                                                    node.OnAddedChilds(newNodes.Clone());
                                                    newNodes.Clear();

                                                    waitNavigateTillFound.Set();
                                                }
                                            }
                                        }
                                        // Example: 100 wrappers lead to another ReadNext, while 37
                                        // end the read. A storage with exactly 100 children needs
                                        // one more call, which returns an empty list or null and
                                        // ends it.
                                        nextBlock = stgs.Count != 100; // read blocks on size 100 if less than it is end
                                        // Setting stgs to null stops the finally block from
                                        // disposing wrappers that now belong to nodes.
                                        stgs.Clear();
                                        stgs = null;
                                    }
                                    if (newNodes.Count > 0)
                                    {
                                        lock (node.Nodes)
                                        {
                                            node.Nodes.AddRange(newNodes);
                                        }
                                    }
                                }
                                finally
                                {
                                    // free small native objects,
                                    // paired with Storage wrappers, releasing of StorageWrapper which not operate
                                    // with huge native objects similar to release of own storage node wrapper which
                                    // was more large native object
                                    if (stgs != null)
                                    {
                                        foreach (StorageWrapper item in stgs)
                                        {
                                            item.Dispose();
                                        }
                                    }
                                    pauseAbort.Set();
                                }
                                // Runs for every block, even when newNodes is empty because the
                                // block was already published for a navigation target.
                                node.OnAddedChilds(newNodes);
                                if (nextBlock)
                                {
                                    break;
                                }
                            }
                            // An abort during the last block is raised here, so placeholder nodes
                            // are not added and OnReadFinished is skipped as the exception leaves
                            // ReadNodes.
                            lock (synRead)
                            {
                                if (abortReading)
                                {
                                    throw new AbortReadingException();
                                }
                            }

                            // If we are indexing and not all indexed nodes readed so far.
                            // Read the rest of the nodes on successful end of reading.
                            MergeIndexingAddMissingNodes();
                        }
                        finally
                        {
                            lock (synMovableSource)
                            {
                                // On something failre in case of user stop
                                // or read exceptions. In case of AbortException this code has no effect, because
                                // exclusion is only on readNext                        
                                activeMovableSource = null;                            
                            }
                            // Releases any navigation waiter whether the target was found, the
                            // read failed, or it was aborted.
                            waitNavigateTillFound.Set();
                        }
                    }
                }
                catch (NotSupportedNativeException)
                {
                }
                catch (NotFoundException)
                {
                }
                finally
                {
                    // Set again here for the case where opening the source itself failed; setting
                    // a ManualResetEvent that is already set has no further effect.
                    waitNavigateTillFound.Set();
                    // Runs on every path, including aborts and errors, so old children that were
                    // not reused are always disposed.
                    CheckPrevNodes(prevNodesMap);
                }

                if (!node.IsDisposed)
                {
                    node.OnReadFinished();
                }
            }

            /// <summary>
            /// Left empty because ReadNodes locks node.Nodes itself around each change to the list.
            /// </summary>
            protected override void LockNodes()
            {
            }

            protected override void UnlockNodes()
            {
            }

            /// <summary>
            /// Hook run after a read completes; the base adds placeholders for unmatched index
            /// entries.
            /// </summary>
            protected virtual void MergeIndexingAddMissingNodes()
            {
                AddMissingNodes();
            }

            /// <summary>
            /// Gives the child its file index result, or null when there is none, which clears any
            /// earlier one, and its folder entry with checkpoint flag. Entries used are removed
            /// from the maps. Example: with "a.txt" in indexMap, child "a.txt" gets the entry and
            /// it is removed, while child "b.txt" gets null. A child with no folder entry, or with
            /// no folder map at all, is marked as not a checkpoint.
            /// </summary>
            protected virtual void MergeIndexingWhileReading(INode node)
            {
                StorageNode srgNode = null;
                if (node is StorageNode)
                {
                    srgNode = node as StorageNode;
                }
                if (indexMap != null)
                {
                    IndexResultData index = null;
                    if (indexMap.TryGetValue(node.URLName, out index))
                    {
                        indexMap.Remove(node.URLName);
                    }
                    if (srgNode != null)
                    {
                        srgNode.SetIndexResult(index);
                    }
                }

                if (indexFolderMap != null)
                {
                    IndexFolder indexFolder = null;
                    if (indexFolderMap.TryGetValue(node.URLName, out indexFolder))
                    {
                        if (srgNode != null)
                        {
                            srgNode.SetIsIndexCheckPoint(indexFolder.IsCheckpoint);
                            srgNode.SetFolderIndexResult(indexFolder);
                        }
                        indexFolderMap.Remove(node.URLName);
                    }
                    else
                    {
                        if (srgNode != null)
                        {
                            srgNode.SetIsIndexCheckPoint(false);
                        }
                    }
                }
                else
                {
                    if (srgNode != null)
                    {
                        srgNode.SetIsIndexCheckPoint(false);
                    }
                }
            }

            /// <summary>
            /// Adds database-only placeholders for index entries that no child matched, under the
            /// child-list lock, and notifies listeners once with all of them.
            /// </summary>
            protected void AddMissingNodes()
            {
                // If we are indexing and not all indexed nodes readed so far.
                // Read the rest of the nodes on successful end of reading.
                INodeCollection realmissingNodes = GetMissingNodes();
                if (realmissingNodes.Count > 0)
                {
                    lock (node.Nodes)
                    {
                        node.Nodes.AddRange(realmissingNodes);
                    }
                    node.OnAddedChilds(realmissingNodes);
                }
            }

            /// <summary>
            /// Reloads the maps from the case database and resets this node's cached index flags,
            /// so Indexed and BelongsToIndexCheckpoint are recomputed. The database is not queried
            /// while the case is closing. Any file result marks the node as indexed. Thread aborts,
            /// network errors and closed-case errors propagate; any other exception is reported
            /// through the model, and the read goes on with whatever maps were built.
            /// </summary>
            protected void UpdateIndexMaps()
            {
                try
                {
                    indexMap = null;
                    indexFolderMap = null;
                    lock (storageNode.syncIndex)
                    {
                        storageNode.indexed = false;
                        storageNode.isCheckedIndexed = false;
                        storageNode.indexCheckpointChecked = false;
                        storageNode.belongsToIndexCheckpoint = false;
                        storageNode.isIndexCheckpoint = null;

                        indexResults = null;
                        if (storageNode._case != null && !storageNode._case.IsClosing)
                        {
                            indexResults = storageNode._case.Provider.SelectByFolder(node.URL);
                        }
                        if (indexResults != null && indexResults.Count > 0)
                        {
                            storageNode.SetIsIndexed();
                            indexMap = new Dictionary<string, IndexResultData>();
                            foreach (IndexResultData item in indexResults)
                            {
                                indexMap.Add(item.URLName, item);
                            }
                        }
                        List<IndexFolder> folders = null;
                        if(storageNode._case != null && !storageNode._case.IsClosing)
                        {
                            folders = storageNode._case.Provider.GetSubfolders(node.URL);
                        }
                        if (folders != null && folders.Count > 0)
                        {
                            indexFolderMap = new Dictionary<string, IndexFolder>();
                            foreach (IndexFolder fld in folders)
                            {
                                // Folder entries are keyed by the part after the last "/", so
                                // ".../disk/docs" becomes "docs" and lines up with a child's URL
                                // name. URLs without "/" are logged and skipped.
                                int index = fld.URL.LastIndexOf("/");
                                if (index != -1)
                                {
                                    indexFolderMap.Add(fld.URL.Substring(index + 1), fld);
                                }
                                else
                                {
                                    Trace.WriteLine("Wrong URL getted from DB : " + fld.URL, resourceManager.GetHeader("CommonLog.Category.Warning"));
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (GeneralNetworkNativeException)
                {
                    throw;
                }
                catch (Model.CaseClosedException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    Model.Model.MainModel.OnProcessException(exc);
                }
            }

            /// <summary>
            /// Creates one placeholder per unmatched file result, removing any folder entry with
            /// the same key so the name is not added twice, and then one placeholder per folder
            /// entry still left.
            /// </summary>
            private INodeCollection GetMissingNodes()
            {
                INodeCollection realmissingNodes = new INodeCollection();
                if (indexMap != null)
                {
                    foreach (KeyValuePair<string, IndexResultData> kvPair in indexMap)
                    {
                        realmissingNodes.Add(new IndexDBOnlyNode(node, kvPair.Value));
                        if (indexFolderMap != null)
                        {
                            indexFolderMap.Remove(kvPair.Key);
                        }
                    }
                }
                if (indexFolderMap != null)
                {
                    foreach (IndexFolder fld in indexFolderMap.Values)
                    {
                        realmissingNodes.Add(new IndexDBOnlyNode(node, fld));
                    }
                }
                return realmissingNodes;
            }

            /// <summary>
            /// Refreshes index data on children that are already read. It does nothing when there
            /// are none, and a closed case is ignored quietly.
            /// </summary>
            public override void UpdateIndexedData()
            {
                try
                {
                    if (node.Nodes.Count > 0)
                    {
                        RecursiveUpdateIndexedData();
                        node.OnUpdate(true);
                    }
                }
                catch(Model.CaseClosedException)
                {
                }
            }

            /// <summary>
            /// Rebuilds the maps, refreshes this folder's own folder result, removes old
            /// placeholders, and reapplies results to each StorageNode child. It recurses into
            /// children that have a reader and children of their own, and finally adds new
            /// placeholders. It loops over a copy of the list because it removes placeholders along
            /// the way.
            /// </summary>
            public void RecursiveUpdateIndexedData()
            {
                UpdateIndexMaps();
                storageNode.SetFolderIndexResult(storageNode._case.Provider.GetFolder(node.URL));
                lock (node.Nodes)
                {
                    foreach (INode item in new ArrayList(node.Nodes))
                    {
                        if (item is IndexDBOnlyNode)
                        {
                            node.Nodes.Remove(item);
                            item.Dispose();
                        }
                        else
                        {
                            StorageNode storageItem = item as StorageNode;
                            if (storageItem != null)
                            {
                                // The old result is cleared first, so a child missing from the
                                // fresh map ends up without one.
                                storageItem.SetIndexResult(null);
                                IndexResultData itemIndexResult;
                                if (indexMap != null && indexMap.TryGetValue(storageItem.URLName, out itemIndexResult))
                                {
                                    indexMap.Remove(storageItem.URLName);
                                    storageItem.SetIndexResult(itemIndexResult);
                                }
                                if (indexFolderMap != null)
                                {
                                    IndexFolder indexFolder = null;
                                    if (indexFolderMap.TryGetValue(storageItem.URLName, out indexFolder))
                                    {
                                        storageItem.SetIsIndexCheckPoint(indexFolder.IsCheckpoint);
                                        storageItem.SetFolderIndexResult(indexFolder);
                                        indexFolderMap.Remove(storageItem.URLName);
                                    }
                                    else
                                    {
                                        storageItem.SetIsIndexCheckPoint(false);
                                    }
                                }
                                else
                                {
                                    storageItem.SetIsIndexCheckPoint(false);
                                }
                                if (storageItem.Nodes.Count > 0 && storageItem.reader != null)
                                {
                                    ((StorageNodeReader)storageItem.reader).RecursiveUpdateIndexedData();
                                }
                            }
                        }
                    }
                    MergeIndexingAddMissingNodes();
                }
            }

            /// <summary>
            /// True once a progress callback has got through CanProgress since the read started,
            /// meaning the native side is running and will check the stop request.
            /// </summary>
            public bool CanStopRead
            {
                get
                {
                    lock (stopReading)
                    {
                        return getProgress;
                    }
                }
            }

            /// <summary>
            /// Only records the request; it takes effect at the next progress callback, through
            /// CanProgress.
            /// </summary>
            public override void StopRead()
            {
                lock (stopReading)
                {
                    stopReading.Value = true;
                }
            }

            /// <summary>
            /// Gate shared by progress callbacks. It sets continue_ to false, telling the native
            /// enumeration to stop, when the node is disposed, the read is aborted, or a stop was
            /// requested. A stop request is reset once used, so it stops only the current
            /// enumeration. Otherwise it leaves continue_ as it is, sets getProgress and returns
            /// true.
            /// </summary>
            protected bool CanProgress(ref bool continue_)
            {
                if (node.IsDisposed)
                {
                    continue_ = false;
                    return false;
                }
                lock (synRead)
                {
                    if (abortReading)
                    {
                        continue_ = false;
                        return false;
                    }
                }
                lock (stopReading)
                {
                    if (stopReading.Value)
                    {
                        continue_ = false;
                        stopReading.Value = false;
                        return false;
                    }
                    getProgress = true;
                }
                return true;
            }

            /// <summary>
            /// Hook for the raw progress buffer; the base ignores it.
            /// </summary>
            protected virtual void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
            {
            }

            /// <summary>
            /// Progress is shown only while CanProgress allows the enumeration to go on.
            /// </summary>
            protected virtual void enumObserver_Progress(long current, long maximum, ref bool continue_)
            {
                if (CanProgress(ref continue_))
                {
                    node.OnProgress(CreateProgress(current, maximum));
                }
            }

            /// <summary>
            /// Hook for the native finish status; the base ignores it.
            /// </summary>
            protected virtual void enumObserver_Finished(NativeStatus status)
            {
            }

            /// <summary>
            /// A maximum of 0 means the total is unknown, so the count is shown as is. Otherwise a
            /// whole percentage is shown: 250 of 1000 gives "25 %", and because the cast truncates,
            /// 999 of 1000 gives "99 %".
            /// </summary>
            protected virtual string[] CreateProgress(long current, long maximum)
            {
                if (maximum == 0)
                {
                    return new string[] { strProcessingItems, "", string.Format("{0}", current) };
                }
                return new string[] { strProcessingProc, "", string.Format("{0} %", (int)(100 * (double)current / (double)maximum)) };
            }

            /// <summary>
            /// Starts a read and blocks until the child with this URL name is published or the read
            /// ends, then returns that child or null. It returns null at once when a read is
            /// already running or the children are already read. syncNavigateTillFound lets only
            /// one caller wait at a time, and the finally clears the target so later reads do not
            /// stop for it.
            /// </summary>
            public virtual INode NavigateTillFound(string urlName)
            {
                lock (syncNavigateTillFound)
                {
                    try
                    {
                        if (IsReading || node.NodesReaded)
                        {
                            return null;
                        }
                        lock (urlNameToFound)
                        {
                            urlNameToFound.Value = urlName;
                            navigateTillFoundResult = null;
                            // The event is reset before StartRead so that a Set left over from an
                            // earlier read cannot release this wait early.
                            waitNavigateTillFound.Reset();
                        }
                        StartRead();
                        waitNavigateTillFound.WaitOne();
                        return navigateTillFoundResult;
                    }
                    finally
                    {
                        lock (urlNameToFound)
                        {
                            urlNameToFound.Value = null;
                            navigateTillFoundResult = null;
                        }
                    }
                }
            }

            /// <summary>
            /// Streaming read that never changes node.Nodes. When the children are already read,
            /// each live IDeterminatedNode child goes to the callback until the callback sets
            /// needCreation to false. Otherwise wrappers are read one at a time and a temporary
            /// node is made for each. The callback receives the existing child with the same full
            /// URL if there is one, or the temporary node, which is disposed as soon as the
            /// callback returns.
            /// </summary>
            public void DeterminatedRead(DeterminatedReadDelegate childsSender)
            {
                try
                {
                    if (node.IsDisposed)
                    {
                        return;
                    }
                    Dictionary<string, INode> prevNodes = new Dictionary<string, INode>();
                    ObjectRef<bool> needCreation = new ObjectRef<bool>(true);
                    if (node.NodesReaded)
                    {
                        foreach (INode item in node.Nodes)
                        {
                            if (item.IsDisposed)
                            {
                                continue;
                            }

                            if (item is IDeterminatedNode)
                            {
                                childsSender((IDeterminatedNode)item, needCreation);
                                if (!needCreation.Value)
                                {
                                    break;
                                }
                            }
                        }
                        return;
                    }
                    else if (node.Nodes.Count > 0)
                    {
                        lock (node.Nodes)
                        {
                            foreach (INode item in node.Nodes)
                            {
                                prevNodes[item.URL] = item;
                            }
                        }
                    }
                    string streamName = null;
                    using (MovableObjectSource mObjSrc = storageNode.Connection.StorageProcessor.GetMoveableObjectSource(storageNode.UserContext, storageNode.Storage, enumObserver, GetReadParams(), ref streamName, node.URL))
                    {
                        while (true)
                        {
                            if (node.IsDisposed)
                            {
                                return;
                            }
                            List<StorageWrapper> stgs = null;
                            try
                            {
                                pauseAbort.Reset();
                                // One wrapper per call, so the callback can stop the enumeration
                                // after any single child.
                                stgs = mObjSrc.ReadNext(1);
                                if (stgs == null || stgs.Count == 0)
                                {
                                    return;
                                }
                                foreach (StorageWrapper item in stgs.ToArray())
                                {
                                    if (node.IsDisposed)
                                    {
                                        return;
                                    }
                                    StorageNode newNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(item.StorageType, storageNode, item);
                                    try
                                    {
                                        // Taken out of the list first, so the finally below does
                                        // not dispose a wrapper that the new node now owns.
                                        stgs.Remove(item);
                                        if (streamName != null)
                                        {
                                            newNode.SetAsStreamResult(streamName);
                                        }
                                        INode prevNode = null;
                                        if (prevNodes.TryGetValue(newNode.URL, out prevNode))
                                        {
                                            childsSender((IDeterminatedNode)prevNode, needCreation);
                                        }
                                        else
                                        {
                                            childsSender(newNode, needCreation);
                                        }
                                        // When return false, we should break processing
                                        if (!needCreation.Value)
                                        {
                                            return;
                                        }
                                    }
                                    finally
                                    {
                                        if (newNode != null)
                                        {
                                            newNode.Dispose();
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (stgs != null)
                                {
                                    foreach (StorageWrapper item in stgs)
                                    {
                                        try
                                        {
                                            item.Dispose();
                                        }
                                        catch (Exception exc1)
                                        {
                                            System.Diagnostics.Trace.WriteLine(exc1);
                                        }
                                    }
                                }
                                pauseAbort.Set();
                            }
                        }
                    }
                }
                catch (NotFoundException)
                {
                    // on storages like folder. Node was removed, but we still try access this folder
                }
                catch(NotSupportedNativeException)
                {
                    // StreamStorage
                }
            }
        }

        /// <summary>
        /// Resource strings are looked up once, when the class is loaded, and shared by all nodes.
        /// </summary>
        protected static string strProcessingProc = resourceManager.GetHeader("Nodes.ProcessingProc");
        protected static string strProcessingItems = resourceManager.GetHeader("Nodes.ProcessingItems");
        protected static string strIndexResultsCategory = resourceManager.GetHeader("Nodes.Properties.Category.IndexResults");
        private static string IndexingFolderSize = resourceManager.GetHeader("Nodes.Indexing.FolderSize");
        private static string IndexingInCount = resourceManager.GetHeader("Nodes.Indexing.InCount");
        private static string IndexingTotalCount = resourceManager.GetHeader("Nodes.Indexing.TotalCount");

        private static string strMD5 = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.MD5");
        private static string strSHA1 = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.SHA1");
        private static string strPath = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Path");

        /// <summary>
        /// The FsType value that SetFolderIndexResult requires before it adds folder size and count
        /// properties.
        /// </summary>
        private static int FolderType = 1;

        /// <summary>
        /// May be null after EndInit releases it; the Storage property reopens it from the parent.
        /// </summary>
        private StorageWrapper storage;
        protected string storageType;
        protected string name;
        protected string url_name;
        protected bool hasSkipFlag = false;
        /// <summary>
        /// Raw stream buffer from the wrapper. It is compressed after the constructor parses it,
        /// parsed again into properties on the first PropertyBag access, and then disposed.
        /// </summary>
        UtilsLib.Utills.Compressor.Value streamsBuffer;

        /// <summary>
        /// True while index result properties are in the bag; it stops SetIndexResult and
        /// SetFolderIndexResult from adding a second set.
        /// </summary>
        private bool hasIndexResults = false;

        protected Connection connection;

        private MountPointNode mountPointNode;
        private string sourceStreamName;
        /// <summary>
        /// User context owned by this node, set through the UserContext setter and disposed with
        /// the node.
        /// </summary>
        protected UserContext definedUserContext = null;
        private string pluginId;
        /// <summary>
        /// Cached result of Indexed; it is valid only while isCheckedIndexed is true.
        /// </summary>
        private bool indexed;
        private bool isCheckedIndexed;

        protected IndexResultData indexResult;
        protected IndexFolder indexFolderResult;

        private bool isPartialyCleared;
        private bool freedForCleaning;
        
        public StorageNode(INode parent, StorageWrapper storage)
            :
            this(parent, storage, null)
        {
        }

        private object syncStorage = new object();
        protected PropertyBag propertyBag = new PropertyBag();
        private object syncIndex = new object();
        protected Model.Case _case;

        /// <summary>
        /// Takes the connection from the argument or from the ancestors. The case comes from the
        /// CaseNode above a MountPointNode parent, or otherwise from the nearest StorageNode
        /// ancestor. Each stream in the buffer is processed on its own, and failures are reported
        /// without stopping the rest. Thread aborts and network errors propagate; other errors are
        /// reported and leave inited unset.
        /// </summary>
        public StorageNode(INode parent, StorageWrapper storage, Connection connection)
            :
            base(parent)
        {
            this.connection = connection;
            if (this.connection == null)
            {
                InitConnection();
            }

            if (parent is MountPointNode)
            {
                CaseNode cNode = parent.Parent as CaseNode;
                if (cNode != null)
                {
                    _case = cNode.Case;
                }
            }
            else
            {
                INode node = parent;
                while (node != null)
                {
                    StorageNode locNode = node as StorageNode;
                    if (locNode != null)
                    {
                        _case = locNode.Case;
                        break;
                    }
                    node = node.Parent;
                }
            }

            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetPropertyValue);
            this.storage = storage;
            this.storageType = storage.StorageType;
            try
            {
                streamsBuffer = new UtilsLib.Utills.Compressor.Value(this.storage.GetStreamBuffer());
                if (streamsBuffer.GetBuffer() == null)
                {
                    // Thrown so that the generic handler below reports it, leaving the node
                    // uninitialised.
                    throw new Exception("Storage not support GetStreamBuffer");
                }

                using (DisposableList<IStreamValue> streams = StreamParser.ParseStreamBuffer(streamsBuffer.GetBuffer()))
                {
                    foreach (IStreamValue stream in streams)
                    {
                        try
                        {
                            ProcessStream(stream);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (GeneralNetworkNativeException)
                        {
                            throw;
                        }
                        catch (Exception exc)
                        {
                            Model.Model.MainModel.OnProcessException(exc);
                        }
                    }
                }
                // The buffer is kept compressed until PropertyBag needs it again.
                streamsBuffer.Compress();

                CheckName();
                // A storage with no id stream uses its display name as its URL name.
                if (url_name == null)
                {
                    url_name = name;
                }
                inited = true;
                GetCheckState();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (GeneralNetworkNativeException)
            {
                throw;
            }
            catch (Exception exc)
            {
                Model.Model.MainModel.OnProcessException(exc);
            }
        }

        protected override IReader CreateReader()
        {
            return new StorageNodeReader(this);
        }

        /// <summary>
        /// Items under an index checkpoint use the configured indexed-item colour.
        /// </summary>
        public override Color Color
        {
            get
            {
                if (BelongsToIndexCheckpoint)
                {
                    return Model.Model.MainModel.Config.IndexedItemColor;
                }
                return base.Color;
            }
        }

        public override NodeCategory Category
        {
            get { return NodeCategory.Case; }
        }

        public override string IconName
        {
            get 
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Fills the bag once, on first access; locking propertyBag means only one caller parses
        /// the buffer, after which it is released.
        /// </summary>
        public override PropertyBag PropertyBag
        {
            get
            {
                lock (propertyBag)
                {
                    if (streamsBuffer != null)
                    {
                        FillPropertyBag();
                        streamsBuffer.Dispose();
                        streamsBuffer = null;
                    }
                }
                return propertyBag;
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public override string URLName
        {
            get
            {
                return url_name;
            }
        }

        public override string Path
        {
            get
            {
                if (sourceStreamName == null)
                {
                    return base.Path;
                }
                if (path == null)
                {
                    path = String.Format("{0}/*{1}/{2}", Parent.Path, sourceStreamName, URLName);
                }
                return path;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Aborts reading first so no reader keeps using the storage, then disposes the base, the
        /// property bag, the wrapper, the buffer and the owned user context, unhooking it from the
        /// mount point first. Any exception is reported instead of thrown.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                try
                {
                    AbortReading();
                }
                catch (GeneralNetworkNativeException)
                {
                }
                base.Dispose();
                
                if (propertyBag != null)
                {
                    propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetPropertyValue);
                    propertyBag.Properties.Clear();
                    propertyBag = null;
                }

                if (storage != null)
                {
                    storage.Dispose();
                    storage = null;
                }

                if (streamsBuffer != null)
                {
                    streamsBuffer.Dispose();
                    streamsBuffer = null;
                }

                if (definedUserContext != null)
                {
                    if (mountPointNode != null)
                    {
                        mountPointNode.UnhookFromUserContext(definedUserContext);
                    }
                    definedUserContext.Dispose();
                    definedUserContext = null;
                }
            }
            catch (Exception e)
            {
                Model.Model.MainModel.OnProcessException(e);
            }
        }

        #endregion

        /// <summary>
        /// A full clear means the node is no longer partly cleared.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            isPartialyCleared = false;
        }

        /// <summary>
        /// Reports false until a reader exists and its progress callbacks have started.
        /// </summary>
        public override bool CanStopRead
        {
            get 
            {
                return reader != null && ((StorageNodeReader)reader).CanStopRead; 
            }
        }

        public override bool IsPartialyCleared
        {
            get { return isPartialyCleared; }
        }

        /// <summary>
        /// Set when FreeForCleaning frees the children after the node's last view closed, and
        /// cleared when a tree chooses the node again; until then its updates, the one of the read
        /// that follows the freeing first, open no view in the trees.
        /// </summary>
        public bool FreedForCleaning
        {
            get { return freedForCleaning; }
            set { freedForCleaning = value; }
        }

        public override bool HasSkipFlag
        {
            get { return hasSkipFlag; }
        }

        /// <summary>
        /// Walks up the ancestors. The nearest StorageNode shares its connection and mount point,
        /// and a MountPointNode found first supplies both directly. If neither is found, both stay
        /// null.
        /// </summary>
        private void InitConnection()
        {
            INode node = Parent;
            while (node != null)
            {
                StorageNode storageNode = node as StorageNode;
                if (storageNode != null)
                {
                    connection = storageNode.connection;
                    mountPointNode = storageNode.mountPointNode;
                    break;
                }
                MountPointNode mountNode = node as MountPointNode;
                if (mountNode != null)
                {
                    this.mountPointNode = mountNode;
                    connection = mountNode.Connection;
                    break;
                }
                node = node.Parent;
            }
        }

        public void InjectionInit(Connection connection, string url)
        {
            this.connection = connection;
            if (!url.StartsWith("emx://"))
            {
                throw new ArgumentException("Bad URL=" + url);
            }
            path = url.Substring("emx://".Length);
            // The setter keeps only the first non-null context and hooks it into the mount point
            // when one is known.
            UserContext = new UserContext(connection, true);
            UserContext.Tag = this;
            EndInit();
        }

        public void InjectionInit(Connection connection, string url, string namepath)
        {
            this.namepath = namepath;
            InjectionInit(connection, url);
        }

        /// <summary>
        /// The mount point is stored before delegating so the new user context is hooked into it.
        /// </summary>
        public void InjectionInit(Connection connection, string url, string namepath, MountPointNode mountPointNode)
        {
            this.namepath = namepath;
            this.mountPointNode = mountPointNode;
            InjectionInit(connection, url);
        }

        /// <summary>
        /// Records the source stream name when the wrapper is owned by a random stream. Otherwise,
        /// when native memory is minimised and the parent is a storage, the wrapper is released
        /// unless its owner is a storage named differently from the parent's; Storage reopens it by
        /// URL name when needed.
        /// </summary>
        internal virtual void EndInit()
        {
            if (sourceStreamName == null)
            {
                RandomStreamWrapper rnd = storage.Owner as RandomStreamWrapper;
                if (rnd != null)
                {
                    sourceStreamName = rnd.Name;
                }
            }
            if (sourceStreamName == null && MinimizeNativeMemory)
            {
                StorageNode parentNode = Parent as StorageNode;
                if (parentNode != null && parentNode.Storage.VariantType == VariantType.vtStorage)
                {
                    StorageWrapper ownerStorage = storage.Owner as StorageWrapper;
                    if (ownerStorage != null && ownerStorage.StorageName != parentNode.Storage.StorageName)
                    {
                        return;
                    }
                    storage.Dispose();
                    storage = null;
                }   
            }
        }

        internal void SetAsStreamResult(string streamName)
        {
            this.sourceStreamName = streamName;
        }

        /// <summary>
        /// Nodes whose streams gave no display name are shown as "unknown".
        /// </summary>
        protected virtual void CheckName()
        {
            if (name == null)
            {
                name = "unknown";
            }
        }

        /// <summary>
        /// Handles the stream names known here and ignores others; derived classes can override to
        /// read more. The id is corrected in place by NameChecker, and a failed check is reported
        /// while url_name keeps whatever value the check left.
        /// </summary>
        protected virtual void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case "p2c_gui_node":
                    name = (string)stream.Value;
                    break;
                case "p2c_id":
                    string storageId = (string)stream.Value;
                    url_name = storageId;
                    if (!NameChecker.CheckNameAndCorrectLimited(ref url_name))
                    {
                        Model.Model.MainModel.OnProcessException(new P2CNativeException("Wrong symbols in Storage name : " + storageId));
                    }
                    break;
                case "plugin_id":
                    pluginId = (string)stream.Value;
                    break;
                case "skip_stream":
                    hasSkipFlag = true;
                    break;
            }
        }

        /// <summary>
        /// Requires streamsBuffer to be present; only streams flagged as properties become entries.
        /// </summary>
        protected virtual void FillPropertyBag()
        {
            using (DisposableList<IStreamValue> streams = StreamParser.ParseStreamBuffer(streamsBuffer.GetBuffer()))
            {
                foreach (IStreamValue item in streams)
                {
                    if (item.IsProperty)
                    {
                        AddStreamToPropertyBag(item);
                    }
                }
            }
        }

        /// <summary>
        /// Prefix put before resource keys for category and property names; empty in the base
        /// class.
        /// </summary>
        internal virtual string PropertyResourcePrefics
        {
            get { return ""; }
        }

        internal virtual string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.Common"); }
        }

        /// <summary>
        /// The category comes from the stream's category attribute, looked up with the prefix, or
        /// otherwise the default. An empty property attribute falls back to the stream name. A null
        /// value becomes "" so val.GetType() works when the spec is created.
        /// </summary>
        protected void AddStreamToPropertyBag(IStreamValue stream)
        {
            string propertyCategory = DefaultPropertyCategory;
            if (stream.HasAttribute(CommonAttributes.anCategory))
            {
                propertyCategory = resourceManager.GetHeader(PropertyResourcePrefics + stream.GetAttribute(CommonAttributes.anCategory));
            }
            string propertyName = stream.GetAttribute(CommonAttributes.anProperty);
            if (propertyName == "")
            {
                propertyName = stream.Name;
            }
            object val = stream.Value;
            if (val == null)
            {
                val = "";
            }

            PropertySpec prop = CreatePropertySpec(propertyName, propertyCategory, val);
            propertyBag.Properties.Add(prop);
        }

        /// <summary>
        /// Errors while fetching a value are reported through the model instead of reaching the
        /// caller that raised GetValue.
        /// </summary>
        private void propertyBag_GetPropertyValue(object sender, PropertySpecEventArgs e)
        {
            try
            {
                GetPropertyValue(sender, e);
            }
            catch (Exception exc)
            {
                Model.Model.MainModel.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Booleans are shown as localised yes and no text; other values pass through unchanged.
        /// </summary>
        protected virtual PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object _val = val;
            if (val is bool)
            {
                if ((bool)val)
                {
                    _val= resourceManager.GetHeader("Yes");
                }
                else
                {
                    _val= resourceManager.GetHeader("No");
                } 
            }
            return CreatePropertySpecDirect(propertyName, category, _val);
        }

        /// <summary>
        /// The base class returns the value stored when the spec was created.
        /// </summary>
        protected virtual void GetPropertyValue(object sender, PropertySpecEventArgs e)
        {
            e.Value = e.Property.DefaultValue;
        }

        /// <summary>
        /// The display name is localised while the raw name is kept on the spec, and every property
        /// is marked read-only.
        /// </summary>
        protected PropertySpec CreatePropertySpecDirect(string propertyName, string category, object val)
        {
            PropertySpec ps = new PropertySpec(resourceManager.GetHeader(PropertyResourcePrefics + propertyName), val.GetType(), category, null, val, propertyName);
            ps.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
            return ps;
        }

        /// <summary>
        /// The localised header is used as a format string; for example, a header "Items {0}" with
        /// the value 5 gives "Items 5".
        /// </summary>
        protected PropertySpec CreatePropertySpecDirectFormatted(string propertyName, string category, object val, params object[] valuesForFromat)
        {
            PropertySpec ps = new PropertySpec(String.Format(resourceManager.GetHeader(PropertyResourcePrefics + propertyName), valuesForFromat), val.GetType(), category, null, val, propertyName);
            ps.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
            return ps;
        }

        /// <summary>
        /// Hashes the node's "binary_file" stream and closes it afterwards.
        /// </summary>
        public string GetMd5()
        {
            using (StreamWrapper stream = Storage.OpenStream("binary_file"))
                return GetMd5(stream);
        }

        /// <summary>
        /// Seeks to the start, so the whole stream is hashed whatever its position, and writes each
        /// byte as two uppercase hex digits, giving 32 characters for MD5. It returns "" when the
        /// wrapper has no stream value.
        /// </summary>
        public static string GetMd5(StreamWrapper stream)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            StringBuilder builder = new StringBuilder();
            if (stream.Value != null)
            {
                Stream myStream = (Stream)stream.Value;
                myStream.Seek(0, SeekOrigin.Begin);
                byte[] hash = md5.ComputeHash(myStream);
                foreach (Byte b in hash)
                    builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        public void DoSetIndexResult(IndexResultData indexResult)
        {
            SetIndexResult(indexResult);
        }

        /// <summary>
        /// Acts only when the result changes. A new result is completed from the database while the
        /// case is open, and MD5, SHA1 and path properties are added once. A null result removes
        /// every property in the index category, including the folder ones, and resets all cached
        /// index flags so they are recomputed.
        /// </summary>
        protected virtual void SetIndexResult(IndexResultData indexResult)
        {
            lock (syncIndex)
            {
                if (this.indexResult != indexResult)
                {
                    this.indexResult = indexResult;
                    if (this.indexResult != null)
                    {
                        if (_case != null && !_case.IsClosing)
                        {
                            _case.Provider.GetIndexResultData(this.indexResult);
                        }
                        if (!hasIndexResults)
                        {
                            propertyBag.Properties.Add(new PropertySpec(strMD5, indexResult.MD5.GetType(), strIndexResultsCategory, null, indexResult.MD5));
                            propertyBag.Properties.Add(new PropertySpec(strSHA1, indexResult.SHA1.GetType(), strIndexResultsCategory, null, indexResult.SHA1));
                            propertyBag.Properties.Add(new PropertySpec(strPath, IndexResult.Path.GetType(), strIndexResultsCategory, null, indexResult.Path));
                            hasIndexResults = true;
                        }
                    }
                    else
                    {
                        foreach (PropertySpec item in propertyBag.Properties.ToArray())
                        {
                            if (item.Category == strIndexResultsCategory)
                            {
                                propertyBag.Properties.Remove(item);
                            }
                        }
                        indexed = false;
                        isCheckedIndexed = false;

                        indexCheckpointChecked = false;
                        belongsToIndexCheckpoint = false;
                        hasIndexResults = false;
                    }
                }
            }
        }

        /// <summary>
        /// Always stores the folder result. Size and count properties are added only for the folder
        /// FsType and only while no index properties are present. The size is formatted with group
        /// separators and no decimals, so 1234567 becomes "1,234,567".
        /// </summary>
        protected virtual void SetFolderIndexResult(IndexFolder indexFolder)
        {
            lock(syncIndex)
            {
                indexFolderResult = indexFolder;
                if (indexFolder != null && indexFolder.folderData != null && indexFolder.folderData.FsType == FolderType && !hasIndexResults)
                {
                    System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                    nfi.NumberDecimalDigits = 0;

                    string size = indexFolder.folderData.TotalSize.ToString("N", nfi);
                    propertyBag.Properties.Add(new PropertySpec(IndexingFolderSize, size.GetType(), strIndexResultsCategory, null, size));
                    propertyBag.Properties.Add(new PropertySpec(IndexingInCount, indexFolder.folderData.InCount.GetType(), strIndexResultsCategory, null, indexFolder.folderData.InCount));
                    propertyBag.Properties.Add(new PropertySpec(IndexingTotalCount, indexFolder.folderData.TotalCount.GetType(), strIndexResultsCategory, null, indexFolder.folderData.TotalCount));
                    hasIndexResults = true;
                }
            }
        }

        /// <summary>
        /// Does nothing until a reader exists, because the index data is refreshed only on children
        /// that were read.
        /// </summary>
        public void UpdateIndexedData()
        {
            if (reader != null)
            {
                ((StorageNodeReader)reader).UpdateIndexedData();
            }
        }

        /// <summary>
        /// Uses the cached folder result when there is one, and otherwise asks the database by URL.
        /// </summary>
        public int GetIndexFolderId()
        {
            if(indexFolderResult != null)
            {
                return indexFolderResult.Id;
            }
            return _case.Provider.GetIndexFolderId(URL);
        }

        public virtual bool CanBeIndexed
        {
            get { return true; }
        }

        public virtual bool CanContainSortedItems
        {
            get { return CanBeIndexed; }
        }

        internal Model.Case Case
        {
            get 
            {
                return _case;
            }
        }

        /// <summary>
        /// When true, EndInit may release the native wrapper of nodes under a storage parent.
        /// </summary>
        protected virtual bool MinimizeNativeMemory
        {
            get { return true; }
        }

        /// <summary>
        /// Reopens the wrapper from the parent by URL name when EndInit released it, which needs
        /// the parent to be a StorageNode. It throws once the node is disposed.
        /// </summary>
        public StorageWrapper Storage
        {
            get
            {
                if (disposed)
                {
                    throw new Exception("Node already disposed");
                }
                lock (syncStorage)
                {
                    if (storage == null)
                    {
                        storage = ((StorageNode)Parent).Storage.OpenStorage(url_name);
                    }
                }
                return storage; 
            }
        }

        public string StorageType
        {
            get { return storageType; }
        }

        public Connection Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// A context owned by this node takes precedence; otherwise the mount point's context is
        /// used, or null when there is no mount point.
        /// </summary>
        public UserContext UserContext
        {
            get
            {
                if (definedUserContext != null)
                {
                    return definedUserContext;
                }
                else
                {
                    return mountPointNode != null ? mountPointNode.UserContext : null;
                }
            }
            set
            {
                if (definedUserContext == null && value != null)
                {
                    definedUserContext = value;
                    if (definedUserContext.Tag == null)
                    {
                        definedUserContext.Tag = this;
                    }
                    if (mountPointNode != null)
                    {
                        mountPointNode.HookToUserContext(definedUserContext);
                    }
                }
            }
        }

        /// <summary>
        /// A node without its own plugin id takes the nearest ancestor's id and caches it on first
        /// read.
        /// </summary>
        public string PluginId
        {
            get 
            {
                if (pluginId == null)
                {
                    StorageNode strnd = this.Parent as StorageNode;
                    if (strnd != null)
                    {
                        pluginId = strnd.PluginId;
                    }
                }
                return pluginId; 
            }
            set { pluginId = value; }
        }

        /// <summary>
        /// Starts a read when none has happened yet, so a reader exists before its name cache is
        /// used.
        /// </summary>
        public Dictionary<string, StorageNode> NodesMap
        {
            get 
            {
                if (reader == null)
                {
                    Read();
                }
                return ((StorageNodeReader)reader).NodesMap; 
            }
        }

        public MountPointNode MountPointNode
        {
            get { return mountPointNode; }
        }

        public string SourceStreamName
        {
            get 
            {
                return sourceStreamName; 
            }
        }

        private bool addedLater;

        public bool AddedLater
        {
            get { return addedLater; }
            set { addedLater = value; }
        }

        private bool hasNotIndexedChilds;
        /// <summary>
        /// The setter passes the same value to every StorageNode ancestor, so setting false also
        /// clears the flag up the chain.
        /// </summary>
        public bool HasNotIndexedChilds
        {
            get
            {
                return hasNotIndexedChilds;
            }
            set
            {
                hasNotIndexedChilds = value;
                StorageNode parentNode = Parent as StorageNode;
                if(parentNode != null)
                {
                    parentNode.HasNotIndexedChilds = value;
                }
            }
        }

        #region IIndexedFolderNode

        /// <summary>
        /// Unless SetIsIndexed has marked the node, the value follows BelongsToIndexCheckpoint and
        /// is recomputed each time until the next reset.
        /// </summary>
        public bool Indexed
        {
            get 
            {
                lock (syncIndex)
                {
                    if (!isCheckedIndexed)
                    {
                        indexed = BelongsToIndexCheckpoint;
                    }
                    return indexed;
                }
            }
        }

        private bool indexCheckpointChecked;
        private bool belongsToIndexCheckpoint;
        /// <summary>
        /// True when the parent belongs to a checkpoint or this node is a checkpoint itself. The
        /// own status comes from SetIsIndexCheckPoint, or from the database when unknown. The
        /// answer is cached until the flags are reset; while the case is closing an unknown status
        /// counts as false and that false is cached too.
        /// </summary>
        public bool BelongsToIndexCheckpoint
        {
            get 
            {
                if (!indexCheckpointChecked)
                {
                    IIndexedFolderNode indexedFolderNode = Parent as IIndexedFolderNode;
                    if (indexedFolderNode != null)
                    {
                        belongsToIndexCheckpoint = indexedFolderNode.BelongsToIndexCheckpoint;
                    }
                    if(!belongsToIndexCheckpoint)
                    {
                        if (isIndexCheckpoint == null)
                        {
                            if (_case != null && !_case.IsClosing)
                            {
                                isIndexCheckpoint = _case.Provider.IsIndexCheckpoint(URL);
                                belongsToIndexCheckpoint = isIndexCheckpoint.Value;
                            }
                        }
                        else
                        {
                            belongsToIndexCheckpoint = isIndexCheckpoint.Value;
                        }
                    }
                    indexCheckpointChecked = true;
                }
                return belongsToIndexCheckpoint; 
            }
        }

        /// <summary>
        /// Null means this node's own checkpoint status is not known yet.
        /// </summary>
        private bool? isIndexCheckpoint = null;
        private void SetIsIndexCheckPoint(bool val)
        {
            lock (syncIndex)
            {
                isIndexCheckpoint = val;
            }
        }

        /// <summary>
        /// Clears the cached flags and keeps walking up while the parent had cached true, so
        /// ancestors recompute as well.
        /// </summary>
        public void ResetIndexCheckPoint()
        {
            lock (syncIndex)
            {
                isIndexCheckpoint = null;

                isCheckedIndexed = false;
                indexCheckpointChecked = false;
                belongsToIndexCheckpoint = false;
                StorageNode parentNode = Parent as StorageNode;
                if (parentNode != null && parentNode.belongsToIndexCheckpoint)
                {
                    parentNode.ResetIndexCheckPoint();
                }
            }
        }

        /// <summary>
        /// Called when index results exist for the folder; it fixes Indexed at true until the flags
        /// are reset.
        /// </summary>
        private void SetIsIndexed()
        {
            lock (syncIndex)
            {
                isCheckedIndexed = true;
                indexed = true;
            }
        }

        #endregion

        #region IIndexedItemNode

        public bool ItemIndexed
        {
            get 
            {
                return indexResult != null;
            }
        }

        public IndexResultData IndexResult
        {
            get 
            {
                return indexResult;
            }
        }

        public bool IsPersist
        {
            get { return true; }
        }

        public IndexFolder IndexFolder
        {
            get { return indexFolderResult; }
        }

        #endregion

        #region INavigateTillFoundNode

        /// <summary>
        /// Creates the reader under the base's read lock if needed, then lets it run the blocking
        /// navigation.
        /// </summary>
        public INode NavigateTillFound(string urlName)
        {
            lock (synchNodesReaded)
            {
                if (reader == null)
                {
                    reader = CreateReader();
                }
            }
            if (reader == null)
            {
                return null;
            }
            return ((StorageNodeReader)reader).NavigateTillFound(urlName);
        }

        #endregion

        #region IContextNode

        /// <summary>
        /// Context data is looked up by URL in the mount point's evidence data; without a mount
        /// point there is none.
        /// </summary>
        public bool HasContextData
        {
            get { return mountPointNode != null && mountPointNode.EvidenceContextData.HasContextData(URL); }
        }

        public ContextData ContextData
        {
            get { return mountPointNode != null ? mountPointNode.EvidenceContextData.GetContextData(URL) : null; }
        }

        #endregion

        #region IDeterminatedNode Members

        /// <summary>
        /// Creates the reader the same way as NavigateTillFound before streaming the children.
        /// </summary>
        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
        {
            lock (synchNodesReaded)
            {
                if (reader == null)
                {
                    reader = CreateReader();
                }
            }
            if (reader != null)
            {
                ((StorageNodeReader)reader).DeterminatedRead(childsSender);
            }
        }

        #endregion

        /// <summary>
        /// False here, so ClearSomeNodes never frees plain StorageNode children; derived nodes opt
        /// in.
        /// </summary>
        protected virtual bool CanBeCleaned
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Number of viewers using this node or any of its descendants; the ObjectRef is also the
        /// lock.
        /// </summary>
        private ObjectRef<int> viewerUsageCounter = new ObjectRef<int>(0);
        /// <summary>
        /// Increments this node and every StorageNode ancestor, so an ancestor stays in use while
        /// any descendant is viewed.
        /// </summary>
        public void AddRef()
        {
            lock (viewerUsageCounter)
            {
                viewerUsageCounter.Value++;
            }
            StorageNode parent = Parent as StorageNode;
            if (parent != null)
            {
                parent.AddRef();
            }
        }

        /// <summary>
        /// Mirrors AddRef, decrementing this node and every StorageNode ancestor.
        /// </summary>
        private void RemRef()
        {
            lock (viewerUsageCounter)
            {
                viewerUsageCounter.Value--;
            }
            StorageNode parent = Parent as StorageNode;
            if (parent != null)
            {
                parent.RemRef();
            }
        }

        #region ICleanableNode Members

        /// <summary>
        /// Releases one usage reference, and when none remain, disposes children that allow
        /// cleaning and have not been navigated; the node is then marked as not read and read
        /// again, so the trees that still show the disposed children get live ones.
        /// </summary>
        public void FreeForCleaning()
        {
            // avoid many unread nodes, consider about it
            if (IsReading && isPartialyCleared)
            {
                return;
            }
            int clearedCount = 0;
            lock (viewerUsageCounter)
            {
                RemRef();
                // Children are freed only when no viewer is left. It stops early when the node is
                // disposed, has never been read, or has a built name cache that still refers to
                // the children.
                if (viewerUsageCounter.Value <= 0)
                {
                    lock (synchNodesReaded)
                    {
                        if (disposed)
                        {
                            return;
                        }
                        if (reader == null)
                        {
                            return;
                        }
                        if (((StorageNodeReader)reader).NodesMapFilled)
                        {
                            return;
                        }
                    }
                    lock (nodes)
                    {
                        clearedCount = ClearSomeNodes();
                    }
                    if (clearedCount > 0)
                    {
                        AfterClearing();
                        freedForCleaning = true;
                        // The flag is set before the read starts, so that read's updates open no
                        // view, and the read brings back live children in place of the freed ones.
                        StartRead();
                    }
                }
            }
        }

        /// <summary>
        /// The node is marked as not read, and as partly cleared when some children could not be
        /// freed.
        /// </summary>
        protected virtual void AfterClearing()
        {
            lock (synchNodesReaded)
            {
                nodesReaded = false;
                isPartialyCleared = nodes.Count > 0;
            }
        }

        /// <summary>
        /// Loops over a copy of the list and disposes StorageNode children that allow cleaning and
        /// were not navigated. When any were removed, it runs a full collection, waits for
        /// finalizers and collects again, so objects released by finalizers are reclaimed within
        /// this call.
        /// </summary>
        private int ClearSomeNodes()
        {
            int removedCount = 0;
            foreach (INode node in new ArrayList(nodes))
            {
                bool needClean = false;
                StorageNode sNode = node as StorageNode;
                if (sNode != null && sNode.CanBeCleaned && !sNode.Navigated)
                {
                    needClean = true;
                }
                if (needClean)
                {
                    nodes.Remove(node);
                    node.Dispose(); // on dispose removed from parent
                    removedCount++;
                }
            }
            if (removedCount > 0)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            return removedCount;
        }

        #endregion
    }
}
