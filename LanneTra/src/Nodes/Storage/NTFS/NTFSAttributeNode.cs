/*
 * Models an NTFS attribute as a file-like node whose behaviour hinges on its storage type string.
 * Types beginning with "NTFS/Attribute/Binary" enable plugin processing, which makes the node a
 * container, changes its icon, and lets detection and type lists come from the base class. Other
 * attributes count as detected at once and report a single localized "Attribute" type. The exact
 * type "NTFS/Attribute/Binary" marks an alternate data stream, and "NTFS/Attribute/Binary/Main"
 * marks the main one.
 */
using System;
using System.Collections.Generic;
using UtilsLib.Utills;
using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.NativeWrappers;
using LanneTra.Tasks;
using LanneTra.Utils;
using System.Drawing;
using LanneTra.Model;

namespace LanneTra.Nodes.Storage.NTFS
{
    [NodeType("NTFS")]
    [NodeType("FS")]
    public class NTFSAttributeNode : DetectingFileNode, IGridNode
    {
        public class NTFSAttributeNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NTFSAttributeNode(parent, storage);
            }
        }

        /// <summary>
        /// Shared by every instance and handed out through SortingValueCreator for grid sorting.
        /// </summary>
        private static NTFSSoringValueCreator soringValueCreator = new NTFSSoringValueCreator(typeof(NTFSAttributeNode));

        public NTFSAttributeNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            // Set once at construction by prefix match, so both "NTFS/Attribute/Binary" and
            // "NTFS/Attribute/Binary/Main" enable it, and any type without that prefix leaves it
            // off.
            pluginProsessingEnable = storageType.StartsWith("NTFS/Attribute/Binary");
        }
        public override bool CanBeCounted { get { return false; } }
        public override Color Color
        {
            get
            {
                return Model.Model.MainModel.Config.DefaultItemColor;
            }
        }
        public bool IsADS { get { return storageType == "NTFS/Attribute/Binary"; } }
        public bool IsMain { get { return storageType == "NTFS/Attribute/Binary/Main"; } }
        /// <summary>
        /// An alternate data stream gets its own detection URL from the base class, while any other
        /// attribute, including the main one, reuses its parent's URL.
        /// </summary>
        public override string URLforVFSDetected
        {
            get
            {
                if (IsADS)
                    return base.URLforVFSDetected;
                else
                    return Parent.URL;
            }
        }
        protected override bool CanBeCleaned { get { return false; } }
        public override string IconName
        {
            get
            {
                if (pluginProsessingEnable)
                    return "ntfsattributebinary";
                else
                    return "ntfsattribute";
            }
        }
        public bool IsBinary { get { return pluginProsessingEnable; } }
        public override bool IsContainer { get { return pluginProsessingEnable; } }
        internal override string PropertyResourcePrefics { get { return "Properties.NTFS."; } }
        internal override string DefaultPropertyCategory
        {
            get { return BaseContainerNode.resourceManager.GetHeader("Properties.Category.NTFS"); }
        }
        /// <summary>
        /// Non-binary attributes have nothing to detect, so they always report as detected; binary
        /// ones defer to the base detection state.
        /// </summary>
        public override bool IsDetected
        {
            get
            {
                if (!pluginProsessingEnable)
                    return true;
                else
                    return base.IsDetected;
            }
        }

        #region Types
        /// <summary>
        /// Non-binary attributes expose an empty numeric type list and only the localized textual
        /// type below.
        /// </summary>
        public override IEnumerable<int> Types
        {
            get
            {
                if (pluginProsessingEnable)
                    return base.Types;
                else
                    return new int[] { };
            }
        }
        public override IEnumerable<string> StrTypes
        {
            get
            {
                if (pluginProsessingEnable)
                    return base.StrTypes;
                else
                    return new string[] { BaseContainerNode.resourceManager.GetHeader("Nodes.FileType.Attribute") };
            }
        }
        #endregion

        /// <summary>
        /// Boolean property values are shown as the localized "True" or "False" headers rather than
        /// raw booleans; all other values pass through unchanged.
        /// </summary>
        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object value = val;
            if (val is bool)
            {
                if ((bool)val)
                    value = BaseContainerNode.resourceManager.GetHeader("True");
                else
                    value = BaseContainerNode.resourceManager.GetHeader("False");
            }
            return base.CreatePropertySpec(propertyName, category, value);
        }

        public override bool NeedExtensionCheck() { return false; }
        #region ISortingValueCreator, IGridNode Members

        public ISortingValueCreator SortingValueCreator { get { return soringValueCreator; } }

        /// <summary>
        /// Returns null instead of a list of extra column names.
        /// </summary>
        public IEnumerable<string> PropertiesColumnsNames { get { return null; } }

        #endregion
    }
}
