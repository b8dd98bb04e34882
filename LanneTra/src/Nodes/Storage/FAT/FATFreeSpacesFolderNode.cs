/*
 * Folder node for FAT free-space storages, with a mode fixed at construction by the storage type.
 * A type ending in "Detected" shows the "types" icon and exposes the size, cluster and sector grid
 * columns; any other type shows "filesystem_free" and returns no column list. Its reader overrides
 * extended progress: it decodes a binary progress record and reports either an item count or a
 * percentage through node.OnProgress.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using P2CTypes;
using System.IO;

namespace LanneTra.Nodes.Storage.FAT
{
    [NodeType("FS")]
    [NodeType("FAT")]
    [NodeType("FreeSpace")]
    public class FATFreeSpacesFolderNode : StorageFolderNode, IGridNode
    {
        public class FATFreeSpacesFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FATFreeSpacesFolderNode(parent, storage);
            }
        }

        /// <summary>
        /// Resource key suffixes under "Properties.FAT."; they are localized into
        /// propertiesColumnsNames by the static constructor.
        /// </summary>
        static string[] propertiesNames = new string[] 
        {
            "size",
            "cluster",
            "sector"
        };

        internal static List<string> propertiesColumnsNames = new List<string>();
        
        protected static string strFreeSpacesSearch = resourceManager.GetHeader("Nodes.FreeSpacesSearch");
        bool detectedItems;

        static FATFreeSpacesFolderNode()
        {
            foreach (string name in propertiesNames)
            {
                propertiesColumnsNames.Add(NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.FAT." + name));
            }
        }         

        public FATFreeSpacesFolderNode(INode parent, StorageWrapper storage) 
            : base(parent, storage)
        {
            // Example: a storage type ending in "Detected" sets this flag; the check is
            // case-sensitive.
            detectedItems = storageType.EndsWith("Detected");
        }

        protected override IReader CreateReader()
        {
            return new FATFreeSpacesFolderNodeReader(this);
        }

        public override bool AllowVFM
        {
            get
            {
                return false;
            }
        }


        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.FAT.";
            }
        }

        internal override string DefaultPropertyCategory
        {
            get
            {
                // The header is looked up again on every read of this property.
                return NodesLogic.BaseContainerNode.resourceManager.GetHeader("Properties.Category.FAT");
            }
        }
        
        public override string IconName
        {
            get
            {
                if (detectedItems)
                {
                    return "types";
                }
                return "filesystem_free";
            }
        }

        #region IGridNode Members

        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get 
            {
                // Plain free-space folders return null instead of a column list.
                if (!detectedItems)
                    return null;
                return propertiesColumnsNames;
            }
        }

        #endregion

        internal class FATFreeSpacesFolderNodeReader: StorageFolderNode.StorageFolderNodeReader
        {
            public FATFreeSpacesFolderNodeReader(NodesLogic.StorageNode storageNode)
                :base(storageNode)
            { 
                
            }

            /// <summary>
            /// Reads the record only when CanProgress lets progress continue.
            /// </summary>
            protected override void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
            {
                if (CanProgress(ref continue_))
                {
                    using (MemoryStream memStream = new MemoryStream(buffer))
                    {
                        using (BinaryReader reader = new BinaryReader(memStream))
                        {
                            // Record layout: a leading Int32 that is skipped, then an Int64
                            // current count and an Int64 total.
                            reader.ReadInt32();
                            long current = reader.ReadInt64();
                            long total = reader.ReadInt64();

                            string[] param = null;
                            // A total of zero means no known end, so the raw processed count is
                            // shown and no division happens.
                            if (total == 0)
                            {
                                param = new string[] { strProcessingItems, "", current.ToString() };
                            }
                            else
                            {
                                // Multiplying by 100.0 first works in double, which keeps large
                                // longs from overflowing and stops integer division from
                                // truncating to 0. Example: current 250 and total 1000 give
                                // 25000.0 / 1000 = 25, shown as "25 %".
                                int proc = (int)(100.0 * current / total);
                                string str = String.Format("{0} %", proc);
                                // Progress arguments are a label, an empty string and the value
                                // text.
                                param = new string[] { strProcessingProc, "", str };
                            }

                            node.OnProgress(param);
                        }
                    }
                }
            }
        }
    }
}
