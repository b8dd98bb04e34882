/*
 * Builds one grid row for a node's property bag, putting each property into the column whose data
 * name is "property_" plus the property name. Unless propertiesOnly is set, the base class's
 * FillData fills the row first; the override here only blanks cells.
 */
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace CommanderControlLib.NodeControls.GridControls
{
    public class PropertiesGridItem : BaseGridItem
    {
        bool propertiesOnly;
        public PropertiesGridItem(INode node, IGridColumnsGenerator columnsGenerator, bool propertiesOnly)
            : base(node, columnsGenerator)
        {
            this.propertiesOnly = propertiesOnly;
            if (!this.propertiesOnly)
                base.FillData();

            PropertiesGridColumnsGenerator propertiesColumnsGenerator = (PropertiesGridColumnsGenerator)this.columnsGenerator;
            if (hasColumnCheck)
            {
                checkDataValue.Data = node.IsChecked;
                this.row[propertiesColumnsGenerator.dataColumnCheck] = checkDataValue;
            }

            foreach (PropertySpec prop in node.PropertyBag.Properties)
            {
                // Properties with no matching column are skipped.
                string name = propertiesColumnsGenerator.FindColumnDataName("property_" + prop.Name);
                if (name != null)
                {
                    object val = node.PropertyBag.GetValueDirect(prop);
                    // With a sorting value creator the cell holds the sortable form of the value;
                    // otherwise it holds the raw value.
                    if (sortingValueCreator != null)
                    {
                        this.row[name] = new DataValue(this, sortingValueCreator.CreateSortingValue(val));
                    }
                    else
                    {
                       this.row[name] = new DataValue(this, val);
                    }
                }
            }
        }

        protected override void FillData()
        {
            // Every cell gets a DataValue wrapping an empty string, so no cell is left without a
            // DataValue.
            for (int i = 0; i < row.ItemArray.Length; ++i)
            {
                row[i] = new DataValue(this, "");
            }
        }
    }
}
