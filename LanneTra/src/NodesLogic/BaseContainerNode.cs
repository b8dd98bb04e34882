using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using dorlafen.Interfaces;
using LanneTra.Resources;
using UtilsLib.PropertyUtils;

namespace LanneTra.NodesLogic
{
    /// <summary>
    /// Base of the tree nodes. It keeps the children, reads them through the IReader that
    /// CreateReader returns, raises the node events and keeps the check state. The path is the
    /// parent's path and URLName joined by '/', and the URL is "emx://" followed by the path.
    /// </summary>
    public abstract class BaseContainerNode : INode
    {
        public delegate void ProgressDelegate(string[] progress, bool suppress);

        /// <summary>
        /// Reads the children of one node, one read at a time, either in the calling thread (Read)
        /// or in a thread of its own (StartRead). After ReadNodes the node is marked as read and
        /// its Update event is raised.
        /// </summary>
        public abstract class BaseContainerNodeReader : IReader
        {
            protected BaseContainerNode node;

            /// <summary>
            /// Reset by the reading code while it is inside a call that must not be interrupted;
            /// WaitPauseAbort waits until it is set again.
            /// </summary>
            protected ManualResetEvent pauseAbort = new ManualResetEvent(true);

            /// <summary>
            /// Whether the end of each read is written to the trace.
            /// </summary>
            protected bool logReading = true;

            private ManualResetEvent readEnded = new ManualResetEvent(true);
            private object syncRead = new object();
            private bool isReading;

            protected BaseContainerNodeReader(BaseContainerNode node)
            {
                this.node = node;
            }

            public bool IsReading
            {
                get
                {
                    lock (syncRead)
                    {
                        return isReading;
                    }
                }
            }

            /// <summary>
            /// Reads in the calling thread; when a read is already running, waits for it instead.
            /// </summary>
            public void Read()
            {
                if (BeginReading())
                {
                    DoRead();
                }
                else
                {
                    WaitEndReading();
                }
            }

            /// <summary>
            /// Reads in a background thread; does nothing while a read is running.
            /// </summary>
            public virtual void StartRead()
            {
                if (BeginReading())
                {
                    Thread thread = new Thread(DoRead);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }

            public void WaitEndReading()
            {
                readEnded.WaitOne();
            }

            /// <summary>
            /// The base reader has nothing to interrupt.
            /// </summary>
            public virtual void AbortReading()
            {
            }

            public void AbortReadingWithWait()
            {
                AbortReading();
                WaitEndReading();
            }

            public void WaitPauseAbort()
            {
                pauseAbort.WaitOne();
            }

            public virtual void StopRead()
            {
            }

            public virtual void Dispose()
            {
            }

            /// <summary>
            /// Reapplies the case's index data to the children already read.
            /// </summary>
            public virtual void UpdateIndexedData()
            {
            }

            protected virtual void PrepareForReading()
            {
            }

            /// <summary>
            /// Fills node.Nodes.
            /// </summary>
            protected abstract void ReadNodes();

            /// <summary>
            /// Puts node.Nodes in display order once they are read.
            /// </summary>
            protected virtual void SortNodes()
            {
            }

            /// <summary>
            /// The children are locked for the whole read unless a reader overrides this.
            /// </summary>
            protected virtual void LockNodes()
            {
                Monitor.Enter(node.Nodes);
            }

            protected virtual void UnlockNodes()
            {
                Monitor.Exit(node.Nodes);
            }

            protected virtual void SetNodeIsReaded()
            {
                lock (node.SynchNodesReaded)
                {
                    node.nodesReaded = true;
                }
            }

            private bool BeginReading()
            {
                lock (syncRead)
                {
                    if (isReading)
                    {
                        return false;
                    }
                    isReading = true;
                    readEnded.Reset();
                    return true;
                }
            }

            /// <summary>
            /// An aborted read, or one cut short by the node's disposal, ends quietly; any other
            /// failure is raised through the node's Error event.
            /// </summary>
            private void DoRead()
            {
                bool readed = false;
                try
                {
                    PrepareForReading();
                    LockNodes();
                    try
                    {
                        ReadNodes();
                        SortNodes();
                    }
                    finally
                    {
                        UnlockNodes();
                    }
                    SetNodeIsReaded();
                    readed = true;
                }
                catch (AbortReadingException)
                {
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    if (!node.IsDisposed)
                    {
                        node.OnError(ex);
                    }
                }
                finally
                {
                    lock (syncRead)
                    {
                        isReading = false;
                        readEnded.Set();
                    }
                }
                if (readed && !node.IsDisposed)
                {
                    if (logReading)
                    {
                        Trace.WriteLine(String.Format("\"{0}\" read, {1} items", node.NamePath, node.Nodes.Count));
                    }
                    node.OnUpdate();
                }
            }
        }

