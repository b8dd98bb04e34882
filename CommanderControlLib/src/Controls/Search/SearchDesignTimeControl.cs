using System.Windows.Forms;

namespace CommanderControlLib.Controls.Search
{
	/// <summary>
	/// Design-time layout of the search panel: the criteria tabs with the management buttons beside
	/// them, and under them the hits count label and the results. SearchControl takes its controls
	/// over and fills itself with it.
	/// </summary>
	public partial class SearchDesignTimeControl : UserControl
	{
		public SearchDesignTimeControl()
		{
			InitializeComponent();
		}
	}
}
