using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
    /// <summary>
    /// Reads a database kept as a folder: the folder is mounted as a virtual folder first, then
    /// its children are rebuilt under the owner.
    /// </summary>
    public class FolderDatabaseDeeperReader : IDeeperReader
    {
        public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
        {
            return ReadFolderDatabaseNodes(owner, storageNode);
        }

        /// <summary>
        /// Returns null when the folder has no storage children.
        /// </summary>
        internal static INodeCollection ReadFolderDatabaseNodes(INode owner, StorageNode storageNode)
        {
            IVirtualFolderMounter mounter = storageNode as IVirtualFolderMounter;
            if (mounter != null && !mounter.VTFAdded)
            {
                mounter.MountVirtualFolder();
            }
            return SimpleDeeperReader.SimpleReadNodes(owner, storageNode);
        }
    }
}
