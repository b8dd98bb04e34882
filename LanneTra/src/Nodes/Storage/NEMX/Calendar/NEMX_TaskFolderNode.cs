using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.NEMX.Calendar
{
    /// <summary>
    /// Task folder that always shows the task icon, whatever its storage type says.
    /// </summary>
    [NodeType(NodesLogic.NodeType.SkipItem)]
    [NodeType(NodesLogic.NodeType.NEMX)]
    public class NEMX_TaskFolderNode : NEMX_FolderNode
    {
        #region Constructor-----------------------------------------------------
        public NEMX_TaskFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }
        #endregion -----------------------------------------------------

        #region Properties ------------------------------------------------
        /// <summary>
        /// Overrides the icon the base constructor picked from the storage type, so the base switch
        /// has no effect on this node.
        /// </summary>
        public override string IconName
        {
            get
            {
                return "mailtasks";
            }
        }
        #endregion -----------------------------------------------------

        #region NEMX_TaskFolderNodeGenerator class -----------------
        /// <summary>
        /// Factory for task folders; each call builds a new node over the storage it is given.
        /// </summary>
        public class NEMX_TaskFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_TaskFolderNode(parent, storage);
            }
        }
        #endregion -----------------
    }
}
