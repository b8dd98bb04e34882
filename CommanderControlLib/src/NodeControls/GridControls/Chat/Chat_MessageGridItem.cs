/*
 * Fills one grid row from a chat message node, putting each value at the column index its columns
 * generator exposes. The check cell's DataValue is also kept in checkDataValue. The time goes into
 * a DateTimeValue, not a plain DataValue. Both casts throw if the node or the generator is of
 * another type.
 */
using LanneTra.Nodes.Storage.Chat;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.Chat
{
    /// <summary>
    /// A chat message row: check, sender, time and text.
    /// </summary>
    public class Chat_MessageGridItem : BaseGridItem
    {
        public Chat_MessageGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator)
        {
        }

        protected override void FillData()
        {
            Chat_MessagesColumnsGenerator cg = (Chat_MessagesColumnsGenerator)this.columnsGenerator;
            IChatMessageNode message = (IChatMessageNode)this.node;
            this.row[cg.DataColumnCheck] = this.checkDataValue = new DataValue(this, this.node.IsChecked);
            this.row[cg.dataColumnSender] = new DataValue(this, message.NickName);
            this.row[cg.dataColumnTime] = new DateTimeValue(this, message.TimeStamp);
            this.row[cg.dataColumnMessage] = new DataValue(this, message.MessageText);
        }
    }
}
