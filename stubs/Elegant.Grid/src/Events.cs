// Stand-in for Elegant.Grid's event delegates and event arguments: only what the code calls.
using System;
using System.ComponentModel;

namespace Elegant.Grid
{
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void CellCancelEventHandler(object sender, CellCancelEventArgs e);
    public delegate void CellDataEventHandler(object sender, CellDataEventArgs e);
    public delegate void ModifyCellStyleEventHandler(object sender, ModifyCellStyleEventArgs e);
    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

    /// <summary>
    /// Names the cell an event is about.
    /// </summary>
    public class CellEventArgs : EventArgs
    {
        private readonly Cell cell;

        public CellEventArgs(Cell cell)
        {
            this.cell = cell;
        }

        public Cell Cell
        {
            get { return cell; }
        }
    }

    /// <summary>
    /// Raised before a cell is edited; Cancel keeps it from being edited.
    /// </summary>
    public class CellCancelEventArgs : CancelEventArgs
    {
        private readonly Cell cell;

        public CellCancelEventArgs(Cell cell)
        {
            this.cell = cell;
        }

        public Cell Cell
        {
            get { return cell; }
        }
    }

    /// <summary>
    /// Raised before a cell's text is drawn. Data starts as the cell's value; what the handler leaves there is
    /// shown.
    /// </summary>
    public class CellDataEventArgs : CellEventArgs
    {
        public CellDataEventArgs(Cell cell, object data)
            : base(cell)
        {
            Data = data;
        }

        public object Data { get; set; }
    }

    /// <summary>
    /// Raised before a cell is drawn; Style is a copy of the cell's style that the handler may change.
    /// </summary>
    public class ModifyCellStyleEventArgs : CellEventArgs
    {
        private readonly CellStyle style;

        public ModifyCellStyleEventArgs(Cell cell, CellStyle style)
            : base(cell)
        {
            this.style = style;
        }

        public CellStyle Style
        {
            get { return style; }
        }
    }

    /// <summary>
    /// Names the column an event is about.
    /// </summary>
    public class ColumnEventArgs : EventArgs
    {
        private readonly Column column;

        public ColumnEventArgs(Column column)
        {
            this.column = column;
        }

        public Column Column
        {
            get { return column; }
        }
    }
}
