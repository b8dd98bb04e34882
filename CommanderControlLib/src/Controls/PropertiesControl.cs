/*
 * Shows the properties of whichever node is handed to SetData in a docked panel, with a General
 * tab holding the main grid and extra tabs for advanced property bags. SetData copies the node's
 * PropertyBag into a fresh PropertyTable for display, and edits made in the grid are written back
 * to the node's bag only when the node is a CaseNode. ExplorerManager events select a property by
 * name, by stream tag or by category in the first advanced tab, and they are marshalled to the UI
 * thread first. The context menu builds a bookmark for the selected grid row. lastSelectedTabIndex
 * and tabIndexMonitorDisabled together keep the user's tab choice across tab rebuilds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Data;


using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.NodesLogic;
using UtilsLib.Generic;
using UtilsLib.Utills;
using dorlafen.Framework.File;
using UtilsLib.PropertyUtils;
using CommanderControlLib.Forms;

namespace CommanderControlLib.Controls
{
	/// <summary>
	/// Docked panel whose General tab at index 0 always exists; every other tab is an advanced tab
	/// that is rebuilt per file.
	/// </summary>
	public class PropertiesControl : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		/// <summary>
		/// The node last passed to SetData, or null when the data was not an INode; it is compared
		/// by reference, so passing the same node again does not rebuild the grid.
		/// </summary>
		private INode currentNode = null;

		private ContextMenuStrip contextMenu = new ContextMenuStrip();
		private ToolStripMenuItem menuItemAddBookmark = null;

		/// <summary>
		/// Tab index last chosen by the user, restored after the advanced tabs are rebuilt.
		/// </summary>
		private int lastSelectedTabIndex = 0;
		/// <summary>
		/// Set while tabs are added or removed, so the index changes those steps cause are not
		/// recorded as user choices.
		/// </summary>
		private bool tabIndexMonitorDisabled = false;

		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.TabControl tabControl;

		public PropertiesControl()
		{
			InitializeComponent();

			// Additional
			this.TabText = Common.ResourceManager.GetHeader("Properties.Title");
			this.Icon = Common.ImageKeeper.GetIcon("properties");
			// XOR flips the Document flag in the dock areas inherited from the base class.
			this.DockAreas ^= WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

			this.menuItemAddBookmark = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"), Common.ImageKeeper.GetImage("addbookmark"), new EventHandler(AddBookmark));

			this.propertyGrid.ContextMenuStrip = this.contextMenu;
			this.contextMenu.Items.Add(this.menuItemAddBookmark);
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(contextMenu_Opening);

			Common.Config.ColorOptionsChanged += new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged += new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);
			Common.SetCommonColorOptions(this);
			Common.SetCommonFontSizeOptions(this);

			Common.ExplorerManager.PropertiesSelectItem += new PropertiesSelectItemDelegate(ExplorerManager_PropertiesSelectItem);
			Common.ExplorerManager.PropertiesSelectItemByStreamName += new PropertiesSelectItemByStreamNameDelegate(ExplorerManager_PropertiesSelectItemByStreamName);
			Common.ExplorerManager.PropertiesSelectExifItem += new PropertiesSelectExifItemDelegate(ExplorerManager_PropertiesSelectExifItem);
			Common.ExplorerManager.FileAdvancedPropertiesDetected += new FileAdvancedPropertiesDetectedDelegate(ExplorerManager_FileAdvancedPropertiesDetected);

			this.tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);

            propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);

        }

        /// <summary>
        /// The grid shows a copy built by SetData, so a change has to be pushed back into the
        /// node's own bag; every spec whose name equals the changed row's label gets both its
        /// default and its stored value replaced, and other node types are left untouched.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if(currentNode is CaseNode)
            {
                foreach(PropertySpec item in currentNode.PropertyBag.Properties)
                {
                    if(item.Name == e.ChangedItem.Label)
                    {
                        item.DefaultValue = e.ChangedItem.Value;
                        currentNode.PropertyBag.SetValueDirect(item, e.ChangedItem.Value);
                    }
                }
            }
        }

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips index changes caused by ClearAdvancedPropertyTabs and AddAdvancedPropertyTab.
			if (!this.tabIndexMonitorDisabled)
				this.lastSelectedTabIndex = this.tabControl.SelectedIndex;
		}

		/// <summary>
		/// Rebuilds the advanced tabs from the node's AdvancedPropertyBags, one tab per key, with
		/// the tab control hidden while pages change.
		/// </summary>
		private void ExplorerManager_FileAdvancedPropertiesDetected(LanneTra.Nodes.Storage.StorageFileNode associatedNode)
		{
			try
			{
				this.tabControl.Visible = false;
				this.ClearAdvancedPropertyTabs();

				foreach (string name in ((BaseContainerNode)associatedNode).AdvancedPropertyBags.Keys)
					AddAdvancedPropertyTab(((BaseContainerNode)associatedNode).AdvancedPropertyBags[name], name);

				// The saved tab is restored only if it still exists: with a saved index of 2 and
				// only pages 0 and 1, the selection is left as it is.
				if (this.lastSelectedTabIndex < this.tabControl.TabPages.Count)
					this.tabControl.SelectedIndex = this.lastSelectedTabIndex;
			}
			finally
			{
				// Runs even when a bag throws, so the tab control is never left hidden.
				this.tabControl.Visible = true;
			}
		}

		private void ClearAdvancedPropertyTabs()
		{
			this.tabIndexMonitorDisabled = true;
			// Removes pages from the end until only the General tab is left.
			while (this.tabControl.TabPages.Count > 1)
				this.tabControl.TabPages.RemoveAt(this.tabControl.TabPages.Count - 1);
			this.tabIndexMonitorDisabled = false;
		}

		private void AddAdvancedPropertyTab(object data, string name)
		{
			this.tabIndexMonitorDisabled = true;

			// The tab header is looked up in resources by the bag's key.
			TabPage page = new TabPage(Common.GuiManager.ResourceManager.GetHeader("PropertiesControl.Tabs." + name));
			page.SuspendLayout();

			PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.HelpVisible = false;
            grid.Location = new System.Drawing.Point(0, 0);
            grid.Name = "propertyGrid";
            grid.Size = new System.Drawing.Size(292, 266);
            grid.ToolbarVisible = false;
            grid.ViewForeColor = Color.FromArgb(1);
			page.Controls.Add(grid);

			page.ResumeLayout();

            this.tabControl.TabPages.Add(page);

			// The bag is bound only after the page is in the tab control.
			grid.SelectedObject = data;

			this.tabIndexMonitorDisabled = false;
		}

		private void ExplorerManager_PropertiesSelectItem(string name)
		{
			// The explorer events may be raised off the UI thread, so each handler re-enters
			// through the parent form's Invoke.
			if (this.ParentForm.InvokeRequired)
			{
				this.ParentForm.Invoke(new PropertiesSelectItemDelegate(SelectItemName), new object[] { name });
				return;
			}
			SelectItemName(name);
		}

		private void ExplorerManager_PropertiesSelectItemByStreamName(string streamName)
		{
			if (this.ParentForm.InvokeRequired)
			{
				this.ParentForm.Invoke(new PropertiesSelectItemByStreamNameDelegate(Inv_SelectItemNameByStreamName), new object[] { streamName });
				return;
			}

			Inv_SelectItemNameByStreamName(streamName);
		}

		private void ExplorerManager_PropertiesSelectExifItem(string category, string property)
		{
			if (this.ParentForm.InvokeRequired)
			{
				this.ParentForm.Invoke(new PropertiesSelectExifItemDelegate(Inv_SelectExifItemName), new object[] { category, property });
				return;
			}

			Inv_SelectExifItemName(category, property);
		}

		/// <summary>
		/// Exceptions from applying options are reported to ExplorerManager and not thrown back to
		/// the config event.
		/// </summary>
		private void Inv_FontSizeOptions_Changed()
		{
			try
			{
				Common.SetCommonFontSizeOptions(this);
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
				Common.SetCommonColorOptions(this);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void ColorOptions_Changed()
		{
			// Config change events may arrive on another thread, so the update is marshalled to
			// the control's thread.
			if (this.InvokeRequired)
			{
				this.Invoke(new ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
				return;
			}
			Inv_ColorOptions_Changed();
		}

		private void FontSizeOptions_Changed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
				return;
			}
			Inv_FontSizeOptions_Changed();
		}

		public INode CurrentNode
		{
			get { return this.currentNode; }
		}

		public void SetData(object data)
		{
			INode newNode = data as INode;
			// A null or non-INode argument always continues, so it clears the grid even when
			// currentNode is already null.
			if (newNode != null && (object)this.currentNode == (object)newNode)
				return;
			this.currentNode = newNode;

			// Advanced tabs belong to the previous node and are removed; they are added again only
			// through FileAdvancedPropertiesDetected.
			ClearAdvancedPropertyTabs();

			if (this.currentNode != null)
			{
				// Stays null when the node has no PropertyBag, which leaves the grid empty.
				PropertyTable propertyTable = null;

				if (this.currentNode.PropertyBag != null)
				{
					propertyTable = new PropertyTable();
					foreach (PropertySpec p in this.currentNode.PropertyBag.Properties)
					{
						PropertySpec newProperty = null;

						object value = this.currentNode.PropertyBag.GetValueDirect(p);
						if (value != null)
						{
							// Integer values are replaced by their NumberWithSeparator form, and
							// the copied spec takes the type of that converted value rather than
							// the original spec type.
							if (NumberWithSeparator.IsIntegerType(value.GetType()))
								value = NumberWithSeparator.Convert(value);
							newProperty = new PropertySpec(p.Name, value.GetType(), p.Category, p.Description, value, p.Tag);
						}
						else
						{
							// Without a stored value the copy keeps the original spec's declared
							// type and default.
							newProperty = new PropertySpec(p.Name, p.ValueType, p.Category, p.Description, p.DefaultValue, p.Tag);
						}

						newProperty.Attributes = p.Attributes;
						((PropertyBag)propertyTable).Properties.Add(newProperty);
						// The copied value is seeded as the table's current value, so the grid
						// shows the node's stored value.
						propertyTable[newProperty.Name] = newProperty.DefaultValue;
					}
				}

				this.propertyGrid.SelectedObject = propertyTable;

			}
			else
			{
				// Non-INode data is shown as its own object, without copying.
				this.propertyGrid.SelectedObject = data;
			}
			this.propertyGrid.ViewForeColor = Color.FromArgb(1);
		}

		private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// No menu appears without a node, or when the shown bag has no properties; any
				// other selected object lets it open.
				if (this.currentNode == null)
				{
					e.Cancel = true;
				}
				else
				{
					PropertyBag propertyTable = this.propertyGrid.SelectedObject as PropertyBag;
					if (propertyTable != null && propertyTable.Properties.Count == 0)
						e.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void AddBookmark(object sender, EventArgs e)
		{
			try
			{
				if (this.currentNode != null && this.propertyGrid.SelectedObject != null && this.propertyGrid.SelectedGridItem != null)
				{
					string bookmarkPropertyName = this.propertyGrid.SelectedGridItem.Label;
					string bookmarkPropertyName18 = bookmarkPropertyName;
					// The label is corrected into a form usable in the URL; a failed check is
					// reported, but the bookmark is still built with the corrected name.
					if (!NameChecker.CheckNameAndCorrect(ref bookmarkPropertyName18))
						Common.ExplorerManager.OnProcessException(new Exception("Wrong symbols in property name : " + bookmarkPropertyName));

					AddBookmarkForm form = new AddBookmarkForm();
					form.BookmarkName = String.Format("{0}/Property - [{1}]", this.currentNode.Name, this.propertyGrid.SelectedGridItem.Label);

					StringBuilder buffer = new StringBuilder();
					buffer.Append(Common.ResourceManager.GetHeader("Bookmark.SourceProperties"));
					buffer.Append(": ");
					buffer.Append(this.currentNode.NamePath);
					form.Source = buffer.ToString();

					// The node's URL is wrapped so OnGetNodeURL can change it; the value read
					// afterwards is whatever it holds after that call.
					ObjectRef<string> url = new ObjectRef<string>(this.currentNode.URL);
					Common.ExplorerManager.OnGetNodeURL(this.currentNode, url);

					form.URL = string.Format("{0}{1}target=property&name={2}", url.Value, url.Value.Contains("?") ? '&' : '?', bookmarkPropertyName18);

					string data = string.Format("{0} = {1}", this.propertyGrid.SelectedGridItem.Label, this.propertyGrid.SelectedGridItem.Value != null ? this.propertyGrid.SelectedGridItem.Value.ToString() : "");
					// The "label = value" text is cut to BookmarkDataMaxSize characters.
					if (data.Length > Common.Config.BookmarkDataMaxSize)
						data = data.Substring(0, Common.Config.BookmarkDataMaxSize);
					form.Data = data;

					form.DataNode = this.currentNode;

					if (form.ShowDialog() == DialogResult.OK)
					{
						// The chosen target node is cast to BookmarkFolderNode, so any other
						// selection throws and is reported by the catch below.
						BookmarkFolderNode containerNode = (BookmarkFolderNode)form.SelectedNode;
						containerNode.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data, form.Source, form.DataType, form.GetPropList());
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Matches the argument against each property name after the same correction used for
		/// bookmark URLs, so a name taken from a bookmark finds its row; only the first match is
		/// used.
		/// </summary>
		public void SelectItemName(string name)
		{
			PropertyBag bag = this.propertyGrid.SelectedObject as PropertyBag;
			if (bag != null)
			{
				foreach (PropertySpec p in bag.Properties)
				{
					string name18 = p.Name;
					NameChecker.CheckNameAndCorrect(ref name18);
					if (name18 == name)
					{
						// The bag is detached before the old grid is disposed.
						this.propertyGrid.SelectedObject = null;

						this.SuspendLayout();
						this.tabControl.TabPages[0].Controls.Clear();
						this.propertyGrid.Dispose();
                        // The replacement grid needs the same settings, context menu and
                        // value-changed handler as the old one, because a new instance has none of
                        // them.
                        this.propertyGrid = new PropertyGrid();
						this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.propertyGrid.HelpVisible = false;
                        this.propertyGrid.Location = new System.Drawing.Point(0, 0);
                        this.propertyGrid.Name = "propertyGrid";
                        this.propertyGrid.Size = new System.Drawing.Size(292, 266);
                        this.propertyGrid.TabIndex = 0;
                        this.propertyGrid.ToolbarVisible = false;
                        this.propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
                        this.propertyGrid.ContextMenuStrip = this.contextMenu;
						this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
						this.tabControl.TabPages[0].Controls.Add(this.propertyGrid);
						this.ResumeLayout();

						// DefaultProperty names the row that the new grid selects when the bag is
						// bound.
						bag.DefaultProperty = p.Name;
						this.propertyGrid.SelectedObject = bag;
						this.propertyGrid.Focus();
						break;
					}
				}
			}
		}


		public void Inv_SelectItemNameByStreamName(string streamName)
		{
			try
			{
				PropertyBag bag = this.propertyGrid.SelectedObject as PropertyBag;
				if (bag != null)
				{
					foreach (PropertySpec p in bag.Properties)
					{
						// The cast throws if a Tag is not a string, and the catch below reports
						// it.
						string name18 = (string)p.Tag;
						if (name18 == streamName)
						{
							// Delegates to SelectItemName with the spec's name.
							SelectItemName(p.Name);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		public void Inv_SelectExifItemName(string category, string property)
		{
			try
			{
				if (this.tabControl.TabPages.Count > 1)
				{
					// Index 1 is the first advanced tab, and only its first PropertyGrid is
					// searched.
					int tabIndex = 1;
					this.tabControl.SelectedIndex = tabIndex;
					TabPage tabPage = this.tabControl.SelectedTab;
					foreach (Control c in tabPage.Controls)
					{
						PropertyGrid propertyGrid = c as PropertyGrid;
						if (propertyGrid != null)
						{
							if (SelectProperty(propertyGrid, category, property))
								propertyGrid.Select();
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Walks the Parent chain from the selected item up to the Root item; the result is null
		/// when nothing is selected.
		/// </summary>
		private GridItem GetRootGridItem(PropertyGrid properyGrid)
		{
			GridItem item = properyGrid.SelectedGridItem;
			if (item != null)
				for (; item.GridItemType != GridItemType.Root; item = item.Parent)
					;
			return item;
		}

		/// <summary>
		/// Searches only two levels, category labels and then property labels under each category,
		/// and returns false when the grid has no selection to start from.
		/// </summary>
		private bool SelectProperty(PropertyGrid propertyGrid, string propertyCategory, string propertyName)
		{
			GridItem item = GetRootGridItem(propertyGrid);
			if (item != null)
				foreach (GridItem category in item.GridItems)
					if (category.GridItemType == GridItemType.Category && category.Label == propertyCategory)
						foreach (GridItem property in category.GridItems)
							if (property.GridItemType == GridItemType.Property && property.Label == propertyName)
							{
								property.Select();
								return true;
							}
			return false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}

			// The ExplorerManager handlers are removed here, while the config and grid handlers
			// are removed in OnClosed.
			Common.ExplorerManager.PropertiesSelectItem -= new PropertiesSelectItemDelegate(ExplorerManager_PropertiesSelectItem);
			Common.ExplorerManager.PropertiesSelectItemByStreamName -= new PropertiesSelectItemByStreamNameDelegate(ExplorerManager_PropertiesSelectItemByStreamName);
			Common.ExplorerManager.PropertiesSelectExifItem -= new PropertiesSelectExifItemDelegate(ExplorerManager_PropertiesSelectExifItem);

			base.Dispose(disposing);
		}

		protected override void OnClosed(System.EventArgs e)
		{
			Common.Config.ColorOptionsChanged -= new ColorOptionsChangedDelegate(ColorOptions_Changed);
			Common.Config.FontSizeOptionsChanged -= new FontSizeOptionsChangedDelegate(FontSizeOptions_Changed);

            // Detaches from whichever grid the field holds now, which may be a replacement made by
            // SelectItemName.
            propertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);

            base.OnClosed(e);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the General tab at index 0 holding the main property grid.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.TabPage generalTabPage = new System.Windows.Forms.TabPage(Common.GuiManager.ResourceManager.GetHeader("PropertiesControl.Tabs.General"));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			generalTabPage.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.Size = new System.Drawing.Size(292, 266);
			this.tabControl.TabIndex = 0;
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(292, 266);
			this.propertyGrid.TabIndex = 1;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
			generalTabPage.Controls.Add(this.propertyGrid);
			generalTabPage.ResumeLayout();
            this.tabControl.TabPages.Add(generalTabPage);
			// 
			// PropertiesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.CloseButton = false;
			this.Controls.Add(this.tabControl);
			this.Name = "PropertiesControl";
			this.Text = "Properties";
			this.TabText = "Properties";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
