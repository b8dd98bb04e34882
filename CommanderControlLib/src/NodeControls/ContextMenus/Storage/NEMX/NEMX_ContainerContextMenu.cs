/*
 * Builds the context menu for NEMX container nodes on top of the shared storage menu. A
 * single-node export item goes straight into the visible menu, while print, listing creation and a
 * selection-wide export are registered in multiSelectItems. CheckMenus first runs the storage
 * checks, then shows the listing item when more than one node is selected and at least one of them
 * is an NEMX message node with attachments. Each click handler forwards its work to
 * Common.ExplorerManager and sends any exception to OnProcessException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using UtilsLib.Generic;
using UtilsLib;
using LanneTra.NodesLogic;
using CommanderControlLib.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX
{
	public class NEMX_ContainerContextMenu : StorageContextMenu
	{
		protected ToolStripMenuItem menuItemExport;
		protected ToolStripMenuItem menuItemMultiExport;

		protected ToolStripMenuItem menuItemPrint;
		protected ToolStripMenuItem menuItemCreateListing;

		protected ToolStripSeparator toolStripSeparator = new ToolStripSeparator();

        #region Constructors

		public NEMX_ContainerContextMenu(INode node)
			: base(node)
		{
			// Both export items share one header and icon and differ only in their handler:
			// ExportClick exports just this node, while MultiExportClick also passes the current
			// selection.
			this.menuItemExport = new ToolStripMenuItem(Common.ResourceManager.GetHeader("EmailExportWizard.menuItemExport"), Common.ImageKeeper.GetImage("export"), new EventHandler(ExportClick));
			this.menuItemMultiExport = new ToolStripMenuItem(Common.ResourceManager.GetHeader("EmailExportWizard.menuItemExport"), Common.ImageKeeper.GetImage("export"), new EventHandler(MultiExportClick));
			
			this.menuItemPrint = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemPrint"), Common.ImageKeeper.GetImage("print"), new EventHandler(PrintClick));
			// Print, listing and multi-export are kept in multiSelectItems rather than in
			// contextMenu.Items, so the single-node menu shows only the plain export item.
			this.multiSelectItems.Add(this.menuItemPrint);
            
			this.menuItemCreateListing = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemCreateListing"), Common.ImageKeeper.GetImage("md5"), new EventHandler(CreateListing));
			this.multiSelectItems.Add(this.menuItemCreateListing);
			
			this.multiSelectItems.Add(this.menuItemMultiExport);

			this.contextMenu.Items.AddRange(new ToolStripItem[]
			{
				this.menuItemExport
			});
		}
        #endregion Constructors

        public override void CheckMenus()
		{
			base.CheckMenus();

			// Requires at least two selected nodes; with one node selected, the listing item keeps
			// whatever visibility the storage checks left it with.
			if (multiSelectProvider != null && multiSelectProvider.SelectedNodes.Count > 1)
			{
				foreach (INode n in multiSelectProvider.SelectedNodes)
				{
					// The loop stops at the first message node that has attachments, since one
					// such node is enough to show the item.
					if (n is LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode && ((LanneTra.Nodes.Storage.NEMX.NEMX_MessageNode)n).HasAttachments)
					{
						this.menuItemCreateListing.Visible = true;
						break;
					}
				}
			}
		}

        #region Click Actions
		
        private void ExportClick(object sender, EventArgs e)
		{
			try
			{
                Common.ExplorerManager.OnExportData(node);
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void MultiExportClick(object sender, EventArgs e)
		{
			try
			{
				Common.ExplorerManager.OnExportData(node, multiSelectProvider.SelectedNodes);
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}
        
        private void PrintClick(object sender, EventArgs e)
		{
            try
            {
                // Forwards the click's own sender and arguments rather than the node.
                Common.ExplorerManager.OnPrint(sender, e);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
		}

		private void CreateListing(object sender, EventArgs e)
		{
			try
			{
				// Passes this menu object as the sender, unlike PrintClick, which passes the
				// clicked item.
				Common.ExplorerManager.OnCreateListing(this, e);
			}
			catch (Exception ex)
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion Click Actions
	}
}
