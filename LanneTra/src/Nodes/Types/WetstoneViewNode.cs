/*
 * Shows one Wetstone view record as a leaf node whose property grid is built only when first asked
 * for. The PropertyBag getter fills the bag under a lock on first access, taking file fields from
 * the record and product fields from the record's own data provider. The GetValue handler then
 * returns each spec's stored default, so the grid shows a snapshot taken at fill time.
 */
using System;
using LanneTra.Model;
using static LanneTra.Model.Model;
using LanneTra.Utils;
using LanneTra.Tasks;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Nodes.Types
{
    ///<summary>Tree node representing Wetstone View data with lazy loading</summary>
    [NodeType(IndexType.Index)]
    [NodeType(IndexType.DuplicateURL)]
    public class WetstoneViewNode : BaseContainerNode
    {
        #region Properties' names
        internal static string strFileCategory = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.FileCategory");
        internal static string strProductCategory = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductCategory");
        internal static string strCategoryHashes = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.CategoryHashes");

        internal static string strName = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.FileName");
        internal static string strSize = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.FileSize");
        internal static string strMD5 = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.MD5");
        internal static string strSHA1 = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.SHA1");

        internal static string strProductName = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductName");
        internal static string strProductVersion = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductVersion");
        internal static string strProductSystem = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductSystem");
        internal static string strProductManufacturer = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductManufacturer");
        internal static string strProductDescription = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductDescription");
        internal static string strProductHomepage = BaseContainerNode.resourceManager.GetHeader("Nodes.WetstoneViewNode.Properties.ProductHomepage");
        #endregion

        #region fields
        WetstoneViewRecord viewRecord;
        /// <summary>
        /// Joined to the file name in URLName so records sharing a file name get distinct URL names
        /// when their ids differ.
        /// </summary>
        int uniqueId;
        PropertyBag propertyBag = new PropertyBag();
	    #endregion

        #region Constructors
        					
        /// <summary>
        /// Nothing is read here; the bag stays empty until the PropertyBag getter first runs.
        /// </summary>
        public WetstoneViewNode(LanneTra.NodesLogic.INode parentNode,WetstoneViewRecord viewRecord,int uniqueId) : base (parentNode)
        {
            this.uniqueId = uniqueId;
            this.viewRecord = viewRecord;
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            // A second Dispose skips the bag, and the handler is removed by an equal delegate.
            if(propertyBag!=null)
            {
                propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                propertyBag.Properties.Clear();
                propertyBag = null;
            }
        }
        #region INodeContainer Members

        protected override LanneTra.NodesLogic.IReader CreateReader()
        {
            return null;
        }

        public override bool IsContainer
        {
            // Marks the node as a leaf even though it derives from a container class; CreateReader
            // likewise returns null.
            get { return false; }
        }

        public override LanneTra.NodesLogic.NodeCategory Category
        {
            get { return NodeCategory.Types; }
        }

        public override string IconName
        {
            get
            {
                return "document";
            }
        }

        public override PropertyBag PropertyBag
        {
            get
            {
                lock (propertyBag)
                {
                    // The empty-count test runs under the lock, so when several callers read at
                    // once only the first fills the bag and the rest see it filled.
                    if (propertyBag.Properties.Count == 0)
                        FillPropertyBag();
                }
                return propertyBag;
            }
        }
        #endregion
        public override string Name 
        {
            get
            {
                return viewRecord.FileName;
            }
        }
        public override string URLName
        {
            get
            {
                // E.g. file name setup.exe with uniqueId 7 gives setup.exe_7.
                return string.Format("{0}_{1}",this.viewRecord.FileName,this.uniqueId);
            }
        }
        private void AddProperty(string name, string category, Object val)
        {
            // Null becomes the empty string so GetType can run; the spec's type is the value's
            // runtime type, which is why the size arrives already converted to a string.
            if (val == null)
                val = "";
            PropertySpec sp = new PropertySpec(name, val.GetType(), category, "", val);
            sp.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
            propertyBag.Properties.Add(sp);
        }

        private void FillPropertyBag()
        {
            AddProperty(strName, strFileCategory, this.viewRecord.FileName);
            AddProperty(strSize, strFileCategory, this.viewRecord.FileSize.ToString());

            AddProperty(strMD5, strCategoryHashes, this.viewRecord.Md5);
            AddProperty(strSHA1, strCategoryHashes, this.viewRecord.Sha1);

            // Product details are looked up by ProductId; when none are found only the record's
            // own product name is shown, filed under the file category instead of the product
            // category.
            WetstoneProductInfo productInfo = this.viewRecord.DataProvider.GetProductInfo(this.viewRecord.ProductId);
            if (productInfo == null)
            {
                AddProperty(strProductName, strFileCategory,this.viewRecord.ProductName);
            }
            else
            {
                AddProperty(strProductName, strProductCategory, productInfo.Name);
                AddProperty(strProductVersion, strProductCategory, productInfo.Version);
                AddProperty(strProductSystem, strProductCategory, productInfo.OpSystem);
                AddProperty(strProductDescription, strProductCategory, productInfo.Description);
                AddProperty(strProductManufacturer, strProductCategory, productInfo.Manufacturer);
                AddProperty(strProductHomepage, strProductCategory, productInfo.Homepage);
            }
        }

        // PropertyBag GetValue event handler.
        void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            try
            {
                // Returns the value stored at fill time; an exception goes to
                // MainModel.OnProcessException instead of reaching the grid.
                e.Value = e.Property.DefaultValue;
            }catch(Exception err)
            {
                MainModel.OnProcessException(err);
            }
        }

        public WetstoneViewRecord RecordData
        {
            get
            {
                return viewRecord;
            }
        }
    }
}
