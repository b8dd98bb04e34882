using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LanneTra.NodesLogic;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lets the user tick the nodes to search in (or export from), and whether their children are
    /// searched too. The children of a node are listed when it is expanded.
    /// </summary>
    public class SearchBrowseForm : Form
    {
        private TreeView treeView = new TreeView();
        private CheckBox checkBoxRecursive = new CheckBox();

        /// <summary>
        /// Shows baseNode with its children, baseNode ticked.
        /// </summary>
        public SearchBrowseForm(INode baseNode, bool recursive)
            : this(new List<INode>(new INode[] { baseNode }), recursive)
        {
        }

        /// <summary>
        /// Shows the given nodes as roots, all ticked.
        /// </summary>
        public SearchBrowseForm(List<INode> nodes, bool recursive)
        {
            treeView.SetBounds(12, 12, 376, 250);
            treeView.CheckBoxes = true;
            treeView.BeforeExpand += new TreeViewCancelEventHandler(treeView_BeforeExpand);
            checkBoxRecursive.SetBounds(12, 268, 376, 20);
            checkBoxRecursive.Text = Common.ResourceManager.GetHeader("SearchBrowseForm.Recursive");
            checkBoxRecursive.Checked = recursive;
            Controls.Add(treeView);
            Controls.Add(checkBoxRecursive);
            DialogLayout.Build(this, 400, 290, true);
            foreach (INode node in nodes)
            {
                TreeNode tn = CreateTreeNode(node);
                tn.Checked = true;
                treeView.Nodes.Add(tn);
            }
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// True when the children of the ticked nodes are searched too
        /// </summary>
        public bool Recursive
        {
            get { return checkBoxRecursive.Checked; }
        }

        /// <summary>
        /// The ticked nodes, parents before children
        /// </summary>
        public List<INode> SelectedNodes
        {
            get
            {
                List<INode> result = new List<INode>();
                AddChecked(treeView.Nodes, result);
                return result;
            }
        }

        private static TreeNode CreateTreeNode(INode node)
        {
            TreeNode tn = new TreeNode(node.Name);
            tn.Tag = node;
            // A dummy child gives the node its expand box until the children are listed.
            tn.Nodes.Add(new TreeNode());
            return tn;
        }

        private static void AddChecked(TreeNodeCollection nodes, List<INode> result)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn.Checked && tn.Tag is INode)
                    result.Add((INode)tn.Tag);
                AddChecked(tn.Nodes, result);
            }
        }

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
                {
                    e.Node.Nodes.Clear();
                    foreach (INode child in ((INode)e.Node.Tag).Nodes)
                        e.Node.Nodes.Add(CreateTreeNode(child));
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
