/*
 * Reads the records inside a file database stored on NTFS or FAT by handing the file node to the
 * matching reader, and appends a PseudoStreamNode named binary_file that wraps the result when
 * anything was read.
 */
namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
    using LanneTra.NodesLogic;
    using LanneTra.Nodes.Storage.NTFS;
    using LanneTra.Nodes.Storage.FAT;
    using LanneTra.Nodes.Storage;

    public class FileDatabaseDeeperReader : IDeeperReader
    {
        #region IDeeperReader Members

        public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
        {
            return ReadFileDatabaseNodes(owner, storageNode);
        }

        #endregion

        /// <summary>
        /// Returns null for any other node type; an empty collection from a reader is returned
        /// without the pseudo node.
        /// </summary>
        internal static INodeCollection ReadFileDatabaseNodes(INode owner, StorageNode storageNode)
        {
            INodeCollection result = null;
            
            if (storageNode is NTFSFileNode)
                result = NTFSFileDatabaseDeeperReader.ReadNTFSFileDatabaseNodes(owner, storageNode);

            if (storageNode is FATFileNode)
                result = FATFileDatabaseDeeperReader.ReadFATFileDatabaseNodes(owner, storageNode);

            if (result != null && result.Count > 0)
                result.Add(new PseudoStreamNode(owner, "binary_file", result));

            return result;
        }
    }
}
