using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using dorlafen.Interfaces;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using LanneTra.PluginContexts;
using dorlafen.Interfaces.CaseDB;
using SessionsWrapper;

using UtilsLib.Generic;
using LanneTra.Utils;
using LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories;
using LanneTra.Nodes.Types;
using LanneTra.Nodes;
using UtilsLib.PropertyUtils;
using LanneTra.Sessions;

namespace LanneTra.NodesLogic
{
    public delegate void INodeCollectionDelegate   (INodeCollection nodes);

    public delegate void INodeDelegate             (INode node);

    public delegate void INodeErrorDelegate        (INode node, Exception ex);

    public delegate void INodeFlagDelegate         (INode node, bool flag);

    public delegate void INodeMessageDelegate      (INode node, string message);

    public delegate void StorageNodeDelegate       (StorageNode storageNode);

    public delegate void StorageNodeInitFirstDelegate (StorageNode storageNode, string url);

    public delegate void UpdatedCountsDelegate();

    public delegate void DetectedDelegate(IDetectingNode detectingNode);

    /// <summary>
    /// pageNumber identifies the page that results belongs to when detection results come in pages.
    /// </summary>
    public delegate void DetectResultPartDelegate(int pageNumber, List<IDetectingNode> results);

    /// <summary>
    /// totaly tells whether detection ran over all of the data.
    /// </summary>
    public delegate void DetectResultFinishedDelegate(bool totaly);

    public delegate void AddedChildsDelegate(INode node, INodeCollection childs);

    public delegate void CheckChangedDelegate(NodeCheckState state);

    /// <summary>
    /// Setting _continue to false asks the reader to stop sending children.
    /// </summary>
    public delegate void DeterminatedReadDelegate(IDeterminatedNode child,
                                                  ObjectRef<bool> _continue);

    /// <summary>
    /// Intermediate is the state of a node whose children are partly checked.
    /// </summary>
    public enum NodeCheckState
    {
        Unchecked,
        Checked,
        Intermediate
    }
    
    public enum NodeCategory : int
    {
        Unknown,
        Case,
        Hashes,
        Types,
        ImageFile
    }

    /// <summary>
    /// Exposes a node's underlying value as an untyped object.
    /// </summary>
    public interface IValueKeeper
    {
        #region Properties (1)
        object Value
        {
            get;
        }
        #endregion
    }

    public interface ITextInfoNode: INode
    {
        #region Properties (1)
        string TextInfo
        {
            get;
        }
        #endregion
    }

    public interface IAdvancedReading
    {
        #region Methods
        void SetAdvancedReading();
        #endregion
    }


    /// <summary>
    /// Builds the comparable key used to sort grid rows from raw cell data.
    /// </summary>
    public interface ISortingValueCreator
    {
        #region Methods (1)

        // Public Methods (1)

        IComparable CreateSortingValue(object data);

        #endregion Methods
    }

    public interface IGridNode
    {
        #region Properties (2)

        // Public Properties (2)

        ISortingValueCreator SortingValueCreator { get; }

        IEnumerable<string> PropertiesColumnsNames { get; }

        #endregion Properties
    }

    /// <summary>
    /// A node that marks a byte range, from StartPosition for Length bytes, inside the stream of
    /// FileStreamNode.
    /// </summary>
    public interface ISelectDataNode: INode
    {
        ulong StartPosition { get; }

        ulong Length { get; }

        IFileStreamNode FileStreamNode { get; }
    }

    public interface ISelectActionNode: INode
    {
        void DoSelect();
    }

    /// <summary>
    /// AddRef and FreeForCleaning are meant to be called in pairs to control when a node's data may
    /// be released.
    /// </summary>
    public interface ICleanableNode : INode
    {
        void               AddRef();
        void        FreeForCleaning();
    }

    /// <summary>
    /// Returns a filtered collection of nodes.
    /// </summary>
    public interface INodeFilter
    {
        INodeCollection FilterNodes(INodeCollection nodes);
    }

    /// <summary>
    /// Core evidence tree node. Its children are filled in by reading: Read, StartRead and
    /// BeginReRead load them, and NodesReaded and IsReading report progress.
    /// </summary>
    public interface INode : ICallUpdatable, ICallDisposable, ICallInsertRemove
    {
        #region Events (7)
        event AddedChildsDelegate AddedChilds;
        event INodeDelegate       ResetChilds;
        event INodeDelegate       ReadFinished;
        event INodeDelegate       UpdateIcon;
        event INodeDelegate       UpdateColor;
        event INodeErrorDelegate  Error;
        event CheckChangedDelegate CheckChange;

