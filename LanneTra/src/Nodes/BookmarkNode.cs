/*
 * Wraps one case-database bookmark as a leaf in the node tree and exposes its fields to a property
 * grid. The constructor fills a PropertyBag with read-only specs named by resource headers, and
 * the GetValue handler answers each read by matching the spec name back to the current bookmark
 * field, so later changes made by UpdateBookmark show without rebuilding the bag. UpdateBookmark
 * and DeleteSelf write through the IDataProvider first and then adjust the in-memory record or the
 * tree; DeleteSelf ends by disposing the node, which detaches the handler and drops the bag.
 */
using System;
using LanneTra.Model;
using LanneTra.Utils;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces.CaseDB;
using System.Diagnostics;

namespace LanneTra.Nodes
{
    public class BookmarkNode : BaseContainerNode
    {
        #region Properties' names
        /// <summary>
        /// Headers are resolved once per type load and serve both as display names and as the keys
        /// propertyBag_GetValue compares against; if two headers resolve to the same text, the
        /// earlier test in that handler answers both.
        /// </summary>
        private static string strCategory = BaseContainerNode.resourceManager.GetHeader("Bookmark.PropertiesCategory.CommonInfo");
        private static string strCategoryTime = BaseContainerNode.resourceManager.GetHeader("Bookmark.PropertiesCategory.AccessTimes");
        private static string strCategoryDates = BaseContainerNode.resourceManager.GetHeader("Bookmark.FileProperties");
        private static string strCategoryAdditional = BaseContainerNode.resourceManager.GetHeader("Bookmark.PropertiesCategory.AdditionalInfo");
        private static string strName = BaseContainerNode.resourceManager.GetHeader("Bookmark.Name");
        private static string strURL = BaseContainerNode.resourceManager.GetHeader("Bookmark.URL");
        private static string strDescription = BaseContainerNode.resourceManager.GetHeader("Bookmark.Description");
        private static string strData = BaseContainerNode.resourceManager.GetHeader("Bookmark.Data");
        private static string strCreated = BaseContainerNode.resourceManager.GetHeader("Bookmark.Created");
        private static string strModified = BaseContainerNode.resourceManager.GetHeader("Bookmark.Modified");
        private static string strSource = BaseContainerNode.resourceManager.GetHeader("Bookmark.Source");
        /// <summary>
        /// Used only as the Trace category for the delete and update log lines.
        /// </summary>
        private static string strCategoryBookmarks = BaseContainerNode.resourceManager.GetHeader("Bookmarks");
        #endregion
        #region fields
        /// <summary>
        /// Record shown by this node; Name, URL, Description and the rest read it on every access
        /// rather than caching.
        /// </summary>
        Bookmark bookmark;
        /// <summary>
        /// Store the bookmark lives in; DeleteSelf and UpdateBookmark write through it by bookmark
        /// Id.
        /// </summary>
        IDataProvider provider;
        PropertyBag propertyBag = new PropertyBag();
        #endregion
        #region constructor
        public BookmarkNode(LanneTra.NodesLogic.INode parentNode,IDataProvider provider,Bookmark bookmark):base(parentNode)
        {
            this.provider = provider;
            this.bookmark = bookmark;

            // Reads of any spec go through this handler, which supplies the current bookmark
            // field; the value handed to each PropertySpec in FillPropertyBag is only its default.
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
            
            this.FillPropertyBag();
            // The check state is set before UpdateParentChecks runs; a parent that is not a
            // BaseContainerNode reaches it as null through the as-cast.
            this.checkState = NodeCheckState.Unchecked;
            

            UpdateParentChecks(parentNode as BaseContainerNode);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null test turns a second Dispose into a no-op for the bag. Removing with a fresh
            // delegate works because delegates compare equal by target and method. Afterwards the
            // PropertyBag getter returns null.
            if(propertyBag!=null)
            {
                propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                propertyBag.Properties.Clear();
                propertyBag = null;
            }
        }

        #endregion
        #region INode Members

        /// <summary>
        /// No reader is created; this node loads no children of its own.
        /// </summary>
        protected override LanneTra.NodesLogic.IReader CreateReader()
        {
            return null;
        }

        public override bool CanView
        {
            get
            {
                return false;
            }
        }

        public override LanneTra.NodesLogic.NodeCategory Category
        {
            get
            {
                return NodeCategory.Case;
            }
        }

        public override string IconName
        {
            get
            {
                return "bookmark";
            }
        }

        public override PropertyBag PropertyBag
        {
            get
            {
                return propertyBag;
            }
        }
        #endregion
        #region Nodeproperties

        public override string Name
        {
            get
            {
                return bookmark.Name;
            }
        }

        public string Description
        {
            get
            {
                return bookmark.Description;
            }
        }

        public string Data
        {
            get
            {
                return bookmark.AttachedData;
            }
        }

        public string Source
        {
            get
            {
                return bookmark.Source;
            }
        }

        public override string URL
        {
            get
            {
                return bookmark.URL;
            }
        }
        /// <summary>
        /// Gets the full URLs for the URL saved in bookmark
        /// </summary>
        public System.Collections.Generic.List<string> SourceURL
        {
            get
            {
                // Recomputed by URLHelper from the stored URL on every access; nothing is cached.
                return URLHelper.GetFullURLs(bookmark.URL);
            }
        }
        /// <summary>
        /// Gets the datatype of attached data
        /// </summary>
        public dorlafen.Interfaces.CaseDB.Bookmark.BookmarkDataType Datatype
        {
            get
            {
                return bookmark.DataType;
            }
        }
  
