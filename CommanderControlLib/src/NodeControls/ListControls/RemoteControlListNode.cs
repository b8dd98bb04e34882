/*
 * List entry for remote-control nodes that reports thumbnails as disabled and opens a container
 * node on double-click or Enter, but only when the event comes from an ExplorerView. Mouse-up and
 * selection are overridden with empty bodies.
 */
using System.Windows.Forms;
using CommanderControlLib.Views;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ListControls
{
    public class RemoteControlListNode : BaseListNode
    {     
        public RemoteControlListNode(INode node, IGuiFactory factory) :base(node, factory)
        {
           
        }

        protected override bool ThumbnailsShowingEnable
        {
            get { return false; }
        }

        
        public override void OnDoubleClick(object sender, System.EventArgs e)
        {            
            ExplorerView explorerView = sender as ExplorerView;
            if (explorerView != null && node.IsContainer)
                explorerView.ChangeActiveNode(node);
        }

        public override void OnKeyUp(object sender, KeyEventArgs e)
        {
            ExplorerView explorerView = sender as ExplorerView;
            // Both the key check and the container check must pass, so Enter on a leaf node does
            // nothing.
            if (explorerView != null &&  e.KeyData == Keys.Enter)
                if ( node.IsContainer)
                    explorerView.ChangeActiveNode(node);
        }

        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        public override void OnSelected(object sender, System.EventArgs e)
        {
        }      
    }
}
