/*
 * Root node that groups browser search keyword records for a grid. Its column headers come from
 * five property names, translated once in the static constructor with the "Properties.Chrome."
 * prefix. It is never indexed, uses the "chrome" icon and returns no sorting value creator.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chrome
{
    [LanneTra.NodesLogic.NodeType("Chrome")]
    public class ChromeKeywordsRootNode: StorageNode, IGridNode
    {
        public class ChromeKeywordsRootNodeGenerator : IStorageNodeGenerator
        {
            // IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ChromeKeywordsRootNode(parent, storage);
            }
        }

        /// <summary>
        /// This list is static and internal, so every instance and any code in the assembly reads
        /// and can change the same header list.
        /// </summary>
        internal static List<string> propertiesColumnsNames = new List<string>();
        private static string[] propertiesNames =
            new string[] 
            { 
                "term", 
                "action_url", 
                "search_engine_short_name", 
                "encoding",
                "created_time"
            };
        /// <summary>
        /// Runs once, before the type is first used. The header order follows the array, with term
        /// first and created_time last.
        /// </summary>
        static ChromeKeywordsRootNode()
        {
            foreach (string propertyName in propertiesNames)
            {
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Chrome." + propertyName));
            }
        }

        public ChromeKeywordsRootNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override string IconName
        {
            get
            {
                return "chrome";
            }
        }

        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }

        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }
    }
}
