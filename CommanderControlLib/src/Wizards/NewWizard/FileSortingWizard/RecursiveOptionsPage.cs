/*
 * A wizard page that edits one IndexingOptions object: LoadSettings copies it into checkboxes,
 * SetOptions lines up one dependent box, and FillData writes the boxes back into the same object.
 * Plugin boxes are matched by their Name against SkipPluginsList, where checked means the plugin
 * is used. The archive skip boxes are matched by their int Tag against SkipSpecificTypeList, where
 * checked means the type is skipped. The deep-enumerate box enables or disables both groups and
 * raises DeepEnumerateChanged. The storage and archive plugin boxes enable or disable the skip
 * boxes that depend on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using IndexingOptions = LanneTra.Tasks.Storage.IndexTask.IndexingOptions;

namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{

    public class RecursiveOptionsPage : BasePage, IDeepEnumerateChangeNotifier
    {
        #region Controls
        private IContainer components;
        private CheckBox bat_plugin;
        private CheckBox storage_plugin;
        private CheckBox archive_plugin;
        private CheckBox eudora_plugin;
        private CheckBox aol_import;
        private CheckBox nsf_import_new;
        private CheckBox pst_import;
        private CheckBox edb_import;
        private GroupBox emailGroup;
        private GroupBox otherGroup;
        private CheckBox checkBoxDeepEnumerate;
        private CheckBox cbSkipMSIFiles;
        private CheckBox cbSkipCHMFiles;
        private CheckBox cbSkipCABFiles;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox cbSkipOLEUnknown;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private CheckBox dbx_import;
        private CheckBox eml_plugin;
        private CheckBox emx_plugin;


        #endregion


        /// <summary>
        /// Held from the constructor; LoadSettings reads it and FillData writes it.
        /// </summary>
        private IndexingOptions indexingOptions;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.bat_plugin = new System.Windows.Forms.CheckBox();
            this.storage_plugin = new System.Windows.Forms.CheckBox();
            this.archive_plugin = new System.Windows.Forms.CheckBox();
            this.eudora_plugin = new System.Windows.Forms.CheckBox();
            this.aol_import = new System.Windows.Forms.CheckBox();
            this.nsf_import_new = new System.Windows.Forms.CheckBox();
            this.pst_import = new System.Windows.Forms.CheckBox();
            this.edb_import = new System.Windows.Forms.CheckBox();
            this.emailGroup = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.otherGroup = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbSkipCHMFiles = new System.Windows.Forms.CheckBox();
            this.cbSkipOLEUnknown = new System.Windows.Forms.CheckBox();
            this.cbSkipMSIFiles = new System.Windows.Forms.CheckBox();
            this.cbSkipCABFiles = new System.Windows.Forms.CheckBox();
            this.checkBoxDeepEnumerate = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.dbx_import = new System.Windows.Forms.CheckBox();
            this.emx_plugin = new System.Windows.Forms.CheckBox();
            this.eml_plugin = new System.Windows.Forms.CheckBox();
            this.emailGroup.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.otherGroup.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // bat_plugin
            // 
            this.bat_plugin.Checked = true;
            this.bat_plugin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.bat_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bat_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bat_plugin.Location = new System.Drawing.Point(131, 27);
            this.bat_plugin.Name = "bat_plugin";
            this.bat_plugin.Size = new System.Drawing.Size(122, 18);
            this.bat_plugin.TabIndex = 44;
            this.bat_plugin.Text = "bat_plugin";
            this.bat_plugin.UseVisualStyleBackColor = true;
            // 
            // storage_plugin
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.storage_plugin, 4);
            this.storage_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.storage_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.storage_plugin.Location = new System.Drawing.Point(3, 75);
            this.storage_plugin.Name = "storage_plugin";
            this.storage_plugin.Size = new System.Drawing.Size(380, 18);
            this.storage_plugin.TabIndex = 42;
            this.storage_plugin.Text = "storage_plugin";
            this.storage_plugin.UseVisualStyleBackColor = true;
            this.storage_plugin.CheckedChanged += new System.EventHandler(this.storage_plugin_CheckedChanged);
            // 
            // archive_plugin
            // 
            this.archive_plugin.Checked = true;
            this.archive_plugin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel1.SetColumnSpan(this.archive_plugin, 4);
            this.archive_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.archive_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.archive_plugin.Location = new System.Drawing.Point(3, 3);
            this.archive_plugin.Name = "archive_plugin";
            this.archive_plugin.Size = new System.Drawing.Size(380, 18);
            this.archive_plugin.TabIndex = 38;
            this.archive_plugin.Text = "archive_plugin";
            this.archive_plugin.UseVisualStyleBackColor = true;
            this.archive_plugin.CheckedChanged += new System.EventHandler(this.archive_plugin_CheckedChanged);
            // 
            // eudora_plugin
            // 
            this.eudora_plugin.Checked = true;
            this.eudora_plugin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.eudora_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eudora_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.eudora_plugin.Location = new System.Drawing.Point(259, 27);
            this.eudora_plugin.Name = "eudora_plugin";
            this.eudora_plugin.Size = new System.Drawing.Size(124, 18);
            this.eudora_plugin.TabIndex = 35;
            this.eudora_plugin.Text = "eudora_plugin";
            this.eudora_plugin.UseVisualStyleBackColor = true;
            // 
            // aol_import
            // 
            this.aol_import.Checked = true;
            this.aol_import.CheckState = System.Windows.Forms.CheckState.Checked;
            this.aol_import.Dock = System.Windows.Forms.DockStyle.Fill;
            this.aol_import.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.aol_import.Location = new System.Drawing.Point(3, 27);
            this.aol_import.Name = "aol_import";
            this.aol_import.Size = new System.Drawing.Size(122, 18);
            this.aol_import.TabIndex = 43;
            this.aol_import.Text = "aol_import";
            this.aol_import.UseVisualStyleBackColor = true;
            // 
            // nsf_import_new
            // 
            this.nsf_import_new.Checked = true;
            this.nsf_import_new.CheckState = System.Windows.Forms.CheckState.Checked;
            this.nsf_import_new.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nsf_import_new.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.nsf_import_new.Location = new System.Drawing.Point(259, 3);
            this.nsf_import_new.Name = "nsf_import_new";
            this.nsf_import_new.Size = new System.Drawing.Size(124, 18);
            this.nsf_import_new.TabIndex = 40;
            this.nsf_import_new.Text = "nsf_import_new";
            this.nsf_import_new.UseVisualStyleBackColor = true;
            // 
            // pst_import
            // 
            this.pst_import.Checked = true;
            this.pst_import.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pst_import.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pst_import.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pst_import.Location = new System.Drawing.Point(131, 3);
            this.pst_import.Name = "pst_import";
            this.pst_import.Size = new System.Drawing.Size(122, 18);
            this.pst_import.TabIndex = 39;
            this.pst_import.Text = "pst_import";
            this.pst_import.UseVisualStyleBackColor = true;
            // 
            // edb_import
            // 
            this.edb_import.Checked = true;
            this.edb_import.CheckState = System.Windows.Forms.CheckState.Checked;
            this.edb_import.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edb_import.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.edb_import.Location = new System.Drawing.Point(3, 3);
            this.edb_import.Name = "edb_import";
            this.edb_import.Size = new System.Drawing.Size(122, 18);
            this.edb_import.TabIndex = 34;
            this.edb_import.Text = "edb_import";
            this.edb_import.UseVisualStyleBackColor = true;
            // 
            // emailGroup
            // 
            this.emailGroup.AutoSize = true;
            this.emailGroup.Controls.Add(this.tableLayoutPanel2);
            this.emailGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailGroup.Location = new System.Drawing.Point(14, 42);
            this.emailGroup.Margin = new System.Windows.Forms.Padding(14, 3, 14, 3);
            this.emailGroup.Name = "emailGroup";
            this.emailGroup.Size = new System.Drawing.Size(392, 91);
            this.emailGroup.TabIndex = 46;
            this.emailGroup.TabStop = false;
            this.emailGroup.Text = "emailGroup";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel2.Controls.Add(this.eudora_plugin, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.aol_import, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.bat_plugin, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.dbx_import, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.edb_import, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.pst_import, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.nsf_import_new, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.eml_plugin, 2, 2);
            this.tableLayoutPanel2.Controls.Add(this.emx_plugin, 1, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(386, 72);
            this.tableLayoutPanel2.TabIndex = 45;
            // 
            // otherGroup
            // 
            this.otherGroup.Controls.Add(this.tableLayoutPanel1);
            this.otherGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.otherGroup.Location = new System.Drawing.Point(14, 139);
            this.otherGroup.Margin = new System.Windows.Forms.Padding(14, 3, 14, 3);
            this.otherGroup.Name = "otherGroup";
            this.otherGroup.Size = new System.Drawing.Size(392, 181);
            this.otherGroup.TabIndex = 47;
            this.otherGroup.TabStop = false;
            this.otherGroup.Text = "otherGroup";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.cbSkipCHMFiles, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.storage_plugin, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.archive_plugin, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbSkipOLEUnknown, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.cbSkipMSIFiles, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbSkipCABFiles, 2, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(386, 162);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cbSkipCHMFiles
            // 
            this.cbSkipCHMFiles.Checked = true;
            this.cbSkipCHMFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSkipCHMFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSkipCHMFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbSkipCHMFiles.Location = new System.Drawing.Point(23, 51);
            this.cbSkipCHMFiles.Name = "cbSkipCHMFiles";
            this.cbSkipCHMFiles.Size = new System.Drawing.Size(167, 18);
            this.cbSkipCHMFiles.TabIndex = 45;
            this.cbSkipCHMFiles.Text = "cbSkipCHMFiles";
            this.cbSkipCHMFiles.UseVisualStyleBackColor = true;
            // 
            // cbSkipOLEUnknown
            // 
            this.cbSkipOLEUnknown.Checked = true;
            this.cbSkipOLEUnknown.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel1.SetColumnSpan(this.cbSkipOLEUnknown, 2);
            this.cbSkipOLEUnknown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSkipOLEUnknown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbSkipOLEUnknown.Location = new System.Drawing.Point(23, 99);
            this.cbSkipOLEUnknown.Name = "cbSkipOLEUnknown";
            this.cbSkipOLEUnknown.Size = new System.Drawing.Size(340, 18);
            this.cbSkipOLEUnknown.TabIndex = 45;
            this.cbSkipOLEUnknown.Text = "cbSkipOLEUnknown";
            this.cbSkipOLEUnknown.UseVisualStyleBackColor = true;
            // 
            // cbSkipMSIFiles
            // 
            this.cbSkipMSIFiles.AutoSize = true;
            this.cbSkipMSIFiles.Checked = true;
            this.cbSkipMSIFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSkipMSIFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSkipMSIFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbSkipMSIFiles.Location = new System.Drawing.Point(23, 27);
            this.cbSkipMSIFiles.Name = "cbSkipMSIFiles";
            this.cbSkipMSIFiles.Size = new System.Drawing.Size(167, 18);
            this.cbSkipMSIFiles.TabIndex = 45;
            this.cbSkipMSIFiles.Text = "cbSkipMSIFiles";
            this.cbSkipMSIFiles.UseVisualStyleBackColor = true;
            // 
            // cbSkipCABFiles
            // 
            this.cbSkipCABFiles.AutoSize = true;
            this.cbSkipCABFiles.Checked = true;
            this.cbSkipCABFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSkipCABFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSkipCABFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbSkipCABFiles.Location = new System.Drawing.Point(196, 27);
            this.cbSkipCABFiles.Name = "cbSkipCABFiles";
            this.cbSkipCABFiles.Size = new System.Drawing.Size(167, 18);
            this.cbSkipCABFiles.TabIndex = 45;
            this.cbSkipCABFiles.Text = "cbSkipCABFiles";
            this.cbSkipCABFiles.UseVisualStyleBackColor = true;
            // 
            // checkBoxDeepEnumerate
            // 
            this.checkBoxDeepEnumerate.AutoSize = true;
            this.checkBoxDeepEnumerate.Location = new System.Drawing.Point(14, 14);
            this.checkBoxDeepEnumerate.Margin = new System.Windows.Forms.Padding(14, 14, 2, 2);
            this.checkBoxDeepEnumerate.Name = "checkBoxDeepEnumerate";
            this.checkBoxDeepEnumerate.Padding = new System.Windows.Forms.Padding(3);
            this.checkBoxDeepEnumerate.Size = new System.Drawing.Size(157, 23);
            this.checkBoxDeepEnumerate.TabIndex = 48;
            this.checkBoxDeepEnumerate.Text = "checkBoxDeepEnumerate";
            this.checkBoxDeepEnumerate.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.checkBoxDeepEnumerate, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.otherGroup, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.emailGroup, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(420, 323);
            this.tableLayoutPanel3.TabIndex = 49;
            // 
            // dbx_import
            // 
            this.dbx_import.Checked = true;
            this.dbx_import.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dbx_import.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbx_import.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.dbx_import.Location = new System.Drawing.Point(3, 51);
            this.dbx_import.Name = "dbx_import";
            this.dbx_import.Size = new System.Drawing.Size(122, 18);
            this.dbx_import.TabIndex = 36;
            this.dbx_import.Text = "dbx_import";
            this.dbx_import.UseVisualStyleBackColor = true;
            // 
            // emx_plugin
            // 
            this.emx_plugin.Checked = true;
            this.emx_plugin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.emx_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emx_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.emx_plugin.Location = new System.Drawing.Point(131, 51);
            this.emx_plugin.Name = "emx_plugin";
            this.emx_plugin.Size = new System.Drawing.Size(122, 18);
            this.emx_plugin.TabIndex = 41;
            this.emx_plugin.Text = "emx_plugin";
            this.emx_plugin.UseVisualStyleBackColor = true;
            // 
            // eml_plugin
            // 
            this.eml_plugin.Checked = true;
            this.eml_plugin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.eml_plugin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eml_plugin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.eml_plugin.Location = new System.Drawing.Point(259, 51);
            this.eml_plugin.Name = "eml_plugin";
            this.eml_plugin.Size = new System.Drawing.Size(124, 18);
            this.eml_plugin.TabIndex = 37;
            this.eml_plugin.Text = "eml_plugin";
            this.eml_plugin.UseVisualStyleBackColor = true;
            // 
            // RecursiveOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel3);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "RecursiveOptionsPage";
            this.Size = new System.Drawing.Size(420, 323);
            this.emailGroup.ResumeLayout(false);
            this.emailGroup.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.otherGroup.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Constructor

        public RecursiveOptionsPage(ref IndexingOptions indexingOptions)
        {
            InitializeComponent();
            // The options are only stored here, so until LoadSettings runs the boxes show the
            // designer defaults: every box is checked except storage_plugin and
            // checkBoxDeepEnumerate.
            this.indexingOptions = indexingOptions;
            HeaderTitle = Common.ResourceManager.GetHeaderExt("FileSortingWizard.RecursiveOptionsPage.HeaderTitle");
            HeaderText = Common.ResourceManager.GetHeaderExt("FileSortingWizard.RecursiveOptionsPage.HeaderText");
            ListViewItemText = Common.ResourceManager.GetHeader("FileSortingWizard.RecursiveOptionsPage.ListViewItemText");

            // The checkbox Name is the plugin key written to SkipPluginsList, so renaming a
            // control in the designer changes which plugin is skipped and breaks matching against
            // saved options.
            allInternalCheckboxes = new List<CheckBox> {
                                                           edb_import, pst_import, nsf_import_new, aol_import, bat_plugin, dbx_import, 
                                                           eudora_plugin, eml_plugin, emx_plugin,
                                                           archive_plugin, storage_plugin
                                                       };

            // Each archive skip box carries its detected-type code in Tag; LoadSettings and
            // FillData only read or write SkipSpecificTypeList for boxes whose Tag is an int, and
            // trace any other box.
            cbSkipCHMFiles.Tag = (int) IndexComparator.DETECTED_TYPES.CHM_FILES;
            cbSkipCABFiles.Tag = (int) IndexComparator.DETECTED_TYPES.CAB_FILES;
            cbSkipMSIFiles.Tag = (int) IndexComparator.DETECTED_TYPES.MSI_FILES;

            archiveCheckboxes = new List<CheckBox>
                                {
                                    cbSkipCABFiles,
                                    cbSkipCHMFiles,
                                    cbSkipMSIFiles,
                                };

            Common.GetHeaderFromResources("IndexingOptionsForm.", checkBoxDeepEnumerate);
            Common.GetHeaderFromResources("FileSortingWizard.RecursiveOptionsPage.", cbSkipOLEUnknown, emailGroup, otherGroup);
            Common.GetHeaderFromResources("IndexingOptionsForm.", allInternalCheckboxes.ToArray());
            Common.GetHeaderFromResources("IndexingOptionsForm.", archiveCheckboxes.ToArray());

            // The designer leaves this box unchecked, so the manual call below leaves both groups
            // disabled until LoadSettings sets DeepEnumerate to true.
            checkBoxDeepEnumerate.CheckedChanged += new EventHandler(checkBoxDeepEnumerate_CheckedChanged);
            // Called once by hand so the groups' Enabled state matches the designer value before
            // any load, and listeners hear the starting value.
            checkBoxDeepEnumerate_CheckedChanged(this, null);
            
            // Though hidden, its boxes still take part in LoadSettings and FillData, so the
            // archive, storage, type and OLE settings go from the options to the boxes and back
            // without the user seeing them.
            otherGroup.Visible = false;

            // Moves the edb and nsf boxes into the row-2 cells held by emx_plugin and eml_plugin,
            // so the two boxes hidden below sit at the end of the grid and the visible ones close
            // up at the top. This must run after InitializeComponent, since GetControlFromPosition
            // needs the designer layout.
            SwapControls(edb_import, tableLayoutPanel2.GetControlFromPosition(1, 2), tableLayoutPanel2);
            // Designer row 0 is edb, pst, nsf and row 2 is dbx, emx, eml. The first swap puts emx
            // at (0,0) and edb at (1,2), and this swap puts eml at (2,0) and nsf at (2,2), so row
            // 0 becomes emx, pst, eml.
            SwapControls(nsf_import_new, tableLayoutPanel2.GetControlFromPosition(2, 2), tableLayoutPanel2);

            // These boxes stay in allInternalCheckboxes, so their Checked value still decides
            // whether edb_import and nsf_import_new are written to SkipPluginsList.
            edb_import.Visible = false;
            nsf_import_new.Visible = false;
        }

        /// <summary>
        /// Removes both controls before re-adding them, because adding a control to an occupied
        /// cell would not place it there.
        /// </summary>
        private static void SwapControls(Control firstControl, Control secondControl, TableLayoutPanel panel)
        {
            // Both cells are read before either control is removed, because each control is later
            // re-added at the other's cell.
            TableLayoutPanelCellPosition firstControlPosition = panel.GetCellPosition(firstControl);
            TableLayoutPanelCellPosition secondControlPosition = panel.GetCellPosition(secondControl);
            panel.Controls.Remove(firstControl);
            panel.Controls.Remove(secondControl);

            panel.Controls.Add(secondControl, firstControlPosition.Column, firstControlPosition.Row);
            panel.Controls.Add(firstControl, secondControlPosition.Column, secondControlPosition.Row);
        }

        private void checkBoxDeepEnumerate_CheckedChanged(object sender, EventArgs eArgs)
        {
            try {
                // When deep scanning is off, every mail and container option is disabled but keeps
                // its checked state, so FillData still saves it.
                emailGroup.Enabled = otherGroup.Enabled = checkBoxDeepEnumerate.Checked;
                // Raised only when a handler is attached. During the constructor's own call none
                // can be attached yet, so a listener first hears a value when the box next
                // changes.
                if (DeepEnumerateChanged != null) {
                    DeepEnumerateChanged(checkBoxDeepEnumerate.Checked);
                }
            } catch (Exception ex) {
                // Exceptions are handed to ExplorerManager instead of escaping the WinForms event;
                // the other two handlers do the same.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Setting Checked on a box raises its CheckedChanged only when the value changes. For
        /// example, if "storage_plugin" is missing from SkipPluginsList, storage_plugin goes from
        /// unchecked to checked and its handler enables cbSkipOLEUnknown.
        /// </summary>
        public override void LoadSettings()
        {
            checkBoxDeepEnumerate.Checked = indexingOptions.DeepEnumerate;

            foreach (CheckBox checkBox in allInternalCheckboxes) {
                // A checked box means the plugin is in use, so it is the plugin's absence from
                // SkipPluginsList that sets it.
                checkBox.Checked = !indexingOptions.SkipPluginsList.Contains(checkBox.Name);
            }

            foreach (CheckBox checkBox in archiveCheckboxes) {
                // The constructor gives every box in archiveCheckboxes an int Tag, so the trace
                // branch is reached only if a box is added without one.
                if (checkBox.Tag != null && checkBox.Tag is int) {
                    // Here, unlike the plugin boxes, checked means skip: the box is on when the
                    // type is in SkipSpecificTypeList.
                    checkBox.Checked = indexingOptions.SkipSpecificTypeList.Contains((int) checkBox.Tag);
                } else {
                    Trace.Write("Tag value of Checkbox - " + checkBox.Name + " must be the value of detected type");
                }
            }
            // Checked means unknown OLE content is skipped, the same sense as the archive type
            // boxes.
            cbSkipOLEUnknown.Checked = indexingOptions.SkipUnknownOLE;
        }

        /// <summary>
        /// Writes the page state back into the shared options object passed to the constructor.
        /// </summary>
        public override void FillData()
        {
            indexingOptions.DeepEnumerate = checkBoxDeepEnumerate.Checked;

            var plugins = new List<string>();
            // These plugins have no checkbox and are always added, so they are skipped whatever
            // the user picks.
            foreach (string anyWayPlugin in SkipAnyWayPlugins) {
                plugins.Add(anyWayPlugin);
            }

            // For example, if only pst_import and bat_plugin are unchecked, the list becomes
            // miranda_import, ie_cache_plugin, registry_plugin, pst_import, bat_plugin, following
            // the order of allInternalCheckboxes.
            foreach (CheckBox checkBox in allInternalCheckboxes) {
                if (!checkBox.Checked) {
                    plugins.Add(checkBox.Name);
                }
            }

            // Only the three tagged types are added or removed; any other entries already in
            // SkipSpecificTypeList are left as they are. The Contains check keeps a type from
            // being added twice.
            foreach (CheckBox checkBox in archiveCheckboxes) {
                if (checkBox.Tag != null && checkBox.Tag is int) {
                    if (checkBox.Checked) {
                        if (!indexingOptions.SkipSpecificTypeList.Contains((int) checkBox.Tag)) {
                            indexingOptions.SkipSpecificTypeList.Add((int) checkBox.Tag);
                        }
                    } else {
                        indexingOptions.SkipSpecificTypeList.Remove((int) checkBox.Tag);
                    }
                } else {
                    Trace.Write("Tag value of Checkbox - " + checkBox.Name + " must be the value of detected type");
                }
            }

            // Replaces the whole list rather than merging it, so a plugin name not covered by the
            // checkboxes or SkipAnyWayPlugins is dropped on save.
            indexingOptions.SkipPluginsList = plugins;

            indexingOptions.SkipUnknownOLE = cbSkipOLEUnknown.Checked;
        }

        /// <summary>
        /// Only the OLE box needs this. storage_plugin starts unchecked, so if it loads unchecked
        /// no event fires and cbSkipOLEUnknown keeps its default Enabled state. archive_plugin
        /// starts checked with its boxes enabled, so its default already agrees with its state.
        /// </summary>
        public override void SetOptions()
        {
            // Brings the OLE option in line with storage_plugin after settings load, since setting
            // Checked to an unchanged value raises no CheckedChanged.
            cbSkipOLEUnknown.Enabled = storage_plugin.Checked;
        }

        /// <summary>
        /// Written into every SkipPluginsList by FillData. No checkbox has these names, so
        /// LoadSettings never reads them back.
        /// </summary>
        public static string[] SkipAnyWayPlugins = new[] {
                                                             "miranda_import", "ie_cache_plugin", "registry_plugin"
                                                         };

        /// <summary>
        /// Raised with the new Checked value of the deep-enumerate box.
        /// </summary>
        public event OptionChanged DeepEnumerateChanged;
        /// <summary>
        /// The list order is the order in which unchecked plugin names are appended in FillData.
        /// </summary>
        private List<CheckBox> allInternalCheckboxes;
        private List<CheckBox> archiveCheckboxes;

        /// <summary>
        /// A disabled OLE box keeps its Checked value, and FillData still saves it to
        /// SkipUnknownOLE.
        /// </summary>
        private void storage_plugin_CheckedChanged(object sender, EventArgs eArgs)
        {
            try {
                cbSkipOLEUnknown.Enabled = storage_plugin.Checked;
            } catch (Exception ex) {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// InitializeComponent sets archive_plugin checked before it attaches this handler, so the
        /// handler does not run at construction. The three skip boxes start enabled, which agrees
        /// with that checked state.
        /// </summary>
        private void archive_plugin_CheckedChanged(object sender, EventArgs eArgs)
        {
            try {
                // The CHM, MSI and CAB skip choices only apply while the archive plugin is
                // enabled.
                cbSkipCHMFiles.Enabled = cbSkipMSIFiles.Enabled = cbSkipCABFiles.Enabled = archive_plugin.Checked;
            } catch (Exception ex) {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
