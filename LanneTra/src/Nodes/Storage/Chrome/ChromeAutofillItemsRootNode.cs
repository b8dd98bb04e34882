/*
 * Root node for browser autofill entries shown in a grid. The static constructor turns its two
 * property names into localized column headers once per process, and PropertiesColumnsNames
 * returns those headers. The node is not indexed and offers no sorting helper.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chrome
{
    [LanneTra.NodesLogic.NodeType("Chrome")]
    public class ChromeAutofillItemsRootNode: StorageNode, IGridNode
    {
        public class ChromeAutofillItemsRootNodeGenerator : IStorageNodeGenerator
        {
            // IStorageNodeGenerator Members
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ChromeAutofillItemsRootNode(parent, storage);
            }
        }

        internal static List<string> propertiesColumnsNames = new List<string>();
        private static string[] propertiesNames =
            new string[] 
            { 
                "element_id", 
                "value"
            };
        /// <summary>
        /// Each header is fetched as "Properties.Chrome." plus the name and added in array order,
        /// so the columns come out as element_id, then value. Every instance shares this one list.
        /// </summary>
        static ChromeAutofillItemsRootNode()
        {
            foreach (string propertyName in propertiesNames)
            {
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Chrome." + propertyName));
            }
        }

        public ChromeAutofillItemsRootNode(INode parent, StorageWrapper storage)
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

        /// <summary>
        /// Returns null, so callers must cope with a grid node that has no sorting value creator.
        /// </summary>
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
