/*
 * Represents a file-system folder whose behaviour comes from the NTFS/FS storage streams. As
 * streams arrive, ProcessStream stores the attributes, the link flag and the trash flag, and Color
 * and IconName read those fields afterwards. The nested reader reports progress from packed binary
 * buffers and sorts the children after a read. DoSelect resolves a trash folder's path lazily, on
 * the first selection, through a storage action whose callback fills trashPath. The static
 * constructor builds, once per type, the localized property column headers shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib;
using dorlafen.Interfaces;
using LanneTra.Utils;
using System.Drawing;
using UtilsLib.PropertyUtils;
using System.IO;

namespace LanneTra.Nodes.Storage.NTFS
{
    [NodeType("FSFolder")]
    [NodeType("NTFS")]
    [NodeType("FS")]
    public class NTFSFolderNode : FileCounterNode, IGridNode
        , ISelectActionNode
    {
        public override string IconName
        {
            get
            {
                // isLink is only set when an "is_link" stream is seen; otherwise the inherited
                // deleted/recovered/folder icon applies.
                return this.isLink ? "folder_link" : base.IconName;
            }
        }

        // Constructors

        static NTFSFolderNode()
        {
            // One sorting value creator is shared by every instance and returned by
            // SortingValueCreator.
            soringValueCreator = new NTFSSoringValueCreator(typeof(NTFSFolderNode));
            
            // The order of these names fixes the order of the property columns in
            // PropertiesColumnsNames.
            propertiesNames = new string[] { 
                "creation_time"
                , "last_access_time"
                , "last_change_time"
                , "last_modification_time"
                , "allocated_length"
                , "file_size"
                , "mft_number"
            };

            propertiesColumnsNames = new List<string>();
            foreach (String name in propertiesNames)
            {
                // Headers use the same "Properties.NTFS." prefix that PropertyResourcePrefics
                // returns, so column titles match the property names in the bag.
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.NTFS." + name)); 
            }
        }

        public NTFSFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        protected override IReader CreateReader()
        {
            return new NTFSFolderNodeReader(this);
        }

        public class NTFSFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NTFSFolderNode(parent, storage);
            }
        }

        internal class NTFSFolderNodeReader : FileCounterNodeReader
        {
            public NTFSFolderNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            /// <summary>
            /// Runs after the base reader has filled the children, so the attribute/folder/other
            /// grouping holds for the finished list.
            /// </summary>
            protected override void SortNodes()
            {
                NTFSFolderNode.SortNodes(node.Nodes);
            }

            /// <summary>
            /// The buffer packs a 32-bit kind, a 64-bit current position and a 64-bit total, 20
            /// bytes in all, read little-endian by BinaryReader; a shorter buffer makes a Read call
            /// throw EndOfStreamException.
            /// </summary>
            protected override void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
            {
                if (CanProgress(ref continue_))
                {
                    using (MemoryStream ms = new MemoryStream(buffer))
                    {
                        using (BinaryReader reader = new BinaryReader(ms))
                        {
                            int what = reader.ReadInt32();
                            long offset = reader.ReadInt64();
                            long of = reader.ReadInt64();

                            string[] res = null;
                            // A zero total means the size is unknown, so the raw position is shown
                            // as an item count instead of a percentage; this also avoids dividing
                            // by zero.
                            if (of == 0)
                            {
                                res = new string[] { strProcessingItems, "", offset.ToString() };
                            }
                            else
                            {
                                // Double arithmetic avoids long overflow in 100 * offset; for
                                // example offset 250 of 1000 gives 25 and the text "25 %".
                                int proc = (int)(100.0 * offset / of);
                                string strProc = string.Format("{0} %", proc);

                                // Kind 1 selects the folder-structure recovery label; any other
                                // kind uses the generic processing label.
                                if (what == 1)
                                {
                                    res = new string[] { NTFSRootNode.strRecoveringFoldersStructProc, "", strProc };
                                }
                                else
                                {
                                    res = new string[] { strProcessingProc, "", strProc };
                                }
                            }

                            node.OnProgress(res);
                        }
                    }
                }
            }

            protected override void ReadNodes(byte[] sourceParameters)
            {
                if (node.Parent is NTFSRootNode && node.Parent.Parent != null)
                {
                    // Single storage situation. We don't have NTFSPartitionNode and NTFSRootNode
                    // that clears MountPointNode children.
                    storageNode.MountPointNode.ResetSelection(node.Parent.Parent.URL);
                }

                // The mount point selection reset above must happen before the base read
                // repopulates the children.
                base.ReadNodes(sourceParameters);
            }
        }

        internal static NTFSSoringValueCreator soringValueCreator;

        /// <summary>
        /// Stable three-way partition: attribute nodes first, then folder nodes, then everything
        /// else, each group keeping its original relative order. The whole rebuild holds the
        /// collection lock, so nobody else sees the list while it is cleared.
        /// </summary>
        internal static void SortNodes(INodeCollection nodes)
        {
            lock (nodes)
            {
                INodeCollection aNodes = new INodeCollection();
                INodeCollection fNodes = new INodeCollection();
                INodeCollection ofNodes = new INodeCollection();
                foreach (INode nd in nodes)
                {
                    // The attribute test comes first, so a node matching both checks would be
                    // placed in the attribute group.
                    if (nd is NTFSAttributeNode)
                    {
                        aNodes.Add(nd);
                    }
                    else if (nd is NTFSFolderNode)
                    {
                        fNodes.Add(nd);
                    }
                    else
                    {
                        ofNodes.Add(nd);
                    }
                }

                nodes.Clear();
                nodes.AddRange(aNodes);
                nodes.AddRange(fNodes);
                nodes.AddRange(ofNodes);
            }
        }

        /// <summary>
        /// Returns the shared static creator, the same object for every NTFS folder.
        /// </summary>
        public ISortingValueCreator SortingValueCreator { get => NTFSFolderNode.soringValueCreator; }

        private static string[] propertiesNames;
        internal static List<string> propertiesColumnsNames;

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.NTFS.";
            }
        }

        internal override string DefaultPropertyCategory
        {
            get
            {
                return resourceManager.GetHeader("Properties.Category.NTFS");
            }
        }
        
        /// <summary>
        /// The passed category is ignored; properties built through this path are grouped under the
        /// node's own name instead.
        /// </summary>
        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            return base.CreatePropertySpec(propertyName, this.name, val);
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get
            {
                return propertiesColumnsNames;
            }
        }

        /// <summary>
        /// Only trash folders whose path is still unknown do any work. A successful lookup sets
        /// trashPath, so later selections return at once. If no path arrives, the next selection
        /// tries again.
        /// </summary>
        public void DoSelect()
        {

            if (this.isTrash && this.trashPath == null)
            {
                EnumObserver enumObserver = null;
                try
                {
                    enumObserver = new EnumObserver();
                    enumObserver.ProgressExtended += new EnumObserver.ProgressExtendedDelegate(this.BuildTrashPath_ProgressExtended);
                    // DoAction runs with this observer, whose ProgressExtended callback writes
                    // trashPath; the check right after relies on the callback having run by the
                    // time DoAction returns.
                    this.Storage.DoAction(enumObserver, null);
                    // The "path" property is added once, because trashPath is non-null from then
                    // on and the outer check skips the whole block.
                    if (this.trashPath != null)
                    {
                        this.propertyBag.Properties.Add(this.CreatePropertySpecDirect("path", this.DefaultPropertyCategory, this.trashPath));
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
                finally
                {
                    if (enumObserver != null)
                    {
                        // Removing a new delegate for the same target and method detaches the
                        // handler added earlier, since delegates compare by target and method.
                        enumObserver.ProgressExtended -= new EnumObserver.ProgressExtendedDelegate(this.BuildTrashPath_ProgressExtended);
                        enumObserver.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Any callback with a non-empty buffer overwrites trashPath, so the last one wins; null or
        /// empty buffers leave it unchanged.
        /// </summary>
        private void BuildTrashPath_ProgressExtended(byte[] buffer, ref bool continue_)
        {
            try
            {
                if (buffer != null && buffer.Length > 0)
                {
                    // The buffer is decoded as UTF-16 little-endian text.
                    this.trashPath = System.Text.Encoding.Unicode.GetString(buffer);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Handles the three NTFS-specific streams here and passes every other stream name to the
        /// folder handling in StorageFolderNode.
        /// </summary>
        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "file_attributes")
            {
                // The stream value must be a boxed uint; any other boxed type makes the unboxing
                // cast throw InvalidCastException.
                uint attrs = (uint)stream.Value;
                this.attr = attrs;
                FileAttributesParser.AddToPropertyBag(attrs, this.propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), false);
                return;
            }
            else if (stream.Name == "is_link")
            {
                // Only the presence of the stream matters; its value is never read.
                this.isLink = true;
                return;
            }
            else if (stream.Name == "is_trash")
            {
                this.isTrash = true;
                return;
            }

            base.ProcessStream(stream);            
        }

        public override Color Color
        {
            get
            {
                // Priority: the index checkpoint colour first, then the compressed colour when bit
                // 0x800 of the stored attributes is set, else the default. This override does not
                // call the base, so the deleted-item colour from StorageFolderNode is not used
                // here.
                return BelongsToIndexCheckpoint ? Model.Model.MainModel.Config.IndexedItemColor
                        : (this.attr & 0x800) > 0 ? Model.Model.MainModel.Config.CompressedItemColor
                        : Model.Model.MainModel.Config.DefaultItemColor;
            }
        }
        
        /// <summary>
        /// Set from the "is_trash" stream; it gates the trash path lookup in DoSelect.
        /// </summary>
        private bool isTrash;

        /// <summary>
        /// Null until a trash path lookup delivers a non-empty buffer.
        /// </summary>
        private string trashPath = null;

        /// <summary>
        /// Stays 0 until a "file_attributes" stream arrives, so Color treats the folder as
        /// uncompressed until then.
        /// </summary>
        uint attr = 0;

        bool isLink = false;
    }
}
