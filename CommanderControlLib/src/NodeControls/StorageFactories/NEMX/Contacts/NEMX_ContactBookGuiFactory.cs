/*
 * Factory for contact-book nodes that uses contact grid columns and decides for each node which
 * tree node to build, if any. Containers get a FolderReaderTreeNode and other nodes a plain
 * BaseTreeNode. When the explorer reports that empty folders are hidden, a mailbox container is
 * switched to hide empty folders and yields null if it is empty.
 */
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.NEMX.Contacts;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NEMX;
using UtilsLib.Generic;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Contacts
{
    public class NEMX_ContactBookGuiFactory : NEMX_FolderGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new NEMX_ContactGridColumnsGenerator(node);
        }

        public override BaseTreeNode CreateTreeNode(INode node)
        {
            if (node.IsContainer)
            {
                // The flag starts false, so empty folders stay visible unless the explorer manager
                // call sets it to true.
                ObjectRef<bool> refIsHideEmptyFolders = new ObjectRef<bool>(false);
                Common.ExplorerManager.OnCheckIsHideEmptyFolders(refIsHideEmptyFolders);
                if (refIsHideEmptyFolders.Value)
                {
                    NEMX_MailboxNode mailboxNode = node as NEMX_MailboxNode;
                    if (mailboxNode != null)
                    {
                        mailboxNode.HideEmptyFolders = true;
                        if (mailboxNode.IsEmpty())
                        {
                            return null;
                        }
                    }
                }

                return new FolderReaderTreeNode(node, this);
            }
            else
            {
                return new BaseTreeNode(node, this);
            }
        }
    }
}
