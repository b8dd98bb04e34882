/*
 * Modal dialog in which the user picks detection categories from a checkbox tree that has one root
 * node per category index. The constructor builds the nodes and checks each one whose index is a
 * key of the supplied map. OK requires at least one checked node, then rewrites that same map
 * object so that it holds exactly the checked indices, each with an empty list. Cancel closes
 * without touching the map. The dictionary is held by reference, so the caller's own instance is
 * what changes on OK.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using P2CTypes;

namespace CommanderControlLib.Forms
{
    public partial class AttachmentTypesForm : Form
    {
        #region private members
        /// <summary>
        /// The constructor replaces this empty dictionary with the caller's map, so that map is the
        /// object OK later clears and refills.
        /// </summary>
        private Dictionary<DetectCategoryType, List<int>> includedAttachmentTypesMap = new Dictionary<DetectCategoryType, List<int>>();
        #endregion

        #region constuctor
        public AttachmentTypesForm(Dictionary<DetectCategoryType, List<int>> currentMap)
        {
            InitializeComponent();
            
            this.Text = Common.ResourceManager.GetHeader("AttachmentTypesForm.Title");
            this.buttonCheckAll.Text = Common.ResourceManager.GetHeader("CheckAll");
            this.buttonUncheckAll.Text = Common.ResourceManager.GetHeader("UncheckAll");
            this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            this.buttonOk.Text = Common.ResourceManager.GetHeader("OK");            

            this.treeViewAttachmentTypes.CheckBoxes = true;
            this.includedAttachmentTypesMap = currentMap;
            //aid th category
            for (int i = 0; i < MagicCategories.MaxNativeCategories; ++i)
            {
                // Each node's text comes from a resource key built from its index, e.g. i = 3
                // gives "Nodes.FileType.Category3". Node i is added at position i, which the later
                // casts of node.Index rely on.
                StringBuilder sb = new StringBuilder("Nodes.FileType.Category");
                sb.Append(i);
                this.treeViewAttachmentTypes.Nodes.Add(Common.ResourceManager.GetHeader(sb.ToString()));
            }
            TreeNodeCollection nodeCollection = this.treeViewAttachmentTypes.Nodes;
            foreach (TreeNode node in nodeCollection)
            {
                // node.Index is cast to DetectCategoryType, so tree order must match the enum's
                // numeric values. Only the presence of a key counts here; the list values are
                // ignored.
                if (this.includedAttachmentTypesMap.ContainsKey((DetectCategoryType)node.Index))
                {
                    node.Checked = true;
                }
            }
            Common.SetCommonFormOptions(this);
            // Gives the OK button the initial focus.
            this.buttonOk.Select();
        }
        #endregion

        #region button events
        private void buttonCheckAll_Click(object sender, EventArgs e)
        {
            // Exceptions from the handlers are passed to the shared explorer handler instead of
            // escaping the event.
            try
            {
                TreeNodeCollection nodeCollection = this.treeViewAttachmentTypes.Nodes;
                foreach (TreeNode node in nodeCollection)
                {
                    node.Checked = true;

                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonUncheckAll_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNodeCollection nodeCollection = this.treeViewAttachmentTypes.Nodes;
                foreach (TreeNode node in nodeCollection)
                {
                    node.Checked = false;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNodeCollection nodeCollection = this.treeViewAttachmentTypes.Nodes;
                // The scan stops at the first checked node; it only needs to know that at least
                // one category is selected.
                bool isCheckedSomeItem = false;
                foreach (TreeNode node in nodeCollection)
                {
                    if (node.Checked)
                    {
                        isCheckedSomeItem = true;
                        break;
                    }
                }
                // With nothing checked, an information message is shown and the dialog stays open,
                // with the map and DialogResult unchanged.
                if (!isCheckedSomeItem)
                {
                    DialogResult dialogResult = MessageBox.Show(this.ParentForm,
                         Common.ResourceManager.GetMessage("AttachmentTypesForm.SelectingInfo"),
                         Common.ResourceManager.GetHeader("Information"),
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Information);
                    return;
                }

                // Clearing first drops categories that were unchecked. Each checked node is
                // re-added with a new empty list, so any list contents the caller had are lost.
                this.includedAttachmentTypesMap.Clear();

                foreach (TreeNode node in nodeCollection)
                {
                    if (node.Checked)
                    {
                        this.includedAttachmentTypesMap.Add((DetectCategoryType)node.Index, new List<int>());
                    }
                }
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Returns the dictionary passed to the constructor, which is changed only by a successful
        /// OK.
        /// </summary>
        public Dictionary<DetectCategoryType, List<int>> IncludedAttachmentTypesMap { get { return this.includedAttachmentTypesMap; } }
        #endregion
    }
}
