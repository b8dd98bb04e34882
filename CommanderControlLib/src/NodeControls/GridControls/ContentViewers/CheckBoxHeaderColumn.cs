using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Elegant.Grid;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    /// <summary>
    /// Column of check boxes whose header holds a check box of its own: it shows whether all the
    /// rows are checked, and a click on it checks or unchecks all of them through the node of the
    /// grid.
    /// </summary>
    public class CheckBoxHeaderColumn : Column
    {
        /// <summary>
        /// The state the header shows: true when every row is checked.
        /// </summary>
        public bool bCheckAll;

        private INode node;
        private GridControl grid;
        private NodeCheckState state = NodeCheckState.Unchecked;

        public CheckBoxHeaderColumn(GridControl grid)
            : this(grid, null)
        {
        }

        public CheckBoxHeaderColumn(GridControl grid, INode node)
        {
            this.node = node;
            ColumnHeaderCellStyle style = CellStyles[typeof(ColumnHeaderCellStyle)] as ColumnHeaderCellStyle;
            if (style == null)
            {
                style = new ColumnHeaderCellStyle();
                CellStyles.Add(style);
            }
            style.CustomContentViewerType = typeof(HeaderViewer);
            UpdateParent(grid);
        }

        /// <summary>
        /// Moves the header click to another grid; null leaves every grid.
        /// </summary>
        public void UpdateParent(GridControl grid)
        {
            if (this.grid != null)
                this.grid.ColumnHeaderMouseClick -= new DataGridViewCellMouseEventHandler(grid_ColumnHeaderMouseClick);
            this.grid = grid;
            if (this.grid != null)
                this.grid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(grid_ColumnHeaderMouseClick);
        }

        /// <summary>
        /// Shows the check state of the node; true when it changed.
        /// </summary>
        public bool UpdateCheckState(NodeCheckState state)
        {
            bool changed = this.state != state;
            this.state = state;
            bCheckAll = state == NodeCheckState.Checked;
            return changed;
        }

        private void grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.ColumnIndex < 0 || e.ColumnIndex >= grid.Columns.Count || grid.Columns[e.ColumnIndex] != this)
                return;
            bCheckAll = !bCheckAll;
            state = bCheckAll ? NodeCheckState.Checked : NodeCheckState.Unchecked;
            if (node != null)
                node.UpdateChecks(bCheckAll);
            grid.Invalidate();
        }

        private class HeaderViewer : ICellContentViewer
        {
            public Size Measure(Cell cell, Graphics g)
            {
                return new Size(16, 16);
            }

            public void Paint(Cell cell, Graphics g)
            {
                CheckBoxHeaderColumn column = cell.Column as CheckBoxHeaderColumn;
                if (column == null)
                    return;
                Rectangle rectangle = cell.GridControl.GetCellDisplayRectangle(cell.GridControl.Columns.IndexOf(column), -1, false);
                CheckBoxState boxState = column.state == NodeCheckState.Checked ? CheckBoxState.CheckedNormal :
                    column.state == NodeCheckState.Intermediate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal;
                CheckBoxRenderer.DrawCheckBox(g, new Point(rectangle.X + (rectangle.Width - 13) / 2, rectangle.Y + (rectangle.Height - 13) / 2), boxState);
            }
        }
    }
}
