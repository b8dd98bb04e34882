using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.StorageFactories.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Task
{
    /// <summary>
    /// A task: listed with the message menu and viewers, never shown in the tree.
    /// </summary>
    class NEMX_TaskGuiFactory : NEMX_MessageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
