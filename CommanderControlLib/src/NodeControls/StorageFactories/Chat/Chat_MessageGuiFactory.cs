/*
 * Factory whose CreateTreeNode returns null for every node, so callers get no tree node for
 * anything it handles.
 */
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    public class Chat_MessageGuiFactory : StorageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
