using LanneTra.NodesLogic;
using UtilsLib;
using dorlafen.Interfaces;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.FAT
{
    /// <summary>
    /// Free-space area of a FAT file system, with FAT property names and category.
    /// </summary>
    [NodeType(NodesLogic.NodeType.FS)]
    [NodeType(NodesLogic.NodeType.FreeSpace)]
    [NodeType(NodesLogic.NodeType.FAT)]
    public class FATFreeSpaceNode : DetectingFileNode
    {

        #region FATFreeSpaceNode Constructor ---------------------
        public FATFreeSpaceNode(INode parent, StorageWrapper storage)
            :base(parent, storage)
		{
		}
        #endregion -----------------------------------------------------

        #region Overrided members -------------------------------------
        internal override string PropertyResourcePrefics { get { return "Properties.FAT."; } }
        internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.FAT"); } }
        /// <summary>
        /// Free space has no file name of its own, so the extension check is turned off.
        /// </summary>
        public override bool NeedExtensionCheck()
        {
            return false;
        }

        #endregion -------------------------

        #region FATFreeSpaceNodeGenerator class ---------------
        /// <summary>
        /// Factory for FAT free-space nodes; each call builds a new node over the given storage.
        /// </summary>
        public class FATFreeSpaceNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FATFreeSpaceNode(parent, storage);
            }
        }
        #endregion
    }
}
