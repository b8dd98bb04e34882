/*
 * A storage node tagged with node type "OLE" that adds only the icon name "properties" to
 * StorageNode; its nested generator lets code holding an IStorageNodeGenerator build one from a
 * parent node and a StorageWrapper.
 */
using LanneTra.NativeWrappers;
using LanneTra.Model;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.OLEStorage
{
    [NodeType("OLE")]
    public class OLEPropertySetNode : StorageNode
    {
        public OLEPropertySetNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public class OLEPropertySetNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new OLEPropertySetNode(parent, storage);
            }

            #endregion
        }

        public override string IconName
        {
            get
            {
                return "properties";
            }
        }

    }
}