        protected static ResourceManager resourceManager = Model.Model.MainModel.ResourceManager;

        /// <summary>
        /// The first file log among the trace listeners, or null; nodes write their own failures
        /// to it.
        /// </summary>
        protected static TextWriterTraceListener fileListener = FindFileListener();

        /// <summary>
        /// Shown for a file type that could not be detected.
        /// </summary>
        protected internal static string strUnknown = resourceManager.GetHeader("Unknown");

        private INode parent;
        protected INodeCollection nodes = new INodeCollection();
        protected IReader reader;
        protected object synchNodesReaded = new object();
        protected internal bool nodesReaded;
        protected bool disposed;
        protected string path;
        protected string namepath;
        protected NodeCheckState checkState = NodeCheckState.Unchecked;
        private bool navigated;

        public event AddedChildsDelegate AddedChilds;
        public event INodeDelegate ResetChilds;
        public event INodeDelegate ReadFinished;
        public event INodeDelegate UpdateIcon;
        public event INodeDelegate UpdateColor;
        public event INodeErrorDelegate Error;
        public event CheckChangedDelegate CheckChange;
        public event ICallUpdatableFlagDelegate Update;
        public event ICallDisposableDelegate Disposed;
        public event ICallInsertRemoveDelegate Insert;
        public event ICallInsertRemoveDelegate Remove;
        public event ProgressDelegate Progress;
        public event INodeDelegate Select;

        /// <summary>
        /// A new node takes the check state its parent implies.
        /// </summary>
        protected BaseContainerNode(INode parent)
        {
            this.parent = parent;
            GetCheckState();
        }

        protected abstract IReader CreateReader();

        private static TextWriterTraceListener FindFileListener()
        {
            foreach (TraceListener listener in Trace.Listeners)
            {
                TextWriterTraceListener fileLog = listener as TextWriterTraceListener;
                if (fileLog != null)
                {
                    return fileLog;
                }
            }
            return null;
        }

        #region Properties

        public INode Parent
        {
            get { return parent; }
        }

        public abstract string Name { get; }

        /// <summary>
        /// The name, as the thumbnails and the messages that name a node show it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public abstract string IconName { get; }

        public abstract PropertyBag PropertyBag { get; }

        public abstract NodeCategory Category { get; }

        public virtual string URLName
        {
            get { return Name; }
        }

        public virtual string Path
        {
            get
            {
                if (path == null)
                {
                    path = parent != null ? parent.Path + "/" + URLName : URLName;
                }
                return path;
            }
        }

        public virtual string URL
        {
            get { return ProjectsDefinition.p2c_prefics + Path; }
        }

        /// <summary>
        /// The URL a virtual folder detected in this node is recorded under.
        /// </summary>
        public virtual string URLforVFSDetected
        {
            get { return URL; }
        }

        /// <summary>
        /// The display names from the root down, joined by '/'.
        /// </summary>
        public virtual string NamePath
        {
            get
            {
                if (namepath == null)
                {
                    namepath = parent != null ? parent.NamePath + "/" + Name : Name;
                }
                return namepath;
            }
        }

        public virtual bool IsContainer
        {
            get { return true; }
        }

        public INodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// The reader of the children, null until the first read.
        /// </summary>
        public IReader Reader
        {
            get { return reader; }
        }

        public object SynchNodesReaded
        {
            get { return synchNodesReaded; }
        }

        public virtual bool NodesReaded
        {
            get
            {
                lock (synchNodesReaded)
                {
                    return nodesReaded;
                }
            }
        }

        public bool IsReading
        {
            get { return reader != null && reader.IsReading; }
        }

        public bool IsDisposed
        {
            get { return disposed; }
        }

        public virtual bool IsPartialyCleared
        {
            get { return false; }
        }

        public virtual Color Color
        {
            get { return Model.Model.MainModel.Config.DefaultItemColor; }
        }

