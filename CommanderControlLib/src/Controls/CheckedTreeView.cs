/*
 * A tree view with state-image checkboxes in which checking a node can flag every node below it as
 * Intermediate. The BeforeCheck handler, attached in Hook, decides each pending toggle, while the
 * Recursive setter and CheckAllVisible change many nodes inside one BeginUpdate/EndUpdate batch.
 * The processChecks flag is shared between them: it is cleared while they run so the handler
 * ignores check changes made by the control itself. Setting EnableForModify to false makes the
 * handler cancel every toggle.
 */
using System;
using CommanderControlLib.NodeControls;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialTreeList;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.Controls;

namespace CommanderControlLib.Controls
{
    class CheckedTreeView : GTLTreeView
    {
        /// <summary>
        /// When true, checking a node flags its descendants Intermediate, and an Intermediate node
        /// cannot be toggled; the Recursive setter resynchronizes existing flags.
        /// </summary>
        private bool recursive = true;       
        private bool enableForModify = true;
        /// <summary>
        /// Re-entrancy guard: while false, CheckedTreeView_BeforeCheck returns without acting.
        /// </summary>
        private bool processChecks = true;

        public CheckedTreeView(ITreeMap treeMap) : base(treeMap)
        {         
            columnItems.CheckBoxStyle = GTLCheckBoxTypes.CheckboxStateImages;
            columnItems.CheckBoxes = true;
            Common.SetCommonFormOptions(this);
        }

        #region GlacialTreeList methods

        protected override void Hook()
        {
            BeforeCheck += new GTLCheckChangeEventHandler(CheckedTreeView_BeforeCheck);
            base.Hook();
        }

        protected override void Unhook()
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // they wrap the same method on the same target.
            BeforeCheck -= new GTLCheckChangeEventHandler(CheckedTreeView_BeforeCheck);
            base.Unhook();
        }

        #endregion

        #region Events
        /// <summary>
        /// Decides a pending check change. A checked node has its default toggle cancelled and is
        /// set to Unchecked directly, clearing Intermediate below it in recursive mode. An
        /// unchecked node in recursive mode flags its descendants when it is not Intermediate, and
        /// has its toggle cancelled when it is. In non-recursive mode checking proceeds without
        /// touching descendants.
        /// </summary>
        private void CheckedTreeView_BeforeCheck(object source, GTLCheckChangeEventArgs args)
        {
            try
            {
                if (!processChecks)
                { return; }
                if (!enableForModify)
                {
                    args.Cancel = true;
                }
                else
                {
                    try
                    {
                        processChecks = false;

                        BeginUpdate();

                        BaseTreeNode node = (BaseTreeNode)args.TreeNode;
                        if (node.CheckState == CheckState.Checked)
                        {
                            // The state is set explicitly instead; since processChecks is false
                            // here, any check event this raises returns early in this handler.
                            args.Cancel = true;
                            node.CheckState = CheckState.Unchecked;
                            if (recursive)
                            { SetIntermediate(node.Nodes, false); }
                        }
                        else
                        {
                            if (recursive)
                            {
                                if (!node.Intermediate)
                                {
                                    // For a node not yet checked this flags the descendants
                                    // Intermediate before the toggle completes.
                                    SetIntermediate(node.Nodes, !node.Checked);
                                }
                                else
                                {
                                    args.Cancel = true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        EndUpdate();
                        processChecks = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported here rather than propagated out of the event.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }       
        #endregion
        
        #region Routines
        /// <summary>
        /// Each checked node gets its whole subtree set to the given Intermediate flag; unchecked
        /// nodes are searched deeper for checked descendants.
        /// </summary>
        protected void UpdateNodes(GTLTreeNodeCollection nodes, bool intermediate)
        {
            foreach (BaseTreeNode node in nodes)
            {
                if (node.Checked)
                {
                    SetIntermediate(node.Nodes, intermediate);
                }
                else
                {                   
                    UpdateNodes(node.Nodes, intermediate);
                }
            }
        }
        protected void SetIntermediate(GTLTreeNodeCollection nodes, bool intermediate)
        {
            foreach (BaseTreeNode node in nodes)
            {
                node.Intermediate = intermediate;
                SetIntermediate(node.Nodes, intermediate); 
            }
        }
        /// <summary>
        /// Walks only expanded branches; under an expanded checked node its visible descendants are
        /// checked, otherwise the search descends further.
        /// </summary>
        protected void PreCheckAllVisible(GTLTreeNodeCollection nodes)
        {
            foreach (BaseTreeNode node in nodes)
            {
                if (node.IsExpanded)
                {
                    if (node.Checked)
                    {                     
                        CheckAllVisible(node.Nodes, true);
                    }
                    else
                    {              
                        PreCheckAllVisible(node.Nodes);
                    }
                }
            }
        }
        /// <summary>
        /// Sets each non-Intermediate node to the given state and descends only into expanded ones,
        /// so collapsed children keep their state; an Intermediate node and everything under it are
        /// skipped.
        /// </summary>
        protected void CheckAllVisible(GTLTreeNodeCollection nodes, bool check)
        { 
            foreach (BaseTreeNode node in nodes)
            {
                if (!node.Intermediate)
                {
                    if (node.Checked != check)
                    {
                        node.Checked = check;
                    }
                    if (node.IsExpanded)
                    {
                        CheckAllVisible(node.Nodes, check);
                    }
                }
            }
        }
        /// <summary>
        /// Checks every visible non-Intermediate node from the roots in one batched update.
        /// </summary>
        public void CheckAllVisible()
        {
            try
            {
                BeginUpdate();
                CheckAllVisible(Nodes, true);
            }
            finally
            {
                EndUpdate();
            }
        }
        #endregion

        #region Properties
        public bool Recursive 
        {
            get { return recursive; }
            set
            {
                // Cleared before the batch so the handler ignores check events raised while flags
                // are rewritten; the finally restores it even if UpdateNodes throws.
                processChecks = false;
                recursive = value;
                try
                {
                    BeginUpdate();
                    // Turning Recursive on flags the subtrees of checked nodes; turning it off
                    // clears those flags.
                    UpdateNodes(Nodes, recursive);
                }
                finally
                {
                    EndUpdate();
                    processChecks = true;
                }
            }
        }
        public bool EnableForModify
        {
            get { return enableForModify; }
            set { enableForModify = value; }
        }
        #endregion

      
    }
}
