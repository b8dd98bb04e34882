/*
 * Builds the right-click menu for a hash group node, replacing the inherited items with
 * open-in-new-window, bookmark, a separator and delete-group. The constructor keeps the node and
 * its parent root. DeleteGroup asks for confirmation, then has the root delete the group by id and
 * start a re-read, sending any exception to the explorer manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using LanneTra.Nodes.Hashes;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
    public class WetstoneContextMenu : DefaultContextMenu
    {
        private WetstoneNode wetstoneNode;
        private WetstoneRootNode wetstoneRootNode;

        private ToolStripMenuItem menuItemDeleteGroup;

        private object sync = new object();

        #region CommanderControlLib.NodeControls.IBaseContextMenu Members

        public WetstoneContextMenu(INode node)
            : base(node)
        {
            // These are direct casts, so construction throws InvalidCastException if the node is
            // not a WetstoneNode or its parent is not a WetstoneRootNode.
            wetstoneNode = (LanneTra.Nodes.Hashes.WetstoneNode)node;
            wetstoneRootNode = (LanneTra.Nodes.Hashes.WetstoneRootNode)node.Parent;

            menuItemDeleteGroup = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesContextMenu.DeleteGroup"),
                Common.ImageKeeper.GetImage("remtable"), new EventHandler(DeleteGroup));

            // Clearing first drops whatever items the base menu added, so only the four items
            // below remain, in this order.
            contextMenu.Items.Clear();
            contextMenu.Items.AddRange(new ToolStripItem[] { 
                 menuItemOpenInNewWindow,               
                 menuItemCreateBookmark,  
                 toolStripSeparator1,
                 menuItemDeleteGroup
            });
        }

        public void DeleteGroup(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(null,
                         string.Format(Common.ResourceManager.GetMessage("DeleteGroupWarning"), wetstoneNode.Name),
                         Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo,
                         MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The deletion goes through the parent root by group id, and BeginReRead
                    // follows so the root reloads after the removal.
                    wetstoneRootNode.DeleteGroup(wetstoneNode.GroupInfo.Id);
                    wetstoneRootNode.BeginReRead();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion
    }
}
