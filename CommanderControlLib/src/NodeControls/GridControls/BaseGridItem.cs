using System;
using System.Windows.Forms;
using Elegant.Grid;
using LanneTra.NodesLogic;
using CommanderControlLib.Views;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;

namespace CommanderControlLib.NodeControls.GridControls
{
    /// <summary>
    /// One row of a grid view: the node of the row and the values of its cells. The row is filled
    /// by FillData when the item is made, and the item joins its generator's map by the node's URL.
    /// </summary>
    public class BaseGridItem : IMultiSelectProvider
    {
        protected INode node;
        protected IGridColumnsGenerator columnsGenerator;
        protected SafeDataRow row;
        protected DataValue checkDataValue;
        protected bool hasColumnCheck;
        protected ISortingValueCreator sortingValueCreator;

        public BaseGridItem(INode node, IGridColumnsGenerator columnsGenerator)
        {
            this.node = node;
            this.columnsGenerator = columnsGenerator;
            this.row = new SafeDataRow(columnsGenerator.Table.NewRow(), true);
            this.checkDataValue = new DataValue(this, node.IsChecked);

            BaseGridColumnsGenerator generator = columnsGenerator as BaseGridColumnsGenerator;
            hasColumnCheck = generator != null && generator.DataColumnCheck != null &&
                generator.DataColumnCheck.Table == columnsGenerator.Table;

            IGridNode gridNode = columnsGenerator.Node as IGridNode;
            if (gridNode != null)
                sortingValueCreator = gridNode.SortingValueCreator;

            FillData();
            columnsGenerator.AddToMap(this);
            node.CheckChange += new CheckChangedDelegate(node_CheckChange);
            // A node already detected gets its thumbnail now, since its Detected event will not
            // fire again for this row.
            IDetectingNode detectingNode = node as IDetectingNode;
            if (detectingNode != null)
            {
                detectingNode.Detected += new DetectedDelegate(detectingNode_Detected);
                if (detectingNode.IsDetected)
                    node_Detected(detectingNode);
            }
        }

        /// <summary>
        /// Puts the check, the container mark, the name and the detected types into the row.
        /// </summary>
        protected virtual void FillData()
        {
            for (int i = 0; i < row.ItemArray.Length; i++)
                row[i] = new DataValue(this, "");

            BaseGridColumnsGenerator generator = columnsGenerator as BaseGridColumnsGenerator;
            if (generator == null)
                return;
            if (hasColumnCheck)
                row[generator.DataColumnCheck] = checkDataValue;
            if (generator.dataColumnStorageFolder != null)
                row[generator.dataColumnStorageFolder] = new DataValue(this, node.IsContainer);
            if (generator.DataColumnName != null)
                row[generator.DataColumnName] = new DataValue(this, node.Name);
            IDetectingNode detectingNode = node as IDetectingNode;
            if (generator.DataColumnType != null && detectingNode != null && detectingNode.IsDetected)
                row[generator.DataColumnType] = new DataValue(this, string.Join(", ", detectingNode.StrTypes));
        }

        /// <summary>
        /// False paints the row in the invalid extension colour.
        /// </summary>
        protected virtual bool IsExtensionValid()
        {
            return true;
        }

        private void node_CheckChange(NodeCheckState state)
        {
            checkDataValue.Data = state == NodeCheckState.Checked;
            BoundGridControl grid = columnsGenerator.Grid;
            if (grid != null && grid.IsHandleCreated)
                grid.BeginInvoke(new MethodInvoker(grid.Invalidate));
        }

        /// <summary>
        /// Detection fills the type cell, and a detected thumbnail goes to the thumbnails pane, as
        /// for an item of a list; the grid shows the new cells when the detection finishes.
        /// </summary>
        private void node_Detected(IDetectingNode detectingNode)
        {
            BaseGridColumnsGenerator generator = columnsGenerator as BaseGridColumnsGenerator;
            if (generator != null && generator.DataColumnType != null)
                row[generator.DataColumnType] = new DataValue(this, string.Join(", ", detectingNode.StrTypes));
            if (detectingNode.Thumbnail != null)
                Common.ExplorerManager.OnAddThumbnail(detectingNode);
        }

        /// <summary>
        /// Detection runs on its own thread: the row of a grid that shows it is filled on the grid's
        /// thread, as a list item is.
        /// </summary>
        private void detectingNode_Detected(IDetectingNode detectingNode)
        {
            BoundGridControl grid = columnsGenerator.Grid;
            if (grid != null && grid.IsHandleCreated && grid.InvokeRequired)
                grid.BeginInvoke(new DetectedDelegate(node_Detected), detectingNode);
            else
                node_Detected(detectingNode);
        }

