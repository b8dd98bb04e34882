/*
 * Builds the right-click menu for a stored mail message. It drops the base menu's
 * open-in-new-window entry and appends print, listing and export entries. The listing entry is
 * shown only when the message has attachments. Each click handler forwards to
 * Common.ExplorerManager and hands any exception to its OnProcessException, so no handler lets an
 * error escape to the menu.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CommanderControlLib.NodeControls.GridControls;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX
{
	class NEMX_MessageContextMenu : StorageContextMenu
	{
		/// <summary>
		/// The three items are created before the AddRange, so the fields are already set when
		/// OpeningContextMenu and the handlers use them; the separator divides them from the
		/// entries the base menu added.
		/// </summary>
		public NEMX_MessageContextMenu(INode node) : base(node)
		{
			menuItemExport = new ToolStripMenuItem(Common.ResourceManager.GetHeader("EmailExportWizard.menuItemExport"), Common.ImageKeeper.GetImage("export"), ExportClick);
			menuItemCreateListing = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemCreateListing"), Common.ImageKeeper.GetImage("md5"), CreateListing);
			menuItemPrint = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemPrint"), Common.ImageKeeper.GetImage("print"), PrintClick);
			contextMenu.Items.Remove(menuItemOpenInNewWindow);
			contextMenu.Items.AddRange(new ToolStripItem[] { 
				new ToolStripSeparator(),
				menuItemPrint, menuItemCreateListing,
				menuItemExport
			});

			// Only listing and print join multiSelectItems; export is left out of that collection.
			multiSelectItems.Add(menuItemCreateListing);
			multiSelectItems.Add(menuItemPrint);
		}

		protected override void OpeningContextMenu(object sender, CancelEventArgs e)
		{
			// The base runs first, so the visibility set below for the listing item is what the
			// opened menu shows.
			base.OpeningContextMenu(sender, e);

			try
			{
				// If node is not an NEMX_MessageNode, the cast throws, the exception is reported,
				// and the listing item keeps whatever visibility it had.
				NEMX_MessageNode message = (NEMX_MessageNode)node;
				menuItemCreateListing.Visible = message.HasAttachments;
			}
			catch (System.Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		
		protected ToolStripMenuItem menuItemExport;
		protected ToolStripMenuItem menuItemCreateListing;
		protected ToolStripMenuItem menuItemPrint;

		private void CreateListing(object sender, EventArgs e)
		{
			try
			{
				// Passes this menu, not the clicked item, as the sender, unlike PrintClick, which
				// passes the item it received.
				Common.ExplorerManager.OnCreateListing(this, e);
			}
			catch (System.Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private string GetMd5(NEMX_AttachmentNode node)
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			StringBuilder sb = new StringBuilder();
			using (var stream = node.Storage.OpenStream("binary_file"))
			{
				byte[] hash = md5.ComputeHash((Stream)stream.Value);
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("X2"));
				}
			}
			return sb.ToString();
		}

		private void PrintClick(object sender, EventArgs e)
		{
			try
			{
				Common.ExplorerManager.OnPrint(sender, e);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void ExportClick(object sender, EventArgs e)
		{
			try
			{
				// Exports only the single node this menu was built for, not the multi-selection.
				Common.ExplorerManager.OnExportData(node);
			}
			catch (System.Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
