/*
 * Lays out a chat-message grid with check, sender, time and message columns, builds the matching
 * data-table columns, creates rows for chat-message nodes and adds a two-item menu that checks or
 * unchecks every row. When loading finishes or all rows are checked, the node set goes to
 * OnShowChatRTF for the transcript view; closing the view or unchecking all passes nulls instead.
 * UpdateContextMenuIndicator disables check-all when every row is checked and uncheck-all when
 * none is.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Chat;

using CommanderControlLib.Forms;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using CommanderControlLib.Views;

using Elegant.Grid;

using TarpanNET.Controls;
using Common = CommanderControlLib.Common;

namespace CommanderControlLib.NodeControls.GridControls.Chat
{
    public class Chat_MessagesColumnsGenerator : BaseGridColumnsGenerator
    {
        internal readonly DataColumn dataColumnTime;
        internal readonly DataColumn dataColumnSender;
        internal readonly DataColumn dataColumnMessage;

        internal readonly Column columnSender = new Column();
        internal readonly Column columnTime = new Column();
        internal readonly Column columnMessage = new Column();

        private ToolStripMenuItem menuItemCheckAll;
        private ToolStripMenuItem menuItemUncheckAll;

        private ContextMenuStrip contextMenu = new ContextMenuStrip();

        /// <summary>
        /// Replaces the base columns with four in a fixed order and rebuilds the data table to
        /// match. Menu items are created here with the static header texts.
        /// </summary>
        public Chat_MessagesColumnsGenerator(INode node)
            : base(node)
        {
            columns.Clear();

            columnCheck.HeaderText = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.columnCheck");
            // The check column's text style shows its cells through the checkbox viewer.
            TextCellStyle style = (TextCellStyle)columnCheck.CellStyles[typeof(TextCellStyle)];
            style.CustomContentViewerType = typeof(CheckBoxContentViewer);

            columnTime.HeaderText = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.columnTime");
            columnSender.HeaderText = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.columnSender");
            columnMessage.HeaderText = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.columnMessage");

            RestoreColumnsSizes();

            columns.AddRange(new Column[] { columnCheck, columnSender, columnTime, columnMessage });
            // The table columns below are named from DataPropertyName, so this call has to come
            // before them.
            SetColumnsDataProperties();

            table.Columns.Clear();
            dataColumnCheck = table.Columns.Add(this.columnCheck.DataPropertyName, typeof(DataValue));
            dataColumnSender = table.Columns.Add(this.columnSender.DataPropertyName, typeof(DataValue));
            dataColumnTime = table.Columns.Add(this.columnTime.DataPropertyName, typeof(DataValue));
            dataColumnMessage = table.Columns.Add(this.columnMessage.DataPropertyName, typeof(DataValue));

            menuItemCheckAll = new ToolStripMenuItem();
            menuItemCheckAll.Text = strMenuItemCheckAll;
            menuItemCheckAll.Click += new EventHandler(CheckAll);

            menuItemUncheckAll = new ToolStripMenuItem();
            menuItemUncheckAll.Text = strMenuItemUncheckAll;
            menuItemUncheckAll.Click += new EventHandler(UncheckAll);

            // Order matters: UpdateContextMenuIndicator treats item 0 as check-all and item 1 as
            // uncheck-all.
            contextMenu.Items.Add(menuItemCheckAll);
            contextMenu.Items.Add(menuItemUncheckAll);
        }

        /// <summary>
        /// Only chat-message nodes get a row; any other node yields null.
        /// </summary>
        public override BaseGridItem CreateGridItem(LanneTra.NodesLogic.INode node)
        {
            if (node is IChatMessageNode)
                return new Chat_MessageGridItem(node, this);
            return null;
        }

        /// <summary>
        /// Fixed default widths; the constructor calls this before the columns are added to the
        /// grid.
        /// </summary>
        public override void RestoreColumnsSizes()
        {
            columnCheck.Width = 32;
            columnSender.Width = 150;
            columnTime.Width = 150;
            columnMessage.Width = 600;
        }

        public override void LoadFinished(BaseView view)
        {

            base.LoadFinished(view);

            UpdateRTF();
        }

        /// <summary>
        /// Passing nulls clears the transcript view when the grid closes.
        /// </summary>
        public override void ViewClosed()
        {
            base.ViewClosed();

            Common.ExplorerManager.OnShowChatRTF(null, null);
        }

        public override void OnProcessParameters(LanneTra.NodesLogic.INode node, Dictionary<string, string> parameters)
        {
            IChatMessageNode chatMessageNode = node as IChatMessageNode;
            if (chatMessageNode != null)
            {
                Common.ExplorerManager.OnSelectChatMessage(chatMessageNode, parameters);
            }
        }

        /// <summary>
        /// Builds the transcript from every row, checked or not. The node itself is passed as the
        /// owner, as CheckAll does.
        /// </summary>
        public void UpdateRTF()
        {
            INodeCollection nodeCollection = new INodeCollection();
            foreach (Chat_MessageGridItem gridItem in this.GridItems)
            {
                nodeCollection.Add(gridItem.Node);
            }
            // Brings the menu items in line with the check states of the rows just loaded.
            UpdateContextMenuIndicator();
            Common.ExplorerManager.OnShowChatRTF(nodeCollection, this.node);
        }

        public void ShowContextMenu(Point p)
        {
            if (this.Grid != null)
            {
                contextMenu.Show(Grid.PointToScreen(p));
            }
        }

        /// <summary>
        /// Marks every row checked, redraws the grid, then shows the transcript for all rows with
        /// this node as owner. Nothing happens when no grid is attached.
        /// </summary>
        private void CheckAll(object sender, System.EventArgs e)
        {
            try
            {
                if (this.Grid != null)
                {
                    INodeCollection nodeSet = new INodeCollection();
                    foreach (Chat_MessageGridItem gridData in this.GridItems)
                    {
                        gridData.CheckDataValue.Data = true;
                        nodeSet.Add(gridData.Node);
                    }
                    Grid.Invalidate();

                    Common.ExplorerManager.OnShowChatRTF(nodeSet, node);

                    UpdateContextMenuIndicator();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Clears every check and clears the transcript by passing nulls rather than an empty set.
        /// </summary>
        private void UncheckAll(object sender, System.EventArgs e)
        {
            try
            {
                if (this.Grid != null)
                {
                    foreach (Chat_MessageGridItem gridData in this.GridItems)
                    {
                        gridData.CheckDataValue.Data = false;
                    }

                    Grid.Invalidate();

                    Common.ExplorerManager.OnShowChatRTF(null, null);

                    UpdateContextMenuIndicator();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Scans the rows and stops as soon as both a checked and an unchecked row have been seen.
        /// Example: rows true then false leave both flags false after the second row, so the loop
        /// breaks and both items are enabled. With no rows both flags stay true, and both items are
        /// disabled.
        /// </summary>
        private void UpdateContextMenuIndicator()
        {
            try
            {
                if (this.Grid != null)
                {
                    bool allUnChecked = true;
                    bool allChecked = true;

                    foreach (Chat_MessageGridItem item in this.GridItems)
                    {
                        // The cell value is cast to bool, so each row's check value must hold a
                        // boolean.
                        if (!(bool)item.CheckDataValue.Data)
                            allChecked = false;

                        if ((bool)item.CheckDataValue.Data)
                            allUnChecked = false;

                        if (!allUnChecked && !allChecked)
                            break;
                    }

                    if (allChecked)
                        contextMenu.Items[0].Enabled = false;//DISABLED
                    else
                        contextMenu.Items[0].Enabled = true;//ENABLED

                    if (allUnChecked)
                        contextMenu.Items[1].Enabled = false;//DISABLED
                    else
                        contextMenu.Items[1].Enabled = true;//ENABLED
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Header texts are read once, at type initialization, before any instance builds its menu.
        /// </summary>
        private static string strMenuItemCheckAll = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.menuItemCheckAll");
        private static string strMenuItemUncheckAll = CommanderControlLib.Common.ResourceManager.GetHeader("ChatView.menuItemUncheckAll");
    }
}
