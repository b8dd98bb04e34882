/*
 * Lays out the grid for Wetstone result listings: the base name column plus size, MD5, SHA-1 and
 * product name columns, each backed by a DataValue table column. After adding these, the
 * constructor takes the check, storage-folder and type columns out of the grid. It also removes
 * the check and storage-folder data columns from the table, but the type data column stays in the
 * table. CreateGridItem always returns a WetstoneResultGridItem, which fills the four internal
 * data columns declared here.
 */
using System.Data;
using Elegant.Grid;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using UtilsLib.Generic;

namespace CommanderControlLib.NodeControls.GridControls.Types
{
    public class WetstoneResultColumnGenerator : BaseGridColumnsGenerator
    {
        internal readonly DataColumn dataColumnSize;
        internal readonly DataColumn dataColumnMd5;
        internal readonly DataColumn dataColumnSHA1;
        internal readonly DataColumn dataColumnProductName;
        internal readonly Column columnSize = new Column();
        internal readonly Column columnMd5 = new Column();
        internal readonly Column columnSHA1 = new Column();
        internal readonly Column columnProductName = new Column();
		private ObjectRef<WetstoneResultGridItem> navigatingGridItem = new ObjectRef<WetstoneResultGridItem>(null);

		public WetstoneResultColumnGenerator(INode node) : base(node)
        {
			columnName.HeaderText = Common.ResourceManager.GetHeader("WetstoneColumn.columnFileName");
			columnSize.HeaderText = Common.ResourceManager.GetHeader("WetstoneColumn.columnSize");
			columnMd5.HeaderText = Common.ResourceManager.GetHeader("WetstoneColumn.columnMd5");
			columnSHA1.HeaderText = Common.ResourceManager.GetHeader("WetstoneColumn.columnSHA1");
			columnProductName.HeaderText = Common.ResourceManager.GetHeader("WetstoneColumn.columnProductName");
            // Appended after the columns the base created, so they appear to the right of them.
            columns.AddRange(new Column[] { columnSize, columnMd5, columnSHA1, columnProductName });
            RestoreColumnsSizes();
            // Must precede the table.Columns.Add calls below, because they name each table column
            // by its DataPropertyName.
            SetColumnsDataProperties();

            dataColumnSize = table.Columns.Add(columnSize.DataPropertyName, typeof(DataValue));
            dataColumnMd5 = table.Columns.Add(columnMd5.DataPropertyName, typeof(DataValue));
            dataColumnSHA1 = table.Columns.Add(columnSHA1.DataPropertyName, typeof(DataValue));
            dataColumnProductName = table.Columns.Add(columnProductName.DataPropertyName, typeof(DataValue));

            // Removal comes after the data properties are set. Only the grid column is removed for
            // the type column, so its table column remains.
            columns.Remove(columnCheck);
            table.Columns.Remove(dataColumnCheck);
            columns.Remove(columnStorageFolder);
            table.Columns.Remove(dataColumnStorageFolder);
            columns.Remove(columnType);
        }

        public override BaseGridItem CreateGridItem(INode node)
        {
            return new WetstoneResultGridItem(node, this);
        }

        /// <summary>
        /// Does not call the base, so only these five columns get a width here. The others keep
        /// whatever width they already had.
        /// </summary>
        public override void RestoreColumnsSizes()
        {
            this.columnName.Width = 150;
            this.columnSize.Width = 100;
            this.columnMd5.Width = 200;
            this.columnSHA1.Width = 250;
            this.columnProductName.Width = 250;
        }
    }
}
