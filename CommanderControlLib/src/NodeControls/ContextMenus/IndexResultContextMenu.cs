/*
 * Context menu for a single index result node. It swaps the inherited items for open-URL,
 * copy-URL, bookmark, add-MD5, acquire and export entries, and adds a show-links entry when the
 * result has external links. The URL used for opening and copying is rewritten once in the
 * constructor from the node's database URL. The add-MD5 item's enabled state is set at
 * construction from the provider's attached hashes and set again on every opening from the case's
 * hashes root node. Each handler sends exceptions to the shared explorer handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanneTra.NodesLogic;
 
using System.Windows.Forms;
using System.ComponentModel;
using LanneTra.Nodes.Hashes;
using LanneTra.Nodes.Types;
using P2CTypes;
using LanneTra.Model;
using CommanderControlLib.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    public class IndexResultContextMenu : CsvExportableContextMenu
    {
        #region private members
        private ToolStripMenuItem menuItemOpenURL = null;
        private ToolStripMenuItem menuItemShowLinks = null;
        private ToolStripMenuItem menuItemAddMD5 = null;
        private ToolStripMenuItem menuItemAcquire = null;
        private IndexResultNode indexResultNode = null;
        private string url = "";
        #endregion
        #region constructor
        public IndexResultContextMenu(INode node):base(node)
        {
            // The cast requires an IndexResultNode; any other node type makes this constructor
            // throw an InvalidCastException.
            this.indexResultNode = (IndexResultNode)this.node;

            // Removes the items the base class added, so only the items added below appear.
            // menuItemCopyUrl, menuItemCreateBookmark and menuItemExportInfo are inherited fields
            // reused here.
            this.contextMenu.Items.Clear();

            this.menuItemOpenURL = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemOpenURL"), Common.ImageKeeper.GetImage("gobrowser"), new EventHandler(this.OpenURL));
            this.menuItemAddMD5 = new ToolStripMenuItem(Common.ResourceManager.GetHeader("IndexResultContextMenu.AddMd5File"), Common.ImageKeeper.GetImage("addmd5"), new EventHandler(AddMd5));
            this.menuItemAcquire = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"), Common.ImageKeeper.GetImage("export"), new EventHandler(AcquireIndexResult));

            // The item starts disabled when the active case's provider reports no attached hashes.
            if (Model.MainModel.ActiveCase.Provider.GetAttachedHashes().Count == 0)
            {
                this.menuItemAddMD5.Enabled = false;
            }

            this.contextMenu.Items.AddRange(new ToolStripItem[] {this.menuItemOpenURL, 
                this.menuItemCopyUrl,  this.menuItemCreateBookmark, this.menuItemAddMD5, this.menuItemAcquire,
                this.menuItemExportInfo
            });

            // The show-links item is created only when ExternalLink is positive; otherwise
            // menuItemShowLinks stays null.
            if (this.indexResultNode.IndexResult.ExternalLink > 0)
            {
                this.menuItemShowLinks = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemShowLinks"), Common.ImageKeeper.GetImage("external_link"), new EventHandler(ShowLinks));
                this.contextMenu.Items.Add(this.menuItemShowLinks);
            }

            // The last path segment becomes an item query parameter, e.g. "a/b/c" gives
            // "a/b?item=c". A URL with no slash is used unchanged, and a trailing slash gives
            // "a/b?item=".
            this.url = indexResultNode.URLfromDB;
            int index = url.LastIndexOf("/");
            if (index != -1)
            {
                this.url = String.Format("{0}?item={1}", this.url.Substring(0, index), this.url.Substring(index + 1));
            }

            this.columnOffset = 2;
        }
        #endregion

        #region MD5 event
        /// <summary>
        /// Opens the MD5 form for this node. Only on OK is the trimmed MD5 added, with its group
        /// and description, to the form's table node, whose last-modified property is then updated.
        /// </summary>
        public void AddMd5(object sender, EventArgs e)
        {
            try
            {
                IndexedMD5Form form = new IndexedMD5Form(indexResultNode);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    form.tablenode.AddGroupMD5(form.Group, form.MD5.Trim(), form.Description);
                    form.tablenode.UpdateLastModifiedProperty();
                }
            }
            catch(Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

        #region browser functions
        private void OpenURL(object sender, EventArgs e)
        {
            try
            {
                Common.ExplorerManager.OnOpenURL(url);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        /// <summary>
        /// Overrides the inherited copy so that the clipboard receives the rewritten URL computed
        /// in the constructor.
        /// </summary>
        protected override void CopyURL(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(url);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        protected void ShowLinks(object sender, EventArgs e)
        {
            try
            {
                // Shows the index result's external links in a modal form.
                ExternalLinkForm externalLinkForm = new ExternalLinkForm(this.indexResultNode.IndexResult);
                externalLinkForm.ShowDialog();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        protected void AcquireIndexResult(object sender, EventArgs e)
        {
            try
            {
                // Wraps this single node in a collection and hands it to the shared export
                // routine, with null as the first argument.
                INodeCollection collection = new INodeCollection(this.indexResultNode);
                Common.ExplorerManager.OnExportData(null, collection);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

        protected override void OpeningContextMenu(object sender, CancelEventArgs e)
        {
            try
            {
                base.OpeningContextMenu(sender, e);
                // Recomputed each time the menu opens, so hashes added after construction are
                // taken into account. This check uses the hashes root node's child count, not the
                // provider's attached hashes.
                this.menuItemAddMD5.Enabled = Model.MainModel.ActiveCase.HashesRootNode.Nodes.Count > 0;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
