/*
 * Grid row for a Wetstone view node. After the base FillData runs, it writes the record's file
 * name, size, MD5, SHA-1 and product name into the row, each wrapped in a DataValue that refers
 * back to this item. Both the constructor and FillData cast the node to WetstoneViewNode, so any
 * other node type throws InvalidCastException.
 */
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;

namespace CommanderControlLib.NodeControls.GridControls.Types
{
    public class WetstoneResultGridItem : BaseGridItem
    {
        private WetstoneViewNode viewNode;

        public WetstoneResultGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            :base(node, columnsGenerator)
        {
	        this.viewNode = (WetstoneViewNode) this.node;
        }

        protected override void FillData()
        {
            base.FillData();

            // The generator must be a WetstoneResultColumnGenerator, because its internal data
            // columns are the keys written below.
            WetstoneResultColumnGenerator colLogic = (WetstoneResultColumnGenerator)this.columnsGenerator;
            // Re-cast here rather than read from the field, so FillData does not depend on the
            // constructor body having run.
            this.viewNode = (WetstoneViewNode)node;
            row[colLogic.DataColumnName] = new DataValue(this, viewNode.RecordData.FileName);
            row[colLogic.dataColumnSize] = new DataValue(this, viewNode.RecordData.FileSize);
            row[colLogic.dataColumnMd5] = new DataValue(this, viewNode.RecordData.Md5);
            row[colLogic.dataColumnSHA1] = new DataValue(this, viewNode.RecordData.Sha1);
            row[colLogic.dataColumnProductName] = new DataValue(this, viewNode.RecordData.ProductName);
        }
    }
}
