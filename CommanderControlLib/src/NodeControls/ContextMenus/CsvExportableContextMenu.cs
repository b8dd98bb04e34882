/*
 * Adds a CSV export command to a node's context menu and writes the rows selected in the owning
 * grid to a file the user picks. The constructor builds the export item and registers it for
 * multi-selection, and it places the item in the single-node menu only when asked. On click,
 * ExportInfo proposes a file name and maps each visible grid column's numeric data property to its
 * header. It then feeds the selected rows to GridExport and reports success or failure in a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using CommanderControlLib.NodeControls.GridControls;
using LanneTra.Reports;
using Gui = System.Windows;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    public class CsvExportableContextMenu : DefaultContextMenu
    {
        protected ToolStripMenuItem menuItemExportInfo;
        /// <summary>
        /// Passed unchanged to GridExport.ColumnOffset on each export; subclasses can change it
        /// from the default 0.
        /// </summary>
        protected int columnOffset = 0;


        public CsvExportableContextMenu(INode node)
            : this(node, false)
        {

        }

        /// <summary>
        /// Items offered when several nodes are selected; the export item is added here whether or
        /// not it also goes into the context menu.
        /// </summary>
        protected List<ToolStripItem> multiSelectItems = new List<ToolStripItem>();
        public CsvExportableContextMenu(INode node, bool insertExportItem)
            : base(node)
        {
            menuItemExportInfo = new Gui.Forms.ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemExportInfo"),
                Common.ImageKeeper.GetImage("reports"), new EventHandler(ExportInfo));

            multiSelectItems.Add(menuItemExportInfo);

            if (insertExportItem)
            {
                contextMenu.Items.Add(menuItemExportInfo);
            }
        }

        public override ToolStripItem[] MultiSelectItems
        {
            get
            {
                return multiSelectItems.ToArray();
            }
        }

        protected virtual void ExportInfo(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.DefaultExt = "csv";
                fileDialog.Filter = "CSV Files(*.csv)|*.csv";

                // With a multi-select provider the node's own name is proposed; otherwise the
                // parent's name minus its last extension, so "data.tar.gz" becomes "data.tar".
                if (multiSelectProvider != null)
                {
                    fileDialog.FileName = node.Name;
                }
                else
                {
                    fileDialog.FileName = node.Parent.Name;
                    if (fileDialog.FileName.Contains("."))
                    {
                        fileDialog.FileName = fileDialog.FileName.Substring(0, fileDialog.FileName.LastIndexOf('.'));
                    }
                }

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Owner must be a BaseGridItem whose generator is a BaseGridColumnsGenerator;
                    // the generator gives access to the grid being exported.
                    BaseGridColumnsGenerator bgcg = (Owner as BaseGridItem).ColumnsGenerator as BaseGridColumnsGenerator;
                    Dictionary<int, string> columnsNames = new Dictionary<int, string>();

                    for (int i = 0; i < bgcg.Grid.Columns.Count; ++i)
                    {
                        if (bgcg.Grid.Columns[i].Visible)
                        {
                            // DataPropertyName must parse as a byte (0 to 255), and the parsed
                            // value keys the header; hidden columns are left out of the map. A
                            // non-numeric name throws, and the catch below handles it.
                            columnsNames.Add(Convert.ToByte(bgcg.Grid.Columns[i].DataPropertyName), bgcg.Grid.Columns[i].HeaderText);
                        }
                    }

                    GridExport export = new GridExport(columnsNames);
                    export.ColumnOffset = this.columnOffset;

                    // Only the selected rows are written, each as its full ItemArray, in selection
                    // order.
                    foreach (DataRowView row in bgcg.Grid.SelectedDataSourceItems)
                    {
                        export.AddRow(row.Row.ItemArray);
                    }

                    if (export.GenerateFile(fileDialog.FileName))
                    {
                        MessageBox.Show(String.Format(Common.ResourceManager.GetMessage("Reports.ExportInfoSuccess"), fileDialog.FileName),
                            Common.ResourceManager.GetHeader("Reports.ExportInfoTitle"));
                    }
                    else
                    {
                        MessageBox.Show(Common.ResourceManager.GetMessage("Reports.ExportInfoError"), Common.ResourceManager.GetHeader("tsError"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
