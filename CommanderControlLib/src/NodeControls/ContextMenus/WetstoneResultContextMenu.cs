/*
 * Replaces the inherited CSV-export menu items with a fixed set for a Wetstone result: open URL,
 * copy URL, bookmark, acquire and export info. The node's URL is rewritten once in the
 * constructor, so opening and copying both use the query form rather than the raw URL.
 */
using System;
using System.Windows.Forms;
using LanneTra.Nodes.Storage.NEMX.Contacts;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.ContextMenus
{
	public class WetstoneResultContextMenu : CsvExportableContextMenu
	{
		private WetstoneResultNode wetstoneResultNode;

		public WetstoneResultContextMenu(INode node)
			: base(node)
		{
			wetstoneResultNode = (WetstoneResultNode)this.node;
			// Clear empties the menu, but the base's copy, bookmark and export-info items are
			// added back below from their fields.
			contextMenu.Items.Clear();
			menuItemOpenURL = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemOpenURL"),
				Common.ImageKeeper.GetImage("gobrowser"), OpenURL);
			menuItemAcquire = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"),
				Common.ImageKeeper.GetImage("export"), AcquireIndexResult);

			contextMenu.Items.AddRange(new ToolStripItem[]
				{
					menuItemOpenURL, menuItemCopyUrl, menuItemCreateBookmark,
					menuItemAcquire, menuItemExportInfo
				});
			url = node.URL;
			// The last path segment becomes an item parameter, so "a/b/c" becomes "a/b?item=c". A
			// URL with no slash is kept as it is, and one ending in a slash gives an empty item,
			// as in "a/b/" to "a/b?item=".
			int p = url.LastIndexOf("/");
			if (p != -1)
			{
				url = String.Format("{0}?item={1}", url.Substring(0, p), url.Substring(p + 1));
			}

			columnOffset = 2;
		}


		private string url = "";

		private void OpenURL(object sender, EventArgs e)
		{
			try
			{
				Common.ExplorerManager.OnOpenURL(url);
			}
			catch (System.Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		protected override void CopyURL(object sender, EventArgs e)
		{
			try
			{
				// Copies the rewritten query-form URL, not node.URL.
				Clipboard.SetDataObject(url);
			}
			catch (System.Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private ToolStripMenuItem menuItemOpenURL;
		private ToolStripMenuItem menuItemAcquire;

		protected void AcquireIndexResult(object sender, EventArgs e)
		{
			// Wraps just this result node in a collection and passes null as the first argument of
			// OnExportData.
			INodeCollection nodes = new INodeCollection(wetstoneResultNode);
			Common.ExplorerManager.OnExportData(null, nodes);
		}
	}
}
