/*
 * Two GUI factories override DefaultGuiFactory in the same two ways: CreateTreeNode returns null
 * and CreateContextMenu wraps the node in a result-specific menu. All other controls, such as
 * views and grid items, come from the inherited defaults. The factories differ only in the menu
 * class they build.
 */
using System.Windows.Forms;

using Common;

using dorlafen.Interfaces;

using LanneTra;
using LanneTra.Nodes;
using LanneTra.NodesLogic;

using CommanderControlLib.Views;

using CommanderControlLib.NodeControls;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ContextMenus;

using DORLAFENControlLib.Controls;
using DORLAFENControlLib.Controls.ListViewSorted;

namespace CommanderControlLib.NodeControls
{
    public class IndexResultGuiFactory : DefaultGuiFactory
    {
        /// <summary>
        /// Index and search results are kept out of the tree and differ only in their context menu.
        /// </summary>
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
        public override IContextMenu CreateContextMenu(INode node){ return new IndexResultContextMenu(node);}
    }

    /// <summary>
    /// Mirrors IndexResultGuiFactory, with a null tree node and a menu built from the node passed
    /// in.
    /// </summary>
    public class WetstoneResultGuiFactory : DefaultGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
        /// <summary>
        /// A new menu is created on every call and is never cached on the factory.
        /// </summary>
        public override IContextMenu CreateContextMenu(INode node) { return new WetstoneResultContextMenu(node); }
    }
}
