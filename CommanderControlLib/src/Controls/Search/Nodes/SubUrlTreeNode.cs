/*
 * Builds the tree-list node shown for one searched sub-URL. The constructor picks an icon and
 * caption from the storage type, or from the stream name when the type is not listed. It prefixes
 * a hit count and adds only the first hit as a child PositionTreeNode. FillInChilds later replaces
 * that child with one node per hit, and all of them share the same SubUrlData, which
 * ClearResources clears and releases. For the p2c_gui_node stream no child is added, and the URL
 * that SubUrl returns is rewritten into query form.
 */
namespace CommanderControlLib.Controls.Search.Nodes
{
	using System;

	public class SubUrlTreeNode : GlacialComponents.Controls.GlacialTreeList.GTLTreeNode, ICleanableNode
	{
		/// <summary>
		/// Icon indexes and caption formats are resolved once, when the type is initialised, and
		/// every node shares them.
		/// </summary>
		private static int imageIndex = Common.ImageKeeper.GetIconIndex( "property" );
		private static int headerIndex = Common.ImageKeeper.GetIconIndex( "mailrfcheader" );
		private static int textIndex = Common.ImageKeeper.GetIconIndex( "mailtext" );
		private static int htmlIndex = Common.ImageKeeper.GetIconIndex( "mailrawhtml" );
		private static int attachIndex = Common.ImageKeeper.GetIconIndex( "attach" );
		private static int textConvertedIndex = Common.ImageKeeper.GetIconIndex( "text" );
		private static int hexIndex = Common.ImageKeeper.GetIconIndex( "hex" );

		private static string strHit = Common.ResourceManager.GetHeader( "SearchControl.Hit" );
		private static string strHits = Common.ResourceManager.GetHeader( "SearchControl.Hits" );

		private static string strAttachmentName = Common.ResourceManager.GetHeader( "SearchControl.Results.Attachment.Name" );
		private static string strAttachmentBinary = Common.ResourceManager.GetHeader( "SearchControl.Results.Attachment.Binary" );
		private static string strAttachmentConvertedText = Common.ResourceManager.GetHeader( "SearchControl.Results.Attachment.ConvertedText" );

		private static string strRawHtml = Common.ResourceManager.GetHeader( "SearchControl.Results.RawHtml" );
		private static string strText = Common.ResourceManager.GetHeader( "SearchControl.Results.Text" );
		private static string strHeader = Common.ResourceManager.GetHeader( "SearchControl.Results.Header" );

		private static string strRecTo = Common.ResourceManager.GetHeader( "SearchControl.Results.rec_to" );
		private static string strRecCc = Common.ResourceManager.GetHeader( "SearchControl.Results.rec_cc" );
		private static string strRecBcc = Common.ResourceManager.GetHeader( "SearchControl.Results.rec_bcc" );

		private static string strFileSlack = Common.ResourceManager.GetHeader( "SearchControl.Results.file_slack" );

		private static string strNTFSBinary = Common.ResourceManager.GetHeader("SearchControl.Results.ntfs_binary");
		private static string strNTFSFileSlack = Common.ResourceManager.GetHeader("SearchControl.Results.ntfs_file_slack");

		private static string strExifData = Common.ResourceManager.GetHeader("SearchControl.Results.ExifData");

		private LanneTra.Tasks.Helpers.SearchResultData.SubUrlData SubUrlData;
		private string url;