        /// <summary>
        /// Order matters: the database row goes first, the trace reads bookmark.Name while the
        /// record is intact, the node leaves Parent.Nodes under that collection's lock, OnRemove is
        /// called only when the parent is a BaseContainerNode, and Dispose runs last. Parent must
        /// be non-null, since Parent.Nodes is read without a check.
        /// </summary>
        public void DeleteSelf()
        {
            provider.DeleteBookmark(bookmark.Id);
            Trace.WriteLine(string.Format("Bookmark \"{0}\" was deleted", bookmark.Name), strCategoryBookmarks);
            lock (Parent.Nodes)
            {
                Parent.Nodes.Remove(this);
            }
            BaseContainerNode parent = Parent as BaseContainerNode; 
            if(parent!=null)
                parent.OnRemove(this);

            
            this.Dispose();
            
        }

        public void UpdateBookmark(int folderId, string name, string url, string description,string source)
        {
            // All four flags are taken before anything changes, using ordinal string comparison,
            // so a change of letter case counts. All values go to the provider first and only
            // changed ones are copied into the in-memory bookmark; folderId goes to the provider
            // only, while AttachedData, BookmarkCreated and DataType pass through unchanged.
            bool bNameChanged = this.bookmark.Name != name;
            bool bURLChanged = this.bookmark.URL != url;
            bool bSourceChanged = this.bookmark.Source != source;
            bool bDescrChanged = this.bookmark.Description != description;

            // sets actual change date
            this.bookmark.BookmarkModified = DateTime.Now;
            provider.UpdateBookmark(bookmark.Id, folderId, name, url, description, source, bookmark.AttachedData,
                bookmark.BookmarkCreated,bookmark.DataType);

            
            // A trace is written only when some text field differs; e.g. a call that changes just
            // the description logs one Description line, with its line breaks flattened to spaces
            // and tabs widened to four spaces.
            if(bNameChanged || bURLChanged  || bSourceChanged || bDescrChanged)
            {
                //trace changes to log
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("Bookmark \":");
                sb.Append(bookmark.Name);
                sb.Append("\" was updated:");
                if(bNameChanged)
                {
                    sb.Append("\r\n\tName: ");
                    sb.Append(name);
                    bookmark.Name = name;
                }
                if(bURLChanged)
                {
                    sb.Append("\r\n\tURL: ");
                    sb.Append(url);
                    bookmark.URL = url;
                }
                if(bSourceChanged)
                {
                    sb.Append("\r\n\tSource: ");
                    sb.Append(source);
                    bookmark.Source = source;
                }
                if(bDescrChanged)
                {
                    sb.Append("\r\n\tDescription: ");
                    sb.Append(description.Replace("\r\n"," ").Replace("\n"," "));
                    bookmark.Description = description;
                }
                Trace.WriteLine(sb.Replace("\t","    ").ToString(),
                    strCategoryBookmarks);
            }
        }

        /// <summary>
        /// Builds one read-only spec per field, grouped into common, access-time, additional and
        /// file-property categories, then one spec per DataProperties entry named by its key.
        /// </summary>
        private void FillPropertyBag()
        {
            PropertySpec sp = new PropertySpec(strName, typeof(string), strCategory, null, this.Name);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
            sp = new PropertySpec(strURL, typeof(string), strCategory, null, this.URL);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
            sp = new PropertySpec(strDescription, typeof(string), strCategory, null, this.Description);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);

            sp = new PropertySpec(strCreated, typeof(DateTime), strCategoryTime, null, this.bookmark.BookmarkCreated);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
            sp = new PropertySpec(strModified, typeof(DateTime), strCategoryTime, null, this.bookmark.BookmarkModified);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
            
            if(this.bookmark.AttachedData!="")
            {
                sp = new PropertySpec(strData, typeof(string), strCategoryAdditional, null, this.bookmark.AttachedData);
                sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
                propertyBag.Properties.Add(sp);
            }
                
            sp = new PropertySpec(strSource, typeof(string), strCategory, null, this.bookmark.Source);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
            // Keys become display names, so a key equal to one of the fixed headers is answered
            // with the fixed field, because propertyBag_GetValue tests those headers first.
            foreach (KeyPair kp in this.bookmark.DataProperties)
            {
                sp = new PropertySpec(kp.Key, typeof(string), strCategoryDates, null, kp.Value);
                sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
                propertyBag.Properties.Add(sp);
            }
        }

 

        // PropertyBag GetValue event handler.
        void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            // Tests the fixed headers in a set order and returns at the first match; only then is
            // DataProperties searched linearly, the first matching key winning. An unknown name
            // leaves e.Value unchanged.
            if (e.Property.Name == strName)
            {
                e.Value = this.Name;
                return;
            }
            if (e.Property.Name == strURL)
            {
                e.Value = this.URL;
                return;
            }
            if (e.Property.Name == strDescription)
            {
                e.Value = this.Description;
                return;
            }
            if (e.Property.Name == strCreated)
            {
                e.Value = this.bookmark.BookmarkCreated;
                return;
            }
            if (e.Property.Name == strModified)
            {
                e.Value = this.bookmark.BookmarkModified;
                return;
            }
            if (e.Property.Name == strData)
            {
                e.Value = this.bookmark.AttachedData;
                return;
            }
            if (e.Property.Name == strSource)
            {
                e.Value = this.bookmark.Source;
                return;
            }
            foreach (KeyPair kp in this.bookmark.DataProperties)
                if (kp.Key == e.Property.Name)
                {
                    e.Value = kp.Value;
                    return;
                }
        }
        #endregion
        #region INodeContainer Members

        public int Id
        {
            get { return bookmark.Id; }
        }

        public Bookmark Bookmark
        {
            get { return bookmark; }
        }

        #endregion
    }
}
