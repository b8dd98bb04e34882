/*
 * Fills a contact row from an NEMX_ContactRecordNode, each value going to the column index the
 * contact columns generator names. Both casts throw if given another node or generator type.
 */
using LanneTra.Nodes.Storage.NEMX.Contacts;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.NEMX.Contacts
{
    /// <summary>
    /// A contact row: check, nick name, class, names, country, city, address and e-mail.
    /// </summary>
    public class NEMX_ContactGridItem : BaseGridItem
    {
        public NEMX_ContactGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator)
        {
        }

        protected override void FillData()
        {
            NEMX_ContactGridColumnsGenerator cg = (NEMX_ContactGridColumnsGenerator)this.columnsGenerator;
            NEMX_ContactRecordNode contact = (NEMX_ContactRecordNode)this.node;
            // Every cell first gets an empty-string DataValue, so a column with no assignment
            // below still holds a DataValue rather than what the row held before.
            for (int i = 0; i < this.row.ItemArray.Length; i++)
                this.row[i] = new DataValue(this, "");
            // The check cell's value is kept in checkDataValue as well as in the row.
            this.row[cg.DataColumnCheck] = this.checkDataValue = new DataValue(this, this.node.IsChecked);
            this.row[cg.DataColumnNickName] = new DataValue(this, contact.NickName);
            this.row[cg.DataColumnMessageClass] = new DataValue(this, contact.MessageClass);
            this.row[cg.DataColumnFirstName] = new DataValue(this, contact.FirstName);
            this.row[cg.DataColumnLastName] = new DataValue(this, contact.LastName);
            this.row[cg.DataColumnCountry] = new DataValue(this, contact.Country);
            this.row[cg.DataColumnCity] = new DataValue(this, contact.City);
            this.row[cg.DataColumnAddress] = new DataValue(this, contact.Address);
            this.row[cg.DataColumnEmail] = new DataValue(this, contact.Email);
        }
    }
}