		public SubUrlTreeNode( LanneTra.Tasks.Helpers.SearchResultData.SubUrlData subUrlData )
		{
			#region ---
			// Cleared only for the p2c_gui_node stream, which leaves the node with no child at
			// all.
			bool fillChildsNow = true;
			// The storage type is the fallback caption when there is no stream name and no branch
			// below replaces it.
			string displayName = subUrlData.StorageType;
			string streamName = null;

			SubUrlData = subUrlData;
			// Kept separately because the p2c_gui_node branch may rewrite it; SubUrl returns this
			// value, not subUrlData.SubUrl.
			url = subUrlData.SubUrl;

			this.ImageIndex = this.SelectedImageIndex = imageIndex;

			// Try to resolve the stream name
			if( subUrlData.StreamName != null )
			{
				// The resource key is built from the stream name, e.g. stream "file_slack" looks
				// up "SearchControl.Results.file_slack".
				streamName = Common.ResourceManager.GetHeader( "SearchControl.Results." + SubUrlData.StreamName );
				displayName = streamName;
			}

			// Set the node name (even if the stream name was resolved)
			switch( SubUrlData.StorageType )
			{
				#region ---
				case "NEMX/Body/HTML":
						this.SelectedImageIndex = this.ImageIndex = htmlIndex;
						displayName = strRawHtml;
					break;
				case "NEMX/Header":
						this.SelectedImageIndex = this.ImageIndex = headerIndex;
						displayName = strHeader;
					break;
				case "NEMX/Body/Plain":
				case "NEMX/Body/Unicode":
						this.SelectedImageIndex = this.ImageIndex = textIndex;
						displayName = strText;
					break;
				case "NEMX/Attachment":
						this.SelectedImageIndex = this.ImageIndex = attachIndex;
						// Attachments format the storage name with one of three headers chosen by
						// stream name; any other stream name, or none, uses the plain
						// attachment-name header.
						if( SubUrlData.StreamName == "binary_file" )
						{
							displayName = string.Format( strAttachmentBinary, SubUrlData.StorageName );
						}
						else if( SubUrlData.StreamName == "converted_text" )
						{
							displayName = string.Format( strAttachmentConvertedText, SubUrlData.StorageName );
						}
						else
						{
							displayName = string.Format( strAttachmentName, SubUrlData.StorageName );
						}
					break;
				case "NEMX/Recipient/To":
						// Recipient captions use the resolved stream name, which stays null when
						// the data has no stream name.
						displayName = string.Format( strRecTo, streamName );
					break;
				case "NEMX/Recipient/Cc":
						displayName = string.Format( strRecCc, streamName );
					break;
				case "NEMX/Recipient/Bcc":
						displayName = string.Format( strRecBcc, streamName );
					break;
				case "NTFS/Attribute/Binary":                      
				case "NTFS/Attribute/Binary/Main":
						// The resolved stream name, when there is one, is appended in parentheses
						// after the formatted storage name.
						displayName = string.Format( strNTFSBinary, SubUrlData.StorageName );
						if( streamName != null )
							displayName += " (" + streamName + ")";

						this.SelectedImageIndex = this.ImageIndex = hexIndex;
					break;
				case "NTFS/Attribute/Binary/FileSlack":
						displayName = string.Format( strNTFSFileSlack, SubUrlData.StorageName);
						SelectedImageIndex = ImageIndex = hexIndex;
					break;
				case "EXIF":
						// displayName here is the resolved stream name, or the storage type itself
						// when there is no stream name.
						displayName = string.Format(strExifData, displayName);
					break;
				default:
					// For storage types not listed above, only the stream name changes the icon,
					// and for file_slack also the caption.
					switch( SubUrlData.StreamName )
					{
						case "binary_file":
							this.ImageIndex = this.SelectedImageIndex = hexIndex;
							break;
						case "converted_text":
							this.ImageIndex = this.SelectedImageIndex = textConvertedIndex;
							break;
						case "p2c_gui_node":
							fillChildsNow = false;
							// The last path segment becomes an item parameter: "a/b/c" becomes
							// "a/b?item=c" and "a?x=1/c" becomes "a?x=1&item=c"; a URL with no
							// slash is left unchanged.
							int idx = url.LastIndexOf( "/" );
							if( idx != -1 )
							{
								char prefix = url.Contains( "?" ) ? '&' : '?';
								url = String.Format( "{0}{1}item={2}", url.Substring( 0, idx ), prefix, url.Substring( ++idx ) );
							}
							break;
						case "file_slack":
							displayName = strFileSlack;
							this.ImageIndex = this.SelectedImageIndex = hexIndex;
							break;
					}
					break;
					#endregion
			}

			// One position uses the singular header and more use the plural; both get the count
			// and the caption, e.g. 3 hits format 3 with the caption. With no positions only the
			// caption is shown.
			if( subUrlData.Positions.Count > 0 )
			{
				string hitsString = strHits;
				if( subUrlData.Positions.Count == 1 ) hitsString = strHit;

				this.Text = String.Format( hitsString, subUrlData.Positions.Count, displayName );
			}
			else
			{
				this.Text = displayName;
			}

			// A single child is enough to make the node expandable; FillInChilds replaces it with
			// the full list.
			if( fillChildsNow && subUrlData.Positions.Count > 0 )
			{
				// Создаем только первый узел и ждем, пока юзер его откроет
				this.Nodes.Add( new PositionTreeNode( subUrlData.Positions[0], subUrlData ) );
			}

			this.Collapse();
			#endregion
		}

		/// <summary>
		/// Clearing first removes the constructor's placeholder, so repeated calls never duplicate
		/// nodes. Must run before ClearResources, since it reads SubUrlData, which that method sets
		/// to null.
		/// </summary>
		public void FillInChilds()
		{
			Nodes.Clear();
			foreach( LanneTra.Tasks.Helpers.SearchResultData.SearchPosition item in SubUrlData.Positions )
			{
				Nodes.Add( new PositionTreeNode( item, SubUrlData ) );
			}
		}

		public string SubUrl
		{
			get
			{
				return url;
			}
		}

		/// <summary>
		/// Reads through SubUrlData, so it depends on ClearResources not having run yet.
		/// </summary>
		public string StreamName
		{
			get
			{
				return SubUrlData.StreamName;
			}
		}

		#region ICleanableNode Members

		public void ClearResources()
		{
			// The null check makes repeated calls harmless; Clear acts on the data object that the
			// PositionTreeNode children also reference.
			if( SubUrlData != null )
			{
				SubUrlData.Clear();
				SubUrlData = null;
			}
		}

		#endregion
	}
}
