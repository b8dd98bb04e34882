using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.NTFS
{
    /// <summary>
    /// The content of unallocated space, of any file system: listed and viewed as a file, not shown in the tree.
    /// </summary>
    public class NTFSFreeSpaceContentGuiFactory : StorageFileGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
