using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX
{
    /// <summary>
    /// The attachments of a message: listed under the message, not shown in the tree.
    /// </summary>
    public class NEMX_AttachmentsGuiFactory : StorageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
