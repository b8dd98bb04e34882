/*
 * Context menu for registry nodes that extends the CSV export menu with a search command and a
 * hash-records viewer. Both commands pass the node to the explorer manager and report any
 * exception through it.
 */
using LanneTra.Nodes.Storage.Registry;
using LanneTra.NodesLogic;
using System;
using System.Windows.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    public class RegistryContextMenu : CsvExportableContextMenu
    {
        private ToolStripMenuItem menuItemHashRecords;
        private ToolStripMenuItem menuItemAddToSearch;

        private ToolStripSeparator menuItemSeparator1 = new ToolStripSeparator();
        private RegistryKeyNode keyNode;

        /// <summary>
        /// The base is built without inserting the export item, so export appears only among the
        /// multi-select items.
        /// </summary>
        public RegistryContextMenu(INode node)
            : base(node)
        {
            menuItemAddToSearch = new ToolStripMenuItem(Common.ResourceManager.GetHeader("toolStripButtonAddToSearch"),
                    Common.ImageKeeper.GetImage("addtosearch"), new EventHandler(AddToSearch));
            menuItemHashRecords = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Properties.Registry.Security.HashRecords"),
                    null, new EventHandler(HashRecords));
            
            ContextMenu.Items.Add(menuItemAddToSearch);
            ContextMenu.Items.Add(menuItemSeparator1);
            ContextMenu.Items.Add(menuItemHashRecords);
            
            keyNode = node as RegistryKeyNode;
            
            // Hash records need a registry key with at least one subkey; any other node, or a key
            // with none, leaves the item disabled.
            if (keyNode == null || keyNode.NumberOfSubKeys == 0)
            {
                menuItemHashRecords.Enabled = false;
            }   
        }

        private void AddToSearch(object sender, EventArgs e)
        {
            try
            {
                Common.ExplorerManager.OnOpenSearch(node);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        private void HashRecords(object sender, EventArgs args)
        {
            try
            {
                Common.ExplorerManager.OnOpenRegistryHashViewer(keyNode);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
