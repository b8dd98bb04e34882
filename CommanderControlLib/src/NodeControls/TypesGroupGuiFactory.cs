using LanneTra.NodesLogic;
using CommanderControlLib.Views;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// A group of file types or a report result: opens as the index view of its files.
    /// </summary>
    public class TypesGroupGuiFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new ReportResultContextMenu(node);
        }

        public override BaseView CreateView(INode node)
        {
            return new TypesGroupNodeView((BaseContainerNode)node);
        }
    }
}
