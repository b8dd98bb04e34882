/*
 * Builds the tree, list, grid and context-menu pieces for NEMX message nodes. A message gets a
 * tree node only when it can hold children, and every list entry is an attached-email item. One
 * select processor is created per factory and handed out on every request.
 */
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

using Common;

using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.NEMX;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX
{
    class NEMX_MessageGuiFactory : StorageGuiFactory
    {
        private EmailMessageSelectProcessor selectProcessor = new EmailMessageSelectProcessor();

        public override BaseTreeNode CreateTreeNode(INode node)
        {
            // The cast throws InvalidCastException for any node that is not a NEMX_MessageNode,
            // here and in CreateListNode.
            NEMX_MessageNode nemxNode = (NEMX_MessageNode)node;

            // Attachments count only once the message has been navigated, so an unnavigated
            // message with attachments gets no tree node.
            if (nemxNode.IsContainer || (nemxNode.Navigated && nemxNode.HasAttachments))
            {
                return new NEMX_MessageTreeNode(nemxNode, this);
            }
            return null;
        }
        public override BaseListNode CreateListNode( INode node )
        {
            return new AttachedEmailListNode((NEMX_MessageNode)node, this);
        }
        public override ISelectProcessor GetSelectProcessor()
        {
            return selectProcessor;
        }
        public override IGridColumnsGenerator CreateGridColumnsGenerator( INode node )
        {
            return new NEMX_FolderGridColumnsGenerator( node );
        }
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new NEMX_MessageContextMenu(node);
        }
    }
}
