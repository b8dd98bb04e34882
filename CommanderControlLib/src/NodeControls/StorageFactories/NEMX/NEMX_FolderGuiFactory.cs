/*
 * Picks the tree, grid and menu parts for mail storage nodes. Only a mailbox node gets an
 * NEMX_FolderReaderTreeNode, and other nodes get the base tree node. Every node, mailbox or not,
 * gets the folder columns generator and the container context menu, each a new instance on every
 * call.
 */
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.NEMX;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.TreeControls.Nemx;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX
{
    /// <summary>
    /// Mailboxes and mail folders: the tree reads only their folders and shows their message
    /// counts, the grid lists their messages.
    /// </summary>
    public class NEMX_FolderGuiFactory : StorageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            if (node is NEMX_MailboxNode)
                return new NEMX_FolderReaderTreeNode(node, this);
            return base.CreateTreeNode(node);
        }

        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new NEMX_FolderGridColumnsGenerator(node);
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new NEMX_ContainerContextMenu(node);
        }
    }
}
