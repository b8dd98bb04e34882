/*
 * Represents a drive in the file-system storage tree and works out whether the drive holds system
 * partitions for advanced analysis. While merging indexed children, its reader builds a Windows
 * AdvancedSaRootNode and raises HasSystemsOnDrive with the answer. It then either adds that node
 * as a child or disposes it. The drive node stores the answer in hasSmartAnalyzer, which
 * HasSmartAnalyzer reads. The drive's binary_file stream is exposed through the IFileStreamNode
 * members.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Smart_Analyser;
using UtilsLib.Generic;
using SessionsWrapper;

namespace LanneTra.Nodes.Storage.FS
{
    [NodeType("Drive")]
    [NodeType("FS")]
    public class FS_DriveNode: StorageNode, IFileStreamNode
    {
        public FS_DriveNode(INode parent, StorageWrapper storage)
            :base(parent, storage)
        {
        }

        protected override IReader CreateReader()
        {
            FS_DriveNodeReader reader = new FS_DriveNodeReader(this);
            reader.HasSystemsOnDrive += new HasSystemsOnDriveDelegate(FS_DriveNodeReader_HasSystemsOnDrive);
            return reader;
        }

        /// <summary>
        /// Called by the reader once the answer is known; it takes the same lock that
        /// HasSmartAnalyzer uses.
        /// </summary>
        void FS_DriveNodeReader_HasSystemsOnDrive(bool has)
        {
            lock (hasSmartAnalyzer)
            {
                hasSmartAnalyzer.Value = has;
            }
        }

        /// <summary>
        /// Detaches the handler before disposing; removing a new delegate for the same method and
        /// target unsubscribes the one added in CreateReader.
        /// </summary>
        public override void Dispose()
        {
            if (reader != null)
            {
                ((FS_DriveNodeReader)reader).HasSystemsOnDrive -= new HasSystemsOnDriveDelegate(FS_DriveNodeReader_HasSystemsOnDrive);
            }

            base.Dispose();
        }

        internal class FS_DriveNodeReader : StorageNodeReader
        {
            public event HasSystemsOnDriveDelegate HasSystemsOnDrive;

            AdvancedSaRootNode advancedSaRootNode;

            public FS_DriveNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// Any root node left from an earlier merge is removed from the children and disposed
            /// first, so repeated merges leave at most one.
            /// </summary>
            protected override void MergeIndexingAddMissingNodes()
            {
                if (advancedSaRootNode != null)
                {
                    lock (node.Nodes)
                    {
                        node.Nodes.Remove(advancedSaRootNode);
                    }
                    advancedSaRootNode.Dispose();
                    advancedSaRootNode = null;
                }

                advancedSaRootNode = new AdvancedSaRootNode(node, storageNode, AdvancedSaType.Windows);

                if (HasSystemsOnDrive != null)
                {
                    HasSystemsOnDrive(advancedSaRootNode.AdvancedSaManager.HasSystemPartitions);
                }

                // Only a drive with system partitions keeps the node: its content is merged, it
                // replaces any existing AdvancedSaRootNode child, and OnInsert is called for it.
                if (advancedSaRootNode.AdvancedSaManager.HasSystemPartitions)
                {
                    MergeIndexingWhileReading(advancedSaRootNode);

                    lock (node.Nodes)
                    {
                        foreach (INode child in node.Nodes)
                        {
                            if (child is AdvancedSaRootNode)
                            {
                                node.Nodes.Remove(child);
                                // The break ends the loop right after Remove, so enumeration never
                                // continues over the changed collection; only the first matching
                                // child is removed.
                                break;
                            }
                        }

                        node.Nodes.Add(advancedSaRootNode);
                        node.OnInsert(advancedSaRootNode);
                    }
                }
                else
                {
                    advancedSaRootNode.Dispose();
                    advancedSaRootNode = null;
                }

                base.MergeIndexingAddMissingNodes();
            }

            public override void Dispose()
            {
                if (advancedSaRootNode != null)
                {
                    advancedSaRootNode.Dispose();
                    advancedSaRootNode = null;
                }

                base.Dispose();
            }
        }

        public delegate void HasSystemsOnDriveDelegate(bool has);

        public class FS_DriveNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FS_DriveNode(parent, storage);
            }

            #endregion
        }

        /// <summary>
        /// Null means not yet known. A reference holder is used so the value can serve as a lock; a
        /// bool? cannot be locked on.
        /// </summary>
        ObjectRef<bool?> hasSmartAnalyzer = new ObjectRef<bool?>(null);

        public override string IconName
        {
            get
            {
                return "plugin";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.FS_Drive.";
            }
        }

        /// <summary>
        /// When no answer is stored and the children have not been read, this calls Read. Only the
        /// HasSystemsOnDrive handler sets the answer, so if it is still unknown afterwards an
        /// exception is thrown instead of guessing.
        /// </summary>
        public bool HasSmartAnalyzer
        {
            get 
            {
                bool read;
                lock (hasSmartAnalyzer)
                {
                    read = !hasSmartAnalyzer.Value.HasValue && !NodesReaded;
                }

                if (read)
                {
                    Read();
                }

                lock (hasSmartAnalyzer)
                {
                    if (!hasSmartAnalyzer.Value.HasValue)
                    {
                        throw new Exception("Can not define system partitions on drive");
                    }
                }

                return hasSmartAnalyzer.Value.Value;
            }
        }

        public RandomStreamWrapper GetFileRandomStream()
        {
            return (RandomStreamWrapper)Storage.OpenStream(NativeStreamNames.BinaryFile);
        }

        /// <summary>
        /// Opens the binary_file stream and wraps it in a RandomNStream; the wrapper opened here is
        /// disposed when the using block ends.
        /// </summary>
        public IStream GetFileStream()
        {
            using (RandomStreamWrapper sw = (RandomStreamWrapper)Storage.OpenStream(NativeStreamNames.BinaryFile))
            {
                return new RandomNStream(sw);
            }
        }

        public IStream GetFileStream(string streamName)
        {
            using (RandomStreamWrapper sw = (RandomStreamWrapper)Storage.OpenStream(streamName))
            {
                return new RandomNStream(sw);
            }
        }

        /// <summary>
        /// Drives provide no stream adapter reference; both overloads return null.
        /// </summary>
        public StreamAdapterRef GefFileStreamAdapterRef()
        {
            return null;
        }

        public StreamAdapterRef GefFileStreamAdapterRef(string streamName)
        {
            return null;
        }
    }
}
