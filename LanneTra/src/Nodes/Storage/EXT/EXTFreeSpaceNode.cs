using LanneTra.NodesLogic;
using UtilsLib;
using dorlafen.Interfaces;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.EXT
{
    /// <summary>
    /// Free-space area of an EXT file system, shown as a file node with EXT property names and
    /// category.
    /// </summary>
    [NodeType(NodesLogic.NodeType.EXT)]
    [NodeType(NodesLogic.NodeType.FreeSpace)]
    [NodeType(NodesLogic.NodeType.FS)]
    public class EXTFreeSpaceNode : DetectingFileNode
    {
        #region EXTFreeSpaceNode ---------------------------
        public EXTFreeSpaceNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
		{
		}
        #endregion -----------------------------------------------------

        #region Properties ---------------------
        /// <summary>
        /// Property resource keys for this node are looked up under this prefix.
        /// </summary>
        internal override string PropertyResourcePrefics { get { return "Properties.EXT."; } }
        internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.EXT"); } }
        #endregion ---------------------

        #region DetectingFileNode overrided members --------------------
        /// <summary>
        /// Free space is not a named file, so checking its extension would mean nothing; returning
        /// false skips that check.
        /// </summary>
        public override bool NeedExtensionCheck()
        {
            return false;
        }

        #endregion -------------------------

        #region EXTFreeSpaceNodeGenerator class ---------------
        public class EXTFreeSpaceNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new EXTFreeSpaceNode(parent, storage);
            }
        }
        #endregion -------------------------

    }
}
