/*
 * Represents a partition or drive storage item as a tree node. The node's icon depends on the
 * streams it processes, and four of its properties are rewritten into readable form before
 * display. Its reader adds a binary_file pseudo stream node when the partition has children. The
 * stream accessors open that same stream, or a named one, from the wrapped storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using SessionsWrapper;
using dorlafen.Interfaces;
using UtilsLib;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.PropertyUtils;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.FS
{
    [NodeType("FS")]
    [NodeType("Drive")]
    public class FS_PartitionNode : StorageNode, IFileStreamNode
    {
        /// <summary>
        /// The pseudo stream node the reader adds and the parameterless stream accessors both use
        /// this stream name.
        /// </summary>
        protected const string MountStreamName = "binary_file";
        /// <summary>
        /// Holds the byte codes of HiddenPartitionIds in ascending order so IsHiddenPartition can
        /// binary search them.
        /// </summary>
        private static List<byte> hiddenPartitionTypes;
        private const string PartitionIconName = "partition";
        private const string HiddenPartitionIconName = "hidden_partition";

        private static bool IsHiddenPartition(byte val)
        {
            // BinarySearch returns a non-negative index only on an exact match; a miss returns the
            // negative complement of the insertion point.
            int ind = hiddenPartitionTypes.BinarySearch(val);
            return ind >= 0;
        }

        static FS_PartitionNode()
        {
            hiddenPartitionTypes = new List<byte>();
            // Enum.GetValues returns members sorted by unsigned value, so the list comes out
            // ascending whatever order the enum declares them in.
            foreach (byte val in Enum.GetValues(typeof(HiddenPartitionIds)))
            {
                hiddenPartitionTypes.Add(val);
            }
        }

        /// <summary>
        /// Starts as the plain partition icon and is changed only by ProcessStream; nothing sets it
        /// back.
        /// </summary>
        private string partitionTypeIconName = PartitionIconName;

        public FS_PartitionNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        override protected IReader CreateReader()
		{
			return new FS_PartitionNodeReader(this);
		}

        public override string IconName
        {
            get
            {
                return partitionTypeIconName;
            }
        }

        internal override string PropertyResourcePrefics
        {
            get { return "Properties.FS_Partition."; }
        }

        internal override string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.FS_Partition"); }
        }

        /// <summary>
        /// Rewrites the raw value of type, state, partition_length_bytes and hidden_type into
        /// display form before the base builds the spec; every other property passes through
        /// unchanged.
        /// </summary>
        protected override PropertySpec CreatePropertySpec(string propertyName, 
            string category, object val)
        {
            object value = val;
            if (propertyName == "type")
            {
                 byte b = (byte)val;
                 string hexVal = "0x" + b.ToString("x2");
                 // For a byte of 0x07 the lookup key is "Properties.FS_Partition.type0x07". A
                 // result that still starts with the key prefix counts as no entry, which gives
                 // "Unknown(0x07)".
                 value = resourceManager.GetHeader("Properties.FS_Partition.type" + hexVal);
                 if (value.ToString().StartsWith("Properties.FS_Partition.type"))
                 {
                     value = "Unknown";
                 }
                 value = value + "(" + hexVal + ")";
            }
            else if (propertyName == "state")
            {
                byte b = (byte)val;
                string hexVal = "0x" + b.ToString("x2");
                // Only exactly 0x80 reads TRUE; any other byte, such as 0x00 or 0x81, gives FALSE,
                // and the hex code is appended either way.
                if (b == 0x80)
                {
                    value = "TRUE";
                }
                else
                {
                    value = "FALSE";
                }
                value = value + "(" + hexVal + ")";
            }
            else if (propertyName == "partition_length_bytes")
            {
                // Going through ToString lets any boxed numeric type be parsed; a non-numeric
                // value makes long.Parse throw.
                long valueLength = long.Parse(val.ToString());
                value = DriveSizeToStringConvertor.sizeStringFromLong(valueLength, true);
            }
            else if (propertyName == "hidden_type")
            {
                byte b = (byte)val;
                bool isHiddenPartition = IsHiddenPartition(b);
                // The displayed value becomes a bool flag instead of the raw byte.
                value = isHiddenPartition;
            }

            return base.CreatePropertySpec(propertyName, category, value);
        }

        /// <summary>
        /// Streams named hidden_type or system_reserved_ntfs only change the icon and are not
        /// passed on to the base; all other streams go to base.ProcessStream.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            if ("hidden_type" == stream.Name)
            {
                byte b = (byte)stream.Value;
                if (IsHiddenPartition(b))
                {
                    partitionTypeIconName = HiddenPartitionIconName;
                }
            }
            else if ("system_reserved_ntfs" == stream.Name)
            {
                bool b = (bool)stream.Value;
                if (b)
                {
                    partitionTypeIconName = HiddenPartitionIconName;
                }
            }
            else
            {
                base.ProcessStream(stream);
            }
        }

        /// <summary>
        /// IsHiddenPartition checks only whether a code is a member of this set; the static
        /// constructor copies the members into the search list.
        /// </summary>
        private enum HiddenPartitionIds : byte
        {
            hiddenFat12Id = 0x11,
            hiddenFat16Id = 0x14,
            hiddenFat16BId = 0x16,
            hiddenNtfsId = 0x17,
            hiddenFat32Id = 0x1b,
            hiddenFat32Int13Id = 0x1c,
            hiddenLbaVfatId = 0x1e,
            hiddenWinNT = 0x27,
            hiddenNetWare = 0x3d,
            hiddenOS2 = 0x84,
            hiddenDOSFAT12 = 0x8d,
            hiddenDOSFAT16 = 0x90,
            hiddenDOSEx = 0x91,
            hiddenDOSFAT16l = 0x92,
            hiddenLinux = 0x93,
            hiddenDOSFAT32 = 0x97,
            hiddenDOSFAT32LBA = 0x98,
            hiddenDOSFAT16LBA = 0x9a,
            hiddenDOSExLBA = 0x9b,
            hiddenBootWizard = 0xbb,
            hiddenLinux2 = 0xc2,
            hiddenWinNtAdmin = 0xfe
        }

        /// <summary>
        /// Builds an FS_PartitionNode for a given parent and storage.
        /// </summary>
        public class FS_PartitionNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FS_PartitionNode(parent, storage);
            }

            #endregion
        }

        internal class FS_PartitionNodeReader : StorageNodeReader
        {
            public FS_PartitionNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// After base reading fills the children, a partition with at least one child also gets
            /// a binary_file pseudo stream node, and its parent is notified through OnInsert. A
            /// partition with no children gets neither.
            /// </summary>
            protected override void ReadNodes()
            {
                base.ReadNodes();
                // Holding the lock on Nodes keeps the count check and the add together while other
                // threads use the same collection.
                lock (node.Nodes)
                {
                    if (node.Nodes.Count > 0)
                    {
                        node.Nodes.Add(new PseudoStreamNode(node, FS_PartitionNode.MountStreamName));
						((BaseContainerNode)node.Parent).OnInsert(node);
                    }
                }
            }
        }

        #region IFileStreamNode Members

        /// <summary>
        /// Opens the binary_file stream from the storage; the cast assumes OpenStream returns a
        /// RandomStreamWrapper.
        /// </summary>
        public LanneTra.NativeWrappers.RandomStreamWrapper GetFileRandomStream()
        {
            return (RandomStreamWrapper)Storage.OpenStream(MountStreamName);
        }

        #endregion

        #region IFileStreamFactory Members

        public SessionsWrapper.IStream GetFileStream()
        {
            using (RandomStreamWrapper wrapper = (RandomStreamWrapper)Storage.OpenStream(MountStreamName))
            {
				return new RandomNStream(wrapper);
            }
        }

        #endregion

        #region IFileStreamFactory Members


        /// <summary>
        /// Works like GetFileStream() but opens any named stream of the storage instead of
        /// binary_file.
        /// </summary>
        public SessionsWrapper.IStream GetFileStream(string streamName)
        {
            using (RandomStreamWrapper wrapper = (RandomStreamWrapper)Storage.OpenStream(streamName))
            {
				return new RandomNStream(wrapper);
            }
        }
        #endregion

        #region IFileStreamFactory Members


        public LanneTra.NativeWrappers.StreamAdapterRef GefFileStreamAdapterRef()
        {
            return null;
        }

        public LanneTra.NativeWrappers.StreamAdapterRef GefFileStreamAdapterRef(string streamName)
        {
            return null;
        }

        #endregion
    }
}
