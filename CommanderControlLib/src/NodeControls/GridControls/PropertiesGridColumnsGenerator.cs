using System.Collections.Generic;
using Elegant.Grid;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls
{
    /// <summary>
    /// Adds a column for each property the node names for its children. With propertiesOnly the
    /// grid shows only the check box and the property columns.
    /// </summary>
    public class PropertiesGridColumnsGenerator : BaseGridColumnsGenerator
    {
        protected bool propertiesOnly;
        private Dictionary<string, string> propertyColumns = new Dictionary<string, string>();

        public PropertiesGridColumnsGenerator(INode node, bool propertiesOnly)
            : base(node)
        {
            this.propertiesOnly = propertiesOnly;
            if (propertiesOnly)
            {
                columns.RemoveAll(delegate(Column column) { return column != columnCheck; });
                table.Columns.Clear();
                dataColumnCheck = table.Columns.Add(columnCheck.DataPropertyName, typeof(DataValue));
                dataColumnStorageFolder = null;
                dataColumnName = null;
                dataColumnType = null;
            }
            if (gridNode != null && gridNode.PropertiesColumnsNames != null)
            {
                foreach (string name in gridNode.PropertiesColumnsNames)
                {
                    Column column = new Column();
                    column.HeaderText = Common.ResourceManager.GetHeader("Properties." + name);
                    column.Width = 120;
                    column.DataPropertyName = columns.Count.ToString();
                    columns.Add(column);
                    table.Columns.Add(column.DataPropertyName, typeof(DataValue));
                    propertyColumns["property_" + name] = column.DataPropertyName;
                }
            }
        }

        /// <summary>
        /// The name of the table column of the property given as "property_" and its name; null
        /// when the grid has no such column.
        /// </summary>
        public string FindColumnDataName(string name)
        {
            string dataName;
            return propertyColumns.TryGetValue(name, out dataName) ? dataName : null;
        }

        public override BaseGridItem CreateGridItem(INode node)
        {
            return new PropertiesGridItem(node, this, propertiesOnly);
        }
    }
}
