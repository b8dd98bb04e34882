/*
 * Represents an EXT file system root as a node tagged with types "FS" and "EXT", whose child
 * reading goes through a nested reader. That reader sorts the loaded children with the folder
 * node's static sort, so a root lists its contents in the same order as a folder. A nested
 * generator builds instances from a parent and a storage wrapper.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.Resources;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.EXT
{
    [NodeType("FS"), NodeType("EXT")]
    public class EXTRootNode : FileCounterNode, IGridNode
    {
        public EXTRootNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        protected override IReader CreateReader()
        {
            return new EXTRootNodeReader(this);
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.EXT.";
            }
        }

        internal override string DefaultPropertyCategory
        {
            get
            {
                return resourceManager.GetHeader("Properties.Category.EXT");
            }
        }

        public override string IconName
        {
            get
            {
                return "filesystem";
            }
        }

        public ISortingValueCreator SortingValueCreator
        {
            get
            {
                // Only a root nested directly under another EXT root borrows the folder node's
                // sorting; a top-level root returns null.
                if (Parent is EXTRootNode)
                    return EXTFolderNode.sortingValueCreator;
                else
                    return null;
            }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get
            {
                // Uses the same parent check as SortingValueCreator, so the grid columns and the
                // sorting are either both supplied or both null.
                if (Parent is EXTRootNode)
                    return EXTFolderNode.propertiesColumnsNames;
                else
                    return null;
            }
        }
        
        public class EXTRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new EXTRootNode(parent, storage);
            }
        }

        internal class EXTRootNodeReader : FileCounterNodeReader
        {
            public EXTRootNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }
            
            protected override void SortNodes()
            {
                // Orders the children already loaded into node.Nodes by the same rule used for
                // folder contents.
                EXTFolderNode.SortNodes(node.Nodes);
            }
        }
    }
}