        #endregion

        #region Properties (22)
        bool         IsChecked { get; }
        NodeCheckState CheckState { get; }
        INode          Parent { get; }
        string         URL { get; }
        string         Path { get; }

        bool           IsContainer { get; }
        NodeCategory   Category { get; }

        /// <summary>
        /// NodesReaded becomes true after the children have been read; Nodes may be incomplete
        /// before then.
        /// </summary>
        bool           NodesReaded { get; }
        bool           IsReading { get; }

        INodeCollection Nodes { get; }

        string     Name { get; }

        string URLName { get; }

        string NamePath { get; }

        bool     IsDisposed { get; }

        /// <summary>
        /// A node can be partly cleared without being disposed, so check both flags.
        /// </summary>
        bool IsPartialyCleared { get; }

        string     IconName { get; }

        Color      Color { get; }

        Color      BackgroundColor { get; }

        PropertyBag PropertyBag { get; }

        bool        CanView { get; }

        bool        Navigated { get; set; }

        bool        HasSkipFlag { get; }
        
        #endregion Properties

        #region Methods (6)

        // Public Methods (6)
        void WaitEndReading();
        void Read();
        /// <summary>
        /// AbortReading signals the read to stop; AbortReadingWithWait also blocks until it has
        /// stopped.
        /// </summary>
        void AbortReading();
        void AbortReadingWithWait();
        void WaitPauseAbort();
        void Clear();

        #endregion Methods

        void BeginReRead();

        void StartRead();
        
        /// <summary>
        /// Check CanStopRead before calling StopRead.
        /// </summary>
        bool CanStopRead { get; }

        void StopRead();

        /// <summary>
        /// Sets the check state of this node and its children to the given value.
        /// </summary>
        void UpdateChecks(bool state);

    }

    /// <summary>
    /// Walks down the tree until a node with the given urlName is found.
    /// </summary>
    internal interface INavigateTillFoundNode: INode
    {
        INode NavigateTillFound(string urlName);
    }

    public interface IStorageNodeGenerator
    {
        StorageNode CreateNode(INode parent, StorageWrapper storage);
    }

    public interface IStorageNodeGeneratorForChain
    {
        StorageNode CreateNodeForChain(INode parent, StorageWrapper storage);
    }

    public interface IURLConvertor
    {
        Type[] NodeTypes { get; }
        /// <summary>
        /// May replace both the URL and the node through its ref parameters. NodeTypes lists the
        /// node types it handles.
        /// </summary>
        void Convert(ref string URL, ref INode node, IURLConvertorParameter param);
    }

    public interface IDeterminatedNode: INode
    {
        /// <summary>
        /// Reads children one at a time through childsSender, which can cancel the read.
        /// </summary>
        void DeterminatedRead(DeterminatedReadDelegate childsSender);
    }

    public interface IFileStreamNode: INode
    {
        /// <summary>
        /// Gives several ways to get the same data: a random-access stream, a sequential stream, or
        /// an adapter reference, each optionally for a named stream.
        /// </summary>
        RandomStreamWrapper      GetFileRandomStream();
        IStream                  GetFileStream();
        StreamAdapterRef         GefFileStreamAdapterRef();
        IStream                  GetFileStream(string streamName);
        StreamAdapterRef         GefFileStreamAdapterRef(string streamName);
    }

    public interface IIndexedFolderNode: INode
    {
        /// <summary>
        /// BelongsToIndexCheckpoint is separate from Indexed, so a folder can be indexed without
        /// belonging to a checkpoint.
        /// </summary>
        bool         Indexed     { get; }
        bool         BelongsToIndexCheckpoint { get; }
    }

    public interface IIndexedItemNode: INode
    {
        bool         ItemIndexed { get; }

        IndexResultData IndexResult { get; }

        bool         IsPersist { get; }
    }

    public interface IExistenceDataCounter: INode
    {
        /// <summary>
        /// Counts child data with the given existence status.
        /// </summary>
        int ExistenceDataCount(ExistStatus existStatus);
    }

