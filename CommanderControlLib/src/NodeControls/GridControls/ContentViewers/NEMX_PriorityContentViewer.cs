/*
 * Picks an icon by the sign of an integer cell value. Above zero draws the high icon, below zero
 * the low one, and zero or a non-integer value draws nothing; for example 2 gives high and -1
 * gives low. Both indexes are looked up once, when the class is first used.
 */
using System.Drawing;
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    /// <summary>
    /// Shows the high or the low priority icon; normal priority shows nothing.
    /// </summary>
    internal class NEMX_PriorityContentViewer : ICellContentViewer
    {
        private static int highIndex = Common.ImageKeeper.GetIconIndex("mailpriorityhigh");
        private static int lowIndex = Common.ImageKeeper.GetIconIndex("mailprioritylow");

        public Size Measure(Cell cell, Graphics g)
        {
            return new Size(36, 16);
        }

        public void Paint(Cell cell, Graphics g)
        {
            DataValue value = cell.DataValue as DataValue;
            if (cell.GridControl.ImageList == null || value == null || !(value.Data is int) || (int)value.Data == 0)
                return;
            Rectangle bounds = cell.ContentRectangle;
            Image image = cell.GridControl.ImageList.Images[(int)value.Data > 0 ? highIndex : lowIndex];
            g.DrawImage(image, bounds.X + (bounds.Width - 16) / 2, bounds.Y);
        }
    }
}