        #region Grid events
        public virtual void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            OnModifyCellStyle(sender, e, false);
        }

        /// <summary>
        /// colorSet tells that the caller has already chosen the text colour.
        /// </summary>
        public virtual void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e, bool colorSet)
        {
            TextCellStyle style = e.Style as TextCellStyle;
            if (style == null || node == null)
                return;
            if (!colorSet)
            {
                System.Drawing.Color color = IsExtensionValid() ? node.Color : Common.Config.InvalidExtensionItemColor;
                style.TextColor = color;
                style.HoveredTextColor = color;
            }
            style.BackgroundColor = node.BackgroundColor;
            style.HoveredBackgroundColor = node.BackgroundColor;
        }

        public virtual void OnModifyCellDisplayValue(object sender, CellDataEventArgs e)
        {
            DataValue dataValue = e.Data as DataValue;
            if (dataValue != null)
                e.Data = dataValue.ToString();
        }

        public virtual void OnSelected(object sender, EventArgs e)
        {
            Common.ExplorerManager.OnNodeSelected(node);
        }

        public virtual void OnDoubleClick(object sender, EventArgs e)
        {
            DoEnter(sender as BaseView);
        }

        public virtual void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
                DoEnter(sender as BaseView);
        }

        /// <summary>
        /// A click on the check box of the row checks or unchecks its node.
        /// </summary>
        public virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
            Cell cell = sender as Cell;
            BaseGridColumnsGenerator generator = columnsGenerator as BaseGridColumnsGenerator;
            if (cell != null && e.Button == MouseButtons.Left && generator != null && generator.EnableCheck &&
                cell.Column == generator.ColumnCheck && CheckBoxContentViewer.InCheckBox(cell, e.Location))
            {
                node.UpdateChecks(!node.IsChecked);
            }
        }

        /// <summary>
        /// The right button shows the node's context menu; with several rows selected, the menu
        /// works on all of them.
        /// </summary>
        public virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            Cell cell = sender as Cell;
            if (cell == null || e.Button != MouseButtons.Right)
                return;
            IContextMenu menu = MainFactory.CreateContextMenu(node);
            if (menu == null)
                return;
            DefaultContextMenu defaultMenu = menu as DefaultContextMenu;
            if (defaultMenu != null)
                defaultMenu.Owner = this;
            menu.MultiSelectProvider = this;
            menu.ContextMenu.Show(cell.GridControl.PointToScreen(e.Location));
        }
        #endregion

        /// <summary>
        /// Containers open in the view's document.
        /// </summary>
        protected void DoEnter(BaseView view)
        {
            if (node.IsContainer && view != null && view.DocumentContainer != null)
            {
                Common.ExplorerManager.OnSetContentToFocus(view.DocumentContainer);
                view.DocumentContainer.SafeOpenURL(node.URL);
            }
        }

        /// <summary>
        /// Stops following the node; the generator calls this when its rows are freed.
        /// </summary>
        public virtual void Close()
        {
            if (node != null)
                node.CheckChange -= new CheckChangedDelegate(node_CheckChange);
            IDetectingNode detectingNode = node as IDetectingNode;
            if (detectingNode != null)
                detectingNode.Detected -= new DetectedDelegate(detectingNode_Detected);
        }

        #region Properties
        public INode Node
        {
            get { return node; }
        }

        public System.Data.DataRow Row
        {
            get { return (System.Data.DataRow)row; }
        }

        public IGridColumnsGenerator ColumnsGenerator
        {
            get { return columnsGenerator; }
        }

        public DataValue CheckDataValue
        {
            get { return checkDataValue; }
        }

        /// <summary>
        /// The nodes of the rows selected in the grid.
        /// </summary>
        public INodeCollection SelectedNodes
        {
            get
            {
                INodeCollection nodes = new INodeCollection();
                BoundGridControl grid = columnsGenerator.Grid;
                if (grid != null)
                {
                    foreach (object item in grid.SelectedDataSourceItems)
                    {
                        System.Data.DataRowView rowView = item as System.Data.DataRowView;
                        DataValue value = rowView != null ? rowView.Row.ItemArray[0] as DataValue : null;
                        if (value != null && value.GridItem != null)
                            nodes.Add(value.GridItem.Node);
                    }
                }
                return nodes;
            }
        }
        #endregion
    }
}
