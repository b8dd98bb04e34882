/*
 * Shows what each connected hash database linked to one indexed file's MD5 reports about that
 * file. The constructor builds a read-only two-column grid inside panelGrid. The Load event starts
 * a worker thread that walks the active case's hash databases, queries each one whose bit is set
 * in the result's ExternalLink mask, and passes each answer to the UI thread with Invoke. A
 * Wetstone database becomes one top-level group row per GroupName with a nested row per product,
 * and any other linked database becomes one group row. The shared closed flag, read and written
 * only under a lock on itself, stops the worker and the UI callbacks from touching the grid once
 * the form has closed; if nothing was found, a warning is shown and the form closes itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using LanneTra;
using LanneTra.Nodes.Hashes;
using UtilsLib.Generic;
using Elegant.Grid;

namespace CommanderControlLib.Forms
{
    public class ExternalLinkForm : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanelSplitter;
        private Button buttonClose;
        private Panel panelGrid;
        /// <summary>
        /// The result whose MD5 is looked up and whose ExternalLink bit mask chooses which
        /// databases to query; set once in the constructor.
        /// </summary>
        private IndexResultData indexResult;
        /// <summary>
        /// Worker running QueryThreadRun, kept so FormClosed can abort it if it is still running.
        /// </summary>
        private Thread queryThread;

        /// <summary>
        /// Becomes true once the form has closed. The same object is the lock for every read and
        /// write of its Value, which the worker thread and the UI thread share.
        /// </summary>
        private ObjectRef<bool> closed = new ObjectRef<bool>(false);
        /// <summary>
        /// Built and configured in the constructor rather than in InitializeComponent, then placed
        /// in panelGrid.
        /// </summary>
        private UnboundGridControl unboundGridControl = new UnboundGridControl();
        private Column columnGroup = new Column();
        private Column columnDescription = new Column();

        /// <summary>
        /// Suffix for the title of a group row whose database returned no entries; read from
        /// resources once for the class.
        /// </summary>
        private static string strMD5NotFound = Common.ResourceManager.GetMessage("MD5NotFound");

        /// <summary>
        /// Signatures used to pass worker results to the UI thread through Invoke.
        /// </summary>
        private delegate void AddResultsDelegate(TablesRootNode tablesRootNode, List<HashMd5Info> list);
        private delegate void AddWetstoneResultDelegate(List<WetstoneResultInfo> resultInfos);

        public ExternalLinkForm(IndexResultData indexResult)
        {
            this.indexResult = indexResult;
            InitializeComponent();

            // The resource header is used as a format string with the MD5 as its only argument.
            Text = string.Format(Common.ResourceManager.GetHeader("ExternalLinkForm.Title"), this.indexResult.MD5);
            Icon = Common.ImageKeeper.GetIcon("external_link");
            buttonClose.Text = Common.ResourceManager.GetHeader("Close");
            // BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the property setup, so the
            // grid and panel lay out once, after every setting is in place.
            unboundGridControl.BeginInit();
            panelGrid.SuspendLayout();
            unboundGridControl.Dock = DockStyle.Fill;
            unboundGridControl.DockRepositionExpected = false;
            unboundGridControl.FocusedCell = null;
            unboundGridControl.FullRowFocus = true;
            unboundGridControl.HeaderLeftHoveredCustomGlyphName = null;
            unboundGridControl.HeaderLeftNormalCustomGlyphName = null;
            unboundGridControl.HeaderRightHoveredCustomGlyphName = null;
            unboundGridControl.HeaderRightNormalCustomGlyphName = null;
            unboundGridControl.HorizontalScrollBarEnabled = false;
            unboundGridControl.HorizontalScrollBarHeight = -1;
            unboundGridControl.HorizontalScrollBarLargeChange = 288;
            unboundGridControl.HorizontalScrollBarMaximum = 0;
            unboundGridControl.HorizontalScrollBarSmallChange = 1;
            unboundGridControl.HorizontalScrollBarValue = 0;
            unboundGridControl.HorizontalScrollBarVisible = false;
            unboundGridControl.Location = new System.Drawing.Point(0, 0);
            unboundGridControl.Name = "unboundGridControl";
            unboundGridControl.ShowHorizontalScrollBarButtons = true;
            unboundGridControl.ShowSelectionAlways = true;
            unboundGridControl.ShowVerticalScrollBarButtons = true;
            unboundGridControl.Size = new System.Drawing.Size(292, 266);
            unboundGridControl.TabIndex = 0;
            unboundGridControl.VerticalScrollBarEnabled = false;
            unboundGridControl.VerticalScrollBarLargeChange = 1;
            unboundGridControl.VerticalScrollBarMaximum = 0;
            unboundGridControl.VerticalScrollBarSmallChange = 1;
            unboundGridControl.VerticalScrollBarValue = 0;
            unboundGridControl.VerticalScrollBarVisible = false;
            unboundGridControl.VerticalScrollBarWidth = -1;
            // Stays disabled until the first batch of results arrives; AddResults and
            // Inv_AddWetstoneResult switch it on.
            unboundGridControl.Enabled = false;
            panelGrid.Controls.Add(unboundGridControl);
            unboundGridControl.EndInit();
            panelGrid.ResumeLayout(false);


            // Turning off editing on the grid's shared text cell style makes every text cell added
            // later read-only.
            TextCellStyle cellStyle = (TextCellStyle)unboundGridControl.CellStyles[typeof(TextCellStyle)];
            cellStyle.AllowEdit = false;
            columnGroup.HeaderText = Common.ResourceManager.GetHeader("ExternalLinkForm.columnGroup");
            columnGroup.Width = 200;
            columnDescription.HeaderText = Common.ResourceManager.GetHeader("ExternalLinkForm.columnDescription");
            columnDescription.Width = 400;
            // Fixes the column order. Cells are later attached by column object, columnGroup on
            // the left and columnDescription on the right.
            unboundGridControl.Columns.AddRange(new Column[] { columnGroup, columnDescription });

            Common.SetCommonFormOptions(this);
        }

        private void ExternalLinkForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The lookups run off the UI thread so the form can appear while the databases are
                // queried. The thread starts on Load, when the window handle that the later Invoke
                // calls need already exists.
                queryThread = new Thread(QueryThreadRun);
                queryThread.Start();
            }
            catch (Exception x)
            {
                // If the thread cannot be created or started, the error is reported and the form
                // stays open with an empty, disabled grid.
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        private void ExternalLinkForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Set under the lock so any later check by the worker or a UI callback sees the
                // form as closed and skips its grid work.
                lock (closed)
                {
                    closed.Value = true;
                }
                // The thread may have finished already, or never been created if Load failed,
                // hence the null and IsAlive checks.
                if (queryThread != null && queryThread.IsAlive)
                {
                    queryThread.Abort();
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        private void QueryThreadRun()
        {
            try
            {
                // Records whether anything was handed to the UI. It stays false when no connected
                // database is linked and every Wetstone query returned null.
                bool flag = false;
                Common.Model.ActiveCase.HashesRootNode.Read();
                foreach (DatabaseRootNode databaseRootNode in Common.Model.ActiveCase.HashesRootNode.Nodes)
                {
                    // Disconnected databases are skipped without being queried.
                    if (!databaseRootNode.IsConnected)
                    {
                        continue;
                    }
                    if (databaseRootNode is WetstoneRootNode)
                    {
                        List<WetstoneResultInfo> resultInfos = null;

                        WetstoneRootNode wetstoneRootNode = databaseRootNode as WetstoneRootNode;
                        // Shift binds tighter than &, so this tests bit AttachedHash.Id of
                        // ExternalLink. For example, Id 3 gives mask 8, and ExternalLink 10 (bits
                        // 1 and 3) yields 8, so this database is queried.
                        if ((1 << wetstoneRootNode.AttachedHash.Id & indexResult.ExternalLink) != 0)
                        {
                            resultInfos = wetstoneRootNode.GetResultInfo(indexResult.MD5);
                        }
                        // Checked after the possibly slow query and before Invoke, so nothing is
                        // sent to a form that closed in the meantime. The break ends the whole
                        // loop, and the check after the loop then returns.
                        lock (closed)
                        {
                            if (closed.Value) break;
                        }
                        // A null here, whether the query was skipped or GetResultInfo returned
                        // null, adds nothing and leaves flag unchanged.
                        if (resultInfos != null)
                        {
                            flag = true;
                            Invoke(new AddWetstoneResultDelegate(Inv_AddWetstoneResult), resultInfos);
                        }
                        // Wetstone databases never fall through to the tables lookup below.
                        continue;

                    }

                    // The same bit test as above, for the remaining databases, which are then cast
                    // to TablesRootNode.
                    if ((indexResult.ExternalLink & (1 << databaseRootNode.AttachedHash.Id)) <= 0)
                    {
                        continue;
                    }
                    List<HashMd5Info> list = ((TablesRootNode)databaseRootNode).GetMD5Info(indexResult.MD5);
                    lock (closed)
                    {
                        if (closed.Value)
                            break;
                    }
                    
                    // Set even for an empty list, because AddResults still shows a group row that
                    // marks the MD5 as not found.
                    flag = true;
                    // Invoke blocks until the UI thread has added the rows, so groups appear in
                    // database order and the worker never runs ahead of the grid.
                    Invoke(new AddResultsDelegate(AddResults), databaseRootNode, list);
                }
                // A form that has already closed gets no warning message.
                lock (closed)
                {
                    if (closed.Value)
                        return;
                }

                // No database produced anything to show, so the user is told and the form closes
                // itself.
                if (!flag)
                {
                    Invoke(new ThreadStart(Inv_ShowMessage));
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        private void AddResults(TablesRootNode tablesRootNode, List<HashMd5Info> list)
        {
            try
            {
                // The form may have closed between the worker's own check and this call running on
                // the UI thread.
                lock (closed)
                {
                    if (closed.Value)
                        return;
                }

                GroupRow groupRow = null;
                try
                {
                    unboundGridControl.BeginUpdate();
                    // Created collapsed, and expanded only after the update batch has ended and
                    // the row is in the grid.
                    groupRow = unboundGridControl.NewGroupRow();
                    groupRow.Expanded = false;
                    groupRow.Text = tablesRootNode.Name;
                    // Each entry becomes one child row, with Group in the left column and
                    // Description in the right.
                    if (list.Count > 0)
                    {
                        foreach (HashMd5Info hashMd5Info in list)
                        {
                            DataRow newDataRow = unboundGridControl.NewDataRow();
                            newDataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue =
                                hashMd5Info.Group;
                            newDataRow.AddNewCell(typeof (TextCell), columnDescription).DataValue =
                                hashMd5Info.Description;
                            groupRow.Rows.Add(newDataRow);
                        }
                    }
                    else
                    {
                        // An empty list still produces a row, titled with the database name, a
                        // dash and the not-found message.
                        groupRow.Text = string.Format("{0} - {1}", tablesRootNode.Name, strMD5NotFound);
                    }
                    unboundGridControl.Rows.Add(groupRow);
                }
                finally
                {
                    // Runs even if building the rows throws, so the grid never stays inside an
                    // update batch, and it enables the grid from the first result on.
                    unboundGridControl.EndUpdate();
                    unboundGridControl.Enabled = true;
                }
                if (groupRow != null)
                {
                    groupRow.Expanded = true;
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        private void Inv_ShowMessage()
        {
            try
            {
                // Owned by this form so the message box stays in front of it.
                MessageBox.Show(this, Common.ResourceManager.GetMessage("NoLinkedMD5sFound"),
                    Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Close raises FormClosed, which sets closed. This runs while the worker is still
                // waiting inside Invoke.
                Close();
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }

        private void Inv_AddWetstoneResult(List<WetstoneResultInfo> resultInfos)
        {
            try
            {
                // The same closed check as in AddResults, for the same reason.
                lock (closed)
                {
                    if (closed.Value)
                        return;
                }

                // Enabled before the rows are built, unlike in AddResults; the finally block below
                // sets it again.
                unboundGridControl.Enabled = true;
                // Relabels the left column for the property-name rows added here. The header stays
                // changed for any results added later.
                columnGroup.HeaderText = Common.ResourceManager.GetHeader("ExternalLinkForm.columnName");
                // Null or empty results add no rows; only the enabled grid and the new header
                // remain.
                if (resultInfos != null && resultInfos.Count > 0)
                {
                    GroupRow groupRow = null;
                    // Maps each GroupName to its top-level row so results with the same name share
                    // it. For results A in G1, B in G2 and C in G1, the grid gets G1 holding A and
                    // C, and G2 holding B.
                    Dictionary<string, GroupRow> dictionary = new Dictionary<string, GroupRow>();
                    try
                    {
                        unboundGridControl.BeginUpdate();
                        foreach (WetstoneResultInfo wetstoneResultInfo in resultInfos)
                        {
                            // The first result with a given name creates its group row, and later
                            // ones reuse it through groupRow.
                            if (!dictionary.TryGetValue(wetstoneResultInfo.GroupName, out groupRow))
                            {
                                groupRow = unboundGridControl.NewGroupRow();
                                groupRow.Expanded = false;
                                groupRow.Text = wetstoneResultInfo.GroupName;
                                dictionary.Add(wetstoneResultInfo.GroupName, groupRow);
                            }

                            //Создание внешнего вида результата поиска в БД
                            var dataRow = unboundGridControl.NewDataRow();
                            // Each result gets its own nested group row, titled with its product
                            // name and holding seven label and value rows.
                            var groupRow2 = unboundGridControl.NewGroupRow();
                            groupRow2.Expanded = false;
                            groupRow2.Text = wetstoneResultInfo.ProductName;

                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnFileName");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.FileName;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnName");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.ProductName;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnVersion");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.ProductVersion;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnSystem");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.OpSystem;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnManufacturer");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.Manufacturer;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnHomepage");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.Homepage;
                            groupRow2.Rows.Add(dataRow);

                            dataRow = unboundGridControl.NewDataRow();
                            dataRow.AddNewCell(typeof(TextCell), columnGroup).DataValue = Common.ResourceManager.GetHeader("WetstonePropertiesForm.columnDescription");
                            dataRow.AddNewCell(typeof(TextCell), columnDescription).DataValue = wetstoneResultInfo.ProductDescription;
                            groupRow2.Rows.Add(dataRow);

                            // Looks the group row up again; it is the same row that the
                            // TryGetValue above found or added.
                            dictionary.TryGetValue(wetstoneResultInfo.GroupName, out groupRow);
                            groupRow.Rows.Add(groupRow2);

                            groupRow2.Expanded = true;
                        }

                        // Top-level rows enter the grid only after every result has been placed in
                        // them.
                        foreach (KeyValuePair<string, GroupRow> keyValuePair in dictionary)
                        {
                            unboundGridControl.Rows.Add(keyValuePair.Value);
                        }
                    }
                    finally
                    {
                        unboundGridControl.EndUpdate();
                        unboundGridControl.Enabled = true;
                    }
                    // Expanded after EndUpdate, since they were created collapsed.
                    foreach (KeyValuePair<string, GroupRow> keyValuePair2 in dictionary)
                    {
                        keyValuePair2.Value.Expanded = true;
                    }
                }
            }
            catch (Exception x)
            {
                Common.ExplorerManager.OnProcessException(x);
            }
        }
        
        /// <summary>
        /// Disposes the designer components, if there are any, then lets Form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelSplitter = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.panelGrid = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSplitter
            // 
            this.tableLayoutPanelSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelSplitter.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanelSplitter.ColumnCount = 1;
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Location = new System.Drawing.Point(8, 268);
            this.tableLayoutPanelSplitter.Name = "tableLayoutPanelSplitter";
            this.tableLayoutPanelSplitter.RowCount = 1;
            this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Size = new System.Drawing.Size(594, 2);
            this.tableLayoutPanelSplitter.TabIndex = 11;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonClose.Location = new System.Drawing.Point(526, 277);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 10;
            this.buttonClose.Text = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // panelGrid
            // 
            this.panelGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelGrid.Location = new System.Drawing.Point(8, 8);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new System.Drawing.Size(592, 251);
            this.panelGrid.TabIndex = 12;
            // 
            // ExternalLinkForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(609, 312);
            this.Controls.Add(this.panelGrid);
            this.Controls.Add(this.tableLayoutPanelSplitter);
            this.Controls.Add(this.buttonClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(342, 259);
            this.Name = "ExternalLinkForm";
            this.ShowInTaskbar = false;
            this.Text = "ExternalLinkForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExternalLinkForm_FormClosed);
            this.Load += new System.EventHandler(this.ExternalLinkForm_Load);
            this.ResumeLayout(false);

        }

        #endregion
  

    }
}
