/*
 * A grid column whose header cells are drawn through ImageHeaderContentViewer, with the image
 * index for that header fixed when the column is built.
 */
using Elegant.Grid;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
    public class ImageHeaderColumn : Column
    {
        private int imageIndex;

        public ImageHeaderColumn(int imageIndex)
        {
            this.imageIndex = imageIndex;
            ColumnHeaderCellStyle cs = this.CellStyles[typeof(ColumnHeaderCellStyle)] as ColumnHeaderCellStyle;
            cs.CustomContentViewerType = typeof(ImageHeaderContentViewer);
        }

        public int ImageIndex
        {
            get { return this.imageIndex; }
        }
    }
}
