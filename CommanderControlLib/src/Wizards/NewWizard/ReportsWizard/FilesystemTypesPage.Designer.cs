namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	partial class FilesystemTypesPage
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanelSplitter = new System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonByTypes = new System.Windows.Forms.RadioButton();
			this.radioButtonAsItIs = new System.Windows.Forms.RadioButton();
			this.TypesGrid = new Elegant.Grid.UnboundGridControl();
			this.columnAdd = new CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn(this.TypesGrid);
			this.columnExport = new CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn(this.TypesGrid);
			this.columnTypes = new Elegant.Grid.Column();
			this.textCellStyle1 = new Elegant.Grid.TextCellStyle();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButtonDontInclude = new System.Windows.Forms.RadioButton();
			this.radioButtonIncludeChecked = new System.Windows.Forms.RadioButton();
			this.radioButtonIncludeAll = new System.Windows.Forms.RadioButton();
			this.labelCheckAdd = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.TypesGrid)).BeginInit();
			this.panel2.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelSplitter, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.TypesGrid, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelCheckAdd, 1, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 3F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(420, 323);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// tableLayoutPanelSplitter
			// 
			this.tableLayoutPanelSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanelSplitter.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
			this.tableLayoutPanelSplitter.ColumnCount = 1;
			this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelSplitter.Location = new System.Drawing.Point(9, 74);
			this.tableLayoutPanelSplitter.Name = "tableLayoutPanelSplitter";
			this.tableLayoutPanelSplitter.RowCount = 1;
			this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelSplitter.Size = new System.Drawing.Size(402, 2);
			this.tableLayoutPanelSplitter.TabIndex = 10;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tableLayoutPanel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(6, 271);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(408, 52);
			this.panel1.TabIndex = 14;
			// 
			// radioButtonByTypes
			// 
			this.radioButtonByTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.radioButtonByTypes.AutoSize = true;
			this.radioButtonByTypes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonByTypes.Location = new System.Drawing.Point(3, 3);
			this.radioButtonByTypes.Name = "radioButtonByTypes";
			this.radioButtonByTypes.Size = new System.Drawing.Size(402, 20);
			this.radioButtonByTypes.TabIndex = 0;
			this.radioButtonByTypes.Text = "radioButtonByTypes";
			this.radioButtonByTypes.UseVisualStyleBackColor = true;
			// 
			// radioButtonAsItIs
			// 
			this.radioButtonAsItIs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.radioButtonAsItIs.AutoSize = true;
			this.radioButtonAsItIs.Checked = true;
			this.radioButtonAsItIs.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonAsItIs.Location = new System.Drawing.Point(3, 29);
			this.radioButtonAsItIs.Name = "radioButtonAsItIs";
			this.radioButtonAsItIs.Size = new System.Drawing.Size(402, 20);
			this.radioButtonAsItIs.TabIndex = 1;
			this.radioButtonAsItIs.TabStop = true;
			this.radioButtonAsItIs.Text = "radioButtonAsItIs";
			this.radioButtonAsItIs.UseVisualStyleBackColor = true;
			// 
			// TypesGrid
			// 
			this.TypesGrid.AllowColumnReordering = false;
			this.TypesGrid.AllowColumnResizing = false;
			this.TypesGrid.AutoHideVerticalScrollBar = false;
			this.TypesGrid.Columns.AddRange(new Elegant.Grid.Column[] {
			this.columnAdd,
			this.columnExport,
			this.columnTypes});
			this.TypesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TypesGrid.DockRepositionExpected = false;
			this.TypesGrid.FocusedCell = null;
			this.TypesGrid.HeaderLeftHoveredCustomGlyphName = null;
			this.TypesGrid.HeaderLeftNormalCustomGlyphName = null;
			this.TypesGrid.HeaderRightHoveredCustomGlyphName = null;
			this.TypesGrid.HeaderRightNormalCustomGlyphName = null;
			this.TypesGrid.HorizontalScrollBarEnabled = false;
			this.TypesGrid.HorizontalScrollBarHeight = -1;
			this.TypesGrid.HorizontalScrollBarLargeChange = 381;
			this.TypesGrid.HorizontalScrollBarMaximum = 394;
			this.TypesGrid.HorizontalScrollBarSmallChange = 1;
			this.TypesGrid.HorizontalScrollBarValue = 0;
			this.TypesGrid.HorizontalScrollBarVisible = false;
			this.TypesGrid.HorizontalScrollingEnabled = false;
			this.TypesGrid.Location = new System.Drawing.Point(9, 112);
			this.TypesGrid.Name = "TypesGrid";
			this.TypesGrid.ShowHorizontalScrollBarButtons = true;
			this.TypesGrid.ShowVerticalScrollBarButtons = true;
			this.TypesGrid.Size = new System.Drawing.Size(402, 156);
			this.TypesGrid.TabIndex = 15;
			this.TypesGrid.VerticalScrollBarEnabled = false;
			this.TypesGrid.VerticalScrollBarLargeChange = 1;
			this.TypesGrid.VerticalScrollBarMaximum = 0;
			this.TypesGrid.VerticalScrollBarSmallChange = 1;
			this.TypesGrid.VerticalScrollBarValue = 0;
			this.TypesGrid.VerticalScrollBarVisible = true;
			this.TypesGrid.VerticalScrollBarWidth = -1;
			this.TypesGrid.CellEditCommitted += new Elegant.Grid.CellEventHandler(this.TypesGrid_CellEditEnded);
			// 
			// columnAdd
			// 
			this.columnAdd.Align = System.Drawing.ContentAlignment.TopCenter;
			this.columnAdd.bCheckAll = false;
			this.columnAdd.CellType = typeof(Elegant.Grid.CheckBoxCell);
			this.columnAdd.UpdateCheckState(LanneTra.NodesLogic.NodeCheckState.Unchecked);
			this.columnAdd.DataPropertyName = null;
			this.columnAdd.HeaderText = "Add";
			this.columnAdd.MappingDisplayDataMember = null;
			this.columnAdd.MappingValueDataMember = null;
			this.columnAdd.ShowText = true;
			this.columnAdd.Width = 45;
			// 
			// columnExport
			// 
			this.columnExport.Align = System.Drawing.ContentAlignment.TopCenter;
			this.columnExport.bCheckAll = false;
			this.columnExport.CellType = typeof(Elegant.Grid.CheckBoxCell);
			this.columnExport.UpdateCheckState(LanneTra.NodesLogic.NodeCheckState.Unchecked);
			this.columnExport.DataPropertyName = null;
			this.columnExport.HeaderText = "Export";
			this.columnExport.MappingDisplayDataMember = null;
			this.columnExport.MappingValueDataMember = null;
			this.columnExport.ShowText = true;
			this.columnExport.Width = 60;
			// 
			// columnTypes
			// 
			this.columnTypes.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
			this.textCellStyle1});
			this.columnTypes.DataPropertyName = null;
			this.columnTypes.HeaderText = "File types";
			this.columnTypes.MappingDisplayDataMember = null;
			this.columnTypes.MappingValueDataMember = null;
			this.columnTypes.Width = 289;
			// 
			// textCellStyle1
			// 
			this.textCellStyle1.AllowEdit = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radioButtonDontInclude);
			this.panel2.Controls.Add(this.radioButtonIncludeChecked);
			this.panel2.Controls.Add(this.radioButtonIncludeAll);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(6, 3);
			this.panel2.Margin = new System.Windows.Forms.Padding(0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(408, 68);
			this.panel2.TabIndex = 18;
			// 
			// radioButtonDontInclude
			// 
			this.radioButtonDontInclude.AutoSize = true;
			this.radioButtonDontInclude.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonDontInclude.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.radioButtonDontInclude.Location = new System.Drawing.Point(4, 48);
			this.radioButtonDontInclude.Name = "radioButtonDontInclude";
			this.radioButtonDontInclude.Size = new System.Drawing.Size(143, 18);
			this.radioButtonDontInclude.TabIndex = 18;
			this.radioButtonDontInclude.Text = "radioButtonDontInclude";
			this.radioButtonDontInclude.UseVisualStyleBackColor = true;
			this.radioButtonDontInclude.CheckedChanged += new System.EventHandler(this.checkBoxDontIncludeFSEvideneces_CheckedChanged);
			// 
			// radioButtonIncludeChecked
			// 
			this.radioButtonIncludeChecked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.radioButtonIncludeChecked.AutoSize = true;
			this.radioButtonIncludeChecked.Checked = true;
			this.radioButtonIncludeChecked.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonIncludeChecked.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.radioButtonIncludeChecked.Location = new System.Drawing.Point(3, 3);
			this.radioButtonIncludeChecked.Name = "radioButtonIncludeChecked";
			this.radioButtonIncludeChecked.Size = new System.Drawing.Size(163, 18);
			this.radioButtonIncludeChecked.TabIndex = 17;
			this.radioButtonIncludeChecked.TabStop = true;
			this.radioButtonIncludeChecked.Text = "radioButtonIncludeChecked";
			this.radioButtonIncludeChecked.UseVisualStyleBackColor = true;
			// 
			// radioButtonIncludeAll
			// 
			this.radioButtonIncludeAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.radioButtonIncludeAll.AutoSize = true;
			this.radioButtonIncludeAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonIncludeAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.radioButtonIncludeAll.Location = new System.Drawing.Point(4, 26);
			this.radioButtonIncludeAll.Name = "radioButtonIncludeAll";
			this.radioButtonIncludeAll.Size = new System.Drawing.Size(131, 18);
			this.radioButtonIncludeAll.TabIndex = 16;
			this.radioButtonIncludeAll.Text = "radioButtonIncludeAll";
			this.radioButtonIncludeAll.UseVisualStyleBackColor = true;
			// 
			// labelCheckAdd
			// 
			this.labelCheckAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelCheckAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelCheckAdd.Location = new System.Drawing.Point(6, 79);
			this.labelCheckAdd.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.labelCheckAdd.Name = "labelCheckAdd";
			this.labelCheckAdd.Size = new System.Drawing.Size(405, 30);
			this.labelCheckAdd.TabIndex = 11;
			this.labelCheckAdd.Text = "labelCkeckAdd";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.radioButtonAsItIs, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.radioButtonByTypes, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(408, 52);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// FilesystemTypesPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "FilesystemTypesPage";
			this.Size = new System.Drawing.Size(420, 323);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.TypesGrid)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSplitter;
		private System.Windows.Forms.Label labelCheckAdd;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonAsItIs;
		private System.Windows.Forms.RadioButton radioButtonByTypes;
		private Elegant.Grid.UnboundGridControl TypesGrid;
		private Elegant.Grid.Column columnTypes;
		private Elegant.Grid.TextCellStyle textCellStyle1;
		private System.Windows.Forms.RadioButton radioButtonIncludeChecked;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioButtonIncludeAll;
		private System.Windows.Forms.RadioButton radioButtonDontInclude;
		private CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn columnExport;
		private CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn columnAdd;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
	}
}
