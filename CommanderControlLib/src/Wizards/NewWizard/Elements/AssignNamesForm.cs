using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Wizards.NewWizard.Elements
{
    /// <summary>
    /// Lets the user name the file each storage is exported to when every storage goes to a file
    /// of its own. It starts from the names the export wizard holds, else from the node names;
    /// names holds the result after OK.
    /// </summary>
    public class AssignNamesForm : Form
    {
        private DataGridView grid = new DataGridView();
        private List<INode> nodes = new List<INode>();

        /// <summary>
        /// The file name of each node, filled when the user presses OK.
        /// </summary>
        public Dictionary<INode, string> names = new Dictionary<INode, string>();

        public AssignNamesForm(WizardBase wizard, List<INode> selectedNodes)
        {
            Text = Common.ResourceManager.GetHeader("EmailExportWizard.AssignNamesForm.Title");
            Dictionary<INode, string> current = null;
            ExportWizard.ExportWizard exportWizard = wizard as ExportWizard.ExportWizard;
            if (exportWizard != null)
                current = exportWizard.FileNames;

            grid.SetBounds(12, 12, 436, 250);
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("Storage", Common.ResourceManager.GetHeader("EmailExportWizard.AssignNamesForm.Storage"));
            grid.Columns.Add("FileName", Common.ResourceManager.GetHeader("EmailExportWizard.AssignNamesForm.FileName"));
            grid.Columns[0].ReadOnly = true;

            // With names already assigned, those nodes are listed; otherwise the selection is.
            IEnumerable<INode> listed = current != null && current.Count > 0 ? (IEnumerable<INode>)current.Keys : selectedNodes;
            if (listed != null)
            {
                foreach (INode node in listed)
                {
                    string name = current != null && current.ContainsKey(node) ? current[node] : node.Name;
                    nodes.Add(node);
                    grid.Rows.Add(node.Name, name);
                }
            }
            Controls.Add(grid);
            Button buttonOK = DialogLayout.Build(this, 460, 262, true);
            buttonOK.Click += new EventHandler(buttonOK_Click);
            Common.SetCommonFormOptions(this);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                grid.EndEdit();
                names = new Dictionary<INode, string>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    object value = grid.Rows[i].Cells[1].Value;
                    names[nodes[i]] = value == null ? "" : value.ToString();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
