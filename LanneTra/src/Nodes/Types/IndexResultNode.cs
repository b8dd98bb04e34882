/*
 * Shows one index result record as a non-container node, and WetstoneResultNode looks up
 * hash-database results for it. The constructor takes the icon from the record's types. Full
 * record data comes from the provider once, on demand, and fills a read-only property bag the
 * first time it is read. SetDetectData loads the data and builds the thumbnail, and
 * ResetDetectData drops the thumbnail and allows the next load to call the provider again. Dispose
 * releases the thumbnail, property bag and type lists, and also the record unless
 * CanClearIndexResult is false.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using UtilsLib;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Types {
    [NodeType("Index")]
    [NodeType("DuplicateURL")]
    public class IndexResultNode : BaseContainerNode, IDetectingNode, IDatesProperty {
        static string defaultIconName = "unknown";

        /// <summary>
        /// When false, Dispose keeps the record so it can still be read after disposal.
        /// </summary>
        private bool clearIndexResult = true;
        private IndexResultData indexResult = null;
        private List<int> types = null;
        private List<string> strTypes = null;
        /// <summary>
        /// Guards the one-time build of types and strTypes in CheckTypes.
        /// </summary>
        private object syncTypes = new object();  //synchro for types & strTypes
        private string detectedIconName;
        private Image thumbnail;
        private UtilsLib.PropertyUtils.PropertyBag propertyBag = new UtilsLib.PropertyUtils.PropertyBag();

        internal static string strCategory = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Category");

        internal static string strCategoryHashes = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.CategoryHashes");
        internal static string strCategoryDates = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.CategoryDates");
        internal static string strName = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Name");
        internal static string strURL = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.URL");
        internal static string strSize = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Size");
        internal static string strMD5 = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.MD5");
        internal static string strSHA1 = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.SHA1");
        internal static string strPath = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Path");
        internal static string strType = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.Type");
        internal static string strCreationTime = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.CreationTime");
        internal static string strLastAccessTime = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.LastAccessTime");
        internal static string strLastModificationTime = resourceManager.GetHeader("Nodes.IndexResultNode.Properties.LastModificationTime");

        private IDataProvider provider;

        public IndexResultNode(INode parentNode, IndexResultData indexResult, IDataProvider provider)
            : base(parentNode) {
            this.indexResult = indexResult;
            this.provider = provider;
            // The first nonzero type that yields an icon wins, and a null icon lets the next type
            // try. Example: types [0, 5, 7] skips 0, takes the icon for 5, and breaks when it
            // reaches 7.
            foreach (int type in this.indexResult.Types) {
                if (type != 0) {
                    if (detectedIconName != null) break;
                    detectedIconName = DetectHelper.GetIconName(type);
                }
            }
            this.propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
        }
        /// <summary>
        /// This node has no child reader.
        /// </summary>
        protected override IReader CreateReader() {
            return null;
        }

        private void CreateThumbnail() {
            if (indexResult.Thumbnail != null) {
                try {
                    // The stream stays open for the lifetime of the Bitmap, as GDI+ requires.
                    MemoryStream thumbnailStream = new MemoryStream(indexResult.Thumbnail);
                    thumbnail = new Bitmap(thumbnailStream);
                }
                catch (Exception ex) {
                    // A bad buffer leaves thumbnail null and is only traced as a warning.
                    System.Diagnostics.Trace.WriteLine(new Exception("Wrong thumbnail buffer for \"" + Name + "\"", ex), resourceManager.GetHeader("CommonLog.Category.Warning"));
                }
            }
        }

        public override System.Drawing.Color Color {
            get {
                // A positive ExternalLink picks the hashed-item color over the indexed-item color.
                if (indexResult.ExternalLink > 0) {
                    return LanneTra.Model.Model.MainModel.Config.HashedItemColor;
                }
                else {
                    return LanneTra.Model.Model.MainModel.Config.IndexedItemColor;
                }
            }
        }
        public override bool IsContainer {
            get { return false; }
        }
        public override NodeCategory Category {
            get { return NodeCategory.Types; }
        }
        public override string IconName {
            get {
                if (detectedIconName != null) return detectedIconName;
                return defaultIconName;
            }
        }
        public override UtilsLib.PropertyUtils.PropertyBag PropertyBag {
            get {
                // Fills the bag once, under its own lock, while it has no properties.
                lock (propertyBag) {
                    if (propertyBag.Properties.Count == 0) {
                        FillPropertyBag();
                    }
                }
                return propertyBag;
            }
        }
        public override string Name {
            get {
                // After Dispose nulls the record, the hash code stands in as the name.
                if (indexResult == null) {
                    return GetHashCode().ToString();
                }
                return indexResult.Name;
            }
        }
        public override string URLName {
            get {
                if (indexResult == null) {
                    return GetHashCode().ToString();
                }
                return indexResult.Id.ToString();
            }
        }
        public override void Dispose() {
            base.Dispose();
            if (thumbnail != null) {
                thumbnail.Dispose();
                thumbnail = null;
            }
            if (propertyBag != null) {
                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in the constructor.
                this.propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                this.propertyBag.Properties.Clear();
                propertyBag = null;
            }
            if (clearIndexResult) {
                indexResult = null;
            }
            lock (this) {
                if (types != null) {
                    types.Clear();
                    types = null;
                }
                if (strTypes != null) {
                    strTypes.Clear();
                    strTypes = null;
                }
            }
            loadedIndexResultData = null;
        }
        public bool IsP2cStorage {
            get { return false; }
        }

        #region DetectData
        public event DetectedDelegate Detected;
        public bool IsDetected {
            get { return true; }
        }

        public Image Thumbnail {
            get { return thumbnail; }
        }

        public long Size {
            get { return indexResult.Size; }
        }

        /// <summary>
        /// Builds both lists once. types keeps zeros, but strTypes gets descriptions only for
        /// nonzero types, and the unknown label if there are none. Example: types [0, 3] gives
        /// types [0, 3] and one description for 3. This can also set the icon if the constructor
        /// found none.
        /// </summary>
        private void CheckTypes() {
            lock (syncTypes) {
                if (types == null) {
                    types = new List<int>();
                    strTypes = new List<string>();

                    if (indexResult != null) {
                        foreach (int type in indexResult.Types) {
                            types.Add(type);
                            if (type != 0) {
                                strTypes.Add(DetectHelper.GetDescription(type));
                                if (detectedIconName == null) {
                                    detectedIconName = DetectHelper.GetIconName(type);
                                }
                            }
                        }

                        if (strTypes.Count == 0) {
                            strTypes.Add(strUnknown);
                        }
                    }
                    else { //must be folder IndxrResult
                        strTypes.Add(resourceManager.GetHeader("Nodes.FileType.Folder"));
                    }
                }
            }
        }

        public IEnumerable<int> Types {
            get {
                CheckTypes();
                return types;
            }
        }

        public IEnumerable<string> StrTypes {
            get {
                CheckTypes();
                return strTypes;
            }
        }

        /// <summary>
        /// Loads the record first so its thumbnail buffer is present, then decodes it into an
        /// image.
        /// </summary>
        public void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, System.Drawing.Image thumbnail, long size) {
            LoadIndexResultData();
            CreateThumbnail();
        }
        /// <summary>
        /// Acts only after a load. It disposes the thumbnail and clears the flag, so the next
        /// LoadIndexResultData asks the provider again.
        /// </summary>
        public void ResetDetectData() {
            lock (loadedIndexResultData) {
                if (loadedIndexResultData.Value) {
                    if (thumbnail != null) {
                        thumbnail.Dispose();
                        thumbnail = null;
                    }
                    loadedIndexResultData.Value = false;
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// A null value becomes an empty string so GetType works. The value is stored as the
        /// property's default, which propertyBag_GetValue returns when read.
        /// </summary>
        private void AddProperty(string name, string category, object val) {
            if (val == null) {
                val = "";
            }
            PropertySpec property = new PropertySpec(name, val.GetType(), category,
                "",
                val);
            property.Attributes = new Attribute[] { new ReadOnlyAttribute(true), };
            propertyBag.Properties.Add(property);
        }

        /// <summary>
        /// Boxed in a reference object so it can serve as the lock as well as the flag.
        /// </summary>
        private ObjectRef<bool> loadedIndexResultData = new ObjectRef<bool>(false);

        private void LoadIndexResultData() {
            lock (loadedIndexResultData) {
                if (!loadedIndexResultData.Value) {
                    // The provider is given the record itself, and the node reads the record's
                    // fields afterwards.
                    provider.GetIndexResultData(indexResult);
                    loadedIndexResultData.Value = true;
                }
            }
        }

        public DateTimeCaster CreationTime {
            get {
                // Each date property is null when the record has no value for it.
                if (indexResult.CreationTime.HasValue) return new DateTimeCaster(indexResult.CreationTime.Value);
                return null;
            }
        }
        public DateTimeCaster LastAccessTime {
            get {
                if (indexResult.LastAccessTime.HasValue) return new DateTimeCaster(indexResult.LastAccessTime.Value);
                else return null;
            }
        }
        public DateTimeCaster LastModificationTime {
            get {
                if (indexResult.LastModificationTime.HasValue) return new DateTimeCaster(indexResult.LastModificationTime.Value);
                else return null;
            }
        }
        public DateTimeCaster ChangeTime {
            get { return null; }
        }

        public IndexResultData IndexResult {
            get { return indexResult; }
        }

        public string URLfromDB {
            get {
                // Loads the record first, so the URL is present.
                LoadIndexResultData();
                return indexResult.URL;
            }
        }

        public bool CanClearIndexResult {
            get { return clearIndexResult; }
            set { clearIndexResult = value; }
        }

        /// <summary>
        /// Type descriptions are joined with "; " and the trailing separator is trimmed: ["Text",
        /// "Image"] gives "Text; Image". Dates are added only when set, and file attributes only
        /// when nonzero, with a FAT flag when StorageType starts with "FAT".
        /// </summary>
        private void FillPropertyBag() {
            LoadIndexResultData();

            AddProperty(strName, strCategory, indexResult.Name);
            AddProperty(strPath, strCategory, indexResult.Path);
            AddProperty(strSize, strCategory, indexResult.Size);
            AddProperty(strURL, strCategory, indexResult.URL);
            StringBuilder sb = new StringBuilder();
            foreach (String type in StrTypes) {
                sb.Append(type);
                sb.Append("; ");
            }
            if (sb.Length > 2) sb.Remove(sb.Length - 2, 2);
            AddProperty(strType, strCategory, sb.ToString());

            AddProperty(strMD5, strCategoryHashes, indexResult.MD5);
            AddProperty(strSHA1, strCategoryHashes, indexResult.SHA1);

            if (indexResult.CreationTime != null) {
                AddProperty(strCreationTime, strCategoryDates, indexResult.CreationTime);
            }
            if (indexResult.LastAccessTime != null) {
                AddProperty(strLastAccessTime, strCategoryDates, indexResult.LastAccessTime);
            }
            if (indexResult.LastModificationTime != null) {
                AddProperty(strLastModificationTime, strCategoryDates, indexResult.LastModificationTime);
            }
            if (indexResult.FileAttributes != 0) {
                LanneTra.Utils.FileAttributesParser.AddToPropertyBag(
                    (uint)indexResult.FileAttributes,
                    propertyBag,
                    resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"),
                    this.indexResult.StorageType.StartsWith("FAT")
                    );
            }
        }

        /// <summary>
        /// Returns the value AddProperty stored as the default, and reports any error.
        /// </summary>
        private void propertyBag_GetValue(object sender, PropertySpecEventArgs e) {
            try {
                e.Value = e.Property.DefaultValue;
            }
            catch (Exception ex) {
                LanneTra.Model.Model.MainModel.OnProcessException(ex);
            }
        }
        #endregion

    }

    [NodeType("Index")]
    public class WetstoneResultNode : IndexResultNode {

        public WetstoneResultNode(INode parentNode, IndexResultData indexResult, IDataProvider provider)
            : base(parentNode, indexResult, provider) {
        }

        /// <summary>
        /// Reads the hash databases and returns the results of the first Wetstone database whose
        /// bit, 1 &lt;&lt; Id, is set in ExternalLink. Example: Id 2 gives mask 4, which matches
        /// ExternalLink 6. It returns null if none matches. The shift is an int shift, so only the
        /// low five bits of Id count.
        /// </summary>
        public List<WetstoneResultInfo> GetWetstoneResultInfo() {
            Model.Model.MainModel.ActiveCase.HashesRootNode.Read();
            foreach (LanneTra.Nodes.Hashes.DatabaseRootNode item in Model.Model.MainModel.ActiveCase.HashesRootNode.Nodes) {
                LanneTra.Nodes.Hashes.WetstoneRootNode node = item as LanneTra.Nodes.Hashes.WetstoneRootNode;
                if (node != null && ((1 << node.AttachedHash.Id) & IndexResult.ExternalLink) != 0) {
                    return node.GetResultInfo(IndexResult.MD5);
                }
            }
            return null;
        }

    }
}
