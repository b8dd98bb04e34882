/*
 * Paints one fixed icon, centred across the width and aligned to the top, in cells whose DataValue
 * holds the boolean true; every other value paints nothing.
 */
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    /// <summary>
    /// Shows the flag icon for a flagged message.
    /// </summary>
    internal class NEMX_DeletedContentViewer : ICellContentViewer
    {
        /// <summary>
        /// Looked up once, when the class is first used, and shared by all instances. It indexes
        /// the grid's image list, so that list must be the one the index came from.
        /// </summary>
        private static int flagIndex = Common.ImageKeeper.GetIconIndex("mailflag");

        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, Graphics g)
        {
            DataValue value = cell.DataValue as DataValue;
            if (cell.GridControl.ImageList == null || value == null || !(value.Data is bool) || !(bool)value.Data)
                return;
            Rectangle bounds = cell.ContentRectangle;
            g.DrawImage(cell.GridControl.ImageList.Images[flagIndex], bounds.X + (bounds.Width - 16) / 2, bounds.Y);
        }
    }
}
