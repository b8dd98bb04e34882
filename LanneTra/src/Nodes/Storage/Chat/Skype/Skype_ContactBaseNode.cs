/*
 * Skype contact node, tagged as chat data with no binary content and reported as not indexable.
 * The static constructor resolves the column headers for four contact properties once, from
 * resources with the Properties.Skype.contact_ prefix, and all instances share them. The nested
 * generator builds the node from a StorageWrapper.
 */
using System.Collections.Generic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.Skype {
    [NodeType("CHAT"), NodeType("ContainsNoBinaryData")]
    public class Skype_ContactBaseNode : StorageNode, IGridNode 
    {
        private static string[] propertiesNames = new string[] { "uid", 
															 "full_name", 
                                                             "deleted",
															 "messagesCounter"}; 
			

        /// <summary>
        /// Holds the headers in propertiesNames order, so the header for uid comes first; only the
        /// static constructor fills it.
        /// </summary>
        private static List<string> propertiesColumnsNames = new List<string>();
		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return propertiesColumnsNames;
			}
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}





        static Skype_ContactBaseNode()
        {
            foreach (string propertyName in propertiesNames)
			{
				string name = resourceManager.GetHeader("Properties.Skype.contact_" + propertyName);
				propertiesColumnsNames.Add(name);
			}
        }


        public override string IconName
        {
            get { return "chat_conferences"; }
        }

        /// <summary>
        /// Reports this node as not indexable.
        /// </summary>
        public override bool CanBeIndexed
        {
            get { return false; }
        }


        public Skype_ContactBaseNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class Skype_ContactBaseNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Skype_ContactBaseNode(parent, storage);
            }
        }





    }
}
