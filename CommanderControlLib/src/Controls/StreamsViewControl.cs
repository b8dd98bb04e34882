/*
 * Lists the streams of a storage in a docked panel and shows the selected stream's details in a
 * property grid that is rebuilt on every selection change. View clears the previous content,
 * subscribes to the node's Disposed event so the panel empties when the node goes away, and wraps
 * each stream read from the storage in a list item. Each item owns its StreamWrapper and a
 * StreamProperties bag, whose entries are fixed when it is built and whose values are computed on
 * each read. The shared context menu creates bookmarks whose URL carries target=streams&name=...
 * and queues a task that saves the stream to a file.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Design;

using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using CommanderControlLib.Managers;



namespace CommanderControlLib.Controls
{
	public class StreamsViewControl : DockContent
	{
		#region Inner clases

		/// <summary>
		/// Owns its StreamWrapper together with the StreamProperties built for it; ClearView
		/// disposes every item before clearing the list, so the stream is released along with the
		/// item.
		/// </summary>
		private class StreamListViewItem : ListViewItem, IDisposable
		{
			StreamWrapper stream;
			StreamProperties streamProperties;

			public StreamListViewItem(StreamWrapper stream)
			{
				this.stream = stream;
				this.Text = this.stream.Name;
				this.ImageIndex = Common.ImageKeeper.GetIconIndex("stream");

				// Built eagerly so SelectStream, AddBookmark and the selection handler can use
				// StreamProperties without a null check.
				streamProperties = new StreamProperties(this.stream);
			}

			public StreamProperties StreamProperties
			{
				get { return streamProperties; }
			}
			public StreamWrapper Stream
			{
				get { return stream; }
			}

			/// <summary>
			/// The bag's spec list is cleared first, then the wrapper is disposed; after this the
			/// item must not be bound to the grid again.
			/// </summary>
			public void Dispose()
			{
				streamProperties.Dispose();
				stream.Dispose();
			}
		}

		/// <summary>
		/// The set of entries is decided once, in the constructor, from the stream's Value at that
		/// moment; OnGetValue then produces each value whenever the grid or GetPropertyValue asks.
		/// </summary>
		public class StreamProperties: UtilsLib.PropertyUtils.PropertyBag
		{
			#region Private data

			private StreamWrapper stream;

			/// <summary>
			/// Set only when Value is a System.IO.Stream, otherwise null; the Length and Value
			/// entries both depend on it.
			/// </summary>
			private System.IO.Stream streamCs;

			#endregion


			#region Property names

			/// <summary>
			/// These localized strings serve both as display names and as keys in OnGetValue, so a
			/// property name passed to SelectStream must match the localized text.
			/// </summary>
			static string strStreamName			= Common.ResourceManager.GetHeader("Stream.Properties.Name");
			static string strStreamIsProperty	= Common.ResourceManager.GetHeader("Stream.Properties.IsProperty");
			static string strStreamIsRandomStream = Common.ResourceManager.GetHeader("Stream.Properties.IsRandomStream");
			static string strStreamFormatId		= Common.ResourceManager.GetHeader("Stream.Properties.FormatId");
			static string strStreamValue		= Common.ResourceManager.GetHeader("Stream.Properties.Value");
			static string strStreamLength		= Common.ResourceManager.GetHeader("Stream.Properties.Length");

			static string strStreamCategory		= Common.ResourceManager.GetHeader("Stream.Properties.Category");

			#endregion

			// --- Construction ---

			public StreamProperties(StreamWrapper stream)
			{
				this.stream = stream;

				UtilsLib.PropertyUtils.PropertySpec spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamName, typeof(string), strStreamCategory);
				spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
				this.Properties.Add(spec);

				spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamIsProperty, typeof(bool), strStreamCategory);
				spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
				this.Properties.Add(spec);

				spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamIsRandomStream, typeof(bool), strStreamCategory);
				spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
				this.Properties.Add(spec);

				spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamFormatId, typeof(string), strStreamCategory);
				spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
				this.Properties.Add(spec);

				// Three outcomes: a null Value adds no Value entry; a System.IO.Stream adds a
				// Value entry with an editor (plus Length for random streams); any other object
				// adds a Value entry typed as its runtime type.
				object val = this.stream.Value;
				if( val != null )
				{
					streamCs = this.stream.Value as System.IO.Stream; 
					if( streamCs != null )
					{
						spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamValue, typeof(string), strStreamCategory);
						// The editor attribute lets the grid open StreamEditorForm.StreamEditor
						// from the Value entry, while the entry itself shows only a text label.
						spec.Attributes = new Attribute[]
						{
							new ReadOnlyAttribute(true),
							new EditorBrowsableAttribute(EditorBrowsableState.Always),
							new EditorAttribute(typeof(Forms.StreamEditorForm.StreamEditor), typeof(UITypeEditor))
						};
						this.Properties.Add(spec);

						// Only random streams get a Length entry; other streams have none even
						// when backed by a System.IO.Stream.
						if( this.stream is RandomStreamWrapper )
						{
							spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamLength, typeof(Int64), strStreamCategory);
							spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
							this.Properties.Add(spec);
						}
					}
					else
					{
						spec = new UtilsLib.PropertyUtils.PropertySpec(strStreamValue, val.GetType(), strStreamCategory);
						spec.Attributes = new Attribute[] {new ReadOnlyAttribute(true)};
						this.Properties.Add(spec);					
					}
				}
			}

			// --- Overridable ---

			protected override void OnGetValue(UtilsLib.PropertyUtils.PropertySpecEventArgs e)
			{
				try
				{
					// Dispatches on the property name; a name matching none of the branches leaves
					// e.Value unchanged.
					if( e.Property.Name == strStreamName		) e.Value = stream.Name;
					else
					if( e.Property.Name == strStreamIsProperty	) e.Value = stream.IsProperty;
					else
					if( e.Property.Name == strStreamIsRandomStream	) e.Value = stream is RandomStreamWrapper;
					else
					if( e.Property.Name == strStreamFormatId	) e.Value = stream.FormatId;
					else
					if( e.Property.Name == strStreamLength		) 
					{
						// Read from the stream on every request, so the grid shows the length at
						// the time of display.
						if( streamCs != null ) e.Value = streamCs.Length;
					}
					else
					if( e.Property.Name == strStreamValue )
					{
						// For stream values the grid shows a label instead of content: ViewStream
						// for random streams, ViewStream1Kb otherwise; the content itself is
						// reached through the editor.
						if( streamCs != null ) 
						{
							if( stream is RandomStreamWrapper )
								e.Value = Common.ResourceManager.GetHeader("Stream.Properties.ViewStream");
							else
								e.Value = Common.ResourceManager.GetHeader("Stream.Properties.ViewStream1Kb");
						}
						else
						{
							e.Value = stream.Value;
						}
					}
				}
				catch(Exception ex)
				{
					// Errors go to ExplorerManager instead of reaching the grid, and e.Value keeps
					// whatever it held before.
					Common.ExplorerManager.OnProcessException(ex);
				}
			}
			public System.IO.Stream Stream
			{
				get { return streamCs; }
			}

			/// <summary>
			/// Gives callers outside the grid the same OnGetValue path; returns null for a spec not
			/// in this bag.
			/// </summary>
			public object GetPropertyValue(UtilsLib.PropertyUtils.PropertySpec ps)
			{
				if( !this.Properties.Contains(ps) ) return null;

				UtilsLib.PropertyUtils.PropertySpecEventArgs e = new UtilsLib.PropertyUtils.PropertySpecEventArgs(ps, null);
				OnGetValue(e);
				return e.Value;
			}


			/// <summary>
			/// Only clears the spec list; the wrapper is disposed by StreamListViewItem.Dispose
			/// right after this call.
			/// </summary>
			public void Dispose()
			{
				Properties.Clear();
			}
		}
		#endregion
		#region Private data

		/// <summary>
		/// Shared by the list view and the property grid; contextMenu_Opening records which one
		/// opened it in menuItemAddBookmark.Tag.
		/// </summary>
		ContextMenuStrip contextMenu = new ContextMenuStrip();

		System.ComponentModel.IContainer components;
		private SplitContainer splitContainer;
		private ListView listView;
		private ColumnHeader columnHeaderStreams;
		
		/// <summary>
		/// Node whose storage is listed; View subscribes to its Disposed event and ClearView
		/// unsubscribes.
		/// </summary>
		private LanneTra.NodesLogic.INode currentNode;
		private ToolStripMenuItem menuItemAddBookmark;
		private ToolStripMenuItem menuItemAcquireStream;
		private PropertyGrid propertyGrid;
		#endregion
		#region Construction

		public StreamsViewControl():base()
		{
			InitializeComponent();

			// --- Text etc.
			this.TabText= Common.ResourceManager.GetHeader("StreamsViewControl.Title");
			this.Icon	= Common.ImageKeeper.GetIcon("streams");
			// XOR flips the Document flag; with it set in the inherited value, this removes it so
			// the panel cannot be docked as a document.
			this.DockAreas ^= DockAreas.Document;

			// --- Icons
			listView.SmallImageList = Common.ImageKeeper.SmallIconsList;

			// --- Context menu ---
			menuItemAddBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"),	Common.ImageKeeper.GetImage("addbookmark"),new EventHandler(AddBookmark));
			menuItemAcquireStream = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"),	Common.ImageKeeper.GetImage("export"),	new EventHandler(AcquireStream));
			contextMenu.Items.Add(menuItemAddBookmark);
			contextMenu.Items.Add(menuItemAcquireStream);

			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(contextMenu_Opening);

			listView.ContextMenuStrip = contextMenu;

			Common.SetCommonFormOptions(this);
		}

		#endregion

		#region Public interface

		public void ClearView()
		{
			try
			{
				try 
				{ 				
					listView.BeginUpdate();
					// Disposing each item releases its stream wrapper, so items must not be reused
					// after this call.
					foreach( StreamListViewItem item in listView.Items) item.Dispose();
					listView.Items.Clear();
				}
				finally 
				{ 
					listView.EndUpdate(); 
				}

				if( currentNode != null )
				{
					// A new delegate instance still removes the handler, because delegate equality
					// compares target and method.
					currentNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(currentNode_Disposed);
					currentNode = null;
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		public void View(StorageWrapper storage, LanneTra.NodesLogic.INode node)
		{
			// Serializes View calls; ClearView runs inside the same lock.
			lock(this)
			{
				ClearView();

				currentNode = node;
				// Subscribes before the storage check, so even an empty or disposed storage view
				// is cleared when the node is disposed.
				if( currentNode != null ) currentNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(currentNode_Disposed);

				if( storage == null || storage.Disposed ) return;

				try
				{
					listView.BeginUpdate();

					foreach( IStreamValue s in storage.ReadStreams() )
					{
						// Assumes ReadStreams yields StreamWrapper instances; any other type
						// throws and skips the rest of the list.
						StreamWrapper stream = (StreamWrapper)s;
						StreamListViewItem item;
						try 
						{
							item = new StreamListViewItem(stream);
							listView.Items.Add(item);
						}
						catch( Exception ex )
						{
							// No item owns the wrapper when construction or Add fails, so it is
							// disposed here and the loop continues with the remaining streams.
							stream.Dispose();
							Common.ExplorerManager.OnProcessException(ex);
						}
					}

					if( listView.Items.Count > 0 )
					{
						// Selecting the first item raises SelectedIndexChanged, which builds the
						// property grid for it.
						listView.Items[0].Selected = true;
					}
				}
				finally
				{
					listView.EndUpdate();
				}
			}
		}

		#endregion
		#region Event handlers


		private void currentNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
		{
			// Disposed may be raised on another thread; Invoke runs ClearView on the UI thread and
			// blocks until it finishes.
			this.Invoke(new ThreadStart(ClearView));
		}

		/// <summary>
		/// Selects the first item whose text equals streamName; a propertyName that matches one of
		/// its specs becomes the bag's DefaultProperty and the grid gets focus.
		/// </summary>
		public void SelectStream(string streamName, string propertyName)
		{
			listView.SelectedItems.Clear();

			foreach( StreamListViewItem item in listView.Items )
			{
				if( item.Text == streamName )
				{
					bool selectGrid = false;
					if( propertyName != null )
					{
						foreach( UtilsLib.PropertyUtils.PropertySpec prop in item.StreamProperties.Properties)
						{
							if( prop.Name == propertyName )
							{
								// Set before the item is selected, so it is in place when the
								// selection handler rebuilds the grid for this item.
								item.StreamProperties.DefaultProperty = propertyName;
								selectGrid = true;
								break;
							}
						}
					}

					item.Selected = true;
					item.EnsureVisible();

					if( selectGrid ) propertyGrid.Focus();

					break;
				}
			}			
		}

		private void AddBookmark(object sender, EventArgs e)
		{
			try
			{
				if( currentNode != null && listView.SelectedIndices.Count == 1 )
				{
					StreamListViewItem item = (StreamListViewItem)listView.SelectedItems[0];

					string streamName = item.Text;
					// The name may be corrected in place; on failure the error is reported but the
					// bookmark still uses the corrected name.
					if( !dorlafen.Framework.File.NameChecker.CheckNameAndCorrect(ref streamName) )
					{
						Common.ExplorerManager.OnProcessException(new Exception("Wrong symbols in stream name : " + item.Text));
					}
					
					Forms.AddBookmarkForm dlg = new CommanderControlLib.Forms.AddBookmarkForm();

					dlg.BookmarkName = string.Format("{0}/Stream - [{1}]", 
						currentNode.Name, item.Text);
					StringBuilder source = new StringBuilder();
						source.Append(Common.ResourceManager.GetHeader("Bookmark.SourceStreamView"));
						source.Append(": ");
						source.Append(currentNode.NamePath);
					dlg.Source = source.ToString();

					UtilsLib.Generic.ObjectRef<string> url = new UtilsLib.Generic.ObjectRef<string>(currentNode.URL);
					Common.ExplorerManager.OnGetNodeURL(currentNode, url); 
					// Example: a node URL "base" with stream "log" gives
					// "base?target=streams&name=log"; "base?x=1" gives
					// "base?x=1&target=streams&name=log".
					string nodeURL = string.Format("{0}{1}target=streams&name={2}", url.Value, url.Value.Contains("?")?'&':'?', streamName);

					StringBuilder text = new StringBuilder(string.Format("Stream \"{0}\" :\r\n", item.Text));				

					StreamProperties rp = item.StreamProperties;

					// Tag is the control that opened the menu; from the grid only the selected row
					// goes into the data and the URL gains a property parameter.
					if( menuItemAddBookmark.Tag == propertyGrid )
					{
						if( propertyGrid.SelectedGridItem != null )
						{
							string propName = propertyGrid.SelectedGridItem.Label;
							text.Append(string.Format("{0} = {1}\r\n", propName, propertyGrid.SelectedGridItem.Value.ToString() ));
							string origPropName = propName;
							if( !dorlafen.Framework.File.NameChecker.CheckNameAndCorrect(ref propName) )
							{
								Common.ExplorerManager.OnProcessException(new Exception("Wrong symbols in stream property name : " + origPropName));
							}

							nodeURL += "&property=" + propName;
							dlg.BookmarkName = string.Format("{0}/Stream - [{1}/{2}]", 
								currentNode.Name, item.Text, origPropName);
						}
					}
					else
					{
						// Opened from the list, every entry in the bag is written as "name =
						// value" through GetPropertyValue.
						foreach( UtilsLib.PropertyUtils.PropertySpec ps in rp.Properties)
						{
							text.Append(ps.Name);
							text.Append(" = ");
							text.Append(rp.GetPropertyValue(ps).ToString());
							text.Append("\r\n");
						}
					}

					string data = text.ToString();
					// Cut to BookmarkDataMaxSize characters; with a limit of 100, a 150-character
					// text keeps its first 100.
					if( data.Length > Common.Config.BookmarkDataMaxSize )
					{
						data = data.Substring(0, Common.Config.BookmarkDataMaxSize);
					}

					dlg.Data = data;

					dlg.URL = nodeURL;

					if( dlg.ShowDialog() == DialogResult.OK )
					{
						// Assumes the dialog's selected node is a bookmark folder.
						LanneTra.Nodes.BookmarkFolderNode folder = (LanneTra.Nodes.BookmarkFolderNode)dlg.SelectedNode;					
						folder.AddBookmark(dlg.BookmarkName, dlg.URL, dlg.Description, dlg.Data, dlg.Source);
					}
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void AcquireStream(object sender, EventArgs e)
		{
			try
			{
				if( listView.SelectedIndices.Count == 1 )
				{
					StreamListViewItem item = (StreamListViewItem)listView.SelectedItems[0];

					SaveFileDialog fdlg = new SaveFileDialog();
					fdlg.InitialDirectory = Common.Config.AcquiringFolder;
					DialogResult dr = fdlg.ShowDialog();
					if( dr == DialogResult.OK )
					{
						// Remembers the chosen folder: for "C:\out\s.bin" i is 6 and the folder
						// becomes "C:\out"; a trailing backslash leaves the setting unchanged.
						int i = fdlg.FileName.LastIndexOf("\\");
						if( i != -1 && i < (fdlg.FileName.Length - 1) )
						{
							Common.Config.AcquiringFolder = fdlg.FileName.Substring(0, i);
						}

						// The task receives the stream's name and the node cast to StorageNode,
						// not the wrapper itself.
						Common.Model.TaskPool.Add(new LanneTra.Tasks.ITask[]{new LanneTra.Tasks.Storage.StreamAcquiringTask((LanneTra.NodesLogic.StorageNode)this.currentNode, item.Stream.Name, fdlg.FileName), });
					}
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The grid is thrown away and recreated on each selection change instead of only
				// rebinding SelectedObject.
				if( propertyGrid != null )
				{
					propertyGrid.SelectedObject = null;
					propertyGrid.Dispose();
					propertyGrid = null;
				}
				splitContainer.Panel2.SuspendLayout();
				splitContainer.Panel2.Controls.Clear();


				if( listView.SelectedIndices.Count > 0  )
				{
					propertyGrid = new PropertyGrid();
					propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
					propertyGrid.HelpVisible = false;
					propertyGrid.Location = new System.Drawing.Point(0, 0);
					propertyGrid.Name = "propertyGrid";
					propertyGrid.Size = new System.Drawing.Size(292, 266);
					propertyGrid.TabIndex = 0;
					propertyGrid.ToolbarVisible = false;
					propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
					propertyGrid.ContextMenuStrip = contextMenu;

					splitContainer.Panel2.Controls.Add(propertyGrid);

					// Binds the bag of the first selected item; MultiSelect is off, so there is at
					// most one.
					propertyGrid.SelectedObject = (StreamProperties)((StreamListViewItem)listView.SelectedItems[0]).StreamProperties;
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
			finally
			{
				splitContainer.Panel2.ResumeLayout();
			}
		}
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			try
			{
				// The menu opens only when a node is shown, exactly one item is selected and the
				// grid has an object bound.
				e.Cancel = currentNode == null || listView.SelectedIndices.Count != 1 || propertyGrid.SelectedObject == null;

				if( !e.Cancel )
				{

					menuItemAddBookmark.Tag = null;

					ContextMenuStrip cm = sender as ContextMenuStrip;

					if( cm != null )
					{
						menuItemAddBookmark.Tag = cm.SourceControl;
					}

					// Acquiring is offered only when the menu is opened over the list, not over
					// the grid.
					menuItemAcquireStream.Visible = !(menuItemAddBookmark.Tag == propertyGrid);
				}

			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		#endregion
		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only components is disposed here; list items and their streams are released through
			// ClearView.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderStreams = new System.Windows.Forms.ColumnHeader();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.listView);
			this.splitContainer.Size = new System.Drawing.Size(468, 275);
			this.splitContainer.SplitterDistance = 227;
			this.splitContainer.TabIndex = 1;
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderStreams});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(227, 275);
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeaderStreams
			// 
			this.columnHeaderStreams.Width = 200;
			// 
			// StreamsViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(468, 275);
			this.CloseButton = false;
			this.Controls.Add(this.splitContainer);
			this.Name = "StreamsViewControl";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
