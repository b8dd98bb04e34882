/*
 * Shows a tree node's data stream as a dockable hex view and lets the user save a selected byte
 * range as a bookmark. ViewNode is the entry point: it tracks the current node, clones the
 * supplied stream, hands the clone to the nested hex view and the view manager, then selects the
 * node's own byte range. The node's Disposed event, ClearView and the configuration change
 * handlers share the sync lock and the same fields, and every UI update is marshalled to the
 * control's thread. SetViewManager must be called before ViewNode or ClearView, since both use the
 * view manager without a null check.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NodesLogic;
using TarpanViewManager;
using SessionsWrapper;
using TarpanNET.Controls;

namespace CommanderControlLib.Controls
{
	public class HexViewerControl : DockContent, IDockViewer
	{
		private System.ComponentModel.IContainer components;
		private ViewManager viewManager;
		/// <summary>
		/// Hex view that adds an Add Bookmark item to the inherited context menu and owns the
		/// stream it bookmarks from.
		/// </summary>
		public class P2CStreamHexView : TarpanNET.Controls.StreamHexView
		{
			private MenuItem menuItemAddBookmark;
			private INode currentNode;
			private System.IO.Stream currentStream;
			private ConstEncoding constEncoding;
			public bool IsSlack;

			protected override void OnExceptionRaise(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}

			public void SelectText(long firstSelectedByte, long lastSelectedByte)
			{
				base.SelectText(firstSelectedByte, lastSelectedByte);
				OnSelectionChanged();
			}

			/// <summary>
			/// Takes ownership of currentStream and disposes the one held before; the bookmark item
			/// is shown only when both node and stream are set.
			/// </summary>
			public void SetCurrent(INode currentNode, System.IO.Stream currentStream)
			{
				this.currentNode = currentNode;
				if (this.currentStream != null)
					this.currentStream.Dispose();

				this.currentStream = currentStream;
				menuItemAddBookmark.Visible = (this.currentNode != null && this.currentStream != null);
			}

			public void SetStream(System.IO.Stream stream)
			{
				// The reader is rebuilt only when the stream actually changes. It is first reset
				// to an empty reader, so passing null leaves the view blank rather than showing
				// stale data.
				if (constEncoding == null || !ReferenceEquals(constEncoding.Stream, stream))
				{
					Reader = new Tarpan.Common.EmptyReader();
					constEncoding = null;

					if (stream != null)
					{
						constEncoding = new SessionsWrapper.ConstEncoding(stream);
						Reader = constEncoding;
					}
				}
			}

			protected override void InitContextMenu()
			{
				base.InitContextMenu();

				menuItemAddBookmark = new MenuItem(
					Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"),
					new System.EventHandler(AddBookmark));

				contextMenu.MenuItems[0].Text = Common.ResourceManager.GetHeader("TextViewer.CopyText");
				contextMenu.MenuItems[1].Text = Common.ResourceManager.GetHeader("TextViewer.CopyHex");

				base.AddContexMenuItems(new[] { menuItemAddBookmark });
			}

			protected override void ShowContextMenu(System.Windows.Forms.MouseEventArgs e)
			{
				// A negative first byte means nothing is selected, so the item stays disabled.
				menuItemAddBookmark.Enabled = LastSelectedByte >= FirstSelectedByte && FirstSelectedByte >= 0;
				base.ShowContextMenu(e);
			}

			private void AddBookmark(object sender, EventArgs e)
			{
				try
				{
					if (currentNode != null && currentStream != null)
					{
						if (LastSelectedByte >= FirstSelectedByte && FirstSelectedByte >= 0)
						{
							// The end is capped at Length and the span at BookmarkDataMaxSize. For
							// example, a selection of 10..20 with a maximum of 5 gives last = 15,
							// so 6 bytes are read.
							long first = Math.Min(firstSelectedByte, lastSelectedByte);
							long last = Math.Min(Math.Max(firstSelectedByte, lastSelectedByte), Length);

							if (last - first > Common.Config.BookmarkDataMaxSize)
							{
								last = first + Common.Config.BookmarkDataMaxSize;
							}

							if (first != -1 && last != -1)
							{
								byte[] b = new byte[last - first + 1];
								currentStream.Seek(first, System.IO.SeekOrigin.Begin);
								currentStream.Read(b, 0, (int) (last - first + 1));

								// Keeps bytes 32..127 and turns every other byte into 46 ('.' in
								// ASCII), so the bookmark text stays printable.
								for (int i = 0; i < b.Length; i++)
								{
									if (b[i] > 127 || b[i] < 32)
										b[i] = 46;
								}

								string s = new System.Text.ASCIIEncoding().GetString(b, 0, b.Length);

								CommanderControlLib.Forms.AddBookmarkForm form = new CommanderControlLib.Forms.AddBookmarkForm();
								form.BookmarkName = string.Format("{0}{1}/Hex",
									currentNode.Name,
									IsSlack ? "/Slack" : "");

								// инфо об источнике
								System.Text.StringBuilder sourceSB = new System.Text.StringBuilder();
								sourceSB.Append(Common.ResourceManager.GetHeader("Bookmark.SourceHexView"));
								sourceSB.Append(": ");
								sourceSB.Append(currentNode.NamePath);
								form.Source = sourceSB.ToString();

								// The handler may replace the node's URL through the ObjectRef
								// before it is used.
								UtilsLib.Generic.ObjectRef<string> currURL = new UtilsLib.Generic.ObjectRef<string>(currentNode.URL);
							    Common.ExplorerManager.OnGetNodeURL(currentNode, currURL);

							    var slack = IsSlack ? "slack" : "";
								// The query separator depends on whether the URL already has a
								// '?'. A target is added only when there is no stream= parameter.
								// For a URL U with neither, this gives
								// U?target=hex&first=10&last=20, or target=slackhex& when IsSlack
								// is set. The URL keeps the selection as selected, without the
								// caps applied above.
								form.URL = string.Format("{0}{1}{2}first={3}&last={4}",
									currURL.Value,
									currURL.Value.Contains("?") ? '&' : '?',
									currURL.Value.Contains("stream=") ? "" : "target=" + slack + "hex&",
									firstSelectedByte, lastSelectedByte);

								form.Data = s;

								if (form.ShowDialog() == DialogResult.OK)
								{
									LanneTra.Nodes.BookmarkFolderNode node = (LanneTra.Nodes.BookmarkFolderNode)form.SelectedNode;

									node.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data,
													 form.Source);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					Common.ExplorerManager.OnProcessException(ex);
				}
			}
		}

		private P2CStreamHexView streamHexView = new P2CStreamHexView();
		private object sync = new object();
		private INode currentNode;
		private LanneTra.NodesLogic.IFileStreamNode fileStreamNode;
		private IStream nStream;

		public HexViewerControl()
		{
			InitializeComponent();

			TabText = Common.ResourceManager.GetHeader("HexViewerControl.Title");
			Icon = Common.ImageKeeper.GetIcon("hex");

			// XOR flips the Document bit of the allowed dock areas.
			DockAreas ^= DockAreas.Document;
			streamHexView.Dock = DockStyle.Fill;
			this.SuspendLayout();
			this.Controls.Add(streamHexView);
			this.ResumeLayout(false);

			// These subscriptions are removed again in OnClosed.
			Common.Config.ColorOptionsChanged += new LanneTra.Model.ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged += new LanneTra.Model.FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
			streamHexView.Font = Common.UpdateFont(streamHexView.Font);

			streamHexView.PositionBackColor = Common.Config.DefaultBackgroundColor;
			streamHexView.PositionCharColor = Common.Config.HexViewerTextColor;
			streamHexView.BackColor = Common.Config.DefaultBackgroundColor;
			streamHexView.CharColor = Common.Config.HexViewerTextColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// HexViewerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.CloseButton = false;
			this.Name = "HexViewerControl";
			this.ResumeLayout(false);

		}
		#endregion

		public P2CStreamHexView StreamHexView
		{
			get
			{
				return streamHexView;
			}
		}

		public INode CurrentNode
		{
			get
			{
				return currentNode;
			}
		}

		public void SelectText(long firstSelectedByte, long lastSelectedByte)
		{
			streamHexView.SelectText(firstSelectedByte, lastSelectedByte);
		}

		/// <summary>
		/// node must not be null. The stream is replaced only when one is given and the node is not
		/// a selectable sub-range of the file stream already shown. Otherwise the open stream stays
		/// and only the selection moves.
		/// </summary>
		public void ViewNode(INode node, IStream stream)
		{
			lock (sync)
			{
				if (currentNode != null)
				{
					// The handler is detached from the old node so that disposing it no longer
					// clears this view.
					currentNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(currentNode_Disposed);
					currentNode = null;
				}

				currentNode = node;
				currentNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(currentNode_Disposed);

				ISelectDataNode fsNode = node as ISelectDataNode;

				if (stream != null
					&& (fsNode == null || !ReferenceEquals(fsNode.FileStreamNode, fileStreamNode)))
				{
					if (nStream != null)
						nStream.Dispose();
					// The view works on a clone, so the caller keeps its own stream. The previous
					// clone is disposed first.
					nStream = (IStream)stream.Clone();

					// The field is cleared here and set again below if the node is a selectable
					// sub-range, so the next call compares against the right file stream.
					fileStreamNode = null;
					streamHexView.SetCurrent(node, nStream.CsStream);
					viewManager.OpenHexView(nStream);
					viewManager.IsHexViewOpened = true;
				}

				if (fsNode != null)
				{
					fileStreamNode = fsNode.FileStreamNode;
					// Highlights the node's range, e.g. start 100 and length 4 select 100..103.
					SelectText((long)fsNode.StartPosition, (long)(fsNode.StartPosition + fsNode.Length) - 1);

				}
			}
		}

		void currentNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
		{
			// A node can be disposed on another thread, so clearing runs on the UI thread through
			// Invoke, which blocks until ClearView returns.
			Invoke(new ThreadStart(ClearView));
		}

		/// <summary>
		/// Closes the view-manager hex view and drops the node subscription, the hex view's stream
		/// and the clone, all under the lock, so it cannot interleave with ViewNode.
		/// </summary>
		public void ClearView()
		{
			try
			{
				lock (sync)
				{
					viewManager.CloseHexView();
					fileStreamNode = null;

					if (currentNode != null)
					{
						currentNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(currentNode_Disposed);
						currentNode = null;
					}
					streamHexView.SetCurrent(null, null);
					if (nStream != null)
					{
						nStream.Dispose();
						nStream = null;
					}
                }
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Applies the configured font factor both to the font and, through Scale, to the hex
		/// view's layout.
		/// </summary>
		private void Inv_FontSizeOptions_Changed()
		{
			try
			{
				streamHexView.Font = Common.UpdateFont(streamHexView.Font, Common.Config.FontFactor);
				System.Drawing.SizeF scale = new System.Drawing.SizeF(Common.Config.FontFactor, Common.Config.FontFactor);
				streamHexView.Scale(scale);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void Inv_ColorOptions_Changed()
		{
			try
			{
				streamHexView.PositionBackColor = Common.Config.DefaultBackgroundColor;
				streamHexView.PositionCharColor = Common.Config.HexViewerTextColor;
				streamHexView.BackColor = Common.Config.DefaultBackgroundColor;
				streamHexView.CharColor = Common.Config.HexViewerTextColor;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void ColorOptions_Changed()
		{
			// Configuration events can arrive on any thread. Invoke runs the update on the UI
			// thread before returning.
			if (InvokeRequired)
			{
				this.Invoke(new LanneTra.Model.ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
				return;
			}
			Inv_ColorOptions_Changed();
		}

		private void FontSizeOptions_Changed()
		{
			if (InvokeRequired)
			{
				this.Invoke(new LanneTra.Model.FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
				return;
			}
			Inv_FontSizeOptions_Changed();
		}
		public void SetViewManager(ViewManager viewManager)
		{
			this.viewManager = viewManager;
		}
		protected override void OnClosed(EventArgs e)
		{
			Common.Config.ColorOptionsChanged -= new LanneTra.Model.ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged -= new LanneTra.Model.FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
			base.OnClosed(e);
		}
	}
}
