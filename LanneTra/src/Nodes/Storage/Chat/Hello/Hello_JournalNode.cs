/*
 * Shows a chat journal held in a storage object as a grid node with two localized columns, time
 * and text. The column headers are resolved once in the static constructor and shared by every
 * instance. The node is excluded from indexing, supplies no sorting value creator and is built by
 * its nested generator from a parent node and a storage wrapper.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class Hello_JournalNode : StorageNode, IGridNode
    {
        private static string[] propertiesNames = new string[] { "time", "text" };
        private static List<string> propertiesColumnsNames;

        /// <summary>
        /// Runs once for the type before first use; header order follows propertiesNames, so the
        /// grid lists time before text.
        /// </summary>
        static Hello_JournalNode()
        {
            propertiesColumnsNames = new List<string>();
            foreach (string name in propertiesNames)
                propertiesColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.Hello.journal_" + name));
        }

        public Hello_JournalNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override string IconName
        {
            get
            {
                return "chat_history";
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

        public class Hello_JournalNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Hello_JournalNode(parent, storage);
            }
        }
    }
}
