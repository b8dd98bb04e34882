using System.Collections.Generic;
using UtilsLib;
using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.Trillian
{
    /// <summary>
    /// Trillian chat profile folder; shows contact columns in a grid and maps gender codes to text.
    /// </summary>
    [NodeType(NodesLogic.NodeType.CHAT)]
    [NodeType(NodesLogic.NodeType.ContainsNoBinaryData)]
    public class Trillian_ProfileNode : StorageFolderNode, IGridNode
    {
        #region Trillian_ProfileNodeGenerator class ---------------
        public class Trillian_ProfileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Trillian_ProfileNode(parent, storage);
            }
        }
        #endregion

        #region Variables ----------------
        /// <summary>
        /// Gender labels reuse the Skype resource strings.
        /// </summary>
        static string strUnknownGender = resourceManager.GetHeader("Properties.Skype.contact_gender.unknown");
        static string strMale = resourceManager.GetHeader("Properties.Skype.contact_gender.male");
        static string strFemale = resourceManager.GetHeader("Properties.Skype.contact_gender.female");
        #endregion ----------------

        #region Trillian_ProfileNode ----------------
        /// <summary>
        /// The column order in the grid follows this array.
        /// </summary>
        static string[] propertiesNames = new string[]{"ContactUIN", "ContactNickName", "ContactMessagesCounter"};
        static List<string> propertiesColumnsNames = new List<string>();


        /// <summary>
        /// Runs once per type, turning the property names into localized column headers.
        /// </summary>
        static Trillian_ProfileNode()
        {
            foreach (string name in propertiesNames)
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Trillian." + name));
        }

		public Trillian_ProfileNode(INode parent, StorageWrapper storage)
			:base(parent, storage)
		{
		}
        #endregion---------------

        #region CanBeIndexed --------------------
        public override bool CanBeIndexed { get { return false; } }
        #endregion ---------------------

        #region Overrided members ----------------
        public override string IconName
        {
            get
            {
                return "chat_profile";
            }
        }
        internal override string PropertyResourcePrefics { get { return "Properties.Trillian."; } }

        /// <summary>
        /// Only ContactGender is changed; every other value passes through as it is.
        /// </summary>
        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object newObj = val;
            if (propertyName == "ContactGender")
            {
                // Assumes the stored value is a boxed int; any other type makes the cast throw.
                // Code 1 is female, 2 is male, anything else is unknown, so for example 0 or 3
                // shows as unknown.
                int val2 = (int)val;
                if (val2 == 1)
                    newObj = strFemale;
                else if (val2 == 2)
                    newObj = strMale;
                else
                    newObj = strUnknownGender;
            }
            return (base.CreatePropertySpec(propertyName, category, newObj));
        }

        #endregion ------------------------------

        #region IGridNode Members ----------------------
        /// <summary>
        /// Null means the grid has no custom sorting for this node.
        /// </summary>
        public ISortingValueCreator SortingValueCreator
        {
            get { return null; }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return propertiesColumnsNames; }
        }

        #endregion -------------------------------------

    }
}