        public virtual Color BackgroundColor
        {
            get { return Model.Model.MainModel.Config.DefaultBackgroundColor; }
        }

        /// <summary>
        /// A node opens in a view unless a subclass says otherwise.
        /// </summary>
        public virtual bool CanView
        {
            get { return true; }
        }

        public bool Navigated
        {
            get { return navigated; }
            set { navigated = value; }
        }

        /// <summary>
        /// Extra property tables by name; a node keeps none unless a subclass says otherwise.
        /// </summary>
        public virtual Dictionary<string, ICustomTypeDescriptor> AdvancedPropertyBags
        {
            get { return new Dictionary<string, ICustomTypeDescriptor>(); }
        }

        /// <summary>
        /// False for nodes whose check boxes play no part.
        /// </summary>
        public virtual bool IsUsingChecks
        {
            get { return true; }
        }

        public virtual bool HasSkipFlag
        {
            get { return false; }
        }

        public virtual bool CanStopRead
        {
            get { return false; }
        }

        public NodeCheckState CheckState
        {
            get { return checkState; }
        }

        public bool IsChecked
        {
            get { return checkState != NodeCheckState.Unchecked; }
        }

        #endregion

        #region Reading

        private IReader GetReader()
        {
            lock (synchNodesReaded)
            {
                if (reader == null)
                {
                    reader = CreateReader();
                }
                return reader;
            }
        }

        /// <summary>
        /// Nodes without a reader have nothing to read: they count as read.
        /// </summary>
        public void Read()
        {
            IReader nodeReader = GetReader();
            if (nodeReader != null)
            {
                nodeReader.Read();
            }
            else
            {
                lock (synchNodesReaded)
                {
                    nodesReaded = true;
                }
            }
        }

        /// <summary>
        /// A node without a reader is marked read at once and tells its listeners, as a read does.
        /// </summary>
        public virtual void StartRead()
        {
            IReader nodeReader = GetReader();
            if (nodeReader != null)
            {
                nodeReader.StartRead();
            }
            else
            {
                Read();
                OnUpdate();
            }
        }

        /// <summary>
        /// Forgets that the children were read and reads them again in the background.
        /// </summary>
        public void BeginReRead()
        {
            lock (synchNodesReaded)
            {
                nodesReaded = false;
            }
            StartRead();
        }

        public void WaitEndReading()
        {
            if (reader != null)
            {
                reader.WaitEndReading();
            }
        }

        public virtual void AbortReading()
        {
            if (reader != null)
            {
                reader.AbortReading();
            }
        }

        public void AbortReadingWithWait()
        {
            if (reader != null)
            {
                reader.AbortReadingWithWait();
            }
        }

        public void WaitPauseAbort()
        {
            if (reader != null)
            {
                reader.WaitPauseAbort();
            }
        }

        public virtual void StopRead()
        {
            if (reader != null)
            {
                reader.StopRead();
            }
        }

        #endregion

        #region Checks

        /// <summary>
        /// Takes the parent's state, with an intermediate parent counted as unchecked.
        /// </summary>
        public virtual void GetCheckState()
        {
            checkState = parent != null && parent.CheckState == NodeCheckState.Checked
                ? NodeCheckState.Checked : NodeCheckState.Unchecked;
        }

        public virtual void UpdateChecks(bool state)
        {
            UpdateCheckRecursive(state);
            UpdateParentChecks(parent as BaseContainerNode);
        }

        /// <summary>
        /// Sets this node's state and passes it down to the children.
        /// </summary>
        protected virtual void UpdateCheckRecursive(bool state)
        {
            NodeCheckState newState = state ? NodeCheckState.Checked : NodeCheckState.Unchecked;
            SetCheckState(newState);
            lock (nodes)
            {
                foreach (INode node in nodes)
                {
                    BaseContainerNode child = node as BaseContainerNode;
                    if (child != null && CanUpdateCheckRecursive(child))
                    {
                        child.UpdateChildStateOnParentChecks(newState);
                    }
                }
            }
        }

        protected virtual void UpdateChildStateOnParentChecks(NodeCheckState newState)
        {
            UpdateCheckRecursive(newState == NodeCheckState.Checked);
        }

        protected virtual bool CanUpdateCheckRecursive(INode node)
        {
            return true;
        }

