/*
 * Fills a mail message row from an NEMX_MessageNode into the columns the folder columns generator
 * names, and sets each cell's font by read state. Every cell is first cleared to an empty
 * DataValue. Dates that were never set become empty cells. The flag and attachment cells hold
 * booleans.
 */
using System;
using System.Drawing;
using Elegant.Grid;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.NEMX
{
    /// <summary>
    /// A message row of a mail folder: check, priority, class, flag, attachments, subject, sender,
    /// recipients, dates, size and notes. Unread messages show in bold.
    /// </summary>
    public class NEMX_MessageGridItem : BaseGridItem
    {
        public NEMX_MessageGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator)
        {
        }

        protected override void FillData()
        {
            NEMX_FolderGridColumnsGenerator cg = (NEMX_FolderGridColumnsGenerator)this.columnsGenerator;
            NEMX_MessageNode message = (NEMX_MessageNode)this.node;
            for (int i = 0; i < this.row.ItemArray.Length; i++)
                this.row[i] = new DataValue(this, "");

            this.row[cg.DataColumnCheck] = this.checkDataValue = new DataValue(this, this.node.IsChecked);
            this.row[cg.DataColumnPriority] = new DataValue(this, message.Priority);
            this.row[cg.DataColumnMessageClass] = new DataValue(this, message.MessageClass);
            this.row[cg.DataColumnFlag] = new DataValue(this, message.IsFlaged);
            // True when the message has attachments now or had them once, so removed attachments
            // still show.
            this.row[cg.DataColumnAttach] = new DataValue(this, message.HasAttachments || message.HadAttachments);
            this.row[cg.DataColumnSubject] = new DataValue(this, message.Subject);
            this.row[cg.DataColumnFrom] = new DataValue(this, message.From);
            this.row[cg.DataColumnTo] = new DataValue(this, message.To);
            // Each date goes through DateOrEmpty, so DateTime.MinValue reaches DateTimeValue as an
            // empty string rather than as a date.
            this.row[cg.DataColumnCreated] = new DateTimeValue(this, DateOrEmpty(message.CreationDate));
            this.row[cg.DataColumnSent] = new DateTimeValue(this, DateOrEmpty(message.SentDate));
            this.row[cg.DataColumnReceived] = new DateTimeValue(this, DateOrEmpty(message.ReceivedDate));
            this.row[cg.DataColumnLastModified] = new DateTimeValue(this, DateOrEmpty(message.ModificationDate));
            this.row[cg.DataColumnDeleted] = new DateTimeValue(this, DateOrEmpty(message.DeletedDate));
            this.row[cg.DataColumnSize] = new DataValue(this, message.MessageSize);
            this.row[cg.DataColumnInfo] = new DataValue(this, message.AuxInfo);
        }

        /// <summary>
        /// A date never set shows as an empty cell.
        /// </summary>
        private static object DateOrEmpty(DateTime date)
        {
            // The cast to object gives both branches one type; DateTime.MinValue serves as the
            // never-set marker.
            return date == DateTime.MinValue ? (object)"" : date;
        }

        public override void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            // The base styling runs first, so only the font style is changed afterwards.
            base.OnModifyCellStyle(sender, e);
            TextCellStyle style = e.Style as TextCellStyle;
            NEMX_MessageNode message = this.node as NEMX_MessageNode;
            // A new Font is built from the current one on every call, regular when read and bold
            // when unread. Cells without a TextCellStyle or without a font are left alone.
            if (style != null && message != null && style.TextFont != null)
                style.TextFont = new Font(style.TextFont, message.Read ? FontStyle.Regular : FontStyle.Bold);
        }
    }
}
