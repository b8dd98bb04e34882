/*
 * Tree view with three-state check boxes in the item column. A check box click is routed through
 * the node's INode, which computes the new state; that state is then copied down to every
 * descendant and up to every ancestor. Clicks on the check box area do not select the row.
 */
using System.Drawing;
using System.Windows.Forms;
using CommanderControlLib.NodeControls.TreeControls;
using GlacialComponents.Controls.GlacialTreeList;
using GlacialComponents.Controls.GTLCommon;
namespace CommanderControlLib.Controls
{
    class ReportCheckedTreeView: GTLTreeView
    {
        /// <summary>
        /// While true, CheckedTreeView_BeforeCheck ignores all check changes.
        /// </summary>
        public bool ProcessingCheckEvent = false;

        public ReportCheckedTreeView(ITreeMap treeMap)
            : base(treeMap)
        {
            columnItems.CheckBoxStyle = GTLCheckBoxTypes.ThreeStateCheckBoxes;
            columnItems.CheckBoxes = true;
            CheckBoxImageList = Common.ImageKeeper.CheckBoxesIconsList;
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Cleared while a check change is being applied, so a BeforeCheck raised by the states
        /// written then returns early; exposed through ProcessChecks.
        /// </summary>
        private bool processChecks = true;
        /// <summary>
        /// Width in pixels at the left of the item cell that counts as the check box.
        /// </summary>
        private const int checkBoxIndent = 18;

        protected override void Hook()
        {//Instaed of this is using BeforeCheck event, because it is allowing make a tristate handling.
            // This override runs from the base constructor, so the check handler is attached
            // before this class's constructor body runs.
            BeforeCheck += new GTLCheckChangeEventHandler(CheckedTreeView_BeforeCheck);
            base.Hook();
        }
        protected override void Unhook()
        {
            BeforeCheck -= new GTLCheckChangeEventHandler(CheckedTreeView_BeforeCheck);
            base.Unhook();
        }

        protected override bool ValidateTreeNodeSelect(Rectangle clientRec, Point mouseLocation)
        {
            // E.g. a cell at X 0 and width 200 becomes X 18 and width 182, so a click at X 10 hits
            // the check box and does not select the row.
            return new Rectangle(clientRec.X + checkBoxIndent, clientRec.Y, clientRec.Width - checkBoxIndent, clientRec.Height).Contains(mouseLocation);
        }
        private void CheckedTreeView_BeforeCheck(object source, GTLCheckChangeEventArgs args)
        {
            try
            {
                if (!processChecks)
                {
                    return;
                }
                if (ProcessingCheckEvent)
                {
                    return;
                }
                BaseTreeNode node = (BaseTreeNode)args.TreeNode;
                try
                {
                    processChecks = false;
                    BeginUpdate();
                    // The library's own toggle is cancelled; the state is set below from INode
                    // instead.
                    args.Cancel = true;
                    // The argument is true only when the node is currently unchecked; INode then
                    // decides the resulting state.
                    node.INode.UpdateChecks(node.CheckState == CheckState.Unchecked);
                    // Any INode result other than Checked is copied to the whole subtree as
                    // Unchecked.
                    if (node.INode.CheckState == LanneTra.NodesLogic.NodeCheckState.Checked)
                    {
                        SetCheckStateRecursive(node, CheckState.Checked);

                    }
                    else
                    {
                        SetCheckStateRecursive(node, CheckState.Unchecked);
                    }
                    // Walks from the parent up to the root, copying each ancestor's INode state
                    // into the view by a direct enum cast.
                    for (BaseTreeNode upper = node.ParentNode as BaseTreeNode; upper != null; upper = upper.ParentNode as BaseTreeNode)
                    {
                        upper.CheckState = (CheckState)upper.INode.CheckState;
                    }
                }
                finally
                {
                    // Runs even on failure, so repainting resumes and check handling is switched
                    // back on.
                    EndUpdate();
                    processChecks = true;
                }
            }
            catch (System.Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        private void SetCheckStateRecursive(BaseTreeNode node, CheckState state)
        {
            node.CheckState = state;
            foreach (BaseTreeNode child in node.Nodes)
            {
                SetCheckStateRecursive(child, state);
            }
        }

        public bool ProcessChecks
        {
            get
            {
                return processChecks;
            }
        }
    }
}