    public interface IHasSmartAnalyzerNode
    {
        bool HasSmartAnalyzer { get; }
    }

    /// <summary>
    /// A node that receives file type detection results: the types, a thumbnail and the size are
    /// set together by SetDetectData, and Detected is raised for it.
    /// </summary>
    public interface IDetectingNode: INode
    {
        bool               IsP2cStorage { get; }

        bool               IsDetected { get; }

        event DetectedDelegate Detected;

        IEnumerable<string>  StrTypes { get; }
        IEnumerable<int>     Types { get; }
        Image              Thumbnail { get; }
        long                      Size { get; }
        void               SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, long size);
    }

    /// <summary>
    /// Delivers detection results page by page. GetPage asks for a page, which arrives through
    /// DetectResultPart, and CurrentPageCount is the number of pages available so far.
    /// </summary>
    public interface IPartialDetectManager: IDetectManager
    {
        event DetectResultPartDelegate DetectResultPart;
        event DetectResultFinishedDelegate DetectResultFinished;

        void GetPage(int pageNumber);

        int CurrentPageCount { get; }
    }
    
    public interface IUpdatedCountsNode: INode
    {
        event UpdatedCountsDelegate UpdatedCounts;
    }

    /// <summary>
    /// ContextData is meaningful only when HasContextData is true.
    /// </summary>
    public interface IContextNode: INode
    {
        LanneTra.NativeWrappers.Connection    Connection { get; }

        bool                   HasContextData { get; }

        ContextData            ContextData { get; }
    }

    /// <summary>
    /// Wraps another node; Node is the wrapped node and StorageNode is the storage it belongs to.
    /// </summary>
    public interface IDecoratedNode: INode
    {
        INode                  Node { get; }

        StorageNode            StorageNode { get; }
    }

    /// <summary>
    /// Mounts virtual folders, with either the default plugins or a given list. CheckVFMPlugins
    /// narrows a plugin list, and AllowVFM tells whether mounting is allowed.
    /// </summary>
    public interface IVirtualFolderMounter: INode
    {
        bool MountVirtualFolder();

        bool MountVirtualFolder(List<string> vfmPlugins);
        
        void RemoveVirtualFolder();

        List<string> CheckVFMPlugins(List<string> pluginNames);

        void AddDetectedVirtualFolder(List<string> pluginNames);

        bool AllowVFM { get; }

        bool VTFAdded { get; }
    }

    public interface IAdvancedSaManagerProvider
    {
        IAdvancedSaManager AdvancedSaManager { get; }
    }

    /// <summary>
    /// The reading part of INode on its own, with the same Read, StartRead, Abort and Stop rules.
    /// </summary>
    public interface IReader: IDisposable
    {
        #region Properties (1)

        bool IsReading { get; }

        #endregion Properties

        #region Methods (7)

        // Public Methods (7)

        void WaitEndReading();

        void Read();

        void StartRead();

        void AbortReading();

        void AbortReadingWithWait();

        void WaitPauseAbort();

        void StopRead();

        #endregion Methods
    }
}

namespace LanneTra.Nodes.Storage.NFS
{
    public interface IFolderDisk: LanneTra.NodesLogic.INode
    {
        bool IsFolderDisk { get; }
    }
}

namespace LanneTra.Parsers
{
    /// <summary>
    /// ReadBuffer reads portionCount portions of portionSize bytes each; ReadToEnd returns the
    /// remaining data as text.
    /// </summary>
    public interface IBufferReader
    {
        byte[] ReadBuffer(int portionSize, int portionCount);
        string ReadToEnd();
    }

    /// <summary>
    /// Search expression operators, positional from And = 0.
    /// </summary>
    public enum OperatorType: int
    {
        And,
        Not,
        Or
    }
}

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// A named native value whose type is given by FormatId. Attributes are looked up by name, and
    /// HasAttribute should be checked before GetAttribute.
    /// </summary>
    public interface IStreamValue: IDisposable
    {
        #region Properties (4)

        // Public Properties (4)

        string Name { get; }

        object Value { get; }

        StreamFormatType FormatId { get; }

        bool IsProperty { get; }

        #endregion Properties

        #region Methods (2)

        bool HasAttribute(string name);

        string GetAttribute(string name);

        #endregion Methods
    }
}
