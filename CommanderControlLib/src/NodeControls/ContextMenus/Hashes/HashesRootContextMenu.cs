/*
 * Provides the context menu for the root of the hash database tree, with commands to relink,
 * import a NIST set, create a user database and attach existing database files. Each time the menu
 * opens it recomputes whether relink is enabled and whether the NIST item reads as import or
 * update. Attaching rebuilds the root's children by clearing and re-reading it, and a NIST import
 * re-reads the matching child node. The static ManualRelink lets the user pick connected databases
 * that hold data and queues one IndexLinkingTask for them on the model's task pool.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommanderControlLib.Wizards.HashWizard;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Hashes;
using CommanderControlLib.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
    public class HashesRootContextMenu : DefaultContextMenu
    {
        /// <summary>
        /// Set from the constructor's node, which must be a HashesRootNode or the cast throws.
        /// </summary>
        HashesRootNode hashesRootNode;
        /// <summary>
        /// Written by ImportNistDatabase, which leaves it at the child whose attached path equals
        /// the wizard's database path, or null when none matches.
        /// </summary>
        TablesRootNode nistNode;
        protected ToolStripMenuItem menuItemReLink;
        protected ToolStripMenuItem menuItemAttachDatabase;
        protected ToolStripMenuItem menuItemCreateNewDatabase;
        protected ToolStripMenuItem menuItemImportNistDatabase;
        protected ToolStripMenuItem menuItemImportWetstoneDatabase;

        private object sync = new object();

        public HashesRootContextMenu(INode node)
            : base(node)
        {
            hashesRootNode = (HashesRootNode)node;
            menuItemReLink = new ToolStripMenuItem(Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemReLink"),
                Common.ImageKeeper.GetImage("external_link"), new EventHandler(ReLink));
            menuItemAttachDatabase = new ToolStripMenuItem(Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemAttachDatabase"), 
                Common.ImageKeeper.GetImage("storage_add"), new EventHandler(AttachDatabase));
            menuItemCreateNewDatabase = new ToolStripMenuItem(Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemCreateNewDatabase"),
                Common.ImageKeeper.GetImage("storage_create"), new EventHandler(CreateNewDatabase));
            menuItemImportWetstoneDatabase = new ToolStripMenuItem(Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemCreateWetstoneDatabase"),
                Common.ImageKeeper.GetImage("storage_wetstone"), new EventHandler(ImportWetstoneDatabase));
            menuItemImportNistDatabase = new ToolStripMenuItem(Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemImportNistDatabase"),
                Common.ImageKeeper.GetImage("storage_nist"), new EventHandler(ImportNistDatabase));

            // Menu order: separator, relink, separator, NIST import, separator, create, attach.
            contextMenu.Items.AddRange(new ToolStripItem[]{
                new ToolStripSeparator(), menuItemReLink, 
                new ToolStripSeparator(), menuItemImportNistDatabase, 
                new ToolStripSeparator(), menuItemCreateNewDatabase,
                menuItemAttachDatabase});

            menuItemImportWetstoneDatabase.Enabled = false;

            // State is recomputed on every open, since attached databases and configured paths can
            // change between openings.
            contextMenu.Opened += new EventHandler(contextMenu_Opened);
        }

        void contextMenu_Opened(object sender, EventArgs e)
        {
            // Relink needs at least one attached hash database; it is switched off again below
            // when the case's last MD5 index id is 0.
            menuItemReLink.Enabled = LanneTra.Model.Model.MainModel.ActiveCase.Provider.GetAttachedHashes().Count > 0;
            menuItemImportNistDatabase.Text = Common.ResourceManager.GetHeader("menuItemHashImportNist");
            menuItemImportWetstoneDatabase.Text = Common.ResourceManager.GetHeader("menuItemHashImportWetstone");
            // A configured default NIST path switches the label to the update wording instead of
            // the import wording.
            if (Common.Config.DefaultNistDatabase.Path.Length > 0)
                menuItemImportNistDatabase.Text = Common.ResourceManager.GetHeader("menuItemHashUpdateNist");
            if (Common.Config.DefaultWetstoneDatabase.Path.Length > 0)
                menuItemImportWetstoneDatabase.Text = Common.ResourceManager.GetHeader("menuItemHashUpdateWetstone");
            if (LanneTra.Model.Model.MainModel.ActiveCase.Provider.LastIndexMD5Id() == 0)
            {
                menuItemReLink.Enabled = false;
            }
        }
        
        /// <summary>
        /// Attach database
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">not used</param>
        public void AttachDatabase(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog fileOpen = new OpenFileDialog();
                fileOpen.Multiselect = true;
                fileOpen.Filter = "Hash Database (*.pdh)|*.pdh|NIST Converted (*.nst)|*.nst|Any files (*.*)|*.*";

                if (fileOpen.ShowDialog() == DialogResult.OK)
                {
                    // The limit counts databases already attached plus every file picked. For
                    // example, 3 attached, a limit of 5 and 3 picked gives 6, so the whole
                    // selection is rejected through the outer catch before anything is attached.
                    if (hashesRootNode.Nodes.Count + fileOpen.FileNames.Length > Common.Config.MaxHashesDatabaseToAttachCount)
                    {
                        throw new Exception(Common.ResourceManager.GetMessage("Exception.CannotAttachMoreHashesDatabases"));
                    }

                    int att = 0;
                    List<string> paths = new List<string>(fileOpen.FileNames);
                    for (int i = 0; i < paths.Count; i++)
                    {
                        try
                        {
                            hashesRootNode.AttachDatabase(paths[i]);
                            att++;
                        }
                        catch (Exception ex)
                        {
                            // A failed path is dropped so that only attached files are preselected
                            // for relinking; i-- keeps the loop from skipping the item that shifts
                            // into this index. Each failure is reported, and the remaining files
                            // still attach.
                            paths.RemoveAt(i--);
                            Common.ExplorerManager.OnProcessException(ex);
                        }
                    }

                    if (att > 0)
                    {

                        // Clearing and re-reading rebuilds the child nodes so the new databases
                        // exist before ManualRelink walks the root's children.
                        hashesRootNode.Clear();
                        hashesRootNode.Read();

                        ManualRelink(paths, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        
        /// <summary>
        /// Create new database type P2CDB only
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">not used</param>
        public void CreateNewDatabase(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog fileSave = new SaveFileDialog();
                fileSave.Filter = "Hash Database (*.pdh)|*.pdh";
                if (fileSave.ShowDialog() == DialogResult.OK)
                {
                    // Creates an empty database of user type at the chosen path.
                    hashesRootNode.CreateDatabase
                        (
                        fileSave.FileName,
                        dorlafen.Interfaces.CaseDB.DatabaseType.User);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        
        /// <summary>
        /// Import into NIST database
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">not used</param>
        public void ImportNistDatabase(object sender, EventArgs e)
        {
            try
            {
                CommanderControlLib.Wizards.HashWizard.HashWizard hashWizard =
                    new CommanderControlLib.Wizards.HashWizard.HashWizard(WizardType.NIST);
                if (hashWizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // With no default NIST database configured, one is created at the path the
                    // wizard returned before importing into it.
                    if (Common.Config.DefaultNistDatabase.Path.Length == 0)
                    {
                        hashesRootNode.CreateDatabase(
                            hashWizard.DatabasePath,
                            dorlafen.Interfaces.CaseDB.DatabaseType.NIST);
                    }

                    // nistNode is reset to null after every non-matching child, so it stays
                    // non-null only when the break found a match.
                    foreach (INode childNode in hashesRootNode.Nodes)
                    {
                        nistNode = childNode as TablesRootNode;
                        if (nistNode != null && nistNode.AttachedHash.Path == hashWizard.DatabasePath)
                            break;
                        nistNode = null;
                    }

                    if (nistNode == null)
                    {
                        MessageBox.Show(null, Common.ResourceManager.GetMessage("Database wasn't created"),
                            Common.ResourceManager.GetHeader("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    NISTImportForm nistForm = new NISTImportForm(nistNode.DataProvider, hashWizard.SourcePath);
                    if (nistForm.ShowDialog() == DialogResult.OK)
                    {
                        // A temporary TablesRootContextMenu is built only to call its
                        // RebalanceIndices after a successful import; the using block disposes it.
                        using (TablesRootContextMenu tablesRootMenu = new TablesRootContextMenu(nistNode))
                            tablesRootMenu.RebalanceIndices(null, null);
                    }
                    // The NIST node is re-read whether or not the import form returned OK.
                    nistNode.BeginReRead();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        
        public void ImportWetstoneDatabase(object sender, EventArgs e)
        {
        }

        private void WetstoneImportThreadRun()
        {
        }

        /// <summary>
        /// Lets the user choose attached databases to link against the case index and queues that
        /// work. With selectPathsOnly true, only databases whose path is in paths start checked.
        /// With false, every candidate is checked and paths is never read, so it may be null.
        /// </summary>
        public static void ManualRelink(List<string> paths, bool selectPathsOnly)
        {
            try
            {
                // Nothing is offered when the case's last MD5 index id is 0.
                if (LanneTra.Model.Model.MainModel.ActiveCase.Provider.LastIndexMD5Id() == 0)
                {
                    return;
                }

                List<DatabaseRootNode> attachedHashList = new List<DatabaseRootNode>();
                foreach (DatabaseRootNode database in Common.Model.ActiveCase.HashesRootNode.Nodes)
                {
                    // Only connected databases that report data become candidates.
                    if (database.IsConnected && database.HasData)
                    {
                        attachedHashList.Add(database);
                    }
                }
                
                if (attachedHashList.Count > 0)
                {
                    ChooseForm chooseForm = new ChooseForm(false);
                    chooseForm.Icon = Common.ImageKeeper.GetIcon("external_link");
                    chooseForm.Text = Common.ResourceManager.GetHeader("HashesRootContextMenu.menuItemReLink");
                    chooseForm.HelpFileName = "/Adding_hash_codes_table.htm";
                    chooseForm.LabelMessage.Text = Common.ResourceManager.GetMessage("SelectDatabasesToRelink");
                    // Tracks whether any entry starts checked; when none does, the dialog is never
                    // shown.
                    bool cancreate = false;
                    foreach (DatabaseRootNode database in attachedHashList)
                    {
                        if (selectPathsOnly)
                        {
                            if (paths.Contains(database.AttachedHash.Path))
                            {
                                chooseForm.CheckedListBox.Items.Add(database, true);
                                cancreate = true;
                            }
                            else
                            {
                                chooseForm.CheckedListBox.Items.Add(database, false);
                            }
                        }
                        else
                        {
                            chooseForm.CheckedListBox.Items.Add(database, true);
                            cancreate = true;
                        }
                    }

                    if (cancreate && chooseForm.ShowDialog() == DialogResult.OK)
                    {
                        // Unchecked entries are removed from the candidate list, so the task
                        // receives exactly the databases left checked.
                        for (int i = 0; i < chooseForm.CheckedListBox.Items.Count; i++)
                        {
                            if (!chooseForm.CheckedListBox.GetItemChecked(i))
                            {
                                attachedHashList.Remove((DatabaseRootNode)chooseForm.CheckedListBox.Items[i]);
                            }
                        }

                        // One IndexLinkingTask in FullUpdate mode is queued for all remaining
                        // databases; nothing is queued when the user unchecked them all.
                        if(attachedHashList.Count > 0)
                            Common.Model.TaskPool.Add(new LanneTra.Tasks.IndexLinkingTask(
                                0,
                                attachedHashList,
                                LanneTra.Tasks.IndexLinkingTask.LinkingMode.FullUpdate));
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        private void ReLink(object sender, EventArgs e)
        {
            // From the menu, every candidate starts checked and no path filter applies.
            ManualRelink(null, false);
        }
        
    }
}
