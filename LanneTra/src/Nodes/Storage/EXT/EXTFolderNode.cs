/*
 * Folder node for an EXT file system, tagged as a folder and as a file-system node. Its grid
 * column headers come from five size and time property names under "Properties.EXT.", and its
 * properties are grouped under the folder's own name. Attribute bits arrive as a "file_attributes"
 * stream and are expanded into the property bag. SortNodes reorders a child list so that folders
 * come before everything else.
 */
using System.Collections.Generic;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.EXT
{
    [NodeType("FSFolder")]
    [NodeType("FS")]
    [NodeType("EXT")]
    public class EXTFolderNode : FileCounterNode, IGridNode
    {
        public class EXTFolderNodeGenerator : IStorageNodeGenerator
        {
            // IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new EXTFolderNode(parent, storage);
            }
        }

        internal static GenSortingValueCreator<EXTFolderNode> sortingValueCreator = new GenSortingValueCreator<EXTFolderNode>(typeof(EXTFolderNode));
        internal static List<string> propertiesColumnsNames = new List<string>();
        private static string[] propertiesNames =
            new string[] 
            { 
                "file_size", 
                "allocated_size", 
                "creation_time", 
                "last_access_time", 
                "last_modification_time"
            };
        static EXTFolderNode()
        {
            foreach (string propertyName in propertiesNames)
            {
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.EXT." + propertyName));
            }
        }

        private uint attr = 0;

        public EXTFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        /// <summary>
        /// Stable partition done under a lock on the collection. For children [file a, folder b,
        /// file c, folder d] the result is [b, d, a, c], and the original order is kept within each
        /// group. Only EXTFolderNode instances and their subclasses count as folders.
        /// </summary>
        internal static void SortNodes(INodeCollection nodes)
        {
            lock (nodes)
            {
                INodeCollection dirCollection = new INodeCollection();
                INodeCollection other = new INodeCollection();
                foreach (INode node in nodes)
                    if (node is EXTFolderNode)
                        dirCollection.Add(node);
                    else other.Add(node);
                // The list is cleared and refilled inside the lock, so other code that also locks
                // on it never sees it half-rebuilt.
                nodes.Clear();
                nodes.AddRange(dirCollection);
                nodes.AddRange(other);
            }
        }
        internal override string PropertyResourcePrefics
        {
            get { return "Properties.EXT."; }
        }
        internal override string DefaultPropertyCategory
        {
            // Returning the node's Name makes the folder's own name the category its properties
            // appear under.
            get { return Name; }
        }
        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "file_attributes")
            {
                // This unboxing cast needs a boxed uint. The raw bits are kept in attr and also
                // handed to AttributesParser, which adds entries to this node's property bag.
                uint val = (uint)stream.Value;
                this.attr = val;
                AttributesParser.AddToPropertyBag(val, this.propertyBag);
            }
            else
            {
                base.ProcessStream(stream);
            }
        }

        #region IGridNode Members

        public ISortingValueCreator SortingValueCreator
        {
            get { return sortingValueCreator; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }
        #endregion
    }
}
