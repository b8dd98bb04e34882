/*
 * A tree view control that shows one branch of nodes and takes its icon and tab caption from a
 * current root node. It subscribes to that root's Disposed event and closes itself when it fires,
 * switching to the UI thread first. A context menu lets the user close the whole branch or remove
 * a top-level node. Both actions also remove the matching branched URL entries from the active
 * case in the model, keyed by this branch's id. Removing the root's tree node makes the first
 * remaining top-level node the new root and moves the icon, caption and Disposed subscription to
 * it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

using GlacialComponents.Controls.GlacialTreeList;

using LanneTra;
using LanneTra.NodesLogic;
using LanneTra.Model;

using CommanderControlLib.NodeControls.TreeControls;

using dorlafen.Interfaces;

namespace CommanderControlLib.Controls
{
    public class BranchedTreeViewControl : BaseTreeViewControl
    {
        public int ID
        {
            get
            {
                return id;
            }
        }
        /// <summary>
        /// Key passed to the case when branched URL entries are removed, either one URL at a time
        /// or all at once.
        /// </summary>
        private int id;

        /// <summary>
        /// Current root of the branch; it changes when its tree node is removed from the view.
        /// </summary>
        private INode node;
        private ContextMenuStrip contextMenu = new ContextMenuStrip();
        private ToolStripMenuItem menuItemCloseBranch;
        private ToolStripMenuItem menuItemRemoveNodeFromBranch;

        public BranchedTreeViewControl(INode node, int id) : base()
        {
            this.node = node;
            this.id = id;

            Icon = CommanderControlLib.Common.ImageKeeper.GetIcon(this.node.IconName);
            TabText = this.node.Name;

            ((ICallDisposable)node).Disposed += node_Disposed;

            this.menuItemCloseBranch = new System.Windows.Forms.ToolStripMenuItem(
                Common.ResourceManager.GetHeader(@"BranchedTreeViewControl.CloseBranch"),
                CommanderControlLib.Common.ImageKeeper.GetImage("closebranch"),
                this.CloseBranch);
            this.menuItemRemoveNodeFromBranch = new System.Windows.Forms.ToolStripMenuItem(
                Common.ResourceManager.GetHeader(@"BranchedTreeViewControl.RemoveNodeFromBranch"),
                CommanderControlLib.Common.ImageKeeper.GetImage("deleted"),
                this.RemoveNodeFromBranch_Clicked);
            
            this.contextMenu.Items.Add(this.menuItemCloseBranch);
            this.contextMenu.Items.Add(this.menuItemRemoveNodeFromBranch);

            // The Opening handler decides on each opening whether the remove item is shown for the
            // current selection.
            contextMenu.Opening += this.contextMenu_Opening;

            this.treeView.ContextMenuStrip = this.contextMenu;

            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Unsubscribing first means this runs at most once per root. If the handle does not exist
        /// yet, nothing happens and the control stays open. Invoke blocks the raising thread until
        /// Close has run on the UI thread.
        /// </summary>
        private void node_Disposed(ICallDisposable node)
        {
            ((ICallDisposable)this.node).Disposed -= node_Disposed;
            if (this.IsHandleCreated)
            {
                this.Invoke(new INodeDelegate(Inv_node_Disposed), node);
            }
        }
        private void Inv_node_Disposed(INode node)
        {
            try
            {
                Close();
            }
            catch (Exception err)
            {
                Common.ExplorerManager.OnProcessException(err);
            }
        }

        private void contextMenu_Opening(object sender, System.EventArgs e)
        {
            try
            {
                #region Close branch
                // The remove item is shown only for a top-level selection whose ParentNode is
                // null, and is hidden when nothing is selected.
                if (this.SelectedNode == null || ((TreeView.SelectedNodes[0] as BaseTreeNode).ParentNode != null))
                    {  this.menuItemRemoveNodeFromBranch.Visible = false; }
                else
                    { this.menuItemRemoveNodeFromBranch.Visible = true; }

                #endregion Close branch
            }
            catch (Exception error)
            {
                Common.ExplorerManager.OnProcessException(error);
            }
        }
        private void RemoveNodeFromBranch_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                BaseTreeNode btn = TreeView.SelectedNodes[0] as BaseTreeNode;
                // If the root is the only top-level node, removing it would leave no node to
                // become the new root, so the user is offered to close the whole branch instead.
                // Cancel leaves everything unchanged.
                if (btn.INode == this.node && treeView.Nodes.Count == 1)
                {
                    if (MessageBox.Show(Common.ResourceManager.GetMessage(@"RemoveNodeFromBranch"), Common.ResourceManager.GetHeader(@"Warning"),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        this.CloseBranch(this, null);
                    }
                    return;
                }

                RemoveNodeFromBranch(btn);
            }
            catch (Exception error)
            {
                Common.ExplorerManager.OnProcessException(error);
            }
        }
        private void RemoveNodeFromBranch(BaseTreeNode removableTreeNode)
        {
            // The node is removed before Nodes[0] is read below, so the new root is always a
            // remaining node. For example, with A as root and B and C as siblings, removing A
            // makes B the root and the caption B.
            this.treeView.Nodes.Remove(removableTreeNode);

            if (removableTreeNode.INode == this.node)
            {
                ((ICallDisposable)this.node).Disposed -= node_Disposed;
                BaseTreeNode newTreeNode = this.treeView.Nodes[0] as BaseTreeNode;
                this.node = newTreeNode.INode;

                Icon = CommanderControlLib.Common.ImageKeeper.GetIcon(this.node.IconName);
                TabText = this.node.Name;
                ((ICallDisposable)this.node).Disposed += node_Disposed;
            }

            // Remove BranchedURL from model
            Common.Model.ActiveCaseInterlockedAccess(delegate(Case _case)
            {
                if (_case != null)
                {
                    // Only the removed node's URL entry for this branch id is dropped, and only
                    // when a case is active.
                    _case.RemoveBranchedURL(removableTreeNode.INode.URL, id);
                }
            });
        }
        private void CloseBranch(object sender, System.EventArgs e)
        {
            try
            {
                ((ICallDisposable)this.node).Disposed -= node_Disposed;
                // Remove BranchedURL from model
                Common.Model.ActiveCaseInterlockedAccess(delegate(Case _case)
                {
                    if (_case != null)
                    {
                        // Removes every branched URL entry with this id, not just the root's.
                        _case.RemoveBranchedURLById(id);
                    }
                });

                Close();
            }
            catch (Exception error)
            {
                Common.ExplorerManager.OnProcessException(error);
            }
        }
        /// <summary>
        /// Only top-level nodes are checked, so matching child nodes are not collected. Returns
        /// null rather than an empty collection when none match.
        /// </summary>
        public INodeCollection GetRootEmailNodes()
        {
            INodeCollection emailNodes = new INodeCollection();
            foreach (BaseTreeNode btn in treeView.Nodes)
            {
                if (NodeTypeAttribute.ContainsNodeType(btn.INode, @"NEMX"))
                {
                    emailNodes.Add(btn.INode);
                }
            }
            
            if(emailNodes.Count == 0)
            {
                return null;
            }
            return emailNodes;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                // Exceptions from the base mouse-up handling are passed to the shared exception
                // handler instead of propagating.
                base.OnMouseUp(e);
            }
            catch (Exception error)
            {
                Common.ExplorerManager.OnProcessException(error);
            }
        }
    }
}
