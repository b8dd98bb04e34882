/*
 * Grid row for a calendar appointment node, built on the message row. FillData first blanks every
 * cell, then writes check state, priority, message class, flag, recurrence, subject, location and
 * the start, end and creation times. The column indices for these cells come from the appointment
 * columns generator. OnModifyCellStyle shows unread appointments in bold and applies the node's
 * text and background colours.
 */
using System;
using LanneTra.Nodes.Storage.NEMX.Calendar;
using LanneTra.NodesLogic;
using Elegant.Grid;
using System.Drawing;

namespace CommanderControlLib.NodeControls.GridControls.NEMX.Calendar
{
    public class NEMX_AppointmentGridItem:NEMX_MessageGridItem
    {
        #region private members
        /// <summary>
        /// These labels are static, resolved once for the type and shared by every row.
        /// </summary>
        private static string strPriorityHigh = CommanderControlLib.Common.ResourceManager.GetHeader("Properties.NEMX.priority.High");
        private static string strPriorityNormal = CommanderControlLib.Common.ResourceManager.GetHeader("Properties.NEMX.priority.Normal");
        private static string strPriorityLow = CommanderControlLib.Common.ResourceManager.GetHeader("Properties.NEMX.priority.Low");
        private static string strYes = CommanderControlLib.Common.ResourceManager.GetHeader("Yes");
        private static string strNo = CommanderControlLib.Common.ResourceManager.GetHeader("No");
        private NEMX_AppointmentNode messageNode = null;
        #endregion
        #region constructor
        public NEMX_AppointmentGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator)
        {
            // FillData reassigns this field itself, so it does not depend on this line having run.
            this.messageNode = (NEMX_AppointmentNode)this.node;
        }
        #endregion

        #region overrided methods
        protected override void FillData()
        {
            // The cast requires the appointment columns generator; its DataColumn members give the
            // cell indices.
            NEMX_AppointmentGridColumnsGenerator cg = (NEMX_AppointmentGridColumnsGenerator)this.columnsGenerator;
            this.messageNode = (NEMX_AppointmentNode)this.node;
            // Every cell starts as an empty string, so a column not set below, such as location
            // when it is null, shows blank.
            for (int i = 0; i < this.row.ItemArray.Length; i++)
            {
                this.row[i] = new DataValue(this, "");
            }

            // The sign of Priority selects the label: e.g. 2 gives high, -1 gives low and 0 keeps
            // normal.
            string priority = strPriorityNormal;
            if (messageNode.Priority > 0)
            {
                priority = strPriorityHigh;
            }
            else if (messageNode.Priority < 0)
            {
                priority = strPriorityLow;
            }

            // The check value is also kept in the inherited checkDataValue field.
            this.row[cg.DataColumnCheck] = this.checkDataValue = new DataValue(this, this.node.IsChecked);
            this.row[cg.DataColumnPriority] = new DataValue(this, priority);
            this.row[cg.DataColumnMessageClass] = new DataValue(this, messageNode.MessageClass);
            // The flag column shows the SoftDeleted state as yes or no.
            this.row[cg.DataColumnFlag] = new DataValue(this, (messageNode.SoftDeleted) ? strYes : strNo);
            this.row[cg.DataColumnRecurence] = new DataValue(this, (messageNode.IsRecurence) ? strYes : strNo);
            this.row[cg.DataColumnSubject] = new DataValue(this, messageNode.Subject);
            if (messageNode.Location != null)
            {
                this.row[cg.DataColumnLocation] = new DataValue(this, messageNode.Location);
            }
            this.row[cg.DataColumnStart] = new DateTimeValue(this, GetDateTime(messageNode.Start)); ;
            this.row[cg.DataColumnEnd] = new DateTimeValue(this,GetDateTime(messageNode.End));
            this.row[cg.DataColumnCreated] = new DateTimeValue(this, GetDateTime(messageNode.CreationDate));
        }

        /// <summary>
        /// Boxes the date for a cell. DateTime.MinValue is treated as unset and becomes an empty
        /// string, so the cell shows nothing.
        /// </summary>
        private object GetDateTime(DateTime dateTime)
        {
            object date = dateTime;
            if (dateTime == DateTime.MinValue)
            {
                date = "";
            }
            return date;
        }

        #region cellStyle event
        public override void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            TextCellStyle cellStyle = e.Style as TextCellStyle;
            // Nothing is changed unless the style is a TextCellStyle and a node is attached.
            if (cellStyle != null && this.node!=null)
            {
                // Unread appointments are bold and read ones regular; Common.UpdateFont then
                // adjusts whichever font was chosen.
                if (!this.messageNode.Read)
                {
                    cellStyle.TextFont = new Font(cellStyle.TextFont, FontStyle.Bold);
                }
                else
                {
                    cellStyle.TextFont = new Font(cellStyle.TextFont, FontStyle.Regular);
                }

                cellStyle.TextFont = Common.UpdateFont(cellStyle.TextFont);
                cellStyle.TextTrimming = System.Drawing.StringTrimming.None;
                // The hovered colours equal the normal ones, so hovering does not change how the
                // row looks.
                cellStyle.TextColor = node.Color;
                cellStyle.HoveredTextColor = node.Color;
                cellStyle.BackgroundColor = node.BackgroundColor;
                cellStyle.HoveredBackgroundColor = node.BackgroundColor;
            }
        }
        #endregion
        #endregion
    }
}
