/*
 * Paints the column's image from the grid's image list, centred both ways in the rectangle the
 * grid reports for this column at row -1. Nothing is painted for another column type, a missing
 * image list or an empty rectangle.
 */
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    /// <summary>
    /// Draws the icon of an ImageHeaderColumn, centred, in place of its header text.
    /// </summary>
    public class ImageHeaderContentViewer : ICellContentViewer
    {
        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, Graphics g)
        {
            ImageHeaderColumn column = cell.Column as ImageHeaderColumn;
            if (column == null || cell.GridControl.ImageList == null)
                return;
            Rectangle rectangle = cell.GridControl.GetCellDisplayRectangle(cell.GridControl.Columns.IndexOf(column), -1, false);
            if (rectangle.IsEmpty)
                return;
            Image image = cell.GridControl.ImageList.Images[column.ImageIndex];
            // In a 36 by 20 rectangle the 16-pixel image starts 10 pixels in and 2 down.
            g.DrawImage(image, rectangle.X + (rectangle.Width - 16) / 2, rectangle.Y + (rectangle.Height - 16) / 2);
        }
    }
}
