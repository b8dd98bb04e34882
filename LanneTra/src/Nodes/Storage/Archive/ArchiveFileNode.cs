/*
 * Tree node for an archive file. Its nested generator creates it from a storage wrapper, and it is
 * tagged with the "Archive" and "FS" node types. Its property name list is empty, so the grid
 * column list it exposes is empty too. Its properties are looked up in resources under the
 * "Properties.Archive." prefix.
 */
using System;
using System.Collections.Generic;

using LanneTra.NativeWrappers;


namespace LanneTra.Nodes.Storage.Archive
{
    [LanneTra.NodesLogic.NodeType("Archive")]
    [LanneTra.NodesLogic.NodeType("FS")]
    public class ArchiveFileNode : DetectingFileNode, LanneTra.NodesLogic.IGridNode
    {
        public class ArchiveFileNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
        {
            // IStorageNodeGenerator Members
            public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
            {
                return new ArchiveFileNode(parent, storage);
            }
        }

        private static GenSortingValueCreator<ArchiveFolderNode> soringValueCreator = new GenSortingValueCreator<ArchiveFolderNode>(typeof(ArchiveFileNode));
        private static String[] propertiesNames = new String[] { };
        private static List<string> propertiesColumnsNames = new List<string>();
        
        /// <summary>
        /// Turns each property name into a column header through the shared resourceManager;
        /// because the name array is empty, this loop adds nothing.
        /// </summary>
        static ArchiveFileNode()
        {
            foreach (string propertyName in propertiesNames)
            {
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Archive." + propertyName));
            }
        }

        public ArchiveFileNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }


        /// <summary>
        /// Prefix placed before a property name when its display text is looked up in resources.
        /// </summary>
        internal override string PropertyResourcePrefics
        {
            get { return "Properties.Archive."; }
        }

        #region IGridNode Members
        public LanneTra.NodesLogic.ISortingValueCreator SortingValueCreator
        {
            get { return soringValueCreator; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }
        #endregion

    }
}
