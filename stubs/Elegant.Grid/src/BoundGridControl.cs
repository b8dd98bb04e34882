// Stand-in for Elegant.Grid.BoundGridControl: only what the code calls. Rows come from a data source (a DataTable
// or a list); GridControl's DataGridView shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Elegant.Grid
{
    /// <summary>
    /// Grid over the items of a data source; each column shows the item property (or table column) named by its
    /// DataPropertyName. Rows follow SortRules; a click on a sortable header sorts by that column.
    /// </summary>
    public class BoundGridControl : GridControl
    {
        private readonly SortRuleCollection sortRules;
        /// <summary>
        /// Source index of the item shown in each row.
        /// </summary>
        private readonly List<int> order = new List<int>();
        private object dataSource;
        private string dataMember = "";
        private IList list;
        private PropertyDescriptorCollection properties;
        private bool reloadPosted;

        public BoundGridControl()
        {
            sortRules = new SortRuleCollection(this);
        }

        #region Properties
        public new object DataSource
        {
            get { return dataSource; }
            set { SetDataBinding(value, dataMember); }
        }

        public new string DataMember
        {
            get { return dataMember; }
            set { SetDataBinding(dataSource, value); }
        }

        public SortRuleCollection SortRules
        {
            get { return sortRules; }
        }

        /// <summary>
        /// Number of sort rules the rows are grouped by; kept with the layout.
        /// </summary>
        public int SortGroupCount { get; set; }

        public bool GroupByBoxVisible { get; set; }

        public ColumnAutoSizeMode ColumnsAutoSizeMode
        {
            get { return AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill ? ColumnAutoSizeMode.Fill : ColumnAutoSizeMode.None; }
            set { AutoSizeColumnsMode = value == ColumnAutoSizeMode.Fill ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; }
        }

        /// <summary>
        /// Selected items in row order (DataRowView for a DataTable).
        /// </summary>
        public object[] SelectedDataSourceItems
        {
            get
            {
                List<object> items = new List<object>();
                foreach (int row in SelectedRowIndices())
                    items.Add(list[order[row]]);
                return items.ToArray();
            }
        }

        /// <summary>
        /// Positions in the data source of the selected items.
        /// </summary>
        public int[] SelectedItemIndices
        {
            get
            {
                List<int> indices = new List<int>();
                foreach (int row in SelectedRowIndices())
                    indices.Add(order[row]);
                return indices.ToArray();
            }
        }
        #endregion

        #region Methods
        public void SetDataBinding(object dataSource, string dataMember)
        {
            IBindingList bindingList = list as IBindingList;
            if (bindingList != null)
                bindingList.ListChanged -= List_ListChanged;
            this.dataSource = dataSource;
            this.dataMember = dataMember ?? "";
            list = dataSource == null ? null : ListBindingHelper.GetList(dataSource, this.dataMember) as IList;
            bindingList = list as IBindingList;
            if (bindingList != null)
                bindingList.ListChanged += List_ListChanged;
            RowsChanged();
        }

        /// <summary>
        /// Reads the data source again, for sources that do not tell about their changes.
        /// </summary>
        public void ResetBinding()
        {
            RowsChanged();
        }

        public void UpdateBinding()
        {
            RowsChanged();
        }

        /// <summary>
        /// Selects the row of an item; a DataRow matches the DataRowView that wraps it.
        /// </summary>
        public void SetDataSourceItemSelection(object item, bool addToSelection)
        {
            int row = RowOfItem(item);
            if (row >= 0)
                SetItemSelection(row, addToSelection);
        }

        public void EnsureVisibleVerticallyByDataSourceItem(object item)
        {
            int row = RowOfItem(item);
            if (row >= 0)
                ScrollToRow(row);
        }

        public object GetDataSourceItemByRowIndex(int rowIndex)
        {
            return rowIndex >= 0 && rowIndex < order.Count ? list[order[rowIndex]] : null;
        }
        #endregion

        #region GridControl
        internal override int FillRows()
        {
            order.Clear();
            properties = list == null ? null : ListBindingHelper.GetListItemProperties(list);
            if (list != null)
                for (int i = 0; i < list.Count; i++)
                    order.Add(i);
            if (sortRules.Count > 0)
                order.Sort(CompareRows);
            foreach (DataGridViewColumn view in ViewColumns)
                view.HeaderCell.SortGlyphDirection = SortOrder.None;
            foreach (SortRule rule in sortRules)
                if (rule.Column != null && rule.Column.view != null && rule.Column.view.DataGridView == this)
                    rule.Column.view.HeaderCell.SortGlyphDirection = rule.Direction == SortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
            return order.Count;
        }

        internal override object GetValue(int row, Column column)
        {
            return row < order.Count ? ItemValue(list[order[row]], column) : null;
        }

        internal override void SetValue(int row, Column column, object value)
        {
            if (row < order.Count)
                SetItemValue(list[order[row]], column, value);
        }

        internal override Cell CreateCell(int row, Column column)
        {
            Cell cell = Cell.Create(column.CellType, this, column, null, list[order[row]]);
            cell.rowIndex = row;
            return cell;
        }

        internal override int RowIndexOf(Cell cell)
        {
            if (cell.item == null)
                return -1;
            if (cell.rowIndex >= 0 && cell.rowIndex < order.Count && list[order[cell.rowIndex]] == cell.item)
                return cell.rowIndex;
            return RowOfItem(cell.item);
        }

        internal override object GetCellValue(Cell cell)
        {
            return cell.item == null ? cell.value : ItemValue(cell.item, cell.Column);
        }

        internal override void SetCellValue(Cell cell, object value)
        {
            if (cell.item == null)
                cell.value = value;
            else
                SetItemValue(cell.item, cell.Column, value);
        }
        #endregion

        #region Helpers
        private PropertyDescriptor Property(Column column)
        {
            if (properties == null || string.IsNullOrEmpty(column.DataPropertyName))
                return null;
            return properties.Find(column.DataPropertyName, true);
        }

        private object ItemValue(object item, Column column)
        {
            PropertyDescriptor property = Property(column);
            object value = property == null ? null : property.GetValue(item);
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// An edited text, or a drop-down's enum member, is converted to the property's type before it is stored.
        /// </summary>
        private void SetItemValue(object item, Column column, object value)
        {
            PropertyDescriptor property = Property(column);
            if (property == null || property.IsReadOnly)
                return;
            if (value == DBNull.Value)
                value = null;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                if (value is Enum)
                    value = Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                else if (property.Converter.CanConvertFrom(value.GetType()))
                    value = property.Converter.ConvertFrom(value);
            }
            property.SetValue(item, value);
        }

        private int RowOfItem(object item)
        {
            for (int row = 0; row < order.Count; row++)
            {
                object shown = list[order[row]];
                DataRowView view = shown as DataRowView;
                if (shown == item || (view != null && view.Row == item))
                    return row;
            }
            return -1;
        }

        private int CompareRows(int a, int b)
        {
            foreach (SortRule rule in sortRules)
            {
                int result = CompareValues(ItemValue(list[a], rule.Column), ItemValue(list[b], rule.Column));
                if (result != 0)
                    return rule.Direction == SortDirection.Descending ? -result : result;
            }
            return a.CompareTo(b);
        }

        private static int CompareValues(object x, object y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            IComparable comparable = x as IComparable;
            if (comparable != null && x.GetType() == y.GetType())
                return comparable.CompareTo(y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Changed values are only redrawn; added or removed items show the rows again. Changes made on another
        /// thread are passed to the grid's thread.
        /// </summary>
        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            bool itemChanged = e.ListChangedType == ListChangedType.ItemChanged;
            if (!InvokeRequired)
            {
                if (itemChanged)
                    Invalidate();
                else
                    RowsChanged();
                return;
            }
            if (!IsHandleCreated)
                return;
            if (itemChanged)
                BeginInvoke(new MethodInvoker(Invalidate));
            else if (!reloadPosted)
            {
                reloadPosted = true;
                BeginInvoke(new MethodInvoker(delegate { reloadPosted = false; RowsChanged(); }));
            }
        }
        #endregion

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            Column column = ColumnAt(e.ColumnIndex);
            if (column == null || !column.AllowSorting || !AllowColumnSorting || e.Button != MouseButtons.Left)
                return;
            SortDirection direction = sortRules.Count > 0 && sortRules[0].Column == column && sortRules[0].Direction == SortDirection.Ascending ?
                SortDirection.Descending : SortDirection.Ascending;
            SortRule rule = new SortRule();
            rule.Column = column;
            rule.Direction = direction;
            sortRules.Clear();
            sortRules.Add(rule);
        }
    }
}
