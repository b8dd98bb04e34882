/*
 * Builds the menu for a Wetstone hash root, with entries for import, rebalancing, make-valid and
 * detach only while the root is connected; otherwise the constructor leaves it empty. Rebalancing
 * runs on a worker thread behind a modal WaitingForm, and the sync lock guards the waitingForm
 * field that the worker closes. Detaching goes through the parent HashesRootNode and clears the
 * configured default Wetstone database. Every handler reports exceptions to the shared handler.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using System.Windows.Forms;
using CommanderControlLib.NodeControls.TreeControls;
using System.Threading;
using LanneTra.Nodes.Hashes;
using LanneTra.Model;
using System.IO;
using CommanderControlLib.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
    public class WetstoneRootContextMenu : DefaultContextMenu
    {
        #region MenuItems      

        private WaitingForm waitingForm;
        private LanneTra.Nodes.Hashes.WetstoneRootNode rootNode;

        private ToolStripMenuItem menuItemImportWetstoneDatabase;
        private ToolStripMenuItem menuItemDetachDatabase;
        private ToolStripMenuItem menuItemMakeValid;
        private ToolStripMenuItem menuItemRebalanceIndices;
        private object sync = new object();

        #endregion

        public WetstoneRootContextMenu(INode node)
            : base(node)
        {
            // The cast throws InvalidCastException for any node that is not a WetstoneRootNode, so
            // this menu must only be built for such roots.
            this.rootNode = (WetstoneRootNode)node;
            menuItemDetachDatabase = new ToolStripMenuItem(
                Common.ResourceManager.GetHeader("WetstoneRootContextMenu.menuItemDetachDatabase"),
                Common.ImageKeeper.GetImage("storage_remove"), new EventHandler(this.DetachDatabase));

            menuItemRebalanceIndices = new ToolStripMenuItem(
                Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndices"),
                Common.ImageKeeper.GetImage("rebalanceindices"), new EventHandler(this.RebalanceIndices));
            menuItemMakeValid = new ToolStripMenuItem(Common.ResourceManager.GetHeader("TablesRootContextMenu.MakeValid"),
                    Common.ImageKeeper.GetImage("storage_wrong"), new EventHandler(this.MakeValid));

            menuItemImportWetstoneDatabase = new ToolStripMenuItem(
                Common.ResourceManager.GetHeader("WetstoneRootContextMenu.menuItemImportWetstoneDatabase"),
                Common.ImageKeeper.GetImage("import"), new System.EventHandler(this.ImportWetstone));

            // Clearing removes every item the base menu added, so only the items added below
            // appear.
            contextMenu.Items.Clear();
            if (rootNode.IsConnected)
            {
                contextMenu.Items.AddRange(new ToolStripItem[] 
                {
                    this.menuItemOpenInNewWindow,
                    new ToolStripSeparator(), this.menuItemImportWetstoneDatabase, new ToolStripSeparator(),
                     menuItemRebalanceIndices, new ToolStripSeparator(),menuItemMakeValid,menuItemDetachDatabase
                });

                // It is shown only for an invalid database. Visibility is set once here, so a
                // later change in validity is not picked up by this menu.
                menuItemMakeValid.Visible = !rootNode.IsValid;

            }
        }

        protected override void OpeningContextMenu(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int count = ((System.Collections.CollectionBase)node.Nodes).Count;
            base.OpeningContextMenu(sender, e);
        }

        #region Events

        public void RebalanceIndices(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(
                        Common.ResourceManager.GetMessage("RebalanceIndicesWarning"),
                        Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndices"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The form is created and assigned under the lock, so the worker's finally
                    // block sees either null or a complete form. ShowDialog runs outside the lock
                    // because the worker must take that lock to close the dialog.
                    lock (sync)
                    {
                        this.waitingForm = new WaitingForm(new ThreadStart(this.RebalancingIndicesThreaRun));
                        this.waitingForm.Message = Common.ResourceManager.GetHeader("TablesRootContextMenu.RebalanceIndicesProcess");
                    }
                    this.waitingForm.ShowDialog();
                    lock (sync)
                    {
                        // It is cleared after the dialog returns, so a late finally block on the
                        // worker finds no form to close.
                        this.waitingForm = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void RebalancingIndicesThreaRun()
        {
            try
            {
                rootNode.RebalanceIndices();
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
                // This closes the dialog whether rebalancing succeeded, failed or was aborted;
                // SafeClose is called from the worker thread.
                lock (sync)
                {
                    if (this.waitingForm != null)
                    {
                        this.waitingForm.SafeClose();
                    }
                }
            }
        }

        public void DetachDatabase(object sender, EventArgs e)
        {
            try
            {
                DialogResult result = MessageBox.Show(Common.ResourceManager.GetMessage("DetachConfirmation.Wetstone"),
                    Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The cast requires the Wetstone root to sit directly under a HashesRootNode,
                    // and the database is identified by its attached path.
                    HashesRootNode root = (HashesRootNode)node.Parent;
                    root.DetachDatabase(rootNode.AttachedHash.Path);
                    // The default is cleared only after DetachDatabase returns without throwing,
                    // so a failed detach keeps the setting.
                    Common.Config.DefaultWetstoneDatabase = null;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

        }

        public void ImportWetstone(object sender, EventArgs e)
        {
            try
            {
                // A temporary menu for the active case's hashes root is built only to reuse its
                // import routine, which is called directly with null sender and args.
                HashesRootContextMenu hashRootMenu = new HashesRootContextMenu(Common.Model.ActiveCase.HashesRootNode);
                hashRootMenu.ImportWetstoneDatabase(null, null);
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
                if (MessageBox.Show(null,
                         string.Format(Common.Model.ResourceManager.GetMessage("MakeHashDbValid"), node.Name),
                        Common.Model.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    this.rootNode.MakeValid();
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
