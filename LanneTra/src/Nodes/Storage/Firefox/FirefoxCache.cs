/*
 * Defines the stream-name constants and a Firefox cache root node that presents cache entries as a
 * grid. The static constructor turns each name in the fixed column list into a localized header
 * and stores the headers in a shared list, which PropertiesColumnsNames returns. It looks each
 * header up through resourceManager with the key "Properties.Firefox." plus the name.
 * PropertyResourcePrefics returns the same prefix, so property labels and column headers draw on
 * one set of keys. A nested generator builds the node from a parent and a storage.
 */
using System.Collections.Generic;

using LanneTra.NativeWrappers;
using LanneTra;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Firefox {
    /// <summary>
    /// Stream names shared with the native Firefox cache parser. They also serve as resource key
    /// suffixes under "Properties.Firefox.".
    /// </summary>
    public class Names
    {
        public const string ContentType = "content_type";
        public const string FileSize = "file_size";
        public const string FetchCount = "fetch_count";
        public const string LastModified = "last_modified";
        public const string LastFetched = "last_fetched";
        public const string ExpirationTime = "expiration_time";
        public const string ServerName = "server_name";
        public const string ServerResponse = "server_response";
        public const string ServerTime = "server_time";
        public const string ServerLastModified = "server_last_modified";
        public const string ContentEncoding = "content_encoding";
        public const string CacheFileName = "cache_file_name";
        public const string CacheControl = "cache_control";
        public const string Etag = "etag";
        public const string RequestMethod = "request_method";
        public const string ResponseHead = "response_head";
        public const string FileIsMissing = "file_is_missing";
        public const string VisitDate = "visit_date";
        public const string VisitCount = "visit_count";
        public const string FromVisit = "from_visit";
        public const string VisitId = "visit_id";
        public const string VisitType = "visit_type";        
    }


    [NodeType("Firefox"), NodeType("FirefoxCache")]
    public class FirefoxCacheRootNode : StorageFolderNode, IGridNode
    {
        /// <summary>
        /// This list sets the grid column order. "URL" has no constant in Names but is looked up
        /// the same way.
        /// </summary>
        static private string[] propertiesNames = new string[] { Names.ContentType,           
										 "URL",
										 Names.FileSize,
										 Names.FetchCount,
										 Names.LastModified,
										 Names.LastFetched,
										 Names.ExpirationTime,
										 Names.ServerName,
										 Names.ServerResponse,
										 Names.ServerTime,
										 Names.ServerLastModified,
										 Names.ContentEncoding,
										 Names.CacheFileName,
										 Names.CacheControl,
									     Names.Etag};

        /// <summary>
        /// This list is internal, so other Firefox nodes can reuse the same columns.
        /// </summary>
        internal static List<string> propertiesColumnsNames = new List<string>();
        /// <summary>
        /// Runs once, before the class is first used, so the headers are read once and keep the
        /// order of propertiesNames. Later changes to what GetHeader returns are not picked up.
        /// </summary>
        static FirefoxCacheRootNode()
        {
            foreach (string propertyName in propertiesNames)
            {
                // The key is the prefix plus the stream name. For FileSize this gives
                // "Properties.Firefox.file_size", and the second entry gives
                // "Properties.Firefox.URL".
                string name = resourceManager.GetHeader("Properties.Firefox." + propertyName);
                propertiesColumnsNames.Add(name);
            }
        }

        public FirefoxCacheRootNode(INode parent, StorageWrapper storage) : base(parent, storage) { }


        public class FirefoxCacheRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FirefoxCacheRootNode(parent, storage);
            }
        }

        /// <summary>
        /// Must stay equal to the prefix hard-coded in the static constructor. If the two differ,
        /// column headers and property labels come from different resource keys.
        /// </summary>
        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Firefox.";
            }
        }
        /// <summary>
        /// Unlike the column headers, this category header is looked up again on every read.
        /// </summary>
        internal override string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.FirefoxCache"); }
        }


        public override string IconName
        {
            get
            {
                return "firefox";
            }
        }
        #region IGridNode Members

        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        /// <summary>
        /// Every instance returns the same static list. A change to that list alters the columns of
        /// every grid that uses it, including other Firefox nodes with internal access.
        /// </summary>
        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return FirefoxCacheRootNode.propertiesColumnsNames; }
        }

        #endregion
    }
}
