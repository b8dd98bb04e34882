/*
 * Shows an OLE storage folder whose property-set streams become read-only string properties
 * instead of ordinary streams. A regular expression matches stream names of the form
 * property(set)_id. The set's format-id attribute selects one of three categories, and the numeric
 * id is turned into a resource name that labels the property. All other streams go to the base
 * class. The base property-bag filling is replaced by an empty override, so the bag holds only
 * what ProcessStream adds.
 */
namespace LanneTra.Nodes.Storage.OLEStorage
{
    using System;
    using System.Text.RegularExpressions;

    using UtilsLib.PropertyUtils;

    using LanneTra.NodesLogic;
    using LanneTra.Nodes.Storage;
    using LanneTra.NativeWrappers;
	using System.ComponentModel;

    [NodeType("Acquirable")]
    [NodeType("OLE")]
    public class OLEStorageFolderNode : StorageFolderNode
    {
        /// <summary>
        /// Matches names such as property(2)_5, capturing 2 as set and 5 as id. Both must be all
        /// digits, and nothing may come before or after the pattern.
        /// </summary>
        static Regex rePropertyStream = new Regex(@"^property\((?<set>\d+)\)_(?<id>\d+)$");

        public OLEStorageFolderNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override string IconName
        {
            get { return "olestorage"; }
        }

        private PropertySpec AddProperty(string propertyName, IStreamValue stream, string categoryName)
        {
            // The stream value must be a string, or the cast throws. The spec is read-only, holds
            // the value as its default and sits under the localized category header.
            string propertyValue = (string)stream.Value;
            PropertySpec spec = new PropertySpec(propertyName, typeof(string),
                                       resourceManager.GetHeader(categoryName), null,
                                       propertyValue);
            spec.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };

            propertyBag.Properties.Add(spec);

            return spec;
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            Match match;

            match = rePropertyStream.Match(stream.Name);
            if (match.Success)
            {
                // int.Parse can throw OverflowException for a digit run longer than an int holds.
                // The stream is neither added nor passed to the base class if either attribute is
                // missing, the set id is unknown, or the id has no resource name.
                int propId = int.Parse(match.Groups["id"].Value);
                if (stream.HasAttribute("PropertySetFMTID") && stream.HasAttribute("PropertyVarType"))
                {
                    string setFmtId = stream.GetAttribute("PropertySetFMTID");
                    string varType = stream.GetAttribute("PropertyVarType");
                    if (setFmtId == "{F29F85E0-4FF9-1068-AB91-08002B27B3D9}")
                    {
                        string propertyName = OLEPropertyNode.GetSIPropertyResourceName(propId);
                        if (propertyName != null)
                        {
                            PropertySpec spec = AddProperty(resourceManager.GetHeader(propertyName), stream, "SI_PropertySet");
                            string propValue = (string)spec.DefaultValue;
                            // The value is checked against the variant type after the spec is
                            // built, possibly rewritten, and then stored back as the default. The
                            // last argument is true only for id 10.
                            OLEPropertyNode.CheckStrValue(varType, ref propValue, propId == 10);
                            spec.DefaultValue = propValue;
                            return;
                        }
                    }
                    else if (setFmtId == "{D5CDD502-2E9C-101B-9397-08002B2CF9AE}")
                    {
                        string propertyName = OLEPropertyNode.GetDSIPropertyResourceName(propId);
                        if (propertyName != null)
                        {                            
                            AddProperty(resourceManager.GetHeader(propertyName), stream, "DSI_PropertySet");
                            return;
                        }
                    }
                    else if (setFmtId == "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}")
                    {
                        // Uses the same resource-name lookup as the previous set but files the
                        // property under the UD_PropertySet category.
                        string propertyName = OLEPropertyNode.GetDSIPropertyResourceName(propId);
                        if (propertyName != null)
                        {
                            AddProperty(resourceManager.GetHeader(propertyName), stream, "UD_PropertySet");
                            return;
                        }
                    }
                }
            }
            else
            {
                base.ProcessStream(stream);
            }
        } // protected override void ProcessStream(OffsetedStorageStream.IStreamValue stream)

        #region StorageNodeGenerator

        public new class OLEStorageFolderNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new OLEStorageFolderNode(parent, storage);
            }
        } // public new class OLEStorageFolderNodeGenerator : IStorageNodeGenerator

        #endregion StorageNodeGenerator

        protected override void FillPropertyBag()
        {
        }

    } // public class OLEStorageFolderNode : StorageFolderNode
}
