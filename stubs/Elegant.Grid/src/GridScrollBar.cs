// Stand-in for the scroll bars of Elegant.Grid's grids: reads and moves the DataGridView's scroll position.
namespace Elegant.Grid
{
    /// <summary>
    /// The vertical bar counts rows, the horizontal one pixels.
    /// </summary>
    public class GridScrollBar
    {
        private readonly GridControl grid;
        private readonly bool vertical;

        internal GridScrollBar(GridControl grid, bool vertical)
        {
            this.grid = grid;
            this.vertical = vertical;
        }

        public int Value
        {
            get { return vertical ? grid.VerticalScrollBarValue : grid.HorizontalScrollBarValue; }
            set
            {
                if (vertical)
                    grid.VerticalScrollBarValue = value;
                else
                    grid.HorizontalScrollBarValue = value;
            }
        }

        public int Minimum
        {
            get { return 0; }
        }

        public int Maximum
        {
            get { return grid.ScrollMaximum(vertical); }
        }

        public int Width
        {
            get { return grid.ScrollBarWidth(vertical); }
        }
    }
}
