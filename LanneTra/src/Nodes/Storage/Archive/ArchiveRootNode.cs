/*
 * Root node for archive storages, sharing its grid sorting and column set with ArchiveFolderNode.
 * It builds its children through a reader that orders them with ArchiveFolderNode.SortNodes.
 * File-attribute properties are moved into one attributes category. The static constructor maps
 * eleven attribute property names to AttributesCategory, and CreatePropertySpec consults that map
 * for every property before delegating to the base class.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Archive
{
    [NodeType("Archive")]
    public class ArchiveRootNode: StorageFolderNode,IGridNode
    {
        static Dictionary<string, string> categoriesMap = new Dictionary<string, string>();

        /// <summary>
        /// Localized header used as the category for every attribute property in categoriesMap.
        /// </summary>
        internal static string AttributesCategory = resourceManager.GetHeader("Properties.Archive.archive_attributes");
        
        /// <summary>
        /// Factory that builds an ArchiveRootNode for a given parent and storage.
        /// </summary>
        public class ArchiveRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ArchiveRootNode(parent, storage);
            }
        }

        public ArchiveRootNode(INode parent,StorageWrapper storage)
            : base(parent, storage)
        { 
            
        }

        /// <summary>
        /// Swaps in the reader whose SortNodes applies archive-folder ordering.
        /// </summary>
        protected override IReader CreateReader()
        {
            return new ArchiveRootNodeReader(this);
        }

        public override string IconName
        {
            get
            {
                return "archive";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Archive.";
            }
        }

        /// <summary>
        /// Every property takes its category from categoriesMap; names not listed keep the one
        /// passed in.
        /// </summary>
        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object paramVal = val;
            string paramCategory = category;

            // TryGetValue writes null to paramCategory on a miss, which is why the passed-in
            // category has to be assigned again.
            if (!categoriesMap.TryGetValue(propertyName, out paramCategory))
                paramCategory = category;
            return base.CreatePropertySpec(propertyName, paramCategory, paramVal);
        }

        /// <summary>
        /// Static field initializers run before this body, so categoriesMap and AttributesCategory
        /// already hold their values when the Add calls run; a duplicate key here would make Add
        /// throw.
        /// </summary>
        static ArchiveRootNode()
        {
            categoriesMap.Add("archive_atr_archive", AttributesCategory);
            categoriesMap.Add("archive_atr_compressed", AttributesCategory);
            categoriesMap.Add("archive_atr_encrypted", AttributesCategory);
            categoriesMap.Add("archive_atr_hidden", AttributesCategory);
            categoriesMap.Add("archive_atr_readonly", AttributesCategory);
            categoriesMap.Add("archive_atr_system", AttributesCategory);
            categoriesMap.Add("archive_atr_offline", AttributesCategory);
            categoriesMap.Add("archive_atr_sparse", AttributesCategory);
            categoriesMap.Add("archive_atr_indexed", AttributesCategory);
            categoriesMap.Add("archive_atr_temporary", AttributesCategory);
            categoriesMap.Add("archive_atr_reparse", AttributesCategory);
        }

        #region IGridNode Members

        public ISortingValueCreator SortingValueCreator
        {
            // Both values come from ArchiveFolderNode, so the root and folder grids sort and show
            // columns the same way.
            get { return ArchiveFolderNode.soringValueCreator; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return ArchiveFolderNode.propertiesColumnsNames; }
        }

        #endregion

        internal class ArchiveRootNodeReader : StorageFolderNode.StorageFolderNodeReader
        {
            public ArchiveRootNodeReader(NodesLogic.StorageNode storageNode)
                : base(storageNode)
            {

            }

            protected override void SortNodes()
            {
                // Hands this node's child collection to ArchiveFolderNode's static sorter.
                ArchiveFolderNode.SortNodes(node.Nodes);
            }
        }
    }
}
