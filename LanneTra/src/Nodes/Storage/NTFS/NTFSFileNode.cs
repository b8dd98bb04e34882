using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NTFS
{
    /// <summary>
    /// File of an NTFS volume. Normally its children are the contents found by type detection;
    /// after SetAdvancedReading they are the file's NTFS attributes, "$DATA" among them.
    /// </summary>
    [NodeType("NTFS")]
    [NodeType("FS")]
    public class NTFSFileNode : DetectingFileNode, IGridNode, IAdvancedReading
    {
        internal class NTFSFileNodeReader : DetectingFileNodeReader
        {
            public NTFSFileNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// Advanced reading enumerates the file storage itself, without the detected type.
            /// </summary>
            protected override byte[] GetReadParams()
            {
                if (((NTFSFileNode)storageNode).advancedReading)
                {
                    return null;
                }
                return base.GetReadParams();
            }
        }

        public class NTFSFileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NTFSFileNode(parent, storage);
            }
        }

        private static NTFSSoringValueCreator soringValueCreator = new NTFSSoringValueCreator(typeof(NTFSFileNode));

        private bool advancedReading;

        public NTFSFileNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        protected override IReader CreateReader()
        {
            return new NTFSFileNodeReader(this);
        }

        /// <summary>
        /// An alternate data stream shown as a file is named "file:stream".
        /// </summary>
        public bool IsADS
        {
            get { return Name.IndexOf(':') != -1; }
        }

        /// <summary>
        /// Lists the attributes on the next read; children read before are dropped.
        /// </summary>
        public void SetAdvancedReading()
        {
            if (!advancedReading)
            {
                advancedReading = true;
                FreeResources();
            }
        }

        internal override string PropertyResourcePrefics
        {
            get { return "Properties.NTFS."; }
        }

        internal override string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.NTFS"); }
        }

        public ISortingValueCreator SortingValueCreator
        {
            get { return soringValueCreator; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return null; }
        }
    }
}
