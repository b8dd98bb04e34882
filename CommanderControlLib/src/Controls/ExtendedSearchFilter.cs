/*
 * Lets the user build a list of date-range filters in a bound grid and tells the host when that
 * list changes. The constructor runs the designer setup and builds two lookup tables that turn the
 * operator and date-kind columns into drop-downs. It then binds the grid to one shared list and
 * wires the buttons, the context menu and the edit events. Every add, remove or replace follows
 * the same order: change the list, call ResetBinding, refresh the Remove button through Update,
 * then raise DataChanged. Column widths are recomputed from the grid's width whenever the
 * control's bounds change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static CommanderControlLib.Common;
using LanneTra.Tasks.Helpers;
using Elegant.Grid;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Grid editor for a list of DateTimeFilter rows, each holding an operator, a date kind and a
    /// From/To range. DataChanged is raised when rows are added, removed or replaced, or when an
    /// edit changes a cell's shown text.
    /// </summary>
    public class ExtendedSearchFilter : UserControl
    {
        /// <summary>
        /// Lookup table for the operator drop-down; it is the MappingDataSource of OperatorColumn,
        /// pairing each shown label with an Operator value.
        /// </summary>
        private DataTable columnOperatorNames;
        /// <summary>
        /// Lookup table for the date-kind drop-down; its rows depend on the isFS argument, so two
        /// instances built with different flags offer different lists.
        /// </summary>
        private DataTable columnTypeOfDateNames;
        
        public delegate void DataChangedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Handlers get this control as sender and an empty EventArgs, and carry no detail of what
        /// changed; a handler has to read SearchFilters itself.
        /// </summary>
        public event DataChangedDelegate DataChanged;

        /// <summary>
        /// Context-menu twin of buttonAddFilter; both run OnAddFilter.
        /// </summary>
        private ToolStripMenuItem AddFilter;
        /// <summary>
        /// Context-menu twin of buttonRemoveFilter; its Enabled state is set each time the menu
        /// opens rather than by Update.
        /// </summary>
        private ToolStripMenuItem RemoveFilter;

        /// <summary>
        /// Read only in the constructor to pick the date kinds offered; changing it later has no
        /// effect.
        /// </summary>
        private bool isFs = true;

        /// <summary>
        /// The grid's DataSource and the list SearchFilters returns are this same instance. A plain
        /// List sends no change notifications, so every change here is followed by
        /// gridView.ResetBinding().
        /// </summary>
        private List<DateTimeFilter> sourceList = new List<DateTimeFilter>();

        public ExtendedSearchFilter(bool isFS)
        {
            isFs = isFS;

            AddFilter = new ToolStripMenuItem();
            
            // Must run before anything below, because the grid, the columns, the cell styles, the
            // buttons and the context menu are all created there.
            InitializeComponent();

            // The operator column gets 17% of the visible width and the other three split the rest
            // evenly. For 1180 px: opW = 200 (200.6 truncated) and width = 980 / 3 = 326, leaving
            // 2 px unused after integer division.
            int opW = (int)(VisibleSurfaceWidth * 0.17);
            int width = (VisibleSurfaceWidth - opW) / 3;

            // Widths set here are only the starting values; this handler and SetBoundsCore keep
            // them in step with later resizes.
            SizeChanged += new EventHandler(OnSizeChanged);
           
            buttonAddFilter.Text = ResourceManager.GetHeader("ExtendedFilter.AddFilter");
            buttonRemoveFilter.Text = ResourceManager.GetHeader("ExtendedFilter.RemoveFilter");

            // The buttons and the menu items share the same handlers, so both paths give the same
            // list change and the same single DataChanged.
            buttonAddFilter.Click += new EventHandler(OnAddFilter);
            buttonRemoveFilter.Click += new EventHandler(OnRemoveFilter);

            AddFilter = new ToolStripMenuItem(ResourceManager.GetHeader("ExtendedFilter.AddFilter"));
            AddFilter.Click += new EventHandler(OnAddFilter);

            RemoveFilter = new ToolStripMenuItem(ResourceManager.GetHeader("ExtendedFilter.RemoveFilter"));
            RemoveFilter.Click += new EventHandler(OnRemoveFilter);

            // The list can change between openings, so the Remove item's state is refreshed on
            // every opening.
            contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(contextMenuStrip1_Opening);
            contextMenuStrip1.Items.Add(AddFilter);
            contextMenuStrip1.Items.Add(RemoveFilter);

            // Attaching the menu to the grid rather than the whole control means it only appears
            // on a right-click over the grid.
            gridView.ContextMenuStrip = contextMenuStrip1;

            // The combo shows OperatorDisplay and writes the matching Operator value to the row's
            // OperatorID property.
            this.columnOperatorNames = new DataTable();
            this.columnOperatorNames.Columns.Add("OperatorDisplay", typeof(string));
            this.columnOperatorNames.Columns.Add("OperatorValue", typeof(Operator));
            this.columnOperatorNames.Rows.Add(new object[] {"AND", Operator.And});
            this.columnOperatorNames.Rows.Add(new object[] {"OR", Operator.Or });
            this.columnOperatorNames.Rows.Add(new object[] { "AND NOT", Operator.And_Not });
            this.columnOperatorNames.Rows.Add(new object[] { "OR NOT", Operator.Or_Not });
            
            OperatorColumn.DataPropertyName = "OperatorID";
            OperatorColumn.CellType = typeof(ComboBoxCell);
            OperatorColumn.MappingDataSource = columnOperatorNames;
            OperatorColumn.MappingValueDataMember = "OperatorValue";
            OperatorColumn.MappingDisplayDataMember = "OperatorDisplay";
            OperatorColumn.Visible = true;
            OperatorColumn.Width = opW;
            OperatorColumn.HeaderText = ResourceManager.GetHeader("ExtendedFilter.OpColumn.HeaderText");


            this.columnTypeOfDateNames = new DataTable();
            this.columnTypeOfDateNames.Columns.Add("TypeOfDateDisplay", typeof(string));
            this.columnTypeOfDateNames.Columns.Add("TypeOfDateValue", typeof(DateType));
            this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Any"), DateType.Any });
            this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Created"), DateType.Created });
            this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Modified"), DateType.Modified });

            // Any, Created and Modified are offered for both kinds. File system nodes add
            // LastAccessed and Changed; email nodes add Sent, Deleted and Received.
            if (isFs) //file system node
            {
                this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.LastAccessed"), DateType.LastAccessed });
                this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Changed"), (int)DateType.Changed });
            }
            else //email node
            {
                this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Sent"), (int)DateType.Sent });
                this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Deleted"), (int)DateType.Deleted });
                this.columnTypeOfDateNames.Rows.Add(new object[] { ResourceManager.GetHeader("ExtendedFilter.DateNames.Received"), (int)DateType.Received });
            }
            
            // Same mapping scheme as the operator column: the combo shows TypeOfDateDisplay and
            // writes the matching value to the row's TypeOfDateID property.
            TypeOfDateColumn.DataPropertyName = "TypeOfDateID";
            TypeOfDateColumn.CellType = typeof(ComboBoxCell);
            TypeOfDateColumn.MappingDataSource = columnTypeOfDateNames;
            TypeOfDateColumn.MappingValueDataMember = "TypeOfDateValue";
            TypeOfDateColumn.MappingDisplayDataMember = "TypeOfDateDisplay";
            TypeOfDateColumn.HeaderText = ResourceManager.GetHeader("ExtendedFilter.DateColumn.HeaderText");
            TypeOfDateColumn.Width = width;

            // From and To are the same row properties that WrongFilter compares, so range checks
            // see exactly what the user edited.
            FromColumn.DataPropertyName = "From";
            FromColumn.Width = width;
            FromColumn.HeaderText = ResourceManager.GetHeader("ExtendedFilter.FromColumn.HeaderText");

            ToColumn.DataPropertyName = "To";
            ToColumn.Width = width;
            ToColumn.HeaderText = ResourceManager.GetHeader("ExtendedFilter.ToColumn.HeaderText");

            // The designer sets Format to Custom on both styles; with DateTimePickerFormat,
            // CustomFormat is used only in that mode.
            dateTimeCellStyle1.CustomFormat = Config.DateTimeFormat;
            // Both date columns show and parse with the same configured format.
            dateTimeCellStyle2.CustomFormat =  Config.DateTimeFormat;

            // Set only after every column has its DataPropertyName, so the grid binds each column
            // to its property from the first load.
            gridView.DataSource = sourceList;
            
            Common.SetCommonFormOptions(this);

            // Inside this class Update resolves to the private method below, not Control.Update,
            // so this only sets the Remove button state.
            Update();

            // The two edit handlers work as a pair: Starting stores the old display value and
            // Committed compares against it. Both are hooked only after the data source is set.
            gridView.CellEditCommitted += new CellEventHandler(gridView_CellEditCommitted);
            gridView.CellEditStarting += new CellCancelEventHandler(gridView_CellEditStarting);
        }

        /// <summary>
        /// True when any row has From later than To. Equal bounds pass, and an empty list gives
        /// false.
        /// </summary>
        public bool WrongFilter
        {
            get
            {
                bool b = false;

                //от и до не могут быть раны null
                foreach (DateTimeFilter f in sourceList)
                {
                    if (f.From > f.To)
                    {
                        b = true;
                        // One inverted range is enough to mark the whole list wrong, so the loop
                        // stops at the first one.
                        break;
                    }
                }

                return b;
            }
            
        }

        /// <summary>
        /// The getter returns the live list, so changes made through it skip ResetBinding and
        /// DataChanged. The setter copies the items into the internal list and raises DataChanged
        /// once. Assigning the getter's own list leaves it empty, because it is cleared before the
        /// copy. Null throws from AddRange after the old rows are already gone.
        /// </summary>
        public List<DateTimeFilter> SearchFilters
        { 
            get
            {
                return this.sourceList;
            }

            set
            {
                // RemoveAllFilters reports its own exceptions instead of throwing, so the setter
                // goes on to refill even if clearing failed.
                RemoveAllFilters();
                // Items are appended in the caller's order after the clear.
                this.sourceList.AddRange(value);

                // Needed because a plain List raises no change events; without it the grid would
                // keep showing the old rows.
                gridView.ResetBinding();

                Update();
                OnDataChanged();
            }
        }


        /// <summary>
        /// Display value captured when an edit starts and compared when it commits.
        /// </summary>
        object cellValueCached = null;

        void gridView_CellEditStarting(object sender, CellCancelEventArgs e)
        {
            // The stored value is never reset after a commit. It stays until the next edit starts.
            this.cellValueCached = e.Cell.DisplayValue;
        }

        /// <summary>
        /// DataChanged fires only if the shown text changed; with no captured value it always
        /// fires.
        /// </summary>
        void gridView_CellEditCommitted(object sender, CellEventArgs e)
        {
            bool b = true;

            if (cellValueCached != null)
                b = cellValueCached.ToString() != e.Cell.DisplayValue.ToString();

            if (b)
            {
                OnDataChanged();
            }
        }
       
        void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Disabled when the list is empty, since there is nothing to remove; this matches
                // what Update does for the button.
                RemoveFilter.Enabled = sourceList.Count > 0;
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Math.Abs keeps the result non-negative while the grid is narrower than its scrollbar: 10
        /// − 17 gives 7 rather than −7.
        /// </summary>
        private int VisibleSurfaceWidth
        {
            get
            {
                // The designer keeps the vertical scrollbar always visible, so its width is taken
                // off to keep the columns beside it.
                return Math.Abs(this.gridView.Width - this.gridView.VerticalScrollBar.Width);
            }
        }

        /// <summary>
        /// Column widths follow every bounds change, not only SizeChanged. Exceptions are reported
        /// instead of escaping layout.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            try
            {
                // The base call runs first so the new bounds are in place before the column widths
                // are recomputed from the grid.
                base.SetBoundsCore(x, y, width, height, specified);
                OnSizeChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Handler exceptions go to ExplorerManager and never reach the code that changed the data.
        /// </summary>
        private void OnDataChanged()
        {
            try
            {
                if (DataChanged != null)
                {
                    DataChanged(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Recomputing gives the same widths for the same size, so running from both SizeChanged
        /// and SetBoundsCore does no harm.
        /// </summary>
        public void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Must stay the same formula as the constructor's, or the widths would jump on the
                // first resize.
                int opW = (int)(VisibleSurfaceWidth * 0.17);
                int width = (VisibleSurfaceWidth - opW) / 3;

                this.FromColumn.Width = width;
                this.ToColumn.Width = width;

                this.OperatorColumn.Width = opW;
                this.TypeOfDateColumn.Width = width;
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        private void Update()
        {
            // Only Remove depends on the row count; the Add button and Add menu item are never
            // disabled.
            buttonRemoveFilter.Enabled = sourceList.Count > 0;
        }

        /// <summary>
        /// Raises DataChanged even when no row was selected and nothing was removed.
        /// </summary>
        private void OnRemoveFilter(object sender, EventArgs e)
        {
            try
            {
                // Rows are collected first and removed by reference, because removing by index
                // shifts later indices. With a, b, c and rows 1 and 2 selected, removing b moves c
                // to index 1, and index 2 no longer exists.
                List<DateTimeFilter> toremoveList = new List<DateTimeFilter>();
                // The grid is bound directly to sourceList, so a selected index is a position in
                // that list.
                foreach (int i in gridView.SelectedItemIndices)
                {
                    toremoveList.Add(sourceList[i]);
                }

                foreach (DateTimeFilter f in toremoveList)
                {
                    // If the same item appears twice in toremoveList, the second Remove finds
                    // nothing and returns false; the loop simply carries on.
                    sourceList.Remove(f);
                }

                // The order matters: the grid and the Remove button are brought up to date before
                // DataChanged, so handlers see the new state.
                gridView.ResetBinding();

                Update();
                OnDataChanged();
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        private void OnAddFilter(object sender, EventArgs e)
        {
            try
            {
                // The new row takes whatever defaults DateTimeFilter's parameterless constructor
                // gives it and is appended at the end.
                sourceList.Add(new DateTimeFilter());
                gridView.ResetBinding();

                Update();
                OnDataChanged();
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Does not raise DataChanged; the SearchFilters setter raises it after refilling.
        /// </summary>
        public void RemoveAllFilters()
        {
            try
            {
                this.sourceList.Clear();
                // Without this the grid would still show the cleared rows.
                gridView.ResetBinding();
                Update();
            }
            catch (Exception ex)
            {
                ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// contextMenuStrip1 was created with the components container, so disposing that container
        /// disposes the menu as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Holds contextMenuStrip1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Elegant.Grid.BoundGridControl gridView;
        private Elegant.Grid.Column OperatorColumn;
        private Elegant.Grid.Column TypeOfDateColumn;
        private Elegant.Grid.Column FromColumn;
        private Elegant.Grid.DateTimeCellStyle dateTimeCellStyle1;
        private Elegant.Grid.Column ToColumn;
        private Elegant.Grid.DateTimeCellStyle dateTimeCellStyle2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private Elegant.Grid.TextCellStyle textCellStyle1;
        private Elegant.Grid.ComboBoxCellStyle comboBoxCellStyle1;
        private Elegant.Grid.ComboBoxCellStyle comboBoxCellStyle2;
        private System.Windows.Forms.Button buttonAddFilter;
        private System.Windows.Forms.Button buttonRemoveFilter;
        private Elegant.Grid.DateTimeCellStyle dateTimeCellStyle3;
        private Elegant.Grid.ColumnHeaderCellStyle columnHeaderCellStyle1;

        /// <summary>
        /// Builds the grid with its four columns in the order Operator, TypeOfDate, From, To. The
        /// null or empty bindings, headers and fixed widths set here are replaced by the
        /// constructor. BeginInit and EndInit bracket the grid setup, and SuspendLayout and
        /// ResumeLayout bracket the layout of the whole control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridView = new Elegant.Grid.BoundGridControl();
            this.textCellStyle1 = new Elegant.Grid.TextCellStyle();
            this.dateTimeCellStyle3 = new Elegant.Grid.DateTimeCellStyle();
            this.columnHeaderCellStyle1 = new Elegant.Grid.ColumnHeaderCellStyle();
            this.OperatorColumn = new Elegant.Grid.Column();
            this.comboBoxCellStyle1 = new Elegant.Grid.ComboBoxCellStyle();
            this.TypeOfDateColumn = new Elegant.Grid.Column();
            this.comboBoxCellStyle2 = new Elegant.Grid.ComboBoxCellStyle();
            this.FromColumn = new Elegant.Grid.Column();
            this.dateTimeCellStyle1 = new Elegant.Grid.DateTimeCellStyle();
            this.ToColumn = new Elegant.Grid.Column();
            this.dateTimeCellStyle2 = new Elegant.Grid.DateTimeCellStyle();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.buttonAddFilter = new System.Windows.Forms.Button();
            this.buttonRemoveFilter = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // gridView
            // 
            this.gridView.AllowColumnReordering = false;
            this.gridView.AllowColumnResizing = false;
            this.gridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridView.AutoHideVerticalScrollBar = false;
            this.gridView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gridView.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.textCellStyle1,
            this.dateTimeCellStyle3,
            this.columnHeaderCellStyle1});
            this.gridView.Columns.AddRange(new Elegant.Grid.Column[] {
            this.OperatorColumn,
            this.TypeOfDateColumn,
            this.FromColumn,
            this.ToColumn});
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
            this.gridView.HorizontalScrollBarLargeChange = 1153;
            this.gridView.HorizontalScrollBarMaximum = 495;
            this.gridView.HorizontalScrollBarSmallChange = 1;
            this.gridView.HorizontalScrollBarValue = 0;
            this.gridView.HorizontalScrollBarVisible = false;
            this.gridView.HorizontalScrollingEnabled = false;
            this.gridView.Location = new System.Drawing.Point(0, 3);
            this.gridView.Name = "gridView";
            this.gridView.ShowHorizontalScrollBarButtons = true;
            this.gridView.ShowVerticalScrollBarButtons = true;
            this.gridView.Size = new System.Drawing.Size(1197, 626);
            this.gridView.TabIndex = 15;
            this.gridView.VerticalScrollBarEnabled = false;
            this.gridView.VerticalScrollBarLargeChange = 1;
            this.gridView.VerticalScrollBarMaximum = 0;
            this.gridView.VerticalScrollBarSmallChange = 1;
            this.gridView.VerticalScrollBarValue = 0;
            this.gridView.VerticalScrollBarVisible = true;
            this.gridView.VerticalScrollBarWidth = -1;
            // 
            // textCellStyle1
            // 
            this.textCellStyle1.AllowEdit = false;
            this.textCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // dateTimeCellStyle3
            // 
            this.dateTimeCellStyle3.CalendarFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dateTimeCellStyle3.TextColor = System.Drawing.SystemColors.WindowText;
            this.dateTimeCellStyle3.TextFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // columnHeaderCellStyle1
            // 
            this.columnHeaderCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
            this.columnHeaderCellStyle1.TextFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            // 
            // OperatorColumn
            // 
            this.OperatorColumn.AllowEditing = true;
            this.OperatorColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.comboBoxCellStyle1});
            this.OperatorColumn.CellType = typeof(Elegant.Grid.ComboBoxCell);
            this.OperatorColumn.DataPropertyName = null;
            this.OperatorColumn.HeaderText = null;
            this.OperatorColumn.MappingDisplayDataMember = null;
            this.OperatorColumn.MappingValueDataMember = null;
            this.OperatorColumn.MinimumWidth = 25;
            this.OperatorColumn.Width = 90;
            // 
            // comboBoxCellStyle1
            // 
            this.comboBoxCellStyle1.AllowEdit = true;
            this.comboBoxCellStyle1.DropDownStyle = Elegant.Grid.ComboBoxStyle.DropDownList;
            this.comboBoxCellStyle1.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.comboBoxCellStyle1.TextColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxCellStyle1.TextFont = new System.Drawing.Font("Tahoma", 8.25F);
            // 
            // TypeOfDateColumn
            // 
            this.TypeOfDateColumn.AllowEditing = true;
            this.TypeOfDateColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.comboBoxCellStyle2});
            this.TypeOfDateColumn.CellType = typeof(Elegant.Grid.ComboBoxCell);
            this.TypeOfDateColumn.DataPropertyName = "";
            this.TypeOfDateColumn.HeaderText = null;
            this.TypeOfDateColumn.MappingDisplayDataMember = null;
            this.TypeOfDateColumn.MappingValueDataMember = null;
            this.TypeOfDateColumn.Width = 135;
            // 
            // comboBoxCellStyle2
            // 
            this.comboBoxCellStyle2.AllowEdit = true;
            this.comboBoxCellStyle2.DropDownStyle = Elegant.Grid.ComboBoxStyle.DropDownList;
            this.comboBoxCellStyle2.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.comboBoxCellStyle2.TextColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxCellStyle2.TextFont = new System.Drawing.Font("Tahoma", 8.25F);
            // 
            // FromColumn
            // 
            this.FromColumn.AllowEditing = true;
            this.FromColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.dateTimeCellStyle1});
            this.FromColumn.CellType = typeof(Elegant.Grid.DateTimeCell);
            this.FromColumn.DataPropertyName = "";
            this.FromColumn.HeaderText = null;
            this.FromColumn.MappingDisplayDataMember = null;
            this.FromColumn.MappingValueDataMember = null;
            this.FromColumn.Width = 135;
            // 
            // dateTimeCellStyle1
            // 
            this.dateTimeCellStyle1.CalendarFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dateTimeCellStyle1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimeCellStyle1.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.dateTimeCellStyle1.TextFont = new System.Drawing.Font("Tahoma", 8.25F);
            // 
            // ToColumn
            // 
            this.ToColumn.AllowEditing = true;
            this.ToColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] {
            this.dateTimeCellStyle2});
            this.ToColumn.CellType = typeof(Elegant.Grid.DateTimeCell);
            this.ToColumn.DataPropertyName = "";
            this.ToColumn.HeaderText = null;
            this.ToColumn.MappingDisplayDataMember = null;
            this.ToColumn.MappingValueDataMember = null;
            this.ToColumn.Width = 135;
            // 
            // dateTimeCellStyle2
            // 
            this.dateTimeCellStyle2.CalendarFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dateTimeCellStyle2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimeCellStyle2.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.dateTimeCellStyle2.TextFont = new System.Drawing.Font("Tahoma", 8.25F);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // buttonAddFilter
            // 
            this.buttonAddFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddFilter.Location = new System.Drawing.Point(74, 635);
            this.buttonAddFilter.Name = "buttonAddFilter";
            this.buttonAddFilter.Size = new System.Drawing.Size(108, 24);
            this.buttonAddFilter.TabIndex = 16;
            this.buttonAddFilter.Text = "buttonAddFilter";
            this.buttonAddFilter.UseVisualStyleBackColor = true;
            // 
            // buttonRemoveFilter
            // 
            this.buttonRemoveFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemoveFilter.Location = new System.Drawing.Point(224, 635);
            this.buttonRemoveFilter.Name = "buttonRemoveFilter";
            this.buttonRemoveFilter.Size = new System.Drawing.Size(108, 24);
            this.buttonRemoveFilter.TabIndex = 17;
            this.buttonRemoveFilter.Text = "buttonRemoveFilter";
            this.buttonRemoveFilter.UseVisualStyleBackColor = true;
            // 
            // ExtendedSearchFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.buttonAddFilter);
            this.Controls.Add(this.buttonRemoveFilter);
            this.Name = "ExtendedSearchFilter";
            this.Size = new System.Drawing.Size(1197, 704);
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
