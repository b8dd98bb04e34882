using System.Windows.Forms;
using Elegant.Grid;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lets the user choose the columns a grid shows.
    /// </summary>
    public class GridColumnsForm : Form
    {
        private BoundGridControl grid;
        private CheckedListBox listColumns = new CheckedListBox();

        public GridColumnsForm(BoundGridControl grid)
        {
            this.grid = grid;
            Text = Common.ResourceManager.GetHeader("GridColumnsForm.Title");
            Icon = Common.ImageKeeper.GetIcon("columns");
            listColumns.CheckOnClick = true;
            listColumns.SetBounds(12, 12, 276, 240);
            foreach (Column column in grid.Columns)
                listColumns.Items.Add(column.HeaderText, column.Visible);
            Controls.Add(listColumns);
            DialogLayout.Build(this, 300, 252, true);
            Common.SetCommonFormOptions(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                grid.BeginUpdate();
                try
                {
                    for (int i = 0; i < grid.Columns.Count && i < listColumns.Items.Count; i++)
                        grid.Columns[i].Visible = listColumns.GetItemChecked(i);
                }
                finally
                {
                    grid.EndUpdate();
                }
            }
            base.OnFormClosing(e);
        }
    }
}
