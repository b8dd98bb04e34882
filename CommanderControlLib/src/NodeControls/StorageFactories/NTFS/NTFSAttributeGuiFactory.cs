/*
 * Gives NTFS attribute nodes the storage file factory's behaviour. It adds a select processor
 * created once per factory and a tree node that is built only for binary attributes.
 */
using Common;

using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.NodesLogic;

using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ListControls;

namespace CommanderControlLib.NodeControls.StorageFactories.NTFS
{
    public class NTFSAttributeGuiFactory : StorageFileGuiFactory
    {
        private NTFSAttributeSelectProcessor selectProcessor = new NTFSAttributeSelectProcessor();

        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            NTFSAttributeNode attrNode = (NTFSAttributeNode)node;

            // Binary attributes are wrapped in a ContainerTreeNode tied to this factory. Any other
            // attribute returns null. The cast throws if the node is not an NTFSAttributeNode.
            if (attrNode.IsBinary)
            {
                return new ContainerTreeNode(node, this);
            }
            return null;
        }
    }
}
