/*
 * Shows a bookmark model node as a tree item that, on double-click, hands the node's URL to the
 * explorer manager instead of expanding.
 */
using CommanderControlLib.NodeControls;
using LanneTra.NodesLogic;
using LanneTra.Nodes;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using GlacialComponents.Controls.GlacialTreeList;

namespace CommanderControlLib.NodeControls.TreeControls
{
    public class BookmarkTreeNode : BaseTreeNode
    {
        public BookmarkTreeNode(INode node, IGuiFactory factory) : base(node, factory)
        {
            openDoubleClickMode = true;
        }

        /// <summary>
        /// Double-click opens the bookmark's web address instead of expanding the item.
        /// </summary>
        public override void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Neither sender nor the mouse arguments are checked, so a double-click with any
            // button opens the URL.
            Common.ExplorerManager.OnOpenURL(node.URL);
        }
    }
}
