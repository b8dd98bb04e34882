/*
 * Builds the grid columns and the matching DataTable columns for a node's list view, and keeps a
 * URL-keyed map of the grid items shown in it. The constructor adds a check column, a
 * storage-folder image column, a name column and, for IDetectingNode nodes, a type column. It
 * numbers them by position and gives each one a DataValue table column with the same name. Items
 * are registered through AddToMap and looked up either by full URL or by a name relative to the
 * node's URL. View state is read and written under a lock on the view holder, and FreeResources
 * disposes the table and closes every mapped item at the end.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using static CommanderControlLib.Common;
using CommanderControlLib.Views;
using Elegant.Grid;
using LanneTra.Nodes;
using LanneTra.NodesLogic;
using UtilsLib.Generic;

namespace CommanderControlLib.NodeControls.GridControls
{
    public class BaseGridColumnsGenerator : IGridColumnsGenerator
    {
        #region Parameters
        internal CheckBoxHeaderColumn columnCheck;
        internal Column columnStorageFolder;

        internal System.Data.DataColumn dataColumnCheck;
        internal System.Data.DataColumn dataColumnStorageFolder;
        #endregion

        public event GridGeneratorClosedDelegate GridGeneratorClosed;

        #region Contructors
        public BaseGridColumnsGenerator(INode node)
        {
            this.node = node;
            this.gridNode = node as IGridNode;

            // The grid field is still null here because the Grid setter has not run yet;
            // SetGridOptions attaches the check column to a real grid later.
            columnCheck = new CheckBoxHeaderColumn(grid, this.node);
            columnCheck.ShowText = false;
            columnCheck.HeaderText = ResourceManager.GetHeader("BaseListNode.Columns.Check");
            TextCellStyle contentStyleCheck = (TextCellStyle)columnCheck.CellStyles[typeof(TextCellStyle)];
            contentStyleCheck.CustomContentViewerType = typeof(ContentViewers.CheckBoxContentViewer);
            columnCheck.AllowSorting = false;
            columnCheck.Width = 30;
            // Each column's position in columns decides the DataPropertyName it gets later, so
            // this one becomes "0".
            columns.Add(columnCheck);


            columnStorageFolder = new ImageHeaderColumn(ImageKeeper.GetIconIndex("folderstorage"));
            columnStorageFolder.HeaderText = ResourceManager.GetHeader("BaseListNode.Columns.StorageFolder");
            TextCellStyle contentStyleImage = (TextCellStyle)columnStorageFolder.CellStyles[typeof(TextCellStyle)];
            contentStyleImage.CustomContentViewerType = typeof(ContentViewers.ImageBoolContentViewer);
            columnStorageFolder.Width = 30;
            columns.Add(columnStorageFolder);


            columnName.HeaderText = ResourceManager.GetHeader("BaseListNode.Columns.Name");
            columnName.Width = 300;
            // Added third, so its DataPropertyName becomes "2", the same value imageColumn holds.
            columns.Add(columnName);

            // Only detecting nodes get a type column; columnType exists on every instance but
            // otherwise stays out of columns and the table.
            if (this.node is IDetectingNode)
            {
                columnType.HeaderText = ResourceManager.GetHeader("BaseListNode.Columns.Type");
                columnType.Width = 200;
                columns.Add(columnType);
            }


            // Must run before the table columns are added, because each DataColumn is named after
            // its grid column's DataPropertyName; this links grid and table through the names "0"
            // to "3".
            SetColumnsDataProperties();

            dataColumnCheck = table.Columns.Add(columnCheck.DataPropertyName, typeof(DataValue));
            dataColumnStorageFolder = table.Columns.Add(columnStorageFolder.DataPropertyName, typeof(DataValue));
            dataColumnName = table.Columns.Add(columnName.DataPropertyName, typeof(DataValue));


            if (this.node is IDetectingNode)
            {
                dataColumnType = table.Columns.Add(columnType.DataPropertyName, typeof(DataValue));
            }
        }
        #endregion

        /// <summary>
        /// Names each column by its index, for example check "0", storage folder "1", name "2",
        /// type "3"; calling it again after the list changes renumbers every column.
        /// </summary>
        public void SetColumnsDataProperties()
        {
            for (int i = 0; i < columns.Count; i++)
            {
                Column column = columns[i];
                column.DataPropertyName = i.ToString();
            }
        }

        public void ClearMap()
        {
            lock (urlNamesMap)
            {
                urlNamesMap.Clear();
            }
        }

        /// <summary>
        /// Keys the item by its node's full URL. Dictionary.Add throws on a duplicate key and the
        /// exception is caught, so the first item registered under a URL stays and later ones are
        /// not mapped.
        /// </summary>
        public void AddToMap(BaseGridItem item)
        {
            try
            {
                lock (urlNamesMap)
                {
                    urlNamesMap.Add(item.Node.URL, item);
                }
            }
            catch (Exception)
            {
                string var = string.Format("Not unique URL = \"{0}\" for node {1}", item.Node.URL, item.Node);
            }
        }

        /// <summary>
        /// Looks up a child by a name relative to this generator's node: with node.URL "a/b" and
        /// URLName "c" the key is "a/b/c", which matches an item added under that full URL.
        /// </summary>
        public bool GetItem(string URLName, out BaseGridItem item)
        {
            bool found = false;
            item = null;
            lock (urlNamesMap)
            {
                found = urlNamesMap.TryGetValue(node.URL + "/" + URLName, out item);
            }
            return found;
        }

        public bool GetItemByUrl(string url, out BaseGridItem item)
        {
            bool found = false;
            item = null;
            lock (urlNamesMap)
            {
                found = urlNamesMap.TryGetValue(url, out item);
            }
            return found;
        }

        public virtual BaseGridItem CreateGridItem(INode node)
        {
            return new BaseGridItem(node, this);
        }

        /// <summary>
        /// Resets widths to the constructor's values; columnType is resized even when it was never
        /// added to columns.
        /// </summary>
        public virtual void RestoreColumnsSizes()
        {
            columnName.Width = 300;
            columnType.Width = 200;
        }

        public virtual void OnColumnWidthChanged(object sender, ColumnEventArgs e)
        {

        }

        public virtual void OnProcessParameters(INode node, Dictionary<string, string> parameters)
        {
            ExplorerManager.OnProcessNodeParameters(view, node, parameters);
        }

        /// <summary>
        /// The Grid setter calls this only after a non-null grid is assigned, so overrides should
        /// keep calling the base to keep the check column on the current grid.
        /// </summary>
        protected virtual void SetGridOptions(BoundGridControl grid)
        {
            columnCheck.UpdateParent(grid);
        }

        /// <summary>
        /// Receives the previous grid, possibly null, before the field changes, so the check column
        /// is detached first.
        /// </summary>
        protected virtual void PrepareForChangeGrid(BoundGridControl oldGrid)
        {
            columnCheck.UpdateParent(null);
        }

        /// <summary>
        /// view is both the holder of the loaded view and the lock object shared with ViewClosed
        /// and IsViewClosed.
        /// </summary>
        public virtual void LoadFinished(BaseView view)
        {
            lock (this.view)
            {
                this.view.Value = view;
            }
        }

        /// <summary>
        /// The flag is set under the view lock so IsViewClosed sees it, and the event is raised
        /// after the lock is released.
        /// </summary>
        public virtual void ViewClosed()
        {
            lock (view)
            {
                viewClosed = true;
            }
            if (GridGeneratorClosed != null)
            {
                GridGeneratorClosed();
            }
        }

        /// <summary>
        /// Disposes every DataValue cell, clears the rows, removes and disposes the columns,
        /// disposes the table, then closes every mapped item. Table and the map are null
        /// afterwards, so this must be the last call on the generator.
        /// </summary>
        public virtual void FreeResources()
        {
            try
            {
                lock (table)
                {
                    if (table.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow row in table.Rows)
                        {
                            for (int i = 0; i < row.ItemArray.Length; i++)
                            {
                                DataValue val = row[i] as DataValue;
                                if (val != null)
                                {
                                    val.Dispose();
                                }
                                row[i] = null;
                            }
                        }
                        table.Rows.Clear();
                    }

                    if (table.Columns.Count > 0)
                    {
                        // The columns are copied out first so they can be removed from the table
                        // before each is disposed, which avoids changing the collection while
                        // walking it.
                        System.Data.DataColumn[] columns = new System.Data.DataColumn[table.Columns.Count];
                        table.Columns.CopyTo(columns, 0);
                        table.Columns.Clear();

                        for (int i = 0; i < columns.Length; i++)
                        {
                            columns[i].Dispose();
                            columns[i] = null;
                        }
                    }

                    table.Dispose();
                    table = null;
                }

                lock (urlNamesMap)
                {
                    foreach (KeyValuePair<string, BaseGridItem> pair in urlNamesMap)
                    {
                        pair.Value.Close();
                    }
                    urlNamesMap.Clear();
                    urlNamesMap = null;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // Any other failure is written to trace output, and the cleanup steps after the
                // failing one are skipped.
                System.Diagnostics.Trace.WriteLine(e);
            }
        }

        public virtual void ViewStop()
        {

        }

        public bool IsViewClosed
        {
            get
            {
                bool isClosed;
                lock (view)
                {
                    isClosed = viewClosed;
                }
                return isClosed;
            }
        }

        public string ImageColumn
        {
            get { return imageColumn; }
        }

        public bool EnableCheck
        {
            get { return enableCheck; }
            set { enableCheck = value; }
        }

        public INode Node
        {
            get { return node; }
        }

        public List<Column> Columns
        {
            get { return columns; }
        }

        public System.Data.DataTable Table
        {
            get { return table; }
        }

        /// <summary>
        /// A change runs PrepareForChangeGrid on the old value and then SetGridOptions on the new
        /// one. Assigning the same grid does nothing, and assigning null only detaches.
        /// </summary>
        public BoundGridControl Grid
        {
            get { return grid; }
            set
            {
                if (grid != value)
                {
                    PrepareForChangeGrid(grid);
                    grid = value;
                    if (grid != null)
                    {
                        SetGridOptions(grid);
                    }
                }
            }
        }

        public Column ColumnCheck
        {
            get { return columnCheck; }
        }

        public Column ColumnName
        {
            get { return columnName; }
        }

        public Column ColumnType
        {
            get { return columnType; }
        }

        public System.Data.DataColumn DataColumnCheck
        {
            get { return dataColumnCheck; }
        }

        public System.Data.DataColumn DataColumnName
        {
            get { return dataColumnName; }
        }

        public System.Data.DataColumn DataColumnType
        {
            get { return dataColumnType; }
        }

        /// <summary>
        /// Returns the live dictionary values without taking the map lock.
        /// </summary>
        public IEnumerable<BaseGridItem> GridItems
        {
            get { return urlNamesMap.Values; }
        }

        protected List<Column> columns = new List<Column>();

        protected INode node;
        protected IGridNode gridNode;
        protected System.Data.DataTable table = new System.Data.DataTable();
        protected System.Data.DataColumn dataColumnName;
        protected System.Data.DataColumn dataColumnType;
        protected BoundGridControl grid;

        protected Column columnName = new Column();
        internal Column columnType = new Column();

        protected Dictionary<string, BaseGridItem> urlNamesMap = new Dictionary<string, BaseGridItem>();

        private bool viewClosed = false;
        protected readonly ObjectRef<BaseView> view = new ObjectRef<BaseView>(null);

        protected bool enableCheck = true;
        /// <summary>
        /// Matches the DataPropertyName the constructor assigns to the name column.
        /// </summary>
        protected string imageColumn = "2";
    }
}
