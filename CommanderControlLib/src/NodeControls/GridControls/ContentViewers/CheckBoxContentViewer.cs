/*
 * Draws a boolean grid cell as a 16-pixel checkbox image centred horizontally, and hit-tests a
 * point against that same square.
 */
using System;
using System.Linq;
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    class CheckBoxContentViewer: ICellContentViewer 
    {
        #region ICellContentViewer Member

        private static Image checkbox = Common.ImageKeeper.GetImage("checkbox");
        private static Image checkbox_checked = Common.ImageKeeper.GetImage("checkbox_checked");
        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, Graphics g)
        {
            Rectangle rectangle = cell.ContentRectangle;
            if (cell.GridControl.ImageList != null)
            {
                DataValue dv = (DataValue)cell.DataValue;
                Image image = null;
                // The cell data is cast to bool, so a cell holding any other type throws here.
                if ((bool)dv.Data)
                    image = checkbox_checked;
                else
                    image = checkbox;
                // For a 36-pixel wide cell, (36 - 16) / 2 = 10, so the image spans X+10 to X+26.
                int x = (rectangle.Width - 16) / 2;
                g.DrawImage(image, rectangle.X + x, rectangle.Y);
            }
        }

        public static bool InCheckBox(Cell cell, Point p)
        {
            Rectangle rectangle = cell.ContentRectangle;
            // It uses the same offset as Paint, so the clickable square matches the drawn box.
            int x = (rectangle.Width - 16) / 2;
            Rectangle boxRectangle = new Rectangle(rectangle.X + x, rectangle.Y, 16, 16);
            return boxRectangle.Contains(p);
        }

        #endregion
    }
}
