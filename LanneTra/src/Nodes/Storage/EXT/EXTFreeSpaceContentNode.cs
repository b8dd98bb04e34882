/*
 * Presents the free space of an EXT file system as a leaf node with a hex icon. Its properties are
 * named under the "Properties.EXT." resource prefix and grouped in the localized EXT category. The
 * node is never cleaned, does not minimize native memory and builds no reader, and its nested
 * generator creates it from a parent node and a storage wrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes;

namespace LanneTra.Nodes.Storage.EXT
{
    /// <summary>
    /// Provides properties and content retrieving mecahnism for EXT file system free space presentation.
    /// </summary>
    [NodeType("FS")]
    [NodeType("EXT")]
    [NodeType("FreeSpace")]
    public class EXTFreeSpaceContentNode : StorageFileNode
    {
        /// <summary>
        /// Localized header read once at type initialization and available to subclasses through
        /// this protected static field.
        /// </summary>
        protected static string strFreeSpacesSearch = BaseContainerNode.resourceManager.GetHeader("Nodes.FreeSpacesSearch"); 

        public EXTFreeSpaceContentNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }
        
        public override string IconName
        {
            get
            {
                return "hex";
            }
        }

        /// <summary>
        /// Returned to the base class as the resource-key prefix for EXT property names.
        /// </summary>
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
                return BaseContainerNode.resourceManager.GetHeader("Properties.Category.EXT");
            }
        }
      
        public override bool IsContainer
        {
            get
            {
                return false;                   //never container
            }
        }      

        protected override bool CanBeCleaned
        {
            get
            {
                return false;
            }
        }

        protected override bool MinimizeNativeMemory
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This function does nothing for this class, because no addtional data can be get here.
        /// </summary>
        protected override IReader CreateReader()
        {
            return null;
        }

        public class EXTFreeSpaceContentNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new EXTFreeSpaceContentNode(parent, storage);
            }
        }
    }
}
