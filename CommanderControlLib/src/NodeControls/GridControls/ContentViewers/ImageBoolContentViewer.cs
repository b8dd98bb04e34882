/*
 * Draws the column's header image in a cell whose bool value is true, and draws nothing when the
 * value is false or the grid has no image list. The value comes from an IValueKeeper when the cell
 * data holds one; otherwise the data itself is cast to bool.
 */
using System.Drawing;
using Elegant.Grid;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    public class ImageBoolContentViewer : ICellContentViewer
    {
        #region ICellContentViewer Members

        public Size Measure(Cell cell, System.Drawing.Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, System.Drawing.Graphics g)
        {
            Rectangle rectangle = cell.ContentRectangle;
            if (cell.GridControl.ImageList != null)
            {
                DataValue dataValue = (DataValue)cell.DataValue;
                bool hasValue = false;
                // A null or non-bool value makes the unboxing cast throw.
                IValueKeeper vk = dataValue.Data as IValueKeeper;
                if (vk != null)
                    hasValue = (bool)vk.Value;
                else
                    hasValue = (bool)dataValue.Data;

                if (hasValue)
                {
                    Image img = cell.GridControl.ImageList.Images[((ImageHeaderColumn)cell.Column).ImageIndex];
                    // Assumes a 16-pixel-wide image. With the 36-wide size from Measure,
                    // correction is (36 - 16) / 2 = 10, which centres the image horizontally.
                    int correction = (rectangle.Width - 16) / 2;
                    g.DrawImage(img, rectangle.X + correction, rectangle.Y);
                }
            }
        }

        #endregion
    }
}
