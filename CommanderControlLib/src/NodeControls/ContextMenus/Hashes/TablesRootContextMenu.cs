/*
 * Replaces the default menu items with commands for a hash-database root node: adding or importing
 * MD5 records, rebalancing indices, deleting all groups, repairing an invalid database and
 * detaching it. The constructor builds the item list once, from the node's connection and validity
 * state. On each opening, items are enabled or hidden according to the node's child count and
 * database type. Rebalancing runs on a worker thread behind a waiting dialog, and the sync lock
 * guards the waitingForm field shared by the UI and worker threads.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;
using CommanderControlLib.Forms;
using LanneTra.Model;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
	/// <summary>
	/// Context menu for root node in 'View by Hash Database' panel.
	/// </summary>
	public class TablesRootContextMenu : DefaultContextMenu
	{
		/// <summary>
		/// Set and cleared under sync by RebalanceIndices; the worker's finally block reads it
		/// under the same lock to close the dialog.
		/// </summary>
		private WaitingForm waitingForm;

		private ToolStripMenuItem menuItemAddMd5;
		private ToolStripMenuItem menuItemImportMd5;
		private ToolStripMenuItem menuItemRebalanceIndices;
		private ToolStripMenuItem menuItemDetachDatabase;
		private ToolStripMenuItem menuItemDeleteAllGroups;
		private ToolStripMenuItem menuItemMakeValid;

		private ToolStripSeparator toolStripUpdateSeparator = new ToolStripSeparator();

		TablesRootNode tablesRootNode;
		
		private object sync = new object();
		
		public TablesRootContextMenu(INode node) : base(node)
		{
			// The node must be a TablesRootNode; any other type throws InvalidCastException from
			// the constructor.
			tablesRootNode = (TablesRootNode)node;

			menuItemAddMd5 = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.AddMd5"), Common.ImageKeeper.GetImage("addmd5"), new EventHandler(AddMd5));
			menuItemImportMd5 = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.ExportMd5"), Common.ImageKeeper.GetImage("import"), new EventHandler(ImportMd5));
			menuItemRebalanceIndices = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndices"), Common.ImageKeeper.GetImage("rebalanceindices"), new EventHandler(RebalanceIndices));
			menuItemDetachDatabase = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.menuItemDetachDatabase"), Common.ImageKeeper.GetImage("storage_remove"), new EventHandler(DetachDatabase));
			menuItemDeleteAllGroups = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.DeleteAllGroups"), Common.ImageKeeper.GetImage("remtable"), new EventHandler(DeleteAllGroups));
			
			// Removes every item the base constructor added, including the report and branch
			// items, and reuses only the base's open-in-new-window item and toolStripSeparator1.
			contextMenu.Items.Clear();
			// A disconnected root gets only the detach item.
			if (tablesRootNode.IsConnected)
			{
				contextMenu.Items.AddRange(new ToolStripItem[] {
															   menuItemOpenInNewWindow,
															   toolStripSeparator1,
															   menuItemImportMd5,
															   toolStripUpdateSeparator,
															   menuItemAddMd5,
															   menuItemRebalanceIndices,
															   menuItemDeleteAllGroups,
															   new ToolStripSeparator()
														   });

				if (!tablesRootNode.IsValid)
				{
					// The MakeValid item is created only for an invalid database; otherwise
					// menuItemMakeValid stays null.
					menuItemMakeValid = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.MakeValid"), Common.ImageKeeper.GetImage("storage_wrong"), new EventHandler(MakeValid));
					contextMenu.Items.Add(menuItemMakeValid);
				}
			}
			contextMenu.Items.Add(menuItemDetachDatabase);
		}

		protected override void OpeningContextMenu(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// An empty root has no child nodes, so rebalancing and deleting all groups are
			// disabled for it.
			bool isEditMode = (node.Nodes.Count > 0);

			menuItemRebalanceIndices.Enabled = isEditMode;
			menuItemDeleteAllGroups.Enabled = isEditMode;

			// User databases hide the import item and its separator; any other type relabels the
			// detach item as remove.
			if (tablesRootNode.DatabaseType == DatabaseType.User)
			{
				menuItemImportMd5.Visible = false;
				toolStripUpdateSeparator.Visible = false;
				menuItemDetachDatabase.Text = Common.ResourceManager.GetHeader("TablesRootContextMenu.menuItemDetachDatabase");
			}
			else
			{
				menuItemDetachDatabase.Text = Common.ResourceManager.GetHeader("TablesRootContextMenu.RemoveDatabase");
			}

			// The base handler is empty, but the call keeps the override chain intact.
			base.OpeningContextMenu(sender, e);
		}

		/// <summary>
		/// Add new md5 record.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		public void AddMd5(object sender, EventArgs e)
		{
			try
			{
				AddMd5Form form = new AddMd5Form();

				if (form.ShowDialog() == DialogResult.OK)
				{
					// An empty MD5 adds only the group; otherwise the group is added with the hash
					// and description. The last-modified property is updated in both cases.
					if (form.Md5 != "")
						tablesRootNode.AddGroupMD5(form.Group, form.Md5, form.Description);
					else
						tablesRootNode.AddGroup(form.Group);

					tablesRootNode.UpdateLastModifiedProperty();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Import all records from nist file.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		public void ImportMd5(object sender, EventArgs e)
		{
			try
			{
				// Import is delegated to a temporary HashesRootContextMenu over the active case's
				// hashes root; without an active case, the resulting exception is reported by the
				// catch.
				HashesRootContextMenu menu = new HashesRootContextMenu(Common.Model.ActiveCase.HashesRootNode);

				menu.ImportNistDatabase(null, null); 
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Rebalance all indices.
		/// </summary>
		/// <param name="sender">Event caller</param>
		/// <param name="e">Event info</param>
		public void RebalanceIndices(object sender, EventArgs e)
		{
			try
			{
				if (MessageBox.Show(null, Common.ResourceManager.GetMessage("RebalanceIndicesWarning"), Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndices"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					// Only the field assignment is locked; ShowDialog runs outside the lock, so
					// the worker's finally block can take it and close the modal dialog.
					lock(sync)
					{
						waitingForm = new WaitingForm(new ThreadStart(this.RebalancingIndicesThreaRun));
						waitingForm.Message = Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndicesProcess");
					}
					waitingForm.ShowDialog();
					lock(sync)
					{
						// Cleared afterwards, so a later close attempt finds no form.
						waitingForm = null;
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Rebalance indices.
		/// </summary>
		private void RebalancingIndicesThreaRun()
		{
			try
			{
				tablesRootNode.RebalanceIndices();
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			} 
			finally
			{
				// Closing under the lock, on success, error or abort, lets RebalanceIndices'
				// ShowDialog return.
				lock(sync)
				{
					if (waitingForm != null)
						waitingForm.SafeClose();
				}
			}
		}

		/// <summary>
		/// Delete all groups.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		public void DeleteAllGroups(object sender, EventArgs e)
		{
			try
			{
				if (MessageBox.Show(null, Common.ResourceManager.GetMessage("DeleteAllGroupsWarning"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					tablesRootNode.DeleteAllGroups();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		public void DetachDatabase(object sender, EventArgs e)
		{
			try 
			{	
				string messageText = "";

				// A NIST database gets its own confirmation text.
				if (tablesRootNode.DatabaseType == DatabaseType.NIST)
					messageText = Common.ResourceManager.GetMessage("DetachConfirmation.Nist");
				else
					messageText = Common.ResourceManager.GetMessage("DetachConfirmation");

				DialogResult result = MessageBox.Show(messageText, Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question); 
			
				if (result == DialogResult.Yes)
				{
					// The parent must be a HashesRootNode; it detaches the database by the path of
					// the attached hash.
					HashesRootNode HashesRoot = (HashesRootNode)node.Parent;
					HashesRoot.DetachDatabase(tablesRootNode.AttachedHash.Path);

					// Once the NIST database is detached it must no longer be the configured
					// default: no default is an empty path, as the readers of the setting expect.
					if (tablesRootNode.DatabaseType == DatabaseType.NIST)
					{
						Common.Config.DefaultNistDatabase = new HashDatabaseInfo("", "");
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void MakeValid(object sender, EventArgs e)
		{
			try 
			{
				// The warning text is formatted with the node's name.
				if (MessageBox.Show(null, string.Format(Common.Model.ResourceManager.GetMessage("MakeHashDbValid"), node.Name),
					Common.Model.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					tablesRootNode.MakeValid();	
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
