/*
 * Builds a dialog for a new bookmark and gives back what was entered. The name box and folder tree
 * are laid out by AddBookmarkFolderForm, and the URL, description and read-only data boxes are
 * stacked under the tree, with the form's buttons moved below them. The caller sets SelectedNode
 * before showing the dialog; OnLoad passes it to the folder tree, and on closing with OK the
 * folder picked in the tree replaces it. DataType and GetPropList describe DataNode for storage
 * with the bookmark.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Edits a bookmark before it is added: its name, URL, description and data, and the folder
    /// it goes into. The data type and properties come from the bookmarked node, if one is given.
    /// </summary>
    public class AddBookmarkForm : Form
    {
        private TextBox textBoxName = new TextBox();
        private TextBox textBoxURL = new TextBox();
        private TextBox textBoxDescription = new TextBox();
        private TextBox textBoxData = new TextBox();
        private TreeView treeViewFolders = new TreeView();
        private INode selectedNode;
        private INode dataNode;
        private string source = "";

        public AddBookmarkForm()
        {
            Text = Common.ResourceManager.GetHeader("AddBookmarkForm.Title");
            Icon = Common.ImageKeeper.GetIcon("addbookmark");
            AddBookmarkFolderForm.BuildDialog(this, textBoxName, treeViewFolders, 12);
            // The URL, description and data go under the folder tree.
            int top = treeViewFolders.Bottom + 8;
            AddField("AddBookmarkForm.labelURL", textBoxURL, ref top, 20);
            AddField("AddBookmarkForm.labelDescription", textBoxDescription, ref top, 40);
            AddField("AddBookmarkForm.labelData", textBoxData, ref top, 40);
            textBoxData.ReadOnly = true;
            // Any button already on the form is moved to 4 pixels below the last field, so the
            // buttons follow the fields whatever height they took.
            foreach (Control control in Controls)
                if (control is Button)
                    control.Top = top + 4;
            // Leaves 37 pixels under the last field, which holds the buttons placed at top + 4.
            ClientSize = new Size(ClientSize.Width, top + 37);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Puts a label in the left column at x 12 and the box at x 116, 300 wide. A height over 20
        /// makes the box multiline with a vertical scroll bar. top then moves down by the height
        /// plus a 6 pixel gap, so with top 200 and height 40 the next field starts at 246.
        /// </summary>
        private void AddField(string header, TextBox textBox, ref int top, int height)
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader(header);
            label.SetBounds(12, top + 3, 100, 20);
            textBox.Multiline = height > 20;
            textBox.ScrollBars = textBox.Multiline ? ScrollBars.Vertical : ScrollBars.None;
            textBox.SetBounds(116, top, 300, height);
            Controls.Add(label);
            Controls.Add(textBox);
            top += height + 6;
        }

        #region Properties
        public string BookmarkName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        public string URL
        {
            get { return textBoxURL.Text; }
            set { textBoxURL.Text = value; }
        }

        public string Description
        {
            get { return textBoxDescription.Text; }
            set { textBoxDescription.Text = value; }
        }

        public string Data
        {
            get { return textBoxData.Text; }
            set { textBoxData.Text = value; }
        }

        /// <summary>
        /// Where the bookmark was made, kept with it; not shown.
        /// </summary>
        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        public bool UrlInputDisabled
        {
            get { return textBoxURL.ReadOnly; }
            set { textBoxURL.ReadOnly = value; }
        }

        public bool NameInputDisabled
        {
            get { return textBoxName.ReadOnly; }
            set { textBoxName.ReadOnly = value; }
        }

        /// <summary>
        /// The folder chosen; set before showing to choose it at the start.
        /// </summary>
        public INode SelectedNode
        {
            get { return selectedNode; }
            set { selectedNode = value; }
        }

        /// <summary>
        /// The node bookmarked, if any.
        /// </summary>
        public INode DataNode
        {
            get { return dataNode; }
            set { dataNode = value; }
        }

        public Bookmark.BookmarkDataType DataType
        {
            get
            {
                // The checks run in this order and the first match wins. A null dataNode matches
                // none of them and gives None.
                if (dataNode is StorageFileNode || dataNode is IndexResultNode)
                    return Bookmark.BookmarkDataType.File;
                if (dataNode is StorageFolderNode)
                    return Bookmark.BookmarkDataType.btFsFolder;
                if (dataNode is NEMX_FolderNode)
                    return Bookmark.BookmarkDataType.btMailStorage;
                if (dataNode is NEMX_MessageNode)
                    return Bookmark.BookmarkDataType.btMailMessage;
                return Bookmark.BookmarkDataType.None;
            }
        }
        #endregion

        /// <summary>
        /// The properties of the bookmarked node, kept with the bookmark; empty without a node.
        /// </summary>
        public List<KeyPair> GetPropList()
        {
            return GetPropList(dataNode);
        }

        /// <summary>
        /// The properties of the given node, as they are kept with a bookmark.
        /// </summary>
        public List<KeyPair> GetPropList(INode node)
        {
            List<KeyPair> list = new List<KeyPair>();
            // A null node or a node without a property bag gives an empty list rather than an
            // error.
            if (node != null && node.PropertyBag != null)
            {
                foreach (PropertySpec property in node.PropertyBag.Properties)
                {
                    object value = node.PropertyBag.GetValueDirect(property);
                    // Each property keeps its name, and a null value is stored as an empty string
                    // so every pair has text.
                    list.Add(new KeyPair(property.Name, value == null ? "" : value.ToString()));
                }
            }
            return list;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This runs at load rather than in the constructor, so a SelectedNode set after
            // construction but before showing is used.
            AddBookmarkFolderForm.FillFolders(treeViewFolders, selectedNode);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // selectedNode is replaced only on OK with a folder selected in the tree; on cancel,
            // or with no selection, the value given before showing stays. The cast requires every
            // tree node's Tag to hold an INode.
            if (DialogResult == DialogResult.OK && treeViewFolders.SelectedNode != null)
                selectedNode = (INode)treeViewFolders.SelectedNode.Tag;
            base.OnFormClosing(e);
        }
    }
}
