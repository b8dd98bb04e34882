/*
 * Represents a Yahoo chat contact shown in a grid. The static constructor resolves the column
 * headers once for all instances from the resource keys in propertiesNames. The node supplies no
 * sorting value creator and, like the other chat nodes, is not indexed itself, although its
 * children can be.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using UtilsLib.Native;
using LanneTra.Utils;

namespace LanneTra.Nodes.Storage.Chat.Yahoo
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Yahoo_ContactNode : StorageNode, IGridNode
    {
        public class Yahoo_ContactNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Yahoo_ContactNode(parent, storage);
            }
        }

        public ISortingValueCreator SortingValueCreator
        {
            // A null value means this grid has no custom sorting values.
            get { return null; }
        }

        /// <summary>
        /// These resource keys set both the order and the count of grid columns; here there is one,
        /// the message counter.
        /// </summary>
        private static string[] propertiesNames;
        private static List<string> propertiesColumnsNames;

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        public Yahoo_ContactNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {

        }

        /// <summary>
        /// Runs once per type, before first use, so the inherited resourceManager must already be
        /// usable when the class is first touched.
        /// </summary>
        static Yahoo_ContactNode()
        {
            propertiesNames = new string[1] { "yahoo_MessageCounter" };
            propertiesColumnsNames = new List<string>();
            foreach (string name in propertiesNames)
            {
                string pName = resourceManager.GetHeader(name);
                propertiesColumnsNames.Add(pName);
            }
        }

        public override string IconName
        {
            get
            {
                return "chat_contact";
            }
        }

        public override bool CanBeIndexed
        {
            get
            {
                // false - prevents INDEXING of this node, while allowing INDEXING of its children.
                return false;
            }
        }
    }
}
