using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.CounterLogic;
using LanneTra.Model;
using System.IO;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using UtilsLib.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using LanneTra.Nodes.Hashes;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.NodeControls.ContextMenus;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.Nodes;
using LanneTra.Tasks.Helpers;
using CommanderControlLib.Controls.Search.Nodes;
using CommanderControlLib.Controls;
using CommanderControlLib.NodeControls.ContextMenus.Hashes;
using TarpanViewManager;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Tasks;
using LanneTra.NativeWrappers;
using System.Collections.Concurrent;

namespace P2CGui.Constructor
{
	public partial class Constructor: IToolButtonValues
	{
		#region View menu handlers

		/// <summary>
		/// <para>Displays and hides the types information window.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewTypesClick(Object sender, EventArgs e)
		{
			// The Checked state of the menu item is set after this block from the pane's real
			// visibility, so it stays correct even when Show or Hide throws.
			try
			{
				if (treeViewTypes.IsHidden)
				{
					treeViewTypes.Show(dockPanel);
				}
				else
				{
					treeViewTypes.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			// This reads IsHidden after the toggle rather than flipping Checked, so the menu
			// cannot drift out of step with the pane.
			menuItemViewTypes.Checked = !(treeViewTypes.IsHidden);
		}

		/// <summary>
		/// <para>Displays and hides the hashes pane</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewHashesClick(Object sender, EventArgs e)
		{
			// The Checked state is set after this block from IsHidden, so it matches the pane even
			// if the toggle fails.
			try
			{
				if (treeViewHashes.IsHidden)
				{
					treeViewHashes.Show(dockPanel);
				}
				else
				{
					treeViewHashes.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			menuItemViewHashes.Checked = !(treeViewHashes.IsHidden);
		}

		/// <summary>
		/// <para>Displays and hides the bookmarks pane</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewBookmarksClick(Object sender, EventArgs e)
		{
			// The Checked state is set after this block from IsHidden, so it matches the pane even
			// if the toggle fails.
			try
			{
				if (treeViewBookmarks.IsHidden)
				{
					treeViewBookmarks.Show(dockPanel);
				}
				else
				{
					treeViewBookmarks.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			menuItemViewBookmarks.Checked = !(treeViewBookmarks.IsHidden);
		}

		/// <summary>
		/// <para>Displays and hides the properties window.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewPropertiesClick(Object sender, EventArgs e)
		{
			// The Checked state is set after this block from IsHidden, so it matches the pane even
			// if the toggle fails.
			try
			{
				if (properties.IsHidden)
				{
					properties.Show(dockPanel);
				}
				else
				{
					properties.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			menuItemViewProperties.Checked = !(properties.IsHidden);
		}

		/// <summary>
		/// <para>Displays the log. This window can be used to follow the progress of the current process</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewLogClick(Object sender, EventArgs e)
		{
			// The Checked state is set after this block from IsHidden, so it matches the pane even
			// if the toggle fails.
			try
			{
				if (commonLog.IsHidden)
				{
					commonLog.Show(dockPanel);
				}
				else
				{
					commonLog.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			menuItemViewLog.Checked = !(commonLog.IsHidden);
		}

		/// <summary>
		/// <para>Displays AcquireEvidenceSourceForm</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnAcquireEvidenceSourceClick(Object sender, EventArgs e)
		{
			try
			{
				var form = new CommanderControlLib.Forms.AcquireEvidenceSourceForm();
				form.ShowDialog(parentForm);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Displays and hides the options window.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewOptionsClick(Object sender, EventArgs e)
		{
			try
			{
				var options = new CommanderControlLib.Forms.OptionsForm();
				options.ShowDialog(parentForm);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}
		#endregion

		#region Tools menu handlers
		/// <summary>
		/// <para>Displays the waiting form and builds SkipInfo</para>
		/// </summary>
		/// <param name="par">
		/// <para>A Dictionary&lt;string, List&lt;SkipItemInfo&gt;&gt;. Stores SkipInfo</para>
		/// </param>
		private void BuildSkipInfoThreadRun(object par)
		{
			try
			{
				// This list is reused for every mount point. It holds exactly one evidence hash id
				// per GetSkipList call.
				var evdHashIds = new List<string>();

				// The dictionary is filled in place, so results reach OnToolsSkipListClick, which
				// still holds the same instance after the waiting form closes.
				var skipData = (Dictionary<string, List<SkipItemInfo>>)par;

				// Every top-level node of the case is cast to MountPointNode. A node of another
				// type throws here, and the catch below ends the whole walk.
				foreach (MountPointNode mpn in Model.ActiveCase.CaseNode.Nodes)
				{
					evdHashIds.Add(SkipInfoBuilder.GetEvidenceHashId(mpn));
					// Each call adds to the same skipData, so the entries for all mount points
					// build up in one dictionary.
					mpn.Connection.AgentInfoProcessor.GetSkipList(evdHashIds, skipData);
					// Clearing the list keeps the next call from receiving the hash ids of earlier
					// mount points.
					evdHashIds.Clear();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
			finally
			{
				// The waiting form is closed in finally, so the modal ShowDialog in
				// OnToolsSkipListClick returns even when the walk fails.
				waitingForm.SafeClose();
			}
		}

		/// <summary>
		/// <para>Displays the skip list</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnToolsSkipListClick(Object sender, EventArgs e)
		{
			try
			{
				// Without a case there are no mount points to scan, so no dialog is shown.
				if (Model.ActiveCase == null)
				{
					return;
				}

				var skipData = new Dictionary<string, List<SkipItemInfo>>();

				// The waiting form runs BuildSkipInfoThreadRun with skipData as its argument.
				// ShowDialog blocks until that routine closes the form.
				waitingForm = new CommanderControlLib.Forms.WaitingForm(BuildSkipInfoThreadRun, skipData);
				waitingForm.Message = CommanderControlLib.Common.ResourceManager.GetMessage("SkipListInfoProcessing");
				waitingForm.ShowDialog(parentForm);
				// The field is cleared once the modal loop ends, so a later close call cannot
				// reach the finished form.
				waitingForm = null;

				// By this point skipData holds whatever the worker gathered. If the walk failed
				// part way, this may be only part of the data, or none of it.
				var options = new CommanderControlLib.Forms.SkipList(skipData, Model.ActiveCase.CaseNode.Name, true);
				options.ShowDialog(parentForm);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Displays and hides the thumbnails window.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnThumbnailsClick(Object sender, EventArgs e)
		{
			try
			{

				// The toolbar button and the menu item are flipped together, before the handle
				// check. They change even when the pane itself is left as it is.
				toolStripButtonThumbnails.Checked = menuItemViewersThumbs.Checked = !toolStripButtonThumbnails.Checked;

				// Until the thumbnails window has a handle, only the check marks change. Show and
				// Hide are not called.
				if (!thumbnails.IsHandleCreated)
				{
					return;
				}
				if (thumbnails.IsHidden)
				{
					// Unlike the other panes, this Show is called without dockPanel.
					thumbnails.Show();
				}
				else
				{
					thumbnails.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Displays and hides the email data window.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnButtonEmailDataClick(Object sender, EventArgs e)
		{
			try
			{
				// Both check marks flip from the button's state, not from emailContent.IsHidden.
				// This relies on the two staying in step.
				toolStripButtonEmailData.Checked = menuItemViewersEmailData.Checked = !toolStripButtonEmailData.Checked;
				if (emailContent.IsHidden)
				{
					// Showing goes through the event processor, while hiding acts on the pane
					// directly.
					dockViewEventProcessor.ShowEmailContent();
				}
				else
				{
					emailContent.Hide();
				}

			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Displays and hides the tasks pane.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewTasksClick(Object sender, EventArgs e)
		{
			// The check mark is flipped before the try, so it changes even when Show or Hide then
			// throws.
			menuItemViewTasks.Checked = !menuItemViewTasks.Checked;
			try
			{
				if (taskList.IsHidden)
				{
					taskList.Show(dockPanel);
				}
				else
				{
					taskList.Hide();
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Toggles the visibility of the text viewer.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewTextClick(Object sender, EventArgs e)
		{
			// The menu check is flipped outside the try, so it changes even if the processor call
			// fails.
			menuItemViewersText.Checked = !menuItemViewersText.Checked;
			try
			{

				// The toolbar button is flipped on its own rather than copied from the menu item.
				// The two stay aligned only while they begin aligned.
				toolStripButtonText.Checked = !toolStripButtonText.Checked;
				dockViewEventProcessor.OnViewTextClick();
			}
			catch (Exception error)
			{
				ExplorerManager.OnProcessException(error);
			}
		}

		/// <summary>
		/// Toggles the visibility of the hex viewer.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewHexClick(Object sender, EventArgs e)
		{
			// The menu check is flipped outside the try, so it changes even if the processor call
			// fails.
			menuItemViewersHex.Checked = !menuItemViewersHex.Checked;
			try
			{

				toolStripButtonHex.Checked = !toolStripButtonHex.Checked;
				dockViewEventProcessor.OnViewHexClick();

				// Potential Cause: If this throws an exception, it is because the drop-down closed prematurely.
				// One sample case was that the file was being logically extracted and the listing was updating
				// i.e. the context menu was invalidting.
				// A solution would be to keep the drop down open on any drop-down menu item click
				menuItemViewers.DropDown.Invalidate();
			}
			catch (Exception error)
			{
				ExplorerManager.OnProcessException(error);
			}
		}

		/// <summary>
		/// Toggles the visibility of the file viewer.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnViewFileViewerClick(Object sender, EventArgs e)
		{
			// The menu check is flipped outside the try, so it changes even if the processor call
			// fails.
			menuItemViewersFileViewer.Checked = !menuItemViewersFileViewer.Checked;
			try
			{

				toolStripButtonFileViewer.Checked = !toolStripButtonFileViewer.Checked;
				dockViewEventProcessor.OnViewFileViewerClick();

				// Potential Cause: If this throws an exception, it is because the drop-down closed prematurely.
				// One sample case was that the file was being logically extracted and the listing was updating
				// i.e. the context menu was invalidting.
				// A solution would be to keep the drop down open on any drop-down menu item click
				menuItemViewers.DropDown.Invalidate();
			}
			catch (Exception error)
			{
				ExplorerManager.OnProcessException(error);
			}
		}

		/// <summary>
		/// Closes all open documents
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnWindowCloseAllClick(Object sender, EventArgs e)
		{
			try
			{
				CloseAllDocuments();
			}
			catch (Exception error)
			{
				ProcessException(error);
			}

		}

		/// <summary>
		/// Keeps the drop-down open when one of its items is clicked
		/// </summary>
		/// <param name="sender">The drop-down that is closing.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private static void DropDown_Closing(Object sender, ToolStripDropDownClosingEventArgs e)
		{
			try
			{
				// Only a close caused by clicking an item is cancelled. Focus loss, Escape and
				// other reasons still close the drop-down, so several viewers can be toggled in
				// one visit.
				if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
				{
					e.Cancel = true;
				}
			}
			catch (Exception error)
			{
				ExplorerManager.OnProcessException(error);
			}
		}
		#endregion

		#region Hash menu handlers
		/// <summary>
		/// Enables and disables menu items based on if there is an instance of the Case class
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void menuItemHash_DropDownOpening(Object sender, EventArgs e)
		{
			try
			{
				// Every item is reset on each opening, then enabled only by the checks below. No
				// state carries over from the last time the menu was shown.
				menuItemHashCreate.Enabled = menuItemHashAttach.Enabled = (Model.ActiveCase != null);
				menuItemHashDetach.Enabled = false;
				menuItemHashDeleteAllGroups.Enabled = false;
				menuItemHashAddGroup.Enabled = false;
				menuItemHashAddMd5.Enabled = false;
				menuItemHashAddMd5File.Enabled = false;
				menuItemHashDeleteGroup.Enabled = false;

				menuItemHashImportNist.Enabled = (Model.ActiveCase != null);

				// The add-to-file item is only considered when the case has at least one hash
				// database.
				if (Model.ActiveCase != null && Model.ActiveCase.HashesRootNode.Nodes.Count > 0)
				{
					var canAddMd5File = false;
					var lastSelectedNode = dockViewEventProcessor.LastSelectedNode;
					// The group's SelectedNodes are captured once, so the loop below sees one
					// collection even if the group changes.
					var lastNodeGroup = dockViewEventProcessor.LastSelectedNodeGroup == null ? null : dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes;

					//single selection
					if (lastSelectedNode != null)
					{
						var sNode = lastSelectedNode as StorageNode;

						if (sNode != null)
						{
							// A storage node qualifies if it has an index result itself, or if any
							// direct child does. Deeper descendants are not checked.
							canAddMd5File = sNode.IndexResult != null;
							//we also have to check for all childnodes
							foreach (var child in sNode.Nodes)
							{
								var childNode = child as StorageNode;
								if ((childNode != null) && (childNode.IndexResult != null))
								{
									canAddMd5File = true;
									break;
								}
							}
						}
					}
					//multiselection
					else if (lastNodeGroup != null)
					{
						// One qualifying node is enough. The loop stops at the first storage or
						// index-result node that has an index result.
						foreach (var node in lastNodeGroup)
						{
							var stNode = node as StorageNode;
							if ((stNode != null) && (stNode.IndexResult != null))
							{
								canAddMd5File = true;
								break;
							}

							var idxNode = node as IndexResultNode;
							if ((idxNode != null) && (idxNode.IndexResult != null))
							{
								canAddMd5File = true;
								break;
							}
						}
					}

					menuItemHashAddMd5File.Enabled = canAddMd5File;

				}

				// The hash items count only when the hashes pane is focused, or is the front tab
				// of its dock pane.
				if (treeViewHashes.IsActivated ||
					((treeViewHashes.Pane != null)
					&& (treeViewHashes.Pane.ActiveContent == treeViewHashes)))
				{
					if (treeViewHashes.SelectedNode is TablesRootNode)
					{
						var trNode = treeViewHashes.SelectedNode as TablesRootNode;
						// Detach is offered only for a TablesRootNode whose DatabaseType is
						// User, the one its own menu calls detach (the others, remove).
						if (trNode.DatabaseType == DatabaseType.User)
						{
							menuItemHashDetach.Enabled = true;
						}

						// Delete-all is enabled only if the database has at least one group.
						menuItemHashDeleteAllGroups.Enabled = ((treeViewHashes.SelectedNode as TablesRootNode).Nodes.Count > 0);
						menuItemHashAddGroup.Enabled = true;

					}
					else if (treeViewHashes.SelectedNode is TableNode)
					{
						menuItemHashAddMd5.Enabled = true;
						menuItemHashDeleteGroup.Enabled = true;

					}


				}

				// An empty default path means no NIST database is set up, so the item reads as an
				// import. Otherwise it reads as an update.
				if (CommanderControlLib.Common.Config.DefaultNistDatabase.Path.Length == 0)
				{
					menuItemHashImportNist.Text = CommanderControlLib.Common.ResourceManager.GetHeader("menuItemHashImportNist");
				}
				else
				{
					menuItemHashImportNist.Text = CommanderControlLib.Common.ResourceManager.GetHeader("menuItemHashUpdateNist");
				}

				// This follows the same rule for the Wetstone database: an empty path means
				// import, any other means update.
				if (CommanderControlLib.Common.Config.DefaultWetstoneDatabase.Path.Length == 0)
				{
					menuItemHashImportWetstone.Text = CommanderControlLib.Common.ResourceManager.GetHeader("menuItemHashImportWetstone");
				}
				else
				{
					menuItemHashImportWetstone.Text = CommanderControlLib.Common.ResourceManager.GetHeader("menuItemHashUpdateWetstone");
				}

				if (Model.ActiveCase != null)
				{
					// Relink is offered only when the provider reports a nonzero last index MD5
					// id.
					menuItemHashRelink.Enabled = (Model.ActiveCase.Provider.LastIndexMD5Id() != 0);
				}
				else
				{
					menuItemHashRelink.Enabled = false;
				}

			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the create dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnCreateHashClick(Object sender, EventArgs e)
		{
			try
			{
				// Model.ActiveCase is used without a check. This relies on the menu opening code
				// disabling the item when there is no case.
				// The hashes pane is activated first, so that its tree exists to take the new
				// database (a tree never shown has no handle and drops the update) and the menu's
				// enabling rules then apply to the hash tree.
				treeViewHashes.Activate();
				var hashesRootContextMenu = new HashesRootContextMenu(Model.ActiveCase.HashesRootNode);
				hashesRootContextMenu.CreateNewDatabase(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the attach hash database dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnAttachHashDatabase(Object sender, EventArgs e)
		{
			try
			{
				treeViewHashes.Activate();
				var hashesRootContextMenu = new HashesRootContextMenu(Model.ActiveCase.HashesRootNode);
				hashesRootContextMenu.AttachDatabase(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the detach hash database dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnDetachHashDatabaseClick(Object sender, EventArgs e)
		{
			try
			{
				// The database is detached only after the user answers Yes.
				var result = MessageBox.Show(parentForm,
					CommanderControlLib.Common.ResourceManager.GetMessage("DetachConfirmation"),
					CommanderControlLib.Common.ResourceManager.GetHeader("Warning"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (result == DialogResult.Yes)
				{
					// The context menu acts on whatever node is selected in the hashes tree.
					// Enabling the item was limited to TablesRootNode selections.
					var tablesRootContextMenu = new TablesRootContextMenu(treeViewHashes.SelectedNode);
					tablesRootContextMenu.DetachDatabase(sender, e);
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Invokes the relink routine.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnRelinkClick(Object sender, EventArgs e)
		{
			// This call runs outside a try block, so an exception here is not passed to
			// ProcessException.
			HashesRootContextMenu.ManualRelink(null, false);
		}

		/// <summary>
		/// Invokes the hash group create dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashesAddNewGroup(Object sender, EventArgs e)
		{
			try
			{
				var tablesRootContextMenu = new TablesRootContextMenu(treeViewHashes.SelectedNode);
				tablesRootContextMenu.AddMd5(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the md5 import dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashesImportMd5(Object sender, EventArgs e)
		{
			try
			{
				// Both imports stop early when CheckCaseProduct returns false.
				if (!CheckCaseProduct())
				{
					return;
				}

				treeViewHashes.Activate();
				var hashesRootContextMenu = new HashesRootContextMenu(Model.ActiveCase.HashesRootNode);
				hashesRootContextMenu.ImportNistDatabase(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		private void OnHashesImportWetstone(Object sender, EventArgs e)
		{
			try
			{
				if (!CheckCaseProduct())
				{
					return;
				}

				var hashesRootContextMenu = new HashesRootContextMenu(Model.ActiveCase.HashesRootNode);
				hashesRootContextMenu.ImportWetstoneDatabase(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the delete group dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashesDeleteGroup(Object sender, EventArgs e)
		{
			try
			{
				var tableContextMenu = new TableContextMenu(treeViewHashes.SelectedNode);
				tableContextMenu.DeleteGroup(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the delete group dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashesDeleteAllGroups(Object sender, EventArgs e)
		{
			try
			{
				var tablesRootContextMenu = new TablesRootContextMenu(treeViewHashes.SelectedNode);
				tablesRootContextMenu.DeleteAllGroups(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the add Md5 to file dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashAddMd5File(Object sender, EventArgs e)
		{
			//we need to dereference node collection from here to a variable because object collection
			// could be removed meanwhile
			try
			{
				// For a multi-selection, the parent of the first selected node serves as the
				// owner. An empty selection throws here and is passed to ProcessException.
				var node = dockViewEventProcessor.LastSelectedNodeGroup == null ? dockViewEventProcessor.LastSelectedNode :
							dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes[0].Parent;

				// The selection group is handed over as the MultiSelectProvider, so the context
				// menu can act on every selected node, not only the owner.
				var storageNodeContextMenu = new StorageContextMenu(node)
				{
					MultiSelectProvider = dockViewEventProcessor.LastSelectedNodeGroup
				};

				storageNodeContextMenu.AddMd5(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}

		}

		/// <summary>
		/// Invokes the add Md5 dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnHashAddMd5(Object sender, EventArgs e)
		{
			try
			{
				var tableContextMenu = new TableContextMenu(treeViewHashes.SelectedNode);
				tableContextMenu.AddMd5(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}
		#endregion

		#region Tools menu handlers


		/// <summary>
		/// Enables and disables menu items based on if there is an instance of the Case class
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void menuItemTools_DropDownOpening(Object sender, EventArgs e)
		{
			try
			{
				// The case check is read once and then used for every item below.
				bool activeCaseExists = (Model.ActiveCase != null);

				menuItemToolsClearIndex.Enabled = false;
				menuItemExportChecked.Enabled = CaseHasCheckedFsEvidence();
				// The indexing and search items mirror the enabled state of their toolbar buttons,
				// rather than being worked out again here.
				menuItemToolsIndexing.Enabled = toolStripButtonStartIndexing.Enabled;
				menuItemToolsSearch.Enabled = toolStripButtonAddToSearch.Enabled;
				menuItemAcquireEvidenceSource.Enabled = false;

				menuItemToolsSkipList.Enabled = false;

				if (activeCaseExists)
				{
					menuItemToolsIndexFileSearch.Enabled = CaseHasIndexedFiles();
					menuItemToolsSkipList.Enabled = CaseHasEmailEvidence();
					// Acquire is enabled only when FilterNodes finds at least one suitable
					// top-level node in the case.
					menuItemAcquireEvidenceSource.Enabled = CommanderControlLib.Forms.AcquireEvidenceSourceForm.FilterNodes(Model.ActiveCase.CaseNode.Nodes).Count > 0;
				}

				menuItemToolsExport.Enabled = false;

				menuItemToolsBookmarks.Enabled = activeCaseExists;
				menuItemToolsLogHistory.Enabled = activeCaseExists;

				bool isExportableSelected = false;
				bool isIndexSelected = false;
				bool isCounterSelected = false;

				if (dockViewEventProcessor.LastSelectedNode != null)
				{
					if (dockViewEventProcessor.LastSelectedNode is StorageNode)
					{
						StorageNode node = (StorageNode)dockViewEventProcessor.LastSelectedNode;
						isExportableSelected = IsExportable(node);
						isIndexSelected = node.Indexed || node.IndexResult != null;
						// For a single selection, the counter item is enabled only when the node
						// is both a StorageNode and an ICounterManager.
						isCounterSelected = dockViewEventProcessor.LastSelectedNode is ICounterManager;

					}
				}
				else if (dockViewEventProcessor.LastSelectedNodeGroup != null)
				{
					if (dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes != null)
					{
						// With OR-accumulation, one exportable, indexed or counter node is enough
						// to enable the matching item.
						foreach (INode node in dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes)
						{
							isExportableSelected |= IsExportable(node);

							StorageNode fileNode = node as StorageNode;
							if (fileNode != null)
							{
								isIndexSelected |= fileNode.Indexed || fileNode.IndexResult != null;
							}

							isCounterSelected |= (node is ICounterManager);
						}
					}
				}

				// The toolbar export button is set here too, so it reflects the selection as of
				// the last time this menu opened.
				menuItemToolsExport.Enabled = toolStripButtonExport.Enabled = isExportableSelected;
				menuItemToolsClearIndex.Enabled = isIndexSelected;
				menuItemToolsStartCounting.Enabled = isCounterSelected;
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the search dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnToolsSearchClick(Object sender, EventArgs e)
		{
			try
			{
				// SearchEnabledCheck fills this reference to tell whether the search should target
				// the group or the single node.
				ObjectRef<bool> isCollection = new ObjectRef<bool>(false);

				if (SearchEnabledCheck(isCollection))
				{
					if (isCollection.Value)
					{
						ExplorerManager.OnOpenSearch(dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes);
					}
					else
					{
						ExplorerManager.OnOpenSearch(dockViewEventProcessor.LastSelectedNode);
					}
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// <para>Invokes the Search wizard to guide users in a Search Pattern.</para>
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnSearchWizardClick(Object sender, EventArgs e)
		{
			try
			{

				ExplorerManager.OnSearchWizard(dockViewEventProcessor.LastSelectedNode);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Sets up the indexing check before displaying the indexing dialog.
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnToolsIndexingClick(Object sender, EventArgs e)
		{
			// The menu item shares the toolbar's indexing path, so both apply the same checks.
			OnStartIndexingClick(sender, e);
		}

		/// <summary>
		/// Invokes the index clearing dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnToolsClearIndexClick(Object sender, EventArgs e)
		{

			try
			{

				StorageNode snode;

				// When the selection is not a StorageNode, snode is null and is passed on as null.
				snode = dockViewEventProcessor.LastSelectedNode as StorageNode;

				StorageContextMenu connMenu = new StorageContextMenu(snode);
				connMenu.ClearIndexing(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the export dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnToolsExportClick(Object sender, EventArgs e)
		{
			try
			{
				// The export source is chosen in this order: the active search document, then the
				// group selection, then the single node.
				if (dockPanel.ActiveDocument is SearchControl)
				{
					var searchControl = dockPanel.ActiveDocument as SearchControl;
					var selectedNodes = new List<SearchResultData>();

					foreach (SearchResultTreeNode searchResultNode in searchControl.SelectedResultNodes)
					{

						selectedNodes.Add(searchResultNode.Data);

					}

					ExplorerManager.OnExportSearchResults(selectedNodes);
				}
				else if (dockViewEventProcessor.LastSelectedNodeGroup != null)
				{
					ExplorerManager.OnExportData(null, dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes);
				}
				else if (dockViewEventProcessor.LastSelectedNode != null)
				{
					var selBookmarkNode = dockViewEventProcessor.LastSelectedNode as BookmarkNode;
					if (selBookmarkNode != null)
					{
						// A bookmark whose URL matches searchUrlRegex refers to a stored search
						// result. The first capture group is parsed as that result's id.
						var match = searchUrlRegex.Match(selBookmarkNode.URL);
						if (match.Success)
						{
							// Convert.ToInt32 throws if the captured text is out of Int32 range,
							// and the outer catch handles that.
							Int32 bookmarkResultId = Convert.ToInt32(match.Groups[1].ToString());

							// All results are fetched and exported on a pool thread, so the UI is
							// not blocked. Exceptions there never reach the outer catch, so they
							// are handled inside the work item.
							ThreadPool.QueueUserWorkItem(
								(_) =>
								{
									try
									{
										ExplorerManager.OnExportSearchResults(SearchHelper.GetAllResults(bookmarkResultId));
									}
									catch (Exception bookmarkEx)
									{
										ExplorerManager.OnProcessException(bookmarkEx);
									}
								});

							// The return skips the plain node export below, so the bookmark is
							// exported only once.
							return;
						}
					}

					ExplorerManager.OnExportData(dockViewEventProcessor.LastSelectedNode);
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Enables and disables menu items based on if there is an instance of the Case class
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void menuItemToolsBookmarks_DropDownOpening(Object sender, EventArgs e)
		{
			try
			{
				menuItemEditBookmark.Enabled = false;
				menuItemDeleteBookmark.Enabled = false;
				menuItemAddBookmark.Enabled = true;

				// A selected node that is missing or already disposed cannot be bookmarked.
				if (dockViewEventProcessor.LastSelectedNode == null || dockViewEventProcessor.LastSelectedNode.IsDisposed)
				{
					menuItemAddBookmark.Enabled = false;
				}

				var bookmarksAvailable = false;

				if (Model.ActiveCase != null)
				{
					// Delete-all is offered when the case has any bookmarks or any bookmark
					// folders.
					bookmarksAvailable = Model.ActiveCase.Provider.GetBookmarkCount() != 0
											|| Model.ActiveCase.Provider.GetBookmarkFolderCount() != 0;
				}

				menuItemDeleteAllBookmark.Enabled = (Model.ActiveCase != null && bookmarksAvailable);

				// Edit and delete apply only while the bookmarks pane is focused, or is the front
				// tab of its pane.
				if (treeViewBookmarks.IsActivated ||
					(treeViewBookmarks.Pane != null) &&
					(treeViewBookmarks.Pane.ActiveContent == treeViewBookmarks))
				{
					if (treeViewBookmarks.SelectedNode is BookmarkNode)
					{
						menuItemDeleteBookmark.Enabled = true;
						menuItemEditBookmark.Enabled = true;
						// When a bookmark is selected in the pane, adding is turned off, so the
						// dialog never bookmarks a bookmark.
						menuItemAddBookmark.Enabled = false;
					}
				}
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the add bookmark dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnAddBookmarkClick(Object sender, EventArgs e)
		{
			try
			{
				// A single node is bookmarked directly. Otherwise the group selection is used.
				if (dockViewEventProcessor.LastSelectedNode != null)
				{
					var defaultContextMenu = new DefaultContextMenu(dockViewEventProcessor.LastSelectedNode);
					defaultContextMenu.CreateBookmark(sender, e);
				}
				else if (dockViewEventProcessor.LastSelectedNodeGroup != null)
				{
					//important to dereference file list here
					var nodes = dockViewEventProcessor.LastSelectedNodeGroup.SelectedNodes;
					// An empty selection does nothing.
					if (nodes.Count > 0)
					{
						// The parent of the first selected node owns the file list. The group is
						// passed along as the provider of the items to bookmark.
						INode fileListOwner = nodes[0].Parent;

						DefaultContextMenu defaultContextMenu = new DefaultContextMenu(fileListOwner)
						{
							MultiSelectProvider = dockViewEventProcessor.LastSelectedNodeGroup
						};
						defaultContextMenu.BookmarkSelection(sender, e);
					}
				}

			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the edit bookmark dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnEditBookmarkClick(Object sender, EventArgs e)
		{
			try
			{
				var bookmarkContextMenu = new BookmarkContextMenu(treeViewBookmarks.SelectedNode);
				bookmarkContextMenu.EditBookmark(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}

		/// <summary>
		/// Invokes the delete bookmark dialog
		/// </summary>
		/// <param name="sender">The menu item that was clicked.</param>
		/// <param name="e">Contains information regarding the event.</param>
		private void OnDeleteBookmarkClick(Object sender, EventArgs e)
		{
			try
			{
				var bookmarkContextMenu = new BookmarkContextMenu(treeViewBookmarks.SelectedNode);
				bookmarkContextMenu.DeleteBookmark(sender, e);
			}
			catch (Exception error)
			{
				ProcessException(error);
			}
		}
		#endregion
	}
}
