/*
 * Represents an NFS or generic FS drive in the node tree. A generator creates it for a storage,
 * and its reader sorts the loaded children with the same ordering used for NFS folders. The stream
 * named "start_path" supplies the path exposed through IFilePath, and every other stream falls
 * through to the base handling.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.NFS
{
    #region NFSDriveNode
    [NodeType("NFS")]
    [NodeType("FS")]
    public class NFSDriveNode : FileCounterNode, IFilePath
    {
        #region NFSDriveNodeReader
        internal class NFSDriveNodeReader : StorageFolderNode.StorageFolderNodeReader
        {
            public NFSDriveNodeReader(StorageNode storageNode) : base(storageNode) { }
            /// <summary>
            /// Children are ordered with NFSFolderNode's sorting, so drives and folders list their
            /// contents the same way.
            /// </summary>
            protected override void SortNodes()
            {
                NFSFolderNode.SortNodes(node.Nodes);
            }
        }
        #endregion

        #region NFSDriveNodeGenerator
        public class NFSDriveNodeGenerator : IStorageNodeGenerator
        {

            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NFSDriveNode(parent, storage);
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// Stays empty until a "start_path" stream is processed; FilePath returns it unchanged.
        /// </summary>
        string filePath = "";

        public NFSDriveNode(INode parent, StorageWrapper storage) : base(parent, storage) { }
        public override string IconName { get { return "driveunknown"; } }
        protected override IReader CreateReader()
        {
            return new NFSDriveNodeReader(this);
        }
        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "start_path")
                filePath = stream.Value.ToString();
            else
                base.ProcessStream(stream);
        }

        #region IFilePath Members

        public string FilePath { get { return filePath; } }

        /// <summary>
        /// A drive is reported as a container, never as a single file.
        /// </summary>
        public bool IsFile { get { return false; } }

        #endregion
    }
    #endregion
}
