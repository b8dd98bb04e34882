/*
 * Gives the types root node a report-result context menu and a TypesGroupNodeView as its view.
 * Everything else is left to DefaultGuiFactory.
 */
using System.Windows.Forms;

using Common;

using dorlafen.Interfaces;

using LanneTra;
using LanneTra.Nodes;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;

using CommanderControlLib.Views;

using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

namespace CommanderControlLib.NodeControls
{
    class TypesRootGuiFactory : DefaultGuiFactory
    {
        public override IContextMenu CreateContextMenu(INode node)
        {
            return new ReportResultContextMenu(node);
        }
        public override BaseView CreateView(INode node)
        {
            // The cast throws InvalidCastException if this factory is given a node that is not a
            // TypesRootNode.
            return new TypesGroupNodeView((TypesRootNode)node);
        }
    }
}
