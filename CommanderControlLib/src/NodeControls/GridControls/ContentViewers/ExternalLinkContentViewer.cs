/*
 * Paints one icon when the cell holds a DataValue whose data is the boolean true. The icon comes
 * from the grid's image list at the ImageIndex of the cell's ImageHeaderColumn. Any other value,
 * another column type or a missing image list leaves the cell blank.
 */
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    /// <summary>
    /// Shows the icon of its column for a result that has an external link.
    /// </summary>
    public class ExternalLinkContentViewer : ICellContentViewer
    {
        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, Graphics g)
        {
            DataValue value = cell.DataValue as DataValue;
            ImageHeaderColumn column = cell.Column as ImageHeaderColumn;
            if (cell.GridControl.ImageList == null || value == null || column == null || !(value.Data is bool) || !(bool)value.Data)
                return;
            Rectangle bounds = cell.ContentRectangle;
            // The 16-pixel icon is centred across the width and aligned to the top: in a 36-wide
            // cell it starts 10 pixels in.
            g.DrawImage(cell.GridControl.ImageList.Images[column.ImageIndex], bounds.X + (bounds.Width - 16) / 2, bounds.Y);
        }
    }
}
