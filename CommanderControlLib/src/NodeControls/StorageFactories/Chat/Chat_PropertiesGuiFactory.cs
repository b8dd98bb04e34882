using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    /// <summary>
    /// A chat record with properties: listed, not shown in the tree.
    /// </summary>
    public class Chat_PropertiesGuiFactory : StorageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
    }
}
