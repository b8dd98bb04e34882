/*
 * Shows Firefox browsing history held in a storage object as a grid node with seven localized
 * columns, such as title, visit date, visit count and URL. The headers are built once in the
 * static constructor in the order of propertiesNames and kept in an internal static list that
 * other code in the assembly can read. The node is not indexed, has no sorting value creator and
 * is created by its nested generator.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Nodes;

namespace LanneTra.Nodes.Storage.Firefox
{
    [NodeType("FirefoxHistory")]
    [NodeType("Firefox")]
    public class FirefoxPlacesRootNode : StorageNode, IGridNode
    {
        internal static List<string> propertiesColumnsNames;
        /// <summary>
        /// Each name becomes the resource key "Properties.Firefox." plus the name, e.g.
        /// "visit_date" reads "Properties.Firefox.visit_date".
        /// </summary>
        private static string[] propertiesNames = new string[] { "Title", "visit_date", "visit_count", "URL", "from_visit", "visit_id", "visit_type" };

        static FirefoxPlacesRootNode()
        {
            propertiesColumnsNames = new List<string>();
            foreach (string name in propertiesNames)
                propertiesColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.Firefox." + name));
        }

        public FirefoxPlacesRootNode(INode parent, StorageWrapper storage)
            : base( parent, storage)
		{
		}

        public override string IconName
        {
            get
            {
                return "firefox";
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
            get
            {
                return null;
            }
        }


        public IEnumerable<string> PropertiesColumnsNames
        {
            get
            {
                return propertiesColumnsNames;
            }
        }

        public class FirefoxPlacesRootNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new FirefoxPlacesRootNode(parent, storage);
            }
        }
    }
}
