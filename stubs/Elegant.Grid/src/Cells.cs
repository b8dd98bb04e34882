// Stand-in for Elegant.Grid's cells and cell content viewers: only what the code calls.
using System;
using System.Drawing;

namespace Elegant.Grid
{
    /// <summary>
    /// Draws a cell instead of its text. Set through TextCellStyle.CustomContentViewerType.
    /// </summary>
    public interface ICellContentViewer
    {
        Size Measure(Cell cell, Graphics g);
        void Paint(Cell cell, Graphics g);
    }

    /// <summary>
    /// One cell of a grid. A cell of an unbound DataRow keeps its own value; a cell of a bound grid reads and writes
    /// the value of its data source item.
    /// </summary>
    public class Cell
    {
        internal GridControl grid;
        internal Column column;
        internal Row row;
        internal object item;
        internal object value;
        internal bool editCancelled;
        /// <summary>
        /// Grid row the cell was last handed out for; checked before use, since rows move.
        /// </summary>
        internal int rowIndex = -1;

        internal static Cell Create(Type cellType, GridControl grid, Column column, Row row, object item)
        {
            Cell cell = (Cell)Activator.CreateInstance(cellType ?? typeof(TextCell));
            cell.grid = grid;
            cell.column = column;
            cell.row = row;
            cell.item = item;
            return cell;
        }

        public GridControl GridControl
        {
            get { return grid; }
        }

        public Column Column
        {
            get { return column; }
        }

        /// <summary>
        /// The unbound row holding the cell; null in a bound grid.
        /// </summary>
        public Row Row
        {
            get { return row; }
        }

        public object DataValue
        {
            get { return grid == null ? value : grid.GetCellValue(this); }
            set
            {
                if (grid == null)
                {
                    this.value = value;
                    return;
                }
                grid.SetCellValue(this, value);
                grid.RepaintCell(this);
            }
        }

        /// <summary>
        /// The text shown for the value: the display member of a drop-down, or the value as the style formats it.
        /// </summary>
        public object DisplayValue
        {
            get { return grid == null ? Convert.ToString(value) : grid.DisplayValueOf(this); }
        }

        /// <summary>
        /// Area inside the cell borders, in the grid's client coordinates.
        /// </summary>
        public Rectangle ContentRectangle
        {
            get { return grid == null ? Rectangle.Empty : grid.ContentRectangleOf(this); }
        }

        public void Focus()
        {
            if (grid != null)
                grid.FocusCell(this);
        }

        /// <summary>
        /// Called while the edit starts, it keeps the cell from being edited; during an edit it drops the change.
        /// </summary>
        public void CancelEdit()
        {
            editCancelled = true;
            if (grid != null && grid.IsCurrentCellInEditMode)
            {
                grid.CancelEdit();
                grid.EndEdit();
            }
        }
    }

    public class TextCell : Cell
    {
    }

    public class CheckBoxCell : Cell
    {
    }

    public class DateTimeCell : Cell
    {
    }

    /// <summary>
    /// Cell holding a Color; editing it opens a colour dialog.
    /// </summary>
    public class ColorCell : Cell
    {
    }

    /// <summary>
    /// Cell of a group row.
    /// </summary>
    public class GroupRowCell : Cell
    {
    }

    public class ComboBoxCell : Cell
    {
        private readonly CellButton rightButton = new CellButton();

        /// <summary>
        /// The drop-down button at the right of the cell.
        /// </summary>
        public CellButton RightButton
        {
            get { return rightButton; }
        }
    }

    /// <summary>
    /// A button drawn inside a cell.
    /// </summary>
    public class CellButton
    {
        public ButtonState State { get; set; }
    }

    public enum ButtonState
    {
        Normal,
        Sunken
    }
}
