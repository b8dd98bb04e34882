/*
 * A hash-database node backed by an IWetStoneProvider opened from the attached hash's path. The
 * constructor derives a display name and URL name from that record, then calls UpdateProvider.
 * UpdateProvider opens the database unless the parent HashesRootNode denies it, loads its hash
 * properties and refreshes the read-only property bag. Read then fills the children only if a
 * provider was opened, and the nested reader sums per-group counts and adds one WetstoneNode per
 * group. DisableProvider and Dispose release the provider; the other operations forward to it.
 */
namespace LanneTra.Nodes.Hashes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
	using dorlafen.Interfaces.CaseDB;

    using UtilsLib.Utills;
    using UtilsLib.PropertyUtils;

    using LanneTra.Model;
    using LanneTra.NodesLogic;
    using LanneTra.Tasks;

    /// <summary>
    /// Summary description for WetstoneRootNode.
    /// </summary>
    public class WetstoneRootNode: DatabaseRootNode, IGridNode
    {
        #region Private data

        /// <summary>
        /// Property keys whose localized headers the static constructor turns into grid column
        /// names, one per key, in the same order.
        /// </summary>
        private static string[] propertiesNames = 
            {
                "Items_count",
            };
        internal static List<string> propertiesColumnsNames = new List<string>();

        private IWetStoneProvider provider;

        private int totalItemsCount;
        private int linkedItemsCount;

        private string name;
        private string urlName;

        private static string strCategory;
        private static string strCategoryStored;
        private static string strPath;
        private static string strGuid;
        private static string strLastModified;
        #endregion

        #region ctors/dtor

        /// <summary>
        /// Runs once for the type, before the first instance is created; all instances share these
        /// localized headers.
        /// </summary>
        static WetstoneRootNode()
        {
            strCategory = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Category");
            strCategoryStored = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.CategoryStored");
            strPath = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Path");
            strGuid = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Guid");
            strLastModified = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.LastModified");

            foreach(string propertyName in propertiesNames)
            {
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Wetstone." + propertyName));
            }
        }

		public WetstoneRootNode(INode parentNode, AttachedHash attachedHash): base(parentNode, attachedHash)
		{
            // The display name is the text after the last backslash. For example,
            // "C:\\db\\set.wdb" gives "set.wdb"; a slash, as this system's paths have, counts too.
            int lastBackslash = attachedHash.Path.LastIndexOfAny(new char[] { '\\', '/' });

            // Both a path with no separator and one ending in a separator are rejected: "C:\\db\\"
            // has its last backslash at Length - 1, which would leave an empty name.
            if ( lastBackslash == -1 || lastBackslash >= attachedHash.Path.Length - 1)
            {
                throw new Exception("Invalid hashes database path : " + attachedHash.Path);
            }

            this.name = attachedHash.Path.Substring(lastBackslash + 1);
            // An attached hash with Id 7 gives "Hash7".
            this.urlName = "Hash" + attachedHash.Id;

            // Every value lookup on the bag goes through propertyBag_GetValue, which returns the
            // stored default value.
            this.propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);

            // When the database is denied or cannot be opened, provider stays null and no children
            // are read.
            this.UpdateProvider();
			if (this.provider != null)
			{
				this.Read();
			}
		}
		#endregion
        
        protected override IReader CreateReader()
        {
            return new WetstoneRootNodeReader(this);
        }
		//****************************** B A S E   P A R T *****************************

		/// <summary>
		/// Object name property accessor
		/// </summary>
		public override string Name
		{
			get{ return this.name; }
		}


        /// <summary>
        /// iconName property accessor.
        /// </summary>
        public override string IconName
        {
            get
			{
				// Connected with matching Guids gives "storage_wetstone", connected with differing
				// Guids gives "storage_wrong", and disconnected gives "storage_inactive".
				if (this.provider != null)
				{
					if (this.attachedHash.Guid != this.hashProperties.Guid)
					{
						return "storage_wrong";
					}
					else
					{
						return "storage_wetstone";
					}
				}
                return "storage_inactive";
            }
        }
		/// <summary>
		/// Gets text that will be displayed in browser URL field when node is active.
		/// </summary>
		/// <remarks>return null when URLs are not uses for browser navigation</remarks>
		public override string URLName
		{
			get { return urlName; }
		}

		/// <summary>
		/// Releases all resources used by this node.
		/// </summary>
		public override void Dispose()  
		{ 
			base.Dispose(); 
                
			// The provider and the bag are each released and set to null, so a second call skips
			// both.
			if (this.provider != null)
			{
				this.provider.Dispose();
                this.provider = null;
			}
            if (this.propertyBag != null)
            {
                // Removing a new delegate for the same method on this instance detaches the
                // handler added in the constructor, since delegates compare by target and method.
                this.propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
                this.propertyBag.Properties.Clear();
                this.propertyBag = null;
            }
        }
        
        private void FillPropertyBag()
        {
            // The bag is rebuilt from scratch each time, so a call after connecting or
            // disconnecting replaces the earlier rows instead of adding to them.
            this.propertyBag.Properties.Clear();
                       
            if (this.provider != null)
            {
                this.AddProperty(strPath, strCategory, this.provider.DBPath);
                this.AddProperty(strGuid, strCategory, this.hashProperties.Guid);
                // The raw text is kept if it does not parse as a date, so the row still shows a
                // value; the empty catch swallows every parse failure.
                object d = this.hashProperties.LastModified;
                try
                {
                    d = DateTime.Parse(this.hashProperties.LastModified);
                }
                catch{}
                this.AddProperty(strLastModified, strCategory, d);
            }
            else
            {
                // Without a provider, the values stored in the attached-hash record are shown
                // under the separate stored category.
                this.AddProperty(strPath, strCategoryStored, this.attachedHash.Path);
                this.AddProperty(strGuid, strCategoryStored, this.attachedHash.Guid);
                object d = this.attachedHash.LastModified;
                try
                {
                    d = DateTime.Parse(this.attachedHash.LastModified);
                }
                catch{}
                this.AddProperty(strLastModified, strCategoryStored, d);
            }
        }
        
        
        private void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
		{
			try
			{
				// Each spec holds its value as DefaultValue (set in AddProperty), so the bag reads
				// back what was stored.
				e.Value = e.Property.DefaultValue;
			}
			catch(Exception ex)
			{
                LanneTra.Model.Model.MainModel.OnProcessException(ex);
			}
		}

        private void AddProperty(string name, string category, object val)
        {
            // A null value becomes "" so that val.GetType() below has an object, which makes such
            // a row a string row.
            if (val == null)
            {
                val = "";
            }
			PropertySpec spec = new PropertySpec(name, val.GetType(), category, "", val);
            // read-only
            spec.Attributes = new Attribute[]{new ReadOnlyAttribute(true)};
            this.propertyBag.Properties.Add(spec);
        }

        /// <summary>
        /// Marks the node as read after clearing it, so it stays empty instead of trying to read
        /// through a closed provider; the bag then shows the stored values.
        /// </summary>
        public override void DisableProvider()
		{
            if (this.provider != null)
            {
                this.hashProperties = null;
                this.provider.Dispose();
                this.provider = null;
            }
            
            this.Clear();
            this.nodesReaded = true;

            this.FillPropertyBag();
        }


        public void UpdateProvider()
		{
			// Any open provider is closed first, so hashProperties never belongs to a closed
			// database.
			if (this.provider != null)
			{
				this.hashProperties = null;
				this.provider.Dispose();
				this.provider = null;
			}

			try
			{
				HashesRootNode hashesRootNode = (HashesRootNode)this.Parent;

				// A denied database is left closed without raising an error.
				if (!hashesRootNode.Denied(this.attachedHash))
				{
					this.provider = LanneTra.Model.Model.MainModel.DataProviderManager.OpenWetstoneDatabase(this.attachedHash.Path);
					this.hashProperties = this.provider.GetHashProperties();
					// Clearing the flag lets the children be read again from the newly opened
					// database.
					this.nodesReaded = false;
				}
			}
			catch(Exception ex)
			{
				// On failure the error is reported, any half-opened provider is closed, and the
				// node is marked read so that no read is attempted.
				LanneTra.Model.Model.MainModel.OnProcessException(ex);
				if (this.provider != null)
				{
					this.hashProperties = null;
					this.provider.Dispose();
					this.provider = null;
				}
				this.nodesReaded = true;
			}
			finally
			{
                // Runs on success, denial and failure alike, so the property bag and update
                // listeners always see the current state.
                this.FillPropertyBag();
				this.OnUpdate();
			}
        }
        
        public override void UpdateLastModifiedProperty()
        {
            // Like the other forwarding members below, this needs an open provider; while
            // disconnected, provider is null and the call throws a NullReferenceException.
            this.provider.UpdateLastModifiedProperty();
        }
        
        public void DeleteGroup(int id)
        {
            this.provider.DeleteGroup(id);
            
            // The database's last-modified value is updated after the delete and before listeners
            // hear of the change.
            this.provider.UpdateLastModifiedProperty();
            LanneTra.Model.Model.MainModel.OnHashesDatabaseChanged();
        }

        public void RebalanceIndices()
        {
            this.provider.RebalanceWSIndeces();
        }

		/// <summary>
		/// Queues an IndexLinkingTask in partial-update mode for this database alone on the model's
		/// task pool.
		/// </summary>
		public void Relink()
		{
			// create background linking task
			LanneTra.Model.Model.MainModel.TaskPool.Add(new IndexLinkingTask(0, new WetstoneRootNode[]{this}, IndexLinkingTask.LinkingMode.PartialUpdate));
		}
                
        public override int CheckMd5(string md5)
        {
            return this.provider.CheckMd5(md5);
        }

        public override void UpdateHashProperties()
        {
            this.hashProperties = this.provider.GetHashProperties();
        }

		public List<WetstoneResultInfo> GetResultInfo(string md5)
		{
			return provider.GetRecordInfo(md5);
		}
        
        public override bool IsConnected
        {
            get
            {
                return this.provider != null;
            }
        }
        
		public IWetStoneProvider DataProvider
		{
			get { return provider; }
		}
        
        public int TotalItemsCount
        {
            // Both counts are set by the reader and stay 0 until a read runs with an open
            // provider.
            get { return this.totalItemsCount; }
        }
        
        public int LinkedItemsCount
        {
            get { return this.linkedItemsCount; }
        }

        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        public System.Collections.Generic.IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }
		
        #region internal read routine
        
        internal class WetstoneRootNodeReader: BaseContainerNode.BaseContainerNodeReader
        {
            public WetstoneRootNodeReader(BaseContainerNode node) : base(node)
            {
            }

            /// <summary>
            /// The total is reset before counting, so each repeated read starts again from zero.
            /// </summary>
            protected override void ReadNodes()
            {
                WetstoneRootNode wsRootNode = (WetstoneRootNode)this.node;
                
                if (wsRootNode.provider != null)
                {
                    // Maps group id to item count; the map serves both the total below and each
                    // group node's count.
                    Dictionary<int, int> groupCountInfo = wsRootNode.provider.GetWetstoneGroupCountInfo();
                    
                    // calculate total items count
                    wsRootNode.totalItemsCount = 0;
                    // For example, counts {1: 3, 2: 5} give a total of 8.
                    foreach(int groupItemsCount in groupCountInfo.Values)
                    {
                        wsRootNode.totalItemsCount += groupItemsCount;
                    }
                    // The linked count comes separately from the provider's hash count, not from
                    // the group sums.
                    wsRootNode.linkedItemsCount = wsRootNode.provider.GetHashesCount();

                    // group items
                    List<WetstoneGroupInfo> groups = wsRootNode.provider.GetGroupInfo();
                    
                    int groupCount;
                    foreach(WetstoneGroupInfo wsGroupInfo in groups)
                    {
                        groupCount = 0;
                        // A group missing from the count map gets 0, since TryGetValue sets the
                        // out value to its default on a miss.
                        groupCountInfo.TryGetValue(wsGroupInfo.Id, out groupCount);
                        // Children are added in the order the provider lists the groups.
                        node.Nodes.Add(new WetstoneNode(node, wsGroupInfo, wsRootNode.provider, groupCount));
                    }
                }
            }
        }

        #endregion
    }
}
