/*
 * Represents a file inside a storage as a tree node. It opens the file's content streams by name,
 * with the mount stream as the default, and fills its four timestamps and deleted flag from the
 * named property streams passed to ProcessStream. It picks a display color from index state.
 * Children are read by a nested reader that appends a pseudo stream node and may tell the parent
 * container about the insert. A converted text node is created lazily on first request, through
 * the case's find processor and the model's storage node factory, and is disposed together with
 * this node.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes;
using LanneTra.Nodes.Types;
using dorlafen.Interfaces.CaseDB;
using dorlafen.Interfaces;
using System.ComponentModel;
using SessionsWrapper;

namespace LanneTra.Nodes.Storage
{
    public class StorageFileNode : StorageNode, IFileStreamNode, IDatesProperty
    {
        /// <summary>
        /// Factory handed to the storage node factory so it can build file nodes without knowing
        /// this type; nodes built here have plugin processing enabled.
        /// </summary>
        public class StorageFileNodeGenerator: IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new StorageFileNode(parent, storage);
            }
        }

        /// <summary>
        /// Delegates to the three-argument constructor with plugin processing enabled.
        /// </summary>
        public StorageFileNode(INode parent, StorageWrapper storage)
            :this( parent, storage, true)
        {
        }
        /// <summary>
        /// Name of the stream that holds the file's own content; used by the parameterless stream
        /// accessors, the adapter ref, the pseudo stream child and StreamNameForAcquire.
        /// </summary>
        protected string MountStreamName = "binary_file";
        
        protected bool pluginProsessingEnable = true;

        public StorageFileNode(INode parent, StorageWrapper storage, bool pluginProsessingEnable)
            : base(parent, storage)
        {
            this.pluginProsessingEnable = pluginProsessingEnable;
        }

        /// <summary>
        /// Returns the opened stream as is, so the caller owns it and must dispose it.
        /// </summary>
        public RandomStreamWrapper GetFileRandomStream()
        {
            return (RandomStreamWrapper)Storage.OpenStream(MountStreamName);
        }

        /// <summary>
        /// Wraps the mount stream in a RandomNStream; the RandomStreamWrapper opened here is
        /// disposed when the using block ends, after the RandomNStream has been built from it.
        /// </summary>
        public IStream GetFileStream()
        {
            using (RandomStreamWrapper st = (RandomStreamWrapper)Storage.OpenStream(MountStreamName))
            {
                return 
                    new RandomNStream(st);
            }
        }

        /// <summary>
        /// Same as the parameterless overload but for any named stream of this storage; the cast
        /// throws if the storage returns a stream of another type.
        /// </summary>
        public IStream GetFileStream(string streamName)
        {
            using (RandomStreamWrapper st = (RandomStreamWrapper)this.Storage.OpenStream(streamName))
            {
                return
                    new RandomNStream(st);
            }
        }

        /// <summary>
        /// The adapter ref pairs the mount stream name with this node's URL; the overload below
        /// does the same for a caller-chosen stream name.
        /// </summary>
        public StreamAdapterRef GefFileStreamAdapterRef()
        {
            return Storage.CreateStreamAdapterRef(MountStreamName, URL);
        }

        public StreamAdapterRef GefFileStreamAdapterRef(string streamName)
        {
            return Storage.CreateStreamAdapterRef(streamName, URL);
        }

        /// <summary>
        /// Maps the date streams onto the timestamp fields. A value that is not a DateTimeCaster,
        /// including null, gives a DateTime of zero ticks (1 January 0001) instead. Unknown stream
        /// names fall through to the base class.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case "creation_time":
                    if (stream.Value is DateTimeCaster)
                    {
                        creationTime = (DateTimeCaster)stream.Value;
                    }
                    else
                    {
                        creationTime = new DateTimeCaster(new DateTime(0));
                    }
                    break;
                case "last_access_time":
                    if (stream.Value is DateTimeCaster)
                    {
                        lastAccessTime = (DateTimeCaster)stream.Value;
                    }
                    else
                    {
                        lastAccessTime = new DateTimeCaster(new DateTime(0));
                    }
                    break;
                case "last_modification_time":
                    if (stream.Value is DateTimeCaster)
                    {
                        lastModificationTime = (DateTimeCaster)stream.Value;
                    }
                    else
                    {
                        lastModificationTime = new DateTimeCaster(new DateTime(0));
                    }
                    break;
                case "last_change_time":
                    if (stream.Value is DateTimeCaster)
                    {
                        changeTime = (DateTimeCaster)stream.Value;
                    }
                    else
                    {
                        changeTime = new DateTimeCaster(new DateTime(0));
                    }
                    break;
                // The value is unboxed directly, so anything other than a boxed bool throws
                // InvalidCastException.
                case "is_deleted":
                    isDeleted = (bool)stream.Value;
                    break;
                default:
                    base.ProcessStream(stream);
                    break;
            }
        }

        /// <summary>
        /// When false, the reader still adds the pseudo stream child but skips the parent's
        /// OnInsert notification.
        /// </summary>
        private bool insertMode = true;
        public bool InsertMode
        {
            get
            {
                return insertMode;
            }

            set
            {
                insertMode = value;
            }
        }

        internal class StorageFileNodeReader : StorageNodeReader
        {
            public StorageFileNodeReader(StorageNode storageNode)
                :base(storageNode)
            {
            }

            /// <summary>
            /// Runs the base read first, then appends a pseudo stream node for the mount stream,
            /// but only if the base produced at least one child. The node list is locked across
            /// both the count check and the add, so no other thread can change the count between
            /// them.
            /// </summary>
            protected override void ReadNodes()
            {
                base.ReadNodes();
                bool inserted = false;

                lock(node.Nodes)
                {
                    if (node.Nodes.Count > 0)
                    {
                        node.Nodes.Add(new PseudoStreamNode(storageNode, ((StorageFileNode)node).MountStreamName));
                        inserted = true;
                    }
                }

                // The parent is notified outside the lock; the cast throws if a non-null parent is
                // not a BaseContainerNode.
                if (inserted && ((StorageFileNode)node).insertMode && node.Parent != null)
                {
                    ((BaseContainerNode)node.Parent).OnInsert(node);
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can name another stream; here it is the mount stream.
        /// </summary>
        public virtual string StreamNameForAcquire
        {
            get
            {
                return MountStreamName;
            }
        }

        /// <summary>
        /// Set only from the is_deleted stream; read by Color.
        /// </summary>
        protected bool isDeleted = false;
        private LanneTra.NativeWrappers.DateTimeCaster creationTime;
        private LanneTra.NativeWrappers.DateTimeCaster lastAccessTime;
        private LanneTra.NativeWrappers.DateTimeCaster lastModificationTime;
        private LanneTra.NativeWrappers.DateTimeCaster changeTime;

        public LanneTra.NativeWrappers.DateTimeCaster CreationTime
        {
            get { return creationTime; }
        }
        public LanneTra.NativeWrappers.DateTimeCaster LastAccessTime
        {
            get { return lastAccessTime; }
        }
        public LanneTra.NativeWrappers.DateTimeCaster LastModificationTime
        {
            get { return lastModificationTime; }
        }
        public LanneTra.NativeWrappers.DateTimeCaster ChangeTime
        {
            get { return changeTime; }
        }

        private StorageNode convertedTextNode = null;
        private object convertedTextNodeSync = new object();

        /// <summary>
        /// Created on first access under convertedTextNodeSync, so concurrent callers get one
        /// instance. If lookup or creation throws, any storage obtained so far is disposed and the
        /// exception rethrown. This leaves the field null, so a later access tries again.
        /// </summary>
        public StorageNode ConvertedTextNode
        {
            get
            {
                lock (convertedTextNodeSync)
                {
                    if (convertedTextNode == null)
                    {
                        StorageWrapper convertedTextStorage = null;
                        try
                        {
                            convertedTextStorage = connection.FindProcessor.GetConvertedTextStorage(this);

                            convertedTextNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(convertedTextStorage.StorageType, this, convertedTextStorage);
                        }
                        catch
                        {
                            if (convertedTextStorage != null)
                            {
                                convertedTextStorage.Dispose();
                            }

                            throw;
                        }
                    }

                    return convertedTextNode;
                }
            }
        }

        /// <summary>
        /// Reads the field without taking the lock, so it reports only whether creation has already
        /// finished.
        /// </summary>
        public bool HasAlreadyConvertedTextNode
        {
            get
            {
                return convertedTextNode != null;
            }
        }

        /// <summary>
        /// Checks run in this order. An index result with ExternalLink above zero gives the hashed
        /// color, and any other index result gives the indexed color. Without one, a parent storage
        /// node that is indexed gives the added-after-indexing color. Failing that, the deleted
        /// flag gives the deleted color, and otherwise the default is used.
        /// </summary>
        public override System.Drawing.Color Color
        {
            get
            {
                if (indexResult != null)
                {
                    if (indexResult.ExternalLink > 0)
                    {
                        return Model.Model.MainModel.Config.HashedItemColor;
                    }

                    return Model.Model.MainModel.Config.IndexedItemColor;
                }
                else
                {
                    StorageNode storageNode = Parent as StorageNode;

                    if (storageNode != null && indexResult == null && storageNode.Indexed)
                    {
                        return Model.Model.MainModel.Config.AddedAfterIndexingItemColor;
                    }

                    if (isDeleted)
                    {
                        return Model.Model.MainModel.Config.DeletedItemColor;
                    }
                }

                return Model.Model.MainModel.Config.DefaultItemColor;
            }
        }

        protected override IReader CreateReader()
        {
            return new StorageFileNodeReader(this);
        }

        public virtual bool CanBeCounted
        {
            get
            {
                return true;
            }
        }

        public override bool CanContainSortedItems
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Base disposal runs first, then the lazily created converted text node is disposed and
        /// cleared so HasAlreadyConvertedTextNode turns false.
        /// </summary>
        public override void  Dispose()
        {
            base.Dispose();

            if (convertedTextNode != null)
            {
                convertedTextNode.Dispose();
                convertedTextNode = null;
            }
        }

        /// <summary>
        /// Returned by reference from AdvancedPropertyBags, so callers add and remove bags on this
        /// same dictionary.
        /// </summary>
        protected Dictionary<string, ICustomTypeDescriptor> advancedProperties = new Dictionary<string, ICustomTypeDescriptor>();

        public override Dictionary<string, ICustomTypeDescriptor> AdvancedPropertyBags
        {
            get
            {
                return advancedProperties;
            }
        }

        /// <summary>
        /// Both flags follow the stored result after the base sets it: a null result marks the node
        /// as added later and as having unindexed children.
        /// </summary>
        protected override void SetIndexResult(IndexResultData indexResult)
        {
            base.SetIndexResult(indexResult);

            HasNotIndexedChilds = this.indexResult == null;
            AddedLater = this.indexResult == null;
        }
    }
}
