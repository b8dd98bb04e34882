/*
 * Adds a navigate entry to the default node menu that opens the detected node's RealUrl. That
 * entry is disabled for not-available nodes, and the report add and remove entries are disabled
 * for every node.
 */
using System;
using LanneTra.NodesLogic;
using System.Windows.Forms;
using LanneTra.Nodes.Smart_Analyser;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    public class AdvancedSaContextMenu : DefaultContextMenu
    {
        private ToolStripMenuItem navigateToPathItem;
        private AdvancedSaBaseDetectedNode detectedNode;

        public AdvancedSaContextMenu(INode node)
            : base(node)
        {
            this.navigateToPathItem = new ToolStripMenuItem(Common.ResourceManager.GetHeader("DefaultContextMenu.miNavigate"),
                Common.ImageKeeper.GetImage("blank"), new EventHandler(this.OpenUrl));

            this.ContextMenu.Items.Add(this.navigateToPathItem);
            // This stays null when the node is not an AdvancedSaBaseDetectedNode; the navigate
            // entry then remains enabled, but OpenUrl does nothing.
            this.detectedNode = node as LanneTra.Nodes.Smart_Analyser.AdvancedSaBaseDetectedNode;
            if (this.detectedNode != null && this.detectedNode is AdvancedSaNotAvailableNode) {
                this.navigateToPathItem.Enabled = false;
            }
            
            this.menuItemAddToReport.Enabled = false;
            this.menuItemRemoveFromReport.Enabled = false;
        }

        private void OpenUrl(object sender, EventArgs e)
        {
            try
            {
                // A null or empty RealUrl makes the click a no-op, and a failure while opening
                // goes to the shared exception handler instead of escaping the event.
                if (this.detectedNode != null && this.detectedNode.RealUrl != null && this.detectedNode.RealUrl.Length > 0)
                {
                    Common.ExplorerManager.OnOpenURL(this.detectedNode.RealUrl);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
