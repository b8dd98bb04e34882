using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.StorageFactories.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Contacts
{
    /// <summary>
    /// A contact or a contact group: listed with the message menu and viewers, never shown in the tree.
    /// </summary>
    class NEMX_ContactRecordGuiFactory : NEMX_MessageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
