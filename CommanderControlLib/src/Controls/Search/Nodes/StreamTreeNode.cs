/*
 * Plain WinForms tree node for a stream: the stream name goes into a resource format string, with
 * the stream icon.
 */
namespace CommanderControlLib.Controls.Search.Nodes
{
	public class StreamTreeNode : System.Windows.Forms.TreeNode
	{
		private static int imageIndex = Common.ImageKeeper.GetIconIndex( "stream" );
		private static string strStream = Common.ResourceManager.GetHeader( "SearchControl.Stream" );

		public StreamTreeNode( string str )
		{
			Text = string.Format( strStream, str );
			this.ImageIndex = this.SelectedImageIndex = imageIndex;
			this.Collapse();
		}
	}
}
