namespace CommanderControlLib.Controls.SettingsPages
{
    partial class ColorFontSettingsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridView = new Elegant.Grid.BoundGridControl();
            this.ElementColumn = new Elegant.Grid.Column();
            this.ColorColumn = new Elegant.Grid.Column();
            this.buttonDefault = new System.Windows.Forms.Button();
            this.comboBoxFontSize = new System.Windows.Forms.ComboBox();
            this.labelFontSize = new System.Windows.Forms.Label();
            this.tableLayoutPanelColorFontPage = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.tableLayoutPanelColorFontPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridView
            // 
            this.gridView.AllowColumnReordering = false;
            this.gridView.AllowColumnResizing = false;
            this.gridView.AllowColumnSorting = false;
            this.gridView.AllowGroupRowSelection = false;
            this.gridView.AllowRowSelection = false;
            this.gridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.gridView.AutoHideVerticalScrollBar = false;
            this.gridView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gridView.Columns.AddRange(new Elegant.Grid.Column[] {
            this.ElementColumn,
            this.ColorColumn});
            this.tableLayoutPanelColorFontPage.SetColumnSpan(this.gridView, 3);
            this.gridView.DataMember = null;
            this.gridView.DockRepositionExpected = false;
            this.gridView.FocusedCell = null;
            this.gridView.GroupByBoxInfoTextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.gridView.HeaderLeftHoveredCustomGlyphName = null;
            this.gridView.HeaderLeftNormalCustomGlyphName = null;
            this.gridView.HeaderRightHoveredCustomGlyphName = null;
            this.gridView.HeaderRightNormalCustomGlyphName = null;
            this.gridView.HorizontalScrollBarEnabled = false;
            this.gridView.HorizontalScrollBarHeight = -1;
            this.gridView.HorizontalScrollBarLargeChange = 382;
            this.gridView.HorizontalScrollBarMaximum = 300;
            this.gridView.HorizontalScrollBarSmallChange = 1;
            this.gridView.HorizontalScrollBarValue = 0;
            this.gridView.HorizontalScrollBarVisible = false;
            this.gridView.HorizontalScrollingEnabled = false;
            this.gridView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.gridView.Location = new System.Drawing.Point(3, 3);
            this.gridView.Name = "gridView";
            this.gridView.ShowHorizontalScrollBarButtons = true;
            this.gridView.ShowVerticalScrollBarButtons = true;
            this.gridView.Size = new System.Drawing.Size(401, 194);
            this.gridView.TabIndex = 17;
            this.gridView.VerticalScrollBarEnabled = false;
            this.gridView.VerticalScrollBarLargeChange = 1;
            this.gridView.VerticalScrollBarMaximum = 0;
            this.gridView.VerticalScrollBarSmallChange = 1;
            this.gridView.VerticalScrollBarValue = 0;
            this.gridView.VerticalScrollBarVisible = true;
            this.gridView.VerticalScrollBarWidth = -1;
            // 
            // ElementColumn
            // 
            this.ElementColumn.AllowEditing = false;
            this.ElementColumn.DataPropertyName = null;
            this.ElementColumn.HeaderText = null;
            this.ElementColumn.MappingDisplayDataMember = null;
            this.ElementColumn.MappingValueDataMember = null;
            this.ElementColumn.Width = 280;
            // 
            // ColorColumn
            // 
            this.ColorColumn.AllowEditing = true;
            this.ColorColumn.CellType = typeof(Elegant.Grid.ColorCell);
            this.ColorColumn.DataPropertyName = null;
            this.ColorColumn.HeaderText = null;
            this.ColorColumn.MappingDisplayDataMember = null;
            this.ColorColumn.MappingValueDataMember = null;
            // 
            // buttonDefault
            // 
            this.buttonDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDefault.Location = new System.Drawing.Point(422, 173);
            this.buttonDefault.Name = "buttonDefault";
            this.buttonDefault.Size = new System.Drawing.Size(85, 24);
            this.buttonDefault.TabIndex = 27;
            this.buttonDefault.Text = "Default";
            this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
            // 
            // comboBoxFontSize
            // 
            this.comboBoxFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFontSize.FormattingEnabled = true;
            this.comboBoxFontSize.Location = new System.Drawing.Point(122, 203);
            this.comboBoxFontSize.Name = "comboBoxFontSize";
            this.comboBoxFontSize.Size = new System.Drawing.Size(129, 21);
            this.comboBoxFontSize.TabIndex = 28;
            // 
            // labelFontSize
            // 
            this.labelFontSize.AutoSize = true;
            this.labelFontSize.Location = new System.Drawing.Point(3, 206);
            this.labelFontSize.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.labelFontSize.Name = "labelFontSize";
            this.labelFontSize.Size = new System.Drawing.Size(35, 13);
            this.labelFontSize.TabIndex = 29;
            this.labelFontSize.Text = "label1";
            // 
            // tableLayoutPanelColorFontPage
            // 
            this.tableLayoutPanelColorFontPage.ColumnCount = 4;
            this.tableLayoutPanelColorFontPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.33333F));
            this.tableLayoutPanelColorFontPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.47059F));
            this.tableLayoutPanelColorFontPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanelColorFontPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanelColorFontPage.Controls.Add(this.gridView, 0, 0);
            this.tableLayoutPanelColorFontPage.Controls.Add(this.labelFontSize, 0, 1);
            this.tableLayoutPanelColorFontPage.Controls.Add(this.buttonDefault, 3, 0);
            this.tableLayoutPanelColorFontPage.Controls.Add(this.comboBoxFontSize, 1, 1);
            this.tableLayoutPanelColorFontPage.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelColorFontPage.Name = "tableLayoutPanelColorFontPage";
            this.tableLayoutPanelColorFontPage.RowCount = 2;
            this.tableLayoutPanelColorFontPage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 81.97044F));
            this.tableLayoutPanelColorFontPage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 18.02956F));
            this.tableLayoutPanelColorFontPage.Size = new System.Drawing.Size(510, 244);
            this.tableLayoutPanelColorFontPage.TabIndex = 30;
            // 
            // ColorFontSettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelColorFontPage);
            this.Name = "ColorFontSettingsPage";
            this.Size = new System.Drawing.Size(519, 250);
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.tableLayoutPanelColorFontPage.ResumeLayout(false);
            this.tableLayoutPanelColorFontPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Elegant.Grid.BoundGridControl gridView;
        private Elegant.Grid.Column ElementColumn;
        private Elegant.Grid.Column ColorColumn;
        private System.Windows.Forms.Button buttonDefault;
        private System.Windows.Forms.ComboBox comboBoxFontSize;
        private System.Windows.Forms.Label labelFontSize;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelColorFontPage;
    }
}
