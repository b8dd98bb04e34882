using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// A Wetstone result record: listed, not shown in the tree.
    /// </summary>
    public class WetstoneViewItemGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }

        public override IContextMenu CreateContextMenu(INode node)
        {
            return new WetstoneResultContextMenu(node);
        }
    }
}
