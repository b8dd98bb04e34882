/*
 * Tree-list node for one search hit. Its caption puts the hit's position and length into a
 * resource format string, and it shows a blank icon. It keeps the hit and its owning sub-URL data
 * for callers to read back until ClearResources drops both references.
 */
namespace CommanderControlLib.Controls.Search.Nodes
{
	using static LanneTra.Tasks.Helpers.SearchResultData;

	public class PositionTreeNode : GlacialComponents.Controls.GlacialTreeList.GTLTreeNode, ICleanableNode
	{
		/// <summary>
		/// Icon index and caption format are looked up once, when the static fields initialise, and
		/// every node shares them.
		/// </summary>
		private static int imageIndex = Common.ImageKeeper.GetIconIndex( "blank" );
		private static string strPositionLength = Common.ResourceManager.GetHeader( "SearchControl.PositionLength" );

		private SearchPosition searchPosition;
		private SubUrlData subUrlData;

		public PositionTreeNode( SearchPosition pos, SubUrlData subUrlData )
		{
			this.Text = string.Format( strPositionLength, pos.Position, pos.Length );
			this.ImageIndex = this.SelectedImageIndex = imageIndex;
			this.searchPosition = pos;
			this.subUrlData = subUrlData;
			this.Collapse();
		}

		public SearchPosition SearchPosition
		{
			get
			{
				return searchPosition;
			}
		}
		public SubUrlData SubUrlData
		{
			get
			{
				return subUrlData;
			}
		}

		#region ICleanableNode Members

		public void ClearResources()
		{
			// After this call both properties return null.
			this.searchPosition = null;
			this.subUrlData = null;
		}

		#endregion
	}
}
