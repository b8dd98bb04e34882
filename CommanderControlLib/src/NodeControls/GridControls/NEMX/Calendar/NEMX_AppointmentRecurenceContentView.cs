/*
 * Draws a centred recurrence icon in a grid cell whose row node is a NEMX_Reccurencable marked as
 * recurring; any other node leaves the cell blank.
 */
using LanneTra.Nodes.Storage.NEMX;
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.NEMX.Calendar
{
    public class NEMX_AppointmentRecurenceContentView : ICellContentViewer
    {
        #region ICellContentViewer Member

        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        /// <summary>
        /// This is an index into the grid's ImageList, looked up once and shared by all instances.
        /// </summary>
        private static int imageIndex = Common.ImageKeeper.GetIconIndex("recurence");

        public void Paint(Cell cell, Graphics g)
        {
            Rectangle rectangle = cell.ContentRectangle;
            if (cell.GridControl.ImageList != null)
            {
                DataValue dv = (DataValue)cell.DataValue;
                NEMX_Reccurencable item = dv.GridItem.Node as NEMX_Reccurencable;
                if (item == null)
                {
                    return;
                }
                if (item.IsRecurence)
                {
                    // For a 36-pixel wide cell, the offset is (36 - 16) / 2 = 10, which centres
                    // the 16-pixel icon.
                    int x = (rectangle.Width - 16) / 2;
                    g.DrawImage(cell.GridControl.ImageList.Images[imageIndex], rectangle.X + x, rectangle.Y);
                }
            }
        }

        #endregion
    }
}