        /// <summary>
        /// Recomputes the state from the children: all checked gives Checked, none gives
        /// Unchecked, anything else Intermediate; a change goes on up to the parent.
        /// </summary>
        public virtual void OnUpdateCheck()
        {
            int checkedCount = 0;
            bool intermediate = false;
            int count;
            lock (nodes)
            {
                count = nodes.Count;
                foreach (INode node in nodes)
                {
                    if (node.CheckState == NodeCheckState.Checked)
                    {
                        checkedCount++;
                    }
                    else if (node.CheckState == NodeCheckState.Intermediate)
                    {
                        intermediate = true;
                    }
                }
            }
            if (count == 0)
            {
                return;
            }
            NodeCheckState newState = intermediate || (checkedCount > 0 && checkedCount < count)
                ? NodeCheckState.Intermediate
                : (checkedCount == count ? NodeCheckState.Checked : NodeCheckState.Unchecked);
            if (newState != checkState)
            {
                SetCheckState(newState);
                UpdateParentChecks(parent as BaseContainerNode);
            }
        }

        protected static void UpdateParentChecks(BaseContainerNode parentNode)
        {
            if (parentNode != null)
            {
                parentNode.OnUpdateCheck();
            }
        }

        private void SetCheckState(NodeCheckState newState)
        {
            checkState = newState;
            if (CheckChange != null)
            {
                CheckChange(newState);
            }
        }

        #endregion

        #region Events

        protected internal void OnAddedChilds(INodeCollection childs)
        {
            if (AddedChilds != null)
            {
                AddedChilds(this, childs);
            }
        }

        protected internal void OnResetChilds()
        {
            if (ResetChilds != null)
            {
                ResetChilds(this);
            }
        }

        protected internal void OnReadFinished()
        {
            if (ReadFinished != null)
            {
                ReadFinished(this);
            }
        }

        public void OnUpdateIcon()
        {
            if (UpdateIcon != null)
            {
                UpdateIcon(this);
            }
        }

        public void OnUpdateColor()
        {
            if (UpdateColor != null)
            {
                UpdateColor(this);
            }
        }

        /// <summary>
        /// Without a subscriber the error goes to the model.
        /// </summary>
        protected internal void OnError(Exception ex)
        {
            if (Error != null)
            {
                Error(this, ex);
            }
            else
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        public void OnUpdate()
        {
            OnUpdate(false, false);
        }

        /// <summary>
        /// With suppress the listeners rebuild the node even where they skip ordinary updates.
        /// </summary>
        public void OnUpdate(bool suppress)
        {
            OnUpdate(suppress, false);
        }

        /// <summary>
        /// With waitForAll listeners rebuild everything below the node.
        /// </summary>
        public void OnUpdate(bool suppress, bool waitForAll)
        {
            if (Update != null)
            {
                Update(this, suppress, waitForAll);
            }
        }

        /// <summary>
        /// Tells the listeners that child was added to this node.
        /// </summary>
        public void OnInsert(INode child)
        {
            if (Insert != null)
            {
                Insert(child);
            }
        }

        /// <summary>
        /// Tells the listeners that child was removed from this node.
        /// </summary>
        public void OnRemove(INode child)
        {
            if (Remove != null)
            {
                Remove(child);
            }
        }

        public void OnProgress(string[] progress)
        {
            OnProgress(progress, false);
        }

        public void OnProgress(string[] progress, bool suppress)
        {
            if (Progress != null)
            {
                Progress(progress, suppress);
            }
        }

        /// <summary>
        /// Asks the listeners to select child.
        /// </summary>
        public void OnSelect(INode child)
        {
            if (Select != null)
            {
                Select(child);
            }
        }

        #endregion

        #region Clearing

        /// <summary>
        /// Disposes the children and the reader, so the node reads again on next use.
        /// </summary>
        internal virtual void FreeResources()
        {
            ArrayList children;
            lock (nodes)
            {
                children = new ArrayList(nodes);
                nodes.Clear();
            }
            foreach (INode child in children)
            {
                child.Dispose();
            }
            lock (synchNodesReaded)
            {
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
                nodesReaded = false;
            }
        }

        public virtual void Clear()
        {
            FreeResources();
        }

        public virtual void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            AbortReading();
            FreeResources();
            if (Disposed != null)
            {
                Disposed(this);
            }
        }

        #endregion
    }
}
