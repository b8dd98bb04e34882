/*
 * Represents one item found by a smart-analyser detector as a tree node whose name, icon, type
 * label and property rows come from the detector data passed to the constructor. The constructor
 * copies the detector's type, name and user, derives the leaf name from the item's path and
 * subscribes to the property bag's value event. FillProperties adds the fixed rows, and each value
 * request then flows through the event handler into the overridable GetPropertyValue. Subclasses
 * can register file-system-to-analyser property name pairs with AddAdditionalProperty and look
 * them up for NTFS or FAT nodes. Dispose removes the event subscription before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UtilsLib.PropertyUtils;
using LanneTra.NativeWrappers;
using LanneTra.Utils;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.Nodes;

namespace LanneTra.Nodes.Smart_Analyser
{
    [NodeType("AdvancedSA")]
    public class AdvancedSaBaseDetectedNode : CheckableNode
    {
        protected string name;
        protected DetectedData dataEntry;
        protected DataType detectorType;
        protected string detectorName;
        protected string userName;

        /// <summary>
        /// The constructor adds at most one entry: "&lt;DIR&gt;" for MyDocuments, none for
        /// RecentlyFiles, otherwise the detector name; FillProperties shows the first entry or an
        /// empty string.
        /// </summary>
        protected List<string> saTypes = new List<string>();
        /// <summary>
        /// URLName appends this to the base URL name, for example base "x" and index 3 give "x3".
        /// </summary>
        protected int urlIndex;
        protected PropertyBag propertyBag = new PropertyBag();
        /// <summary>
        /// Keyed by file-system name ("NTFS" or "FAT", as returned by GetFSNodeType); each inner
        /// map pairs a localized file-system property header with a localized smart-analyser
        /// property header.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> additionalPropertiesMap = new Dictionary<string, Dictionary<string, string>>();

        public AdvancedSaBaseDetectedNode(INode parent, DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex)
            : base(parent)
        {
            this.dataEntry = dataEntry;
            this.detectorType = commonDataEntry.DetectorType;
            this.detectorName = commonDataEntry.DetectorName;
            this.userName = commonDataEntry.UserName;
            this.urlIndex = urlIndex;

            // Keeps the text after the last backslash, e.g. "C:\Users\a\doc.txt" gives "doc.txt";
            // with no backslash LastIndexOf returns -1, so the whole path is kept. The name is
            // fixed here, so a later change to P2cPath by BuildFullP2cPath does not alter it.
            name = this.dataEntry.P2cPath.Substring(this.dataEntry.P2cPath.LastIndexOf('\\') + 1);

            // Every value the property grid requests goes through this handler, which forwards to
            // the overridable GetPropertyValue.
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetPropertyValue);

            switch (detectorType)
            {
                case DataType.MyDocuments:
                    saTypes.Add("<DIR>");
                    break;
                case DataType.RecentlyFiles:
                    break;
                default:
                    saTypes.Add(detectorName);
                    break;
            }
        }

        public override NodeCategory Category
        {
            get { return NodeCategory.Case; }
        }

        /// <summary>
        /// Types not listed, including RecentlyFiles, fall to "unknown"; Icq1999, Icq_6 and Icq_7
        /// share the "chat_isq" icon.
        /// </summary>
        public override string IconName
        {
            get
            {
                switch (detectorType)
                {
                    case DataType.Eudora:
                        return "eudora";
                    case DataType.Exchange:
                        return "Exchange";
                    case DataType.GroupWise:
                        return "Group_Wise";
                    case DataType.LotusNotes:
                        return "Lotus_Notes";
                    case DataType.WinMail:
                        return "winmail";
                    case DataType.Outlook:
                        return "outlookmsg";
                    case DataType.OutlookExpress:
                        return "email";
                    case DataType.TheBat:
                        return "thebat";
                    case DataType.Thunderbird:
                        return "Thunderbird";
                    case DataType.Aol:
                        return "AOL";
                    case DataType.Icq1999:
                        return "chat_isq";
                    case DataType.Icq2003:
                        return "chat_isq2003";
                    case DataType.Icq_6:
                        return "chat_isq";
                    case DataType.Icq_7:
                        return "chat_isq";
                    case DataType.Miranda:
                        return "chat_miranda";
                    case DataType.Msn:
                        return "msn_new";
                    case DataType.Skype:
                        return "chat_skype";
                    case DataType.Trillian:
                        return "chat_trillian";
                    case DataType.Yahoo:
                        return "chat_yahoo";
                    case DataType.Firefox:
                        return "firefox";
                    case DataType.InternetExplorer:
                        return "internet_explorer";
                    case DataType.Chrome:
                        return "chrome";
                    case DataType.MyDocuments:
                        return "folder";
                    default:
                        return "unknown";
                }
            }
        }

        public override PropertyBag PropertyBag
        {
            get
            {
                return propertyBag;
            }
        }

        public override string Name
        {
            get { return name; }
        }

        public override string URLName
        {
            get { return base.URLName + urlIndex; }
        }

        public override void Dispose()
        {
            // The handler is removed with a new delegate instance; C# delegate equality compares
            // target and method, so this detaches the one added in the constructor.
            if (propertyBag != null)
                propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetPropertyValue);
            base.Dispose();
        }

        protected virtual void FillProperties()
        {
            // Other code locking the same bag object waits until all five rows are added.
            lock (propertyBag)
            {
                // "Name" and "Type" use literal property names, while the remaining rows take
                // their names from localized headers; all five share one localized category.
                propertyBag.Properties.Add(new PropertySpec("Name", typeof(string), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.SACategory"), null, this.name));
                // For RecentlyFiles saTypes is empty, so the type shows as an empty string.
                propertyBag.Properties.Add(new PropertySpec("Type", typeof(string), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.SACategory"), null, saTypes.Count > 0 ? saTypes[0] : ""));

                propertyBag.Properties.Add(new PropertySpec(BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.Path"), typeof(string), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.SACategory"), null, this.dataEntry.P2cPath));
                propertyBag.Properties.Add(new PropertySpec(BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.UserName"), typeof(string), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.SACategory"), null, this.userName));

                // The status text is looked up by the enum member name: a status value S reads the
                // header "Properties.AdvancedSa.S".
                propertyBag.Properties.Add(new PropertySpec(BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.Status"), typeof(string), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa.SACategory"), null, BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa." + dataEntry.ExistStatus.ToString())));
            }

        }

        /// <summary>
        /// Exceptions from value retrieval are passed to the main model's exception handler instead
        /// of escaping the property bag's event.
        /// </summary>
        private void propertyBag_GetPropertyValue(object sender, PropertySpecEventArgs e)
        {
            try
            {
                GetPropertyValue(sender, e);
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        /// <summary>
        /// The base version returns the spec's DefaultValue unchanged; subclasses override this to
        /// compute values per property.
        /// </summary>
        protected virtual void GetPropertyValue(object sender, PropertySpecEventArgs e)
        {
            e.Value = e.Property.DefaultValue;
        }

        /// <summary>
        /// Creates the inner map for fsName on first use; both names resolve through the resource
        /// manager, e.g. ("NTFS", "Size", "FileSize") maps the header of "Properties.NTFS.Size" to
        /// the header of "Properties.AdvancedSa.FileSize". Registering the same file-system header
        /// twice under one fsName makes Dictionary.Add throw ArgumentException.
        /// </summary>
        protected void AddAdditionalProperty(string fsName, string fsPropertyName, string saPropertyName)
        {
            if (!additionalPropertiesMap.ContainsKey(fsName))
            {
                additionalPropertiesMap.Add(fsName, new Dictionary<string, string>());
            }

            additionalPropertiesMap[fsName].Add(BaseContainerNode.resourceManager.GetHeader("Properties." + fsName + "." + fsPropertyName), BaseContainerNode.resourceManager.GetHeader("Properties.AdvancedSa." + saPropertyName));
        }

        /// <summary>
        /// Returns null when the node is neither NTFS nor FAT or when nothing was registered for
        /// its type, so callers must check for null.
        /// </summary>
        protected Dictionary<string, string> GetAdditionalPropertyNames(INode node)
        {
            Dictionary<string, string> result = null;

            string type = this.GetFSNodeType(node);

            if (type != null)
            {
                additionalPropertiesMap.TryGetValue(type, out result);
            }

            return result;
        }

        /// <summary>
        /// NTFS is tested first, so a node tagged with both types is treated as NTFS.
        /// </summary>
        private string GetFSNodeType(INode node)
        {
            if (NodeTypeAttribute.ContainsNodeType(node, "NTFS"))
            {
                return "NTFS";
            }
            if (NodeTypeAttribute.ContainsNodeType(node, "FAT"))
            {
                return "FAT";
            }
            return null;
        }

        /// <summary>
        /// Prefixes P2cPath with the great-grandparent's tree path minus the case name. Example:
        /// NamePath "Case1/Disk/Vol", case "Case1" and P2cPath "Users\a.txt": slashes become
        /// backslashes giving "Case1\Disk\Vol", removing 6 characters leaves "Disk\Vol", and the
        /// result is "Disk\Vol\Users\a.txt". Each call prefixes the path again.
        /// </summary>
        protected void BuildFullP2cPath()
        {
            StringBuilder pathBuilder = new StringBuilder(this.Parent.Parent.Parent.NamePath);
            pathBuilder.Replace('/', '\\');
            string caseName = Model.Model.MainModel.ActiveCase.CaseNode.Name;
            // Removes the case name plus the separator after it; this relies on the path starting
            // with the active case's name.
            pathBuilder.Remove(0, caseName.Length + 1);
            pathBuilder.Append('\\');
            pathBuilder.Append(dataEntry.P2cPath);
            dataEntry.P2cPath = pathBuilder.ToString();
        }

        public DataType DataType
        {
            get
            {
                return this.detectorType;
            }
        }

        /// <summary>
        /// The base class has no real URL and returns null; subclasses may override.
        /// </summary>
        public virtual string RealUrl
        {
            get
            {
                return null;
            }
        }
    }
}
