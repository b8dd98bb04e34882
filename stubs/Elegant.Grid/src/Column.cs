// Stand-in for Elegant.Grid.Column: only what the code calls. Each column is shown by a DataGridView column made
// from it.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Elegant.Grid
{
    /// <summary>
    /// Grid column. CellType picks the editor: ComboBoxCell (a drop-down over MappingDataSource), CheckBoxCell, and
    /// text for the rest. Each column has its own TextCellStyle and ColumnHeaderCellStyle from the start.
    /// </summary>
    public class Column
    {
        internal GridControl grid;
        internal DataGridViewColumn view;
        internal int width = 100;
        private readonly CellStyleCollection cellStyles = new CellStyleCollection();
        private string headerText;
        private bool visible = true;
        private bool showText = true;
        private bool allowEditing = true;
        private bool allowSorting = true;
        private int minimumWidth = 5;
        private ContentAlignment align;
        private Type cellType = typeof(TextCell);
        private object mappingDataSource;
        private string mappingValueDataMember;
        private string mappingDisplayDataMember;

        public Column()
        {
            cellStyles.Add(new TextCellStyle());
            cellStyles.Add(new ColumnHeaderCellStyle());
        }

        public CellStyleCollection CellStyles
        {
            get { return cellStyles; }
        }

        /// <summary>
        /// Name of the data source property (or table column) the column shows.
        /// </summary>
        public string DataPropertyName { get; set; }

        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value;
                if (view != null)
                    view.HeaderText = showText ? value : "";
            }
        }

        /// <summary>
        /// When false the header shows no text.
        /// </summary>
        public bool ShowText
        {
            get { return showText; }
            set { showText = value; HeaderText = headerText; }
        }

        /// <summary>
        /// Alignment of the header text.
        /// </summary>
        public ContentAlignment Align
        {
            get { return align; }
            set
            {
                align = value;
                if (view != null)
                    view.HeaderCell.Style.Alignment = (DataGridViewContentAlignment)value;
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                if (view != null)
                    view.Width = Math.Max(value, view.MinimumWidth);
            }
        }

        public int MinimumWidth
        {
            get { return minimumWidth; }
            set
            {
                minimumWidth = value;
                if (view != null)
                    view.MinimumWidth = Math.Max(2, value);
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (view != null)
                    view.Visible = value;
            }
        }

        public bool AllowEditing
        {
            get { return allowEditing; }
            set
            {
                allowEditing = value;
                if (view != null)
                    view.ReadOnly = !value;
            }
        }

        public bool AllowSorting
        {
            get { return allowSorting; }
            set
            {
                allowSorting = value;
                if (view != null)
                    view.SortMode = value ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Type of the cells: TextCell, ComboBoxCell, CheckBoxCell, DateTimeCell or ColorCell.
        /// </summary>
        public Type CellType
        {
            get { return cellType; }
            set { cellType = value ?? typeof(TextCell); Rebuild(); }
        }

        /// <summary>
        /// List of the values a drop-down offers.
        /// </summary>
        public object MappingDataSource
        {
            get { return mappingDataSource; }
            set { mappingDataSource = value; Rebuild(); }
        }

        public string MappingValueDataMember
        {
            get { return mappingValueDataMember; }
            set { mappingValueDataMember = value; Rebuild(); }
        }

        public string MappingDisplayDataMember
        {
            get { return mappingDisplayDataMember; }
            set { mappingDisplayDataMember = value; Rebuild(); }
        }

        /// <summary>
        /// The style type that applies to the column's cells.
        /// </summary>
        internal Type StyleType
        {
            get
            {
                if (cellType == typeof(ComboBoxCell))
                    return typeof(ComboBoxCellStyle);
                return cellType == typeof(DateTimeCell) ? typeof(DateTimeCellStyle) : typeof(TextCellStyle);
            }
        }

        /// <summary>
        /// A whole number shown in a drop-down whose values are enum members becomes that member.
        /// </summary>
        internal object ToMappingValue(object value)
        {
            if (cellType != typeof(ComboBoxCell) || value == null || value is Enum || mappingDataSource == null)
                return value;
            TypeCode code = Convert.GetTypeCode(value);
            if (code < TypeCode.SByte || code > TypeCode.UInt64)
                return value;
            PropertyDescriptor member = ListBindingHelper.GetListItemProperties(mappingDataSource).Find(mappingValueDataMember ?? "", true);
            return member != null && member.PropertyType.IsEnum ? Enum.ToObject(member.PropertyType, value) : value;
        }

        private void Rebuild()
        {
            if (grid != null)
                grid.RebuildColumns();
        }

        internal DataGridViewColumn CreateView()
        {
            DataGridViewColumn column;
            if (cellType == typeof(ComboBoxCell))
            {
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
                combo.DataSource = mappingDataSource;
                combo.ValueMember = mappingValueDataMember ?? "";
                combo.DisplayMember = mappingDisplayDataMember ?? "";
                column = combo;
            }
            else if (cellType == typeof(CheckBoxCell))
                column = new DataGridViewCheckBoxColumn();
            else
                column = new DataGridViewTextBoxColumn();
            column.Tag = this;
            column.MinimumWidth = Math.Max(2, minimumWidth);
            column.Width = Math.Max(width, column.MinimumWidth);
            column.Visible = visible;
            column.ReadOnly = !allowEditing;
            column.SortMode = allowSorting ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
            column.HeaderText = showText ? headerText : "";
            if (align != 0)
                column.HeaderCell.Style.Alignment = (DataGridViewContentAlignment)align;
            view = column;
            return column;
        }
    }

    /// <summary>
    /// Columns of a grid, in display order; every change rebuilds the grid's columns.
    /// </summary>
    public class ColumnCollection : Collection<Column>
    {
        private readonly GridControl grid;
        private bool adding;

        internal ColumnCollection(GridControl grid)
        {
            this.grid = grid;
        }

        public void AddRange(Column[] columns)
        {
            adding = true;
            try
            {
                foreach (Column column in columns)
                    Add(column);
            }
            finally
            {
                adding = false;
            }
            grid.RebuildColumns();
        }

        protected override void InsertItem(int index, Column item)
        {
            item.grid = grid;
            base.InsertItem(index, item);
            if (!adding)
                grid.RebuildColumns();
        }

        protected override void SetItem(int index, Column item)
        {
            Detach(this[index]);
            item.grid = grid;
            base.SetItem(index, item);
            grid.RebuildColumns();
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
            grid.RebuildColumns();
        }

        protected override void ClearItems()
        {
            foreach (Column column in this)
                Detach(column);
            base.ClearItems();
            grid.RebuildColumns();
        }

        private static void Detach(Column column)
        {
            column.grid = null;
            column.view = null;
        }
    }
}
