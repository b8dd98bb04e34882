/*
 * Shows in the tree an item or folder that exists only in the case's index database, not in an
 * opened storage. One constructor builds an item node from an IndexResultData, filling names, type
 * descriptions, an icon and a thumbnail from it; the others build a container node from an
 * IndexFolder. The nested reader lists a folder's children by asking the active case provider for
 * indexed items and subfolders, skipping subfolders whose last URL segment matches an item. Grid
 * properties are built lazily from the index result, and each value is served back from its spec's
 * default value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Utils;
using LanneTra.Nodes.Storage;
using System.Diagnostics;
using UtilsLib;
using UtilsLib.PropertyUtils;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using SessionsWrapper;

namespace LanneTra.Nodes.Types
{
    public class IndexDBOnlyNode : BaseContainerNode, IIndexedFolderNode, IIndexedItemNode, IDetectingNode
    {
        public IndexResultData IndexResult
        {
            get { return indexResult; }
        }

        /// <summary>
        /// Guards indexResults. The reader holds this lock while Indexed reloads the list, which
        /// works because a Monitor lock is reentrant for the thread that already holds it.
        /// </summary>
        object syncIndex = new object();
        private List<IndexResultData> indexResults = null;
        private IndexResultData indexResult = null;

        string urlName = "unknown";
        string url = null;
        string name = "unkwnown";
        Image thumbnail = null;
        List<int> types = null;
        List<string> strTypes = null;
        object syncTypes = new object();
        string detectedIconName = null;
        PropertyBag propertyBag = new PropertyBag();
        IndexFolder indexFolder = null;

        /// <summary>
        /// Item nodes keep this missing-item color. Folder nodes take the color given to their
        /// constructor, and children created by the reader inherit their parent's color.
        /// </summary>
        Color color = Model.Model.MainModel.Config.MissingItemColor;

        /// <summary>
        /// Builds an item node. The result is passed to the provider's GetIndexResultData before
        /// its names are copied. CheckTypes runs at once, so the icon name is known before the
        /// first IconName call. IsContainer is false because indexFolder stays null.
        /// </summary>
        public IndexDBOnlyNode(INode parentNode, IndexResultData indexResult)
            : base(parentNode)
        {
            this.indexResult = indexResult;

            Model.Model.MainModel.ActiveCase.Provider.GetIndexResultData(this.indexResult);
            urlName = indexResult.URLName;
            url = indexResult.URL;
            name = indexResult.Name;

            CheckTypes();

            if (this.indexResult.Thumbnail != null) 
            {
                try
                {
                    // The bitmap is copied from one decoded from a stream that is disposed straight
                    // after; a decode failure is only traced as a warning and leaves thumbnail null.
                    using (MemoryStream ms = new MemoryStream(this.indexResult.Thumbnail))
                    using (Bitmap decoded = new Bitmap(ms))
                    {
                        thumbnail = new Bitmap(decoded);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(new Exception("Wrong thumbnail buffer for \"" + Name + "\"", ex), resourceManager.GetHeader("CommonLog.Category.Warning"));
                }
            }

            // Every property value is answered by propertyBag_GetValue from the stored default.
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
        }

        public IndexDBOnlyNode(INode parentNode, IndexFolder indexFolder)
            :this(parentNode, indexFolder, Model.Model.MainModel.Config.MissingItemColor)
        {
        }

        /// <summary>
        /// Builds a folder node. The URL name is the part after the last slash, so "root/docs/old"
        /// gives "old"; a URL with no slash leaves urlName as "unknown".
        /// </summary>
        public IndexDBOnlyNode(INode parentNode, IndexFolder indexFolder, Color color)
            : base(parentNode)
        {
            this.indexFolder = indexFolder;
            this.color = color;
            int last = indexFolder.URL.LastIndexOf("/");

            if (last != -1)
            {
                urlName = indexFolder.URL.Substring(last + 1);
            }

            url = indexFolder.URL;
            name = indexFolder.Name;
        }

        protected override IReader CreateReader()
        {
            return new IndexDBOnlyNodeReader(this);
        }

        public override bool IsContainer
        {
            get
            {
                return indexFolder != null;
            }
        }

        public override Color Color
        {
            get
            {
                return color;
            }
        }


        public override NodeCategory Category
        {
            get
            {
                return NodeCategory.Case;
            }
        }

        /// <summary>
        /// A detected type icon wins over the folder icon, so the "docmissing" fallback is reached
        /// only by item nodes whose types gave no icon.
        /// </summary>
        public override string IconName
        {
            get
            {
                if (detectedIconName != null)
                {
                    return detectedIconName;
                }

                if (indexFolder != null)
                {
                    return "folder";
                }

                return "docmissing";
            }
        }

        internal class IndexDBOnlyNodeReader : BaseContainerNodeReader
        {
            public IndexDBOnlyNodeReader(BaseContainerNode node)
                : base(node)
            {
            }

            /// <summary>
            /// Resetting indexResults to null makes the Indexed call below reload the folder's
            /// items from the provider, so each read sees current data. Items are keyed by URLName;
            /// a duplicate URLName makes Dictionary.Add throw ArgumentException.
            /// </summary>
            protected override void ReadNodes()
            {
                IndexDBOnlyNode node = (IndexDBOnlyNode)this.node;

                lock (node.syncIndex)
                {
                    List<IndexDBOnlyNode> indexedItems = new List<IndexDBOnlyNode>();
                    List<IndexDBOnlyNode> indexFolders = new List<IndexDBOnlyNode>();
                    node.indexResults = null; 
                    Dictionary<string, IndexResultData> data = new Dictionary<string, IndexResultData>();

                    if (node.Indexed)
                    {
                        foreach (IndexResultData ird in node.indexResults)
                        {
                            indexedItems.Add(new IndexDBOnlyNode(node, ird));
                            data.Add(ird.URLName, ird);
                        }
                    }

                    // Subfolders are fetched through ActiveCaseInterlockedAccess. If no case is
                    // open, the delegate leaves the list null and the read aborts with
                    // CaseClosedException.
                    List<IndexFolder> idFolders = null;

                    Model.Model.MainModel.ActiveCaseInterlockedAccess
                        (
                            delegate(Model.Case _case)
                            {
                                if (_case != null)
                                {
                                    idFolders = _case.Provider.GetSubfolders(node.URL);
                                }
                            }
                        );

                    if (idFolders == null)
                    {
                        throw new CaseClosedException();
                    }

                    if (idFolders.Count > 0)
                    {
                        foreach (IndexFolder folder in idFolders)
                        {
                            // A subfolder whose URL has no slash is skipped. One whose last
                            // segment equals an indexed item's URLName is left out, so the item
                            // node stands for it.
                            int last = folder.URL.LastIndexOf("/");

                            if (last == -1)
                            {
                                continue;
                            }

                            if (!data.ContainsKey(folder.URL.Substring(last + 1)))
                            {
                                indexFolders.Add(new IndexDBOnlyNode(node, folder, node.color));
                            }
                        }
                    }

                    // Folders are added before items, so they come first in the child list.
                    node.nodes.AddRange(indexFolders);
                    node.nodes.AddRange(indexedItems);
                }  
            }
        }

        /// <summary>
        /// A null value becomes an empty string so val.GetType() has an object to work on. Each
        /// spec is read-only and keeps the value as its default, which propertyBag_GetValue returns
        /// later.
        /// </summary>
        private void AddProperty(string name, string category, object val)
        {
            if (val == null)
            {
                val = "";
            }

            PropertySpec spec =
                new PropertySpec(name, val.GetType(), category, "", val);

            spec.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };

            propertyBag.Properties.Add(spec);
        }

        /// <summary>
        /// Needs a non-null indexResult; the PropertyBag getter checks that before calling.
        /// </summary>
        private void FillPropertyBag()
        {
            AddProperty(IndexResultNode.strName, IndexResultNode.strCategory, indexResult.Name);
            AddProperty(IndexResultNode.strPath, IndexResultNode.strCategory, indexResult.Path);
            AddProperty(IndexResultNode.strSize, IndexResultNode.strCategory, indexResult.Size);
            AddProperty(IndexResultNode.strURL, IndexResultNode.strCategory, indexResult.URL);

            // Type descriptions are joined with "; " and the trailing separator is cut: ["A", "B"]
            // gives "A; B; " and then "A; B". An empty list leaves the text empty because the
            // length test fails.
            StringBuilder strType = new StringBuilder();
           
            foreach (string str in StrTypes)
            {
                strType.Append(str);
                strType.Append("; ");
            }

            if (strType.Length > 2)
            {
                strType.Remove(strType.Length - 2, 2);
            }

            AddProperty(IndexResultNode.strType, IndexResultNode.strCategory, strType.ToString());
            AddProperty(IndexResultNode.strMD5, IndexResultNode.strCategoryHashes, indexResult.MD5);
            AddProperty(IndexResultNode.strSHA1, IndexResultNode.strCategoryHashes, indexResult.SHA1);

            // Dates are added only when the index result has them, so a missing date yields no row
            // rather than an empty one.
            if (indexResult.CreationTime != null)
            {
                AddProperty(IndexResultNode.strCreationTime, IndexResultNode.strCategoryDates, (DateTime)indexResult.CreationTime);
            }

            if (indexResult.LastAccessTime != null)
            {
                AddProperty(IndexResultNode.strLastAccessTime, IndexResultNode.strCategoryDates, (DateTime)indexResult.LastAccessTime);
            }

            if (indexResult.LastModificationTime != null)
            {
                AddProperty(IndexResultNode.strLastModificationTime, IndexResultNode.strCategoryDates, (DateTime)indexResult.LastModificationTime);
            }

            // Attribute bits are parsed with a FAT flag, which is true when the storage type name
            // starts with "FAT".
            FileAttributesParser.AddToPropertyBag((uint)indexResult.FileAttributes, propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), indexResult.StorageType.StartsWith("FAT"));
        }
        
        /// <summary>
        /// Filled once, on the first read while the bag is empty; folder nodes have no index
        /// result, so their bag stays empty.
        /// </summary>
        public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
        {
            get
            {
                lock (propertyBag)
                {
                    if (propertyBag.Properties.Count == 0 && indexResult != null)
                    {
                        FillPropertyBag();
                    }
                }

                return propertyBag;
            }
        }

        /// <summary>
        /// Exceptions are passed to the model's handler instead of propagating to the caller.
        /// </summary>
        private void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            try
            {
                e.Value = e.Property.DefaultValue;
            }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public override string URLName
        {
            get
            {
                return urlName;
            }
        }

        public override string URL
        {
            get
            {
                return url;
            }
        }

        bool indexCheckpointChecked = false;
        bool belongsToIndexCheckpoint = false;

        /// <summary>
        /// Queries the provider for the items in this URL only while the cached list is null;
        /// returns true when the folder holds at least one indexed item.
        /// </summary>
        public bool Indexed
        {
            get
            {
                lock (syncIndex)
                {
                    if (indexResults == null)
                    {
                        indexResults = Model.Model.MainModel.ActiveCase.Provider.SelectByFolder(URL);
                    }

                    return indexResults.Count > 0;
                }
            }
        }

        /// <summary>
        /// Computed once and cached. It is true if the provider marks this URL as an index
        /// checkpoint; otherwise it takes the parent's answer when the parent is an indexed folder
        /// node, which may walk up several levels. With no open case it stays false and is still
        /// cached.
        /// </summary>
        public bool BelongsToIndexCheckpoint
        {
            get
            {
                if (!indexCheckpointChecked)
                {
                    Model.Model.MainModel.ActiveCaseInterlockedAccess
                        (
                            delegate(Case _case)
                            {
                                if (_case != null)
                                {
                                    belongsToIndexCheckpoint = _case.Provider.IsIndexCheckpoint(URL);

                                    if (!belongsToIndexCheckpoint)
                                    {
                                        IIndexedFolderNode folderNode = Parent as IIndexedFolderNode;

                                        if (folderNode != null)
                                        {
                                            belongsToIndexCheckpoint = folderNode.BelongsToIndexCheckpoint;
                                        }
                                    }
                                }
                            }
                        );

                    indexCheckpointChecked = true;
                }

                return belongsToIndexCheckpoint;
            }
        }

        public bool ItemIndexed
        {
            get
            {
                return true;
            }
        }

        public bool IsPersist
        {
            get
            {
                return false;
            }
        }

        public bool IsP2cStorage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Runs once under syncTypes. Type code zero is kept in types but gets no description or
        /// icon, and the first non-zero type sets the icon. An item with no non-zero types is
        /// described as unknown, and a node without an index result as a folder.
        /// </summary>
        private void CheckTypes()
        {
            lock (syncTypes)
            {
                if (types == null)
                {
                    types = new List<int>();
                    strTypes = new List<string>();

                    if (indexResult != null)
                    {
                        foreach (int type in indexResult.Types)
                        {
                            types.Add(type);

                            if (type != 0)
                            {
                                strTypes.Add(DetectHelper.GetDescription(type));

                                if (detectedIconName == null)
                                {
                                    detectedIconName = DetectHelper.GetIconName(type);
                                }
                            }
                        }

                        if (strTypes.Count == 0)
                        {
                            strTypes.Add(strUnknown);
                        }

                    }
                    else
                    {
                        strTypes.Add(resourceManager.GetHeader("Nodes.FileType.Folder"));
                    }
                }
            }
        }

        public IEnumerable<int> Types
        {
            get
            {
                CheckTypes();
                return types;
            }
        }

        public IEnumerable<string> StrTypes
        {
            get
            {
                CheckTypes();
                return strTypes;
            }
        }

        public bool IsDetected
        {
            get
            {
                return true;
            }
        }

        public event DetectedDelegate Detected
        {
            // The synchronized accessors lock on this instance, so concurrent adds and removes of
            // handlers cannot overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                detected+= value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                detected-= value;
            }
        }

        private DetectedDelegate detected;

        public Image Thumbnail
        {
            get
            {
                return thumbnail;
            }
        }

        /// <summary>
        /// Folder nodes have no index result and report zero.
        /// </summary>
        public long Size
        {
            get
            {
                if (indexResult != null)
                {
                    return indexResult.Size; 
                }

                return 0L;
            }
        }

        public void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, long size)
        {
        }

        public bool IsIndexFolder
        {
            get
            {
                return indexFolder != null;
            }
        }

        public IndexFolder IndexFolder
        {
            get
            {
                return indexFolder;
            }
        }

        /// <summary>
        /// After the base disposal, the thumbnail is released and the value handler removed. A new
        /// delegate for the same method and target compares equal, so the -= removes the one added
        /// in the constructor. The bag is then cleared and dropped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (thumbnail != null)
            {
                thumbnail.Dispose();
                thumbnail = null;
            }

            if (propertyBag != null)
            {
                propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                propertyBag.Properties.Clear();
                propertyBag = null;
            }
        }
    }
}
