/*
 * Represents an HFS+ folder. Its reader sorts children so that folders come before files. Static
 * tables, built once, map property names to categories and resolve grid column headers.
 * ProcessStream expands the "file_attributes" stream into attribute properties. CreatePropertySpec
 * moves mapped properties into the General or BSD category and turns bool values into text before
 * handing them to the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using System.IO;
using LanneTra.Model;
using UtilsLib.PropertyUtils;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.HFS
{
    /// <summary>
    /// Represents HFSPlusFolderNode node.
    /// </summary>
    [NodeType("FS")]
    [NodeType("FSFolder")]
    [NodeType("HFS")]
    public class HFSPlusFolderNode : FileCounterNode, IGridNode
    {
        public class HFSPlusFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new HFSPlusFolderNode(parent, storage);
            }
        }

        /// <summary>
        /// Reuses the base folder reading and only changes how children are ordered afterwards.
        /// </summary>
        internal class HFSFolderNodeReader : StorageFolderNode.StorageFolderNodeReader
        {
            public HFSFolderNodeReader(StorageNode storageNode)
                : base(storageNode)
            {
            }

            protected override void SortNodes()
            {
                HFSPlusFolderNode.SortNodes(node.Nodes);
            }
        }

        private static String strGeneral;
        private static String strBSD;
        private static Dictionary<string, string> categoriesMap;    // matching between attributes and category names
        internal static GenSortingValueCreator<HFSPlusFolderNode> sortingValueCreator;

        internal static List<string> propertiesColumnsNames;
        /// <summary>
        /// Each key gets the "Properties.HFS." prefix to find its header; the array order is the
        /// column order.
        /// </summary>
        private static string[] propertiesNames = new string[5] { "creation_time", "last_access_time", "last_modification_time", "general_file_size", "file_id"};

        /// <summary>
        /// A duplicate key in the categoriesMap Add calls would throw during type initialization,
        /// which makes the class unusable.
        /// </summary>
        static HFSPlusFolderNode()
        {

            strGeneral = resourceManager.GetHeader("Properties.HFS.general");
            strBSD = resourceManager.GetHeader("Properties.HFS.BSD_info");
            categoriesMap = new Dictionary<string, string>();

            sortingValueCreator = new GenSortingValueCreator<HFSPlusFolderNode>(typeof(HFSPlusFolderNode));

            propertiesColumnsNames = new List<string>();

            // Only these eight names are remapped; any other property keeps the category its
            // caller passes in.
            categoriesMap.Add("general_file_name", strGeneral);
            categoriesMap.Add("general_file_class", strGeneral);
            categoriesMap.Add("creation_time", strGeneral);
            categoriesMap.Add("last_access_time", strGeneral);
            categoriesMap.Add("last_modification_time", strGeneral);
            categoriesMap.Add("BSD_security", strBSD);
            categoriesMap.Add("BSD_UID", strBSD);
            categoriesMap.Add("BSD_GID", strBSD);

            foreach (string name in propertiesNames)
            {
                string pName = resourceManager.GetHeader("Properties.HFS." + name);
                propertiesColumnsNames.Add(pName);
            }
        }

        public HFSPlusFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            
        }

        protected override IReader CreateReader()
        {
            return new HFSFolderNodeReader(this);
        }

        /// <summary>
        /// Splits the children into folders and everything else while keeping each group's original
        /// order. For example, [fileA, folderB, fileC, folderD] becomes [folderB, folderD, fileA,
        /// fileC]. Only HFSPlusFolderNode counts as a folder.
        /// </summary>
        internal static void SortNodes(INodeCollection nodes)
        {
            INodeCollection folders = new INodeCollection();
            INodeCollection files = new INodeCollection();

            // Clearing and refilling happen under the collection's lock, so code that locks it
            // never sees the list half-rebuilt.
            lock (nodes)
            {
                foreach (INode node in nodes)
                {
                    if (node is HFSPlusFolderNode)
                    {
                        folders.Add(node);
                    }
                    else
                    {
                        files.Add(node);
                    }
                }
                nodes.Clear();
                nodes.AddRange(folders);
                nodes.AddRange(files);
            }
        }

        internal override string PropertyResourcePrefics
        {
            get { return "Properties.HFS."; }
        }

        internal override string DefaultPropertyCategory
        {
            // Properties without a category fall under the node's own name.
            get { return Name; }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == "file_attributes")
            {
                // The value must be a boxed uint, otherwise the cast throws. The return keeps the
                // raw number from also being added by the base class.
                uint attrs = (uint)stream.Value;
                FileAttributesParser.AddToPropertyBag(attrs, propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), true);
                return;
            }

            base.ProcessStream(stream);
        }

        public ISortingValueCreator SortingValueCreator { get { return sortingValueCreator; } }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        protected override PropertySpec CreatePropertySpec(String propertyName, String category, Object val)
        {
            String newCategory = null;
            // TryGetValue leaves newCategory null on a miss, which is why the fallback assignment
            // is needed.
            if (!categoriesMap.TryGetValue(propertyName, out newCategory))
            {
                newCategory = category;
            }

            Object newVal = val;
            // A bool becomes the text "True" or "False"; other values pass through unchanged.
            if (val is bool)
            {
                if ((bool)val == true)
                {
                    newVal = "True";
                }
                else
                {
                    newVal = "False";
                }
            }
            return base.CreatePropertySpec(propertyName, newCategory, newVal);
        }

    }
}
