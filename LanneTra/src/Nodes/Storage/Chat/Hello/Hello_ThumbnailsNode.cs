using System.Collections.Generic;
using UtilsLib;
using dorlafen.Interfaces;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
    /// <summary>
    /// Folder of Hello chat thumbnails, shown as a grid with one column per property.
    /// </summary>
    [NodeType(NodesLogic.NodeType.Acquirable)]
    public class Hello_ThumbnailsNode : StorageFolderNode, IGridNode
    {
        #region Hello_ThumbnailsNodeGenerator class --------------------
        public class Hello_ThumbnailsNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new Hello_ThumbnailsNode(parent, storage);
            }
        }
        #endregion -----------------

        #region Properties constant -----------------------------
        /// <summary>
        /// Each name becomes the key "Properties.Hello.thumbnail_" plus the name; "message time"
        /// keeps its space in the key.
        /// </summary>
        static string[] propertiesNames = new string[]{"sender", 
                                                    "recipient",
                                                    "message time",
                                                    "path",
                                                    "file_size",
                                                    "md5",
                                                    "incoming",
                                                    "width",
                                                    "height",
                                                    "body_length"};
        static List<string> propertiesColumnsNames = new List<string>();
        #endregion ---------------------

        #region Hello_ThumbnailsNode --------------------
        /// <summary>
        /// Fills the shared header list once; the list is static, so all instances return the same
        /// object.
        /// </summary>
        static Hello_ThumbnailsNode()
        {
            foreach (string name in propertiesNames)
                propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Hello.thumbnail_" + name));
        }

        public Hello_ThumbnailsNode(INode parent, StorageWrapper storage)
			:base(parent, storage)
		{
		}
        #endregion ------------------

        #region Overrided members ---------------
        public override string IconName
        {
            get
            {
                return "thumbnails";
            }
        }
        /// <summary>
        /// A single empty type string is returned instead of an empty list.
        /// </summary>
        public override IEnumerable<string> StrTypes
        {
            get
            {
                return new string[] {""};
            }
        }
        #endregion---------------

        #region IGridNode Members -----------------------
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
        #endregion

    }
}
