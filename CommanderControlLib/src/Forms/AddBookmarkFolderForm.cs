using System;
using System.Drawing;
using System.Windows.Forms;
using LanneTra.Nodes;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for the name of a new bookmark folder and the folder it goes into.
    /// </summary>
    public class AddBookmarkFolderForm : Form
    {
        private TextBox textBoxName = new TextBox();
        private TreeView treeViewFolders = new TreeView();
        private INode selectedNode;

        public AddBookmarkFolderForm()
        {
            Text = Common.ResourceManager.GetHeader("AddBookmarkFolderForm.Title");
            Icon = Common.ImageKeeper.GetIcon("bookmarkfolder");
            BuildDialog(this, textBoxName, treeViewFolders, 12);
            Common.SetCommonFormOptions(this);
        }

        public string FolderName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        /// <summary>
        /// The folder chosen; set before showing to choose it at the start.
        /// </summary>
        public INode SelectedNode
        {
            get { return selectedNode; }
            set { selectedNode = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FillFolders(treeViewFolders, selectedNode);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && treeViewFolders.SelectedNode != null)
                selectedNode = (INode)treeViewFolders.SelectedNode.Tag;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Lays out a name box, the folder tree under it and the OK and Cancel buttons, from top
        /// on; used by the bookmark dialogs.
        /// </summary>
        internal static void BuildDialog(Form form, TextBox textBoxName, TreeView treeViewFolders, int top)
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            Label labelName = new Label();
            labelName.Text = Common.ResourceManager.GetHeader("AddBookmarkForm.labelName");
            labelName.SetBounds(12, top + 3, 100, 20);
            textBoxName.SetBounds(116, top, 300, 20);
            treeViewFolders.SetBounds(12, top + 30, 404, 200);
            treeViewFolders.HideSelection = false;
            treeViewFolders.ImageList = Common.ImageKeeper.SmallIconsList;
            Button buttonOK = new Button();
            buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(260, top + 240, 75, 23);
            Button buttonCancel = new Button();
            buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(341, top + 240, 75, 23);
            form.AcceptButton = buttonOK;
            form.CancelButton = buttonCancel;
            form.Controls.AddRange(new Control[] { labelName, textBoxName, treeViewFolders, buttonOK, buttonCancel });
            form.ClientSize = new Size(428, top + 275);
        }

        /// <summary>
        /// Shows the bookmark folders of the active case and selects the given one, or the root.
        /// </summary>
        internal static void FillFolders(TreeView treeView, INode selected)
        {
            treeView.Nodes.Clear();
            if (Common.Model.ActiveCase == null)
                return;
            TreeNode root = AddFolder(treeView.Nodes, Common.Model.ActiveCase.RootBookmarkFolderNode, selected, treeView);
            root.Expand();
            if (treeView.SelectedNode == null)
                treeView.SelectedNode = root;
        }

        private static TreeNode AddFolder(TreeNodeCollection nodes, BookmarkFolderNode folder, INode selected, TreeView treeView)
        {
            TreeNode treeNode = new TreeNode(folder.Name);
            treeNode.Tag = folder;
            treeNode.ImageIndex = treeNode.SelectedImageIndex = Common.ImageKeeper.GetIconIndex(folder.IconName);
            nodes.Add(treeNode);
            if (folder == selected)
                treeView.SelectedNode = treeNode;
            if (!folder.NodesReaded)
                folder.Read();
            lock (folder.Nodes)
            {
                foreach (INode child in folder.Nodes)
                {
                    BookmarkFolderNode childFolder = child as BookmarkFolderNode;
                    if (childFolder != null)
                        AddFolder(treeNode.Nodes, childFolder, selected, treeView);
                }
            }
            return treeNode;
        }
    }
}
