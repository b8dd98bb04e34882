/*
 * Represents the free space content of a FAT file system as a leaf node, shown with the hex icon.
 * It has no reader, cannot be cleaned and turns MinimizeNativeMemory off. Its property names and
 * default category come from the FAT resource entries. The nested generator builds it from a
 * StorageWrapper.
 */
using LanneTra.NativeWrappers;
using UtilsLib.Native;
using LanneTra.Nodes;
using LanneTra;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.FAT
{
    [NodeType("FAT"), NodeType("FS"), NodeType("FreeSpace") ]
    public class FATFreeSpaceContentNode : StorageFileNode
    {
        public override string IconName
        {
            get
            {
                return "hex";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.FAT.";		//NOXLATE
            }
        }

        internal override string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.FAT"); }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }

        protected override bool CanBeCleaned
        {
            get
            {
                return false;
            }
        }

        public FATFreeSpaceContentNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class FATFreeSpaceContentNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FATFreeSpaceContentNode(parent, storage);
            }
        }

        /// <summary>
        /// Header text looked up once when the type is initialized; protected access makes it
        /// visible to subclasses.
        /// </summary>
        protected static string strFreeSpacesSearch = resourceManager.GetHeader("Nodes.FreeSpacesSearch");

        protected override IReader CreateReader()
        {
            return null;
        }
        protected override bool MinimizeNativeMemory
        {
            get
            {
                return false;
            }
        }
    }
}
