namespace CommanderControlLib.Controls.Search.Nodes
{
	using LanneTra.Tasks.Helpers;

	/// <summary>
	/// One found item of the search results: its name, with a child per stream (sub url) that
	/// holds hits.
	/// </summary>
	public class SearchResultTreeNode : GlacialComponents.Controls.GlacialTreeList.GTLTreeNode, ICleanableNode
	{
		private SearchResultData data;

		public SearchResultTreeNode( SearchResultData data )
		{
			this.data = data;
			this.Text = data.Name;
			foreach( SearchResultData.SubUrlData subUrl in data.SubUrls )
			{
				this.Nodes.Add( new SubUrlTreeNode( subUrl ) );
			}
			this.Collapse();
		}

		/// <summary>
		/// The result this node shows; null after ClearResources.
		/// </summary>
		public SearchResultData Data
		{
			get
			{
				return data;
			}
		}

		#region ICleanableNode Members

		public void ClearResources()
		{
			foreach( object child in Nodes )
			{
				ICleanableNode cleanable = child as ICleanableNode;
				if( cleanable != null )
					cleanable.ClearResources();
			}
			data = null;
		}

		#endregion
	}
}
