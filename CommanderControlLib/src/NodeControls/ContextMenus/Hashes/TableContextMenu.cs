using System;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus.Hashes
{
    /// <summary>
    /// Menu of a table of a hash database: the items every node has.
    /// </summary>
    public class TableContextMenu : DefaultContextMenu
    {
        public TableContextMenu(INode node)
            : base(node)
        {
        }

        /// <summary>
        /// Deletes the group this table holds, once the user agrees.
        /// </summary>
        public void DeleteGroup(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(null,
                         string.Format(Common.ResourceManager.GetMessage("DeleteGroupWarning"), node.Name),
                         Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo,
                         MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    TablesRootNode tablesRootNode = (TablesRootNode)node.Parent;
                    tablesRootNode.DeleteGroup(node.Name);
                    tablesRootNode.UpdateLastModifiedProperty();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Adds a new md5 record; the group offered is this table's group.
        /// </summary>
        public void AddMd5(object sender, EventArgs e)
        {
            try
            {
                AddMd5Form form = new AddMd5Form();
                form.Group = node.Name;

                if (form.ShowDialog() == DialogResult.OK && form.Md5 != "")
                {
                    TablesRootNode tablesRootNode = (TablesRootNode)node.Parent;
                    tablesRootNode.AddGroupMD5(form.Group, form.Md5, form.Description);
                    tablesRootNode.UpdateLastModifiedProperty();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
