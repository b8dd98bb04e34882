/*
 * A user control that shows an image read from a file-stream node, with a toolbar to zoom and
 * rotate and a context menu for fit modes, bookmarking and exporting. Show reads the node's stream
 * into a StreamedImage, hands its image to the viewer through ShowBitmap, and only then disposes
 * the image it replaces. The currentNode field is set by a successful Show, and the bookmark and
 * acquire handlers act on it. The four fit-mode menu items behave as one radio group: each handler
 * clears all of them through UncheckMenuItems and then checks its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Text;

using LanneTra.Nodes;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using ViewersLib.Controls.ImageCtl;

namespace CommanderControlLib.Controls
{
	public class ImageViewControl : UserControl
	{
		/// <summary>
		/// The viewer fills picturePanel, which scrolls when the picture is larger than the panel.
		/// </summary>
		private ImageViewer pictureBox = new ImageViewer();
		private Panel picturePanel = new Panel();
	
		private ToolStrip toolStripImageActions = new ToolStrip();

		#region Toolbar buttons
		private ToolStripButton btnZoomIn;
		private ToolStripButton btnZoomOut;
		private ToolStripButton btnRotateCW;
		private ToolStripButton btnRotateCCW;

		/// <summary>
		/// The two factors nearly cancel: zooming in and then out takes a zoom of 1.0 to 1.5 and
		/// then to 0.999.
		/// </summary>
		private const float ZoomInMult = 1.5f;
		private const float ZoomOutMult = 0.666f;
		#endregion

		/// <summary>
		/// This is 10 MiB (10 * 1024 * 1024). Streams shorter than this are copied whole into
		/// memory in Show, and longer ones are read through a buffer.
		/// </summary>
		private const uint MaxUnbufferedStream = 10485760u;

		#region Context menu
		private ToolStripMenuItem menuItemAddBookmark;
		private ToolStripMenuItem menuItemAcquire;
		private ToolStripMenuItem menuItemActualSize;
		private ToolStripMenuItem menuItemFitSize;
		private ToolStripMenuItem menuItemFitWidth;
		private ToolStripMenuItem menuItemFitHeight;
		private ContextMenuStrip contextMenu = new ContextMenuStrip();
		private ToolStripSeparator menuItemSep1 = new ToolStripSeparator();
		#endregion

		/// <summary>
		/// Holds the node from the last successful Show and is null before the first one. The
		/// bookmark and acquire handlers read it.
		/// </summary>
		private IFileStreamNode currentNode;

		private IContainer components;

		public ImageViewControl()
		{
			InitializeComponent();
			
			#region Toolbar buttons assigning
			btnZoomIn = new ToolStripButton();
			btnZoomIn.Image = Common.ImageKeeper.GetImage("zoomin");
			btnZoomIn.Click += new EventHandler(ZoomIn_Click);

			btnZoomOut = new ToolStripButton();
			btnZoomOut.Image = Common.ImageKeeper.GetImage("zoomout");
			btnZoomOut.Click += new EventHandler(ZoomOut_Click);

			btnRotateCW = new ToolStripButton();
			btnRotateCW.Image = Common.ImageKeeper.GetImage("rotatecw");
			btnRotateCW.Click += new EventHandler(RotateCW_Click);

			btnRotateCCW = new ToolStripButton();
			btnRotateCCW.Image = Common.ImageKeeper.GetImage("rotateccw");
			btnRotateCCW.Click += new EventHandler(RotateCCW_Click);

			toolStripImageActions.Items.AddRange(new ToolStripButton[]{btnZoomIn, btnZoomOut, btnRotateCW, btnRotateCCW});
			#endregion

			#region Picture
			pictureBox.BorderStyle = BorderStyle.FixedSingle;
			#endregion

			#region Context menu assigning
			menuItemAddBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"), Common.ImageKeeper.GetImage("addbookmark"),new EventHandler(AddBookmark));

			menuItemAcquire = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"), Common.ImageKeeper.GetImage("export"),new EventHandler(this.DataAcquiring));

			menuItemActualSize = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemActualSize"));
			menuItemActualSize.Click += new EventHandler(ToActualSize_Click);

			menuItemFitSize = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemFitSize"));
			menuItemFitSize.Click += new EventHandler(FitSize_Click);

			menuItemFitWidth = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemFitWidth"));
			menuItemFitWidth.Click += new EventHandler(FitWidth_Click);

			menuItemFitHeight = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemFitHeignt"));
			menuItemFitHeight.Click += new EventHandler(FitHeight_Click);

			// The fit-mode group starts with actual size marked as the selected mode.
			menuItemActualSize.Checked = true;

			contextMenu.Items.AddRange(new ToolStripItem[] {
				menuItemAddBookmark,
				menuItemAcquire,
				menuItemSep1,
				menuItemActualSize,
				menuItemFitSize,
				menuItemFitWidth,
				menuItemFitHeight});

			pictureBox.ContextMenuStrip = contextMenu;
			#endregion

			pictureBox.Location = new Point(0, 0);
			pictureBox.Dock = DockStyle.Fill;

			picturePanel.Controls.Add(pictureBox);

			#region Layout
			SuspendLayout();

			AutoScroll = false;
			picturePanel.AutoScroll = true;

			Controls.Clear();
			
			Controls.Add(toolStripImageActions);
			Controls.Add(picturePanel);
			
			ResumeLayout();
			#endregion

			Common.SetCommonFormOptions(this);
		}
		
		/// <summary>
		/// Returns false when the stream cannot be opened or decoded. In that case the displayed
		/// image, the image field and currentNode all keep their previous values, because the
		/// assignment to image never happens.
		/// </summary>
		public bool Show(IFileStreamNode node)
		{
			bool show = true;

			// The previous image is kept aside so it can be disposed only after the new one has
			// been shown.
			StreamedImage oldImage = image;

			try
			{
				SessionsWrapper.IStream stream = node.GetFileStream();
				// For the small case the data is copied into a MemoryStream and the node stream is
				// closed at once. The cast to int is safe here because the length is below 10 MiB.
				// For the large case the node stream itself stays open, owned by the
				// StreamedImage, until that image is disposed.
				if (stream.CsStream.Length < MaxUnbufferedStream)
				{
					using (stream)
					{
						long l = stream.CsStream.Length;
						byte[] buf = new byte[l];
						stream.CsStream.Read(buf, 0, (int)l);
						image = new StreamedImage(new MemoryStream(buf));
					}
				}
				else
				{
					image = new StreamedImage(new BufferedStream(stream.CsStream));
				}
			}
			catch (Exception)
			{
				show = false;
			}
			

			if (image != null)
			{
				if (show)
				{
					currentNode = node;
					ShowBitmap(image.Image);
					if (oldImage != null)
						oldImage.Dispose();
				}
			}
			

			return show;
		}

		/// <summary>
		/// The StreamedImage currently displayed, owned by this control and disposed in Show when a
		/// new image replaces it.
		/// </summary>
		private StreamedImage image;
		
		/// <summary>
		/// Pairs a decoded image with its source stream, because GDI+ needs the stream from
		/// Image.FromStream to stay open for as long as the image is used. Dispose releases the
		/// image before closing the stream, and it nulls both fields so that a second call does
		/// nothing.
		/// </summary>
		public class StreamedImage : IDisposable
		{
			private Image image_;
			private Stream stream_;

			public StreamedImage(Stream stream)
			{
				stream_ = stream;
				image_ = Image.FromStream(stream_);
			}

			public Image Image
			{
				get
				{
					return image_;
				}
			}

			public Stream Stream
			{
				get
				{
					return stream_;
				}
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (image_ != null)
				{
					image_.Dispose();
					image_ = null;
				}
				if (stream_ != null)
				{
					stream_.Close();
					stream_ = null;
				}
			}

			#endregion
		}

		private void ShowBitmap(Image image)
		{
			// The panel is placed under the toolbar by hand rather than docked, then anchored on
			// all four sides so that it resizes with the control afterwards.
			AutoScrollPosition = new Point(0, 0);
			pictureBox.Picture = image;

			picturePanel.Location = new Point(0, toolStripImageActions.Height);
			picturePanel.Width = this.Width;
			picturePanel.Height = this.Height - toolStripImageActions.Height;
			picturePanel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		}

		#region Contextmenu handling
		/// <summary>
		/// Each fit handler sets the viewer's fit mode and then updates the checks. Any exception
		/// goes to OnProcessException rather than escaping the click event.
		/// </summary>
		private void ToActualSize_Click(Object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Real;
				UncheckMenuItems();
				menuItemActualSize.Checked = true;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void FitSize_Click(Object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.All;
				UncheckMenuItems();
				menuItemFitSize.Checked = true;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void FitWidth_Click(Object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Width;
				UncheckMenuItems();
				menuItemFitWidth.Checked = true;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void FitHeight_Click(Object sender, EventArgs e)
		{
			try
			{
				pictureBox.Fit = FitType.Height;
				UncheckMenuItems();
				menuItemFitHeight.Checked = true;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		#endregion
		#region Toolbar handling
		/// <summary>
		/// The zoom is multiplied rather than set, so repeated clicks compound: 1.0 becomes 1.5 and
		/// then 2.25.
		/// </summary>
		private void ZoomIn_Click(Object sender, EventArgs e)
		{
			pictureBox.Zoom *= ZoomInMult;
		}
		private void ZoomOut_Click(Object sender, EventArgs e)
		{
			pictureBox.Zoom *= ZoomOutMult;
		}
		private void RotateCW_Click(Object sender, EventArgs e)
		{
			pictureBox.RotateCW();
		}
		private void RotateCCW_Click(Object sender, EventArgs e)
		{
			pictureBox.RotateCCW();
		}
		#endregion

		#region Private methods
		private void UncheckMenuItems()
		{
			menuItemActualSize.Checked = false;
			menuItemFitWidth.Checked = false;
			menuItemFitSize.Checked = false;
			menuItemFitHeight.Checked = false;
		}
		#endregion

		/// <summary>
		/// Builds the bookmark from currentNode. If no image has been shown yet, the resulting
		/// exception is reported through OnProcessException.
		/// </summary>
		private void AddBookmark(Object sender, EventArgs e)
		{
			try
			{
				IFileStreamNode currentViewerNode = currentNode;

				CommanderControlLib.Forms.AddBookmarkForm form = new CommanderControlLib.Forms.AddBookmarkForm();

				form.BookmarkName = string.Format("{0}", currentViewerNode.Name);

				StringBuilder source = new StringBuilder();
				source.Append(Common.ResourceManager.GetHeader("Bookmark.SourceThumbnail"));
				source.Append(": ");
				source.Append(currentViewerNode.NamePath);
				form.Source =  source.ToString();

				string url = currentViewerNode.URL;
				string name = currentViewerNode.URLName;

				// Strips the name and the one separator before it from the end of the URL, then
				// passes the name as a query item. For example, a URL of "a/b/pic.jpg" with the
				// name "pic.jpg" gives Substring(0, 11 - 7 - 1) = "a/b", and the result is
				// "a/b?item=pic.jpg&image=1".
				form.URL = string.Format("{0}?item={1}&image=1", url.Substring(0, url.Length - name.Length - 1), name);

				form.Data = currentViewerNode.Name;
				form.DataNode = currentViewerNode;

				if (form.ShowDialog() == DialogResult.OK)
				{
					// The selected node is cast to a folder. A selection of any other type raises
					// an InvalidCastException, which the catch reports.
					BookmarkFolderNode folder = (BookmarkFolderNode)form.SelectedNode;
					folder.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data, form.Source, form.DataType, form.GetPropList());
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		/// <summary>
		/// Expects currentNode to be a StorageFileNode. When it is not, storageNode is null and the
		/// exception thrown while the task is built is reported through OnProcessException.
		/// </summary>
		private void DataAcquiring(Object sender, EventArgs e)
		{
			try
			{
				INode node = currentNode;
				LanneTra.Nodes.Storage.StorageFileNode storageNode = node as LanneTra.Nodes.Storage.StorageFileNode;
		

				FolderBrowserDialog dlg = new FolderBrowserDialog();
				dlg.SelectedPath = Common.Config.AcquiringFolder;
				dlg.Description = Common.ResourceManager.GetMessage("SelectFolderForExport");

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// Saves the chosen folder so the next export dialog opens there.
					Common.Config.AcquiringFolder = dlg.SelectedPath;

					// The target path is the chosen folder joined with the node name, after the
					// name has been made valid for Windows.
					string path = dorlafen.Framework.File.NameChecker.PathCombine(dlg.SelectedPath, dorlafen.Framework.File.NameChecker.FixWinName(node.Name));

					ITask task = new StreamAcquiringTask((LanneTra.NodesLogic.StorageNode)storageNode, storageNode.StreamNameForAcquire, path);
					// The export itself runs inside the task pool, so this handler returns as soon
					// as the task is queued.
					Common.Model.TaskPool.Add(new ITask[] { task });
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called first in the constructor, so components exists before any other setup.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
