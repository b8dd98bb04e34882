/*
 * Represents the root of Chrome data as a storage folder node that is left out of indexing and
 * shows the "chrome" icon. Its property resources use the "Properties.Chrome." prefix. The nested
 * generator lets a node factory build one from a parent node and a storage wrapper.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chrome
{
    [NodeType("Chrome")]
    public class ChromeRootNode : StorageFolderNode
    {
        #region Specified Methods

        public ChromeRootNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        #endregion

        #region Overriden members

        public override bool CanBeIndexed
        {
            get { return false; }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Chrome.";
            }
        }

        /// <summary>
        /// The category header is looked up in the resource manager on every get, not cached.
        /// </summary>
        internal override string DefaultPropertyCategory
        {
            get
            {
                return resourceManager.GetHeader("Properties.Category.Chrome");
            }
        }

        public override string IconName
        {
            get
            {
                return "chrome";
            }
        }
        #endregion Overriden members


        #region Helper Classes

        public class ChromeRootNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new ChromeRootNode(parent, storage);
            }

            #endregion
        }

        #endregion
    }
}
