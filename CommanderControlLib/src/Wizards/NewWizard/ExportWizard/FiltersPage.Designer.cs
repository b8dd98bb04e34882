namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    partial class FiltersPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.FiltersTabControl = new System.Windows.Forms.TabControl();
            this.tabPageCommon = new System.Windows.Forms.TabPage();
            this.tlpWholeCommon = new System.Windows.Forms.TableLayoutPanel();
            this.cbUseFilters = new System.Windows.Forms.CheckBox();
            this.gbTextSearch = new System.Windows.Forms.GroupBox();
            this.tlpTextSearch = new System.Windows.Forms.TableLayoutPanel();
            this.labelNOTE = new System.Windows.Forms.Label();
            this.buttonBrowseLocale = new System.Windows.Forms.Button();
            this.comboBoxLocale = new System.Windows.Forms.ComboBox();
            this.buttonBrowseCodePage = new System.Windows.Forms.Button();
            this.comboBoxCodePage = new System.Windows.Forms.ComboBox();
            this.buttonLoadWords = new System.Windows.Forms.Button();
            this.cbMatchCase = new System.Windows.Forms.CheckBox();
            this.cbWholeWord = new System.Windows.Forms.CheckBox();
            this.labelSearchText = new System.Windows.Forms.Label();
            this.labelLocale = new System.Windows.Forms.Label();
            this.panelForSearchText = new System.Windows.Forms.Panel();
            this.labelCodePage = new System.Windows.Forms.Label();
            this.gbHexSearch = new System.Windows.Forms.GroupBox();
            this.tlplHexSearch = new System.Windows.Forms.TableLayoutPanel();
            this.panelForSearchHex = new System.Windows.Forms.Panel();
            this.checkBoxSearchHex = new System.Windows.Forms.CheckBox();
            this.labelHex = new System.Windows.Forms.Label();
            this.tabPageTextScope = new System.Windows.Forms.TabPage();
            this.checkBoxNEMX_Anywhere = new System.Windows.Forms.CheckBox();
            this.groupBoxNEMX_SenderAndRec = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelNEMX_Rec = new System.Windows.Forms.Panel();
            this.panelNEMX_Sender = new System.Windows.Forms.Panel();
            this.cbNEMX_ToFilter = new System.Windows.Forms.CheckBox();
            this.cbNEMX_BccFilter = new System.Windows.Forms.CheckBox();
            this.cbNEMX_CcFilter = new System.Windows.Forms.CheckBox();
            this.cbNEMX_SenderFromFilter = new System.Windows.Forms.CheckBox();
            this.groupBoxNEMX_FilterTextScope = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_NEMX_FilterTextScope = new System.Windows.Forms.TableLayoutPanel();
            this.cbNEMX_Subject = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Body = new System.Windows.Forms.CheckBox();
            this.cbNEMX_SenderFrom = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Headers = new System.Windows.Forms.CheckBox();
            this.cbNEMX_RawHTML = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Contacts = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Calendar = new System.Windows.Forms.CheckBox();
            this.cbNEMX_To = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Cc = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Bcc = new System.Windows.Forms.CheckBox();
            this.cbNEMX_AttFileName = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Attachments = new System.Windows.Forms.CheckBox();
            this.buttonNEMX_AttachmentTypes = new System.Windows.Forms.Button();
            this.tabPageDatesFilters = new System.Windows.Forms.TabPage();
            this.searchFilter = new CommanderControlLib.Controls.ExtendedSearchFilter(false);
            this.FiltersTabControl.SuspendLayout();
            this.tabPageCommon.SuspendLayout();
            this.tlpWholeCommon.SuspendLayout();
            this.gbTextSearch.SuspendLayout();
            this.tlpTextSearch.SuspendLayout();
            this.gbHexSearch.SuspendLayout();
            this.tlplHexSearch.SuspendLayout();
            this.tabPageTextScope.SuspendLayout();
            this.groupBoxNEMX_SenderAndRec.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxNEMX_FilterTextScope.SuspendLayout();
            this.tableLayoutPanel_NEMX_FilterTextScope.SuspendLayout();
            this.tabPageDatesFilters.SuspendLayout();
            this.SuspendLayout();
            // 
            // FiltersTabControl
            // 
            this.FiltersTabControl.Controls.Add(this.tabPageCommon);
            this.FiltersTabControl.Controls.Add(this.tabPageTextScope);
            this.FiltersTabControl.Controls.Add(this.tabPageDatesFilters);
            this.FiltersTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FiltersTabControl.Location = new System.Drawing.Point(0, 0);
            this.FiltersTabControl.Margin = new System.Windows.Forms.Padding(8);
            this.FiltersTabControl.Name = "FiltersTabControl";
            this.FiltersTabControl.SelectedIndex = 0;
            this.FiltersTabControl.Size = new System.Drawing.Size(410, 323);
            this.FiltersTabControl.TabIndex = 0;
            // 
            // tabPageCommon
            // 
            this.tabPageCommon.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.tabPageCommon.Controls.Add(this.tlpWholeCommon);
            this.tabPageCommon.Location = new System.Drawing.Point(4, 22);
            this.tabPageCommon.Name = "tabPageCommon";
            this.tabPageCommon.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCommon.Size = new System.Drawing.Size(402, 297);
            this.tabPageCommon.TabIndex = 0;
            this.tabPageCommon.Text = "tabPageCommon";
            // 
            // tlpWholeCommon
            // 
            this.tlpWholeCommon.ColumnCount = 2;
            this.tlpWholeCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpWholeCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            this.tlpWholeCommon.Controls.Add(this.cbUseFilters, 0, 0);
            this.tlpWholeCommon.Controls.Add(this.gbTextSearch, 0, 1);
            this.tlpWholeCommon.Controls.Add(this.gbHexSearch, 0, 2);
            this.tlpWholeCommon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpWholeCommon.Location = new System.Drawing.Point(3, 3);
            this.tlpWholeCommon.Name = "tlpWholeCommon";
            this.tlpWholeCommon.RowCount = 3;
            this.tlpWholeCommon.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpWholeCommon.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // The hex search row takes the space left, which .NET gives the last row by itself and Mono the text search.
            this.tlpWholeCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpWholeCommon.Size = new System.Drawing.Size(396, 291);
            this.tlpWholeCommon.TabIndex = 8;
            // 
            // cbUseFilters
            // 
            this.cbUseFilters.AutoSize = true;
            this.cbUseFilters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbUseFilters.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbUseFilters.Location = new System.Drawing.Point(3, 3);
            this.cbUseFilters.Name = "cbUseFilters";
            this.cbUseFilters.Size = new System.Drawing.Size(386, 18);
            this.cbUseFilters.TabIndex = 7;
            this.cbUseFilters.Text = "cbUseFilters";
            this.cbUseFilters.UseVisualStyleBackColor = true;
            this.cbUseFilters.CheckedChanged += new System.EventHandler(this.cbUseFilters_CheckedChanged);
            // 
            // gbTextSearch
            // 
            this.gbTextSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gbTextSearch.Controls.Add(this.tlpTextSearch);
            this.gbTextSearch.Location = new System.Drawing.Point(3, 27);
            this.gbTextSearch.Name = "gbTextSearch";
            this.gbTextSearch.Size = new System.Drawing.Size(386, 175);
            this.gbTextSearch.TabIndex = 8;
            this.gbTextSearch.TabStop = false;
            this.gbTextSearch.Text = "gbTextSearch";
            // 
            // tlpTextSearch
            // 
            this.tlpTextSearch.ColumnCount = 5;
            this.tlpTextSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTextSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTextSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTextSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTextSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpTextSearch.Controls.Add(this.labelNOTE, 0, 4);
            this.tlpTextSearch.Controls.Add(this.buttonBrowseLocale, 4, 3);
            this.tlpTextSearch.Controls.Add(this.comboBoxLocale, 1, 3);
            this.tlpTextSearch.Controls.Add(this.buttonBrowseCodePage, 4, 2);
            this.tlpTextSearch.Controls.Add(this.comboBoxCodePage, 1, 2);
            this.tlpTextSearch.Controls.Add(this.buttonLoadWords, 3, 1);
            this.tlpTextSearch.Controls.Add(this.cbMatchCase, 2, 1);
            this.tlpTextSearch.Controls.Add(this.cbWholeWord, 1, 1);
            this.tlpTextSearch.Controls.Add(this.labelSearchText, 0, 0);
            this.tlpTextSearch.Controls.Add(this.labelLocale, 0, 3);
            this.tlpTextSearch.Controls.Add(this.panelForSearchText, 1, 0);
            this.tlpTextSearch.Controls.Add(this.labelCodePage, 0, 2);
            this.tlpTextSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTextSearch.Location = new System.Drawing.Point(3, 16);
            this.tlpTextSearch.Margin = new System.Windows.Forms.Padding(7);
            this.tlpTextSearch.Name = "tlpTextSearch";
            this.tlpTextSearch.RowCount = 5;
            this.tlpTextSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTextSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTextSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTextSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTextSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTextSearch.Size = new System.Drawing.Size(380, 156);
            this.tlpTextSearch.TabIndex = 0;
            // 
            // labelNOTE
            // 
            this.tlpTextSearch.SetColumnSpan(this.labelNOTE, 4);
            this.labelNOTE.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNOTE.Location = new System.Drawing.Point(6, 111);
            this.labelNOTE.Margin = new System.Windows.Forms.Padding(6);
            this.labelNOTE.Name = "labelNOTE";
            this.labelNOTE.Size = new System.Drawing.Size(342, 39);
            this.labelNOTE.TabIndex = 2;
            this.labelNOTE.Text = "label1";
            this.labelNOTE.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonBrowseLocale
            // 
            this.buttonBrowseLocale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonBrowseLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowseLocale.Location = new System.Drawing.Point(357, 81);
            this.buttonBrowseLocale.Name = "buttonBrowseLocale";
            this.buttonBrowseLocale.Size = new System.Drawing.Size(20, 21);
            this.buttonBrowseLocale.TabIndex = 1;
            this.buttonBrowseLocale.Text = "...";
            this.buttonBrowseLocale.UseVisualStyleBackColor = true;
            this.buttonBrowseLocale.Click += new System.EventHandler(this.buttonBrowseLocale_Click);
            // 
            // comboBoxLocale
            // 
            this.tlpTextSearch.SetColumnSpan(this.comboBoxLocale, 3);
            this.comboBoxLocale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxLocale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxLocale.FormattingEnabled = true;
            this.comboBoxLocale.Location = new System.Drawing.Point(93, 81);
            this.comboBoxLocale.Name = "comboBoxLocale";
            this.comboBoxLocale.Size = new System.Drawing.Size(258, 21);
            this.comboBoxLocale.TabIndex = 0;
            // 
            // buttonBrowseCodePage
            // 
            this.buttonBrowseCodePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonBrowseCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowseCodePage.Location = new System.Drawing.Point(357, 54);
            this.buttonBrowseCodePage.Name = "buttonBrowseCodePage";
            this.buttonBrowseCodePage.Size = new System.Drawing.Size(20, 21);
            this.buttonBrowseCodePage.TabIndex = 1;
            this.buttonBrowseCodePage.Text = "...";
            this.buttonBrowseCodePage.UseVisualStyleBackColor = true;
            this.buttonBrowseCodePage.Click += new System.EventHandler(this.buttonBrowseCodePage_Click);
            // 
            // comboBoxCodePage
            // 
            this.tlpTextSearch.SetColumnSpan(this.comboBoxCodePage, 3);
            this.comboBoxCodePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxCodePage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxCodePage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxCodePage.FormattingEnabled = true;
            this.comboBoxCodePage.Location = new System.Drawing.Point(93, 54);
            this.comboBoxCodePage.Name = "comboBoxCodePage";
            this.comboBoxCodePage.Size = new System.Drawing.Size(258, 21);
            this.comboBoxCodePage.TabIndex = 0;
            // 
            // buttonLoadWords
            // 
            this.buttonLoadWords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonLoadWords.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonLoadWords.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonLoadWords.Location = new System.Drawing.Point(263, 25);
            this.buttonLoadWords.Name = "buttonLoadWords";
            this.buttonLoadWords.Size = new System.Drawing.Size(88, 23);
            this.buttonLoadWords.TabIndex = 5;
            this.buttonLoadWords.Text = "Load Words...";
            this.buttonLoadWords.UseVisualStyleBackColor = true;
            this.buttonLoadWords.Click += new System.EventHandler(this.buttonLoadWords_Click);
            // 
            // cbMatchCase
            // 
            this.cbMatchCase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbMatchCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbMatchCase.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMatchCase.Location = new System.Drawing.Point(175, 25);
            this.cbMatchCase.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.cbMatchCase.Name = "cbMatchCase";
            this.cbMatchCase.Size = new System.Drawing.Size(85, 23);
            this.cbMatchCase.TabIndex = 2;
            this.cbMatchCase.Text = "cbMatchCase";
            this.cbMatchCase.UseVisualStyleBackColor = true;
            // 
            // cbWholeWord
            // 
            this.cbWholeWord.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbWholeWord.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbWholeWord.Location = new System.Drawing.Point(90, 25);
            this.cbWholeWord.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.cbWholeWord.Name = "cbWholeWord";
            this.cbWholeWord.Size = new System.Drawing.Size(85, 23);
            this.cbWholeWord.TabIndex = 2;
            this.cbWholeWord.Text = "cbWholeWord";
            this.cbWholeWord.UseVisualStyleBackColor = true;
            // 
            // labelSearchText
            // 
            this.labelSearchText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSearchText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelSearchText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelSearchText.Location = new System.Drawing.Point(3, 3);
            this.labelSearchText.Margin = new System.Windows.Forms.Padding(3);
            this.labelSearchText.Name = "labelSearchText";
            this.labelSearchText.Size = new System.Drawing.Size(84, 16);
            this.labelSearchText.TabIndex = 0;
            this.labelSearchText.Text = "labelSearchText";
            this.labelSearchText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelLocale
            // 
            this.labelLocale.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelLocale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelLocale.Location = new System.Drawing.Point(3, 81);
            this.labelLocale.Margin = new System.Windows.Forms.Padding(3);
            this.labelLocale.Name = "labelLocale";
            this.labelLocale.Size = new System.Drawing.Size(84, 21);
            this.labelLocale.TabIndex = 0;
            this.labelLocale.Text = "labelLocale";
            this.labelLocale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelForSearchText
            // 
            this.tlpTextSearch.SetColumnSpan(this.panelForSearchText, 3);
            this.panelForSearchText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelForSearchText.Location = new System.Drawing.Point(90, 0);
            this.panelForSearchText.Margin = new System.Windows.Forms.Padding(0);
            this.panelForSearchText.Name = "panelForSearchText";
            this.panelForSearchText.Size = new System.Drawing.Size(264, 22);
            this.panelForSearchText.TabIndex = 3;
            // 
            // labelCodePage
            // 
            this.labelCodePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelCodePage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelCodePage.Location = new System.Drawing.Point(3, 54);
            this.labelCodePage.Margin = new System.Windows.Forms.Padding(3);
            this.labelCodePage.Name = "labelCodePage";
            this.labelCodePage.Size = new System.Drawing.Size(84, 21);
            this.labelCodePage.TabIndex = 0;
            this.labelCodePage.Text = "labelCodePage";
            this.labelCodePage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbHexSearch
            // 
            this.gbHexSearch.Controls.Add(this.tlplHexSearch);
            this.gbHexSearch.Location = new System.Drawing.Point(3, 208);
            this.gbHexSearch.Name = "gbHexSearch";
            this.gbHexSearch.Size = new System.Drawing.Size(386, 73);
            this.gbHexSearch.TabIndex = 9;
            this.gbHexSearch.TabStop = false;
            this.gbHexSearch.Text = "gbHexSearch";
            // 
            // tlplHexSearch
            // 
            this.tlplHexSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlplHexSearch.ColumnCount = 3;
            this.tlplHexSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tlplHexSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlplHexSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlplHexSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlplHexSearch.Controls.Add(this.panelForSearchHex, 2, 2);
            this.tlplHexSearch.Controls.Add(this.checkBoxSearchHex, 1, 0);
            this.tlplHexSearch.Controls.Add(this.labelHex, 1, 2);
            this.tlplHexSearch.Location = new System.Drawing.Point(3, 16);
            this.tlplHexSearch.Margin = new System.Windows.Forms.Padding(0);
            this.tlplHexSearch.Name = "tlplHexSearch";
            this.tlplHexSearch.RowCount = 4;
            this.tlplHexSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlplHexSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlplHexSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlplHexSearch.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlplHexSearch.Size = new System.Drawing.Size(374, 54);
            this.tlplHexSearch.TabIndex = 6;
            // 
            // panelForSearchHex
            // 
            this.panelForSearchHex.Location = new System.Drawing.Point(64, 24);
            this.panelForSearchHex.Margin = new System.Windows.Forms.Padding(0);
            this.panelForSearchHex.Name = "panelForSearchHex";
            this.panelForSearchHex.Size = new System.Drawing.Size(295, 24);
            this.panelForSearchHex.TabIndex = 3;
            // 
            // checkBoxSearchHex
            // 
            this.checkBoxSearchHex.AutoSize = true;
            this.tlplHexSearch.SetColumnSpan(this.checkBoxSearchHex, 2);
            this.checkBoxSearchHex.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxSearchHex.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxSearchHex.Location = new System.Drawing.Point(13, 3);
            this.checkBoxSearchHex.Name = "checkBoxSearchHex";
            this.checkBoxSearchHex.Size = new System.Drawing.Size(133, 18);
            this.checkBoxSearchHex.TabIndex = 1;
            this.checkBoxSearchHex.Text = "checkBoxSearchHex";
            this.checkBoxSearchHex.UseVisualStyleBackColor = true;
            this.checkBoxSearchHex.CheckedChanged += new System.EventHandler(this.checkBoxSearchHex_CheckedChanged);
            // 
            // labelHex
            // 
            this.labelHex.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelHex.Location = new System.Drawing.Point(13, 27);
            this.labelHex.Margin = new System.Windows.Forms.Padding(3);
            this.labelHex.Name = "labelHex";
            this.labelHex.Size = new System.Drawing.Size(48, 18);
            this.labelHex.TabIndex = 4;
            this.labelHex.Text = "labelHex";
            this.labelHex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabPageTextScope
            // 
            this.tabPageTextScope.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.tabPageTextScope.Controls.Add(this.checkBoxNEMX_Anywhere);
            this.tabPageTextScope.Controls.Add(this.groupBoxNEMX_SenderAndRec);
            this.tabPageTextScope.Controls.Add(this.groupBoxNEMX_FilterTextScope);
            this.tabPageTextScope.Location = new System.Drawing.Point(4, 22);
            this.tabPageTextScope.Name = "tabPageTextScope";
            this.tabPageTextScope.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTextScope.Size = new System.Drawing.Size(402, 297);
            this.tabPageTextScope.TabIndex = 1;
            this.tabPageTextScope.Text = "tabPageTextScope";
            // 
            // checkBoxNEMX_Anywhere
            // 
            this.checkBoxNEMX_Anywhere.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxNEMX_Anywhere.AutoSize = true;
            this.checkBoxNEMX_Anywhere.Checked = true;
            this.checkBoxNEMX_Anywhere.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNEMX_Anywhere.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxNEMX_Anywhere.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxNEMX_Anywhere.Location = new System.Drawing.Point(6, 6);
            this.checkBoxNEMX_Anywhere.Name = "checkBoxNEMX_Anywhere";
            this.checkBoxNEMX_Anywhere.Size = new System.Drawing.Size(164, 18);
            this.checkBoxNEMX_Anywhere.TabIndex = 10;
            this.checkBoxNEMX_Anywhere.Text = "checkBoxNEMX_Anywhere";
            this.checkBoxNEMX_Anywhere.UseVisualStyleBackColor = true;
            this.checkBoxNEMX_Anywhere.CheckedChanged += new System.EventHandler(this.checkBoxNEMX_Anywhere_CheckedChanged);
            // 
            // groupBoxNEMX_SenderAndRec
            // 
            this.groupBoxNEMX_SenderAndRec.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxNEMX_SenderAndRec.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxNEMX_SenderAndRec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxNEMX_SenderAndRec.Location = new System.Drawing.Point(6, 167);
            this.groupBoxNEMX_SenderAndRec.Margin = new System.Windows.Forms.Padding(6);
            this.groupBoxNEMX_SenderAndRec.Name = "groupBoxNEMX_SenderAndRec";
            this.groupBoxNEMX_SenderAndRec.Size = new System.Drawing.Size(383, 128);
            this.groupBoxNEMX_SenderAndRec.TabIndex = 9;
            this.groupBoxNEMX_SenderAndRec.TabStop = false;
            this.groupBoxNEMX_SenderAndRec.Text = "groupBoxNEMX_SenderAndRec";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.panelNEMX_Rec, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.panelNEMX_Sender, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbNEMX_ToFilter, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbNEMX_BccFilter, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbNEMX_CcFilter, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbNEMX_SenderFromFilter, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(377, 109);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panelNEMX_Rec
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panelNEMX_Rec, 4);
            this.panelNEMX_Rec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelNEMX_Rec.Location = new System.Drawing.Point(3, 79);
            this.panelNEMX_Rec.Name = "panelNEMX_Rec";
            this.panelNEMX_Rec.Size = new System.Drawing.Size(360, 22);
            this.panelNEMX_Rec.TabIndex = 33;
            // 
            // panelNEMX_Sender
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panelNEMX_Sender, 4);
            this.panelNEMX_Sender.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelNEMX_Sender.Location = new System.Drawing.Point(3, 27);
            this.panelNEMX_Sender.Name = "panelNEMX_Sender";
            this.panelNEMX_Sender.Size = new System.Drawing.Size(360, 22);
            this.panelNEMX_Sender.TabIndex = 33;
            // 
            // cbNEMX_ToFilter
            // 
            this.cbNEMX_ToFilter.AutoSize = true;
            this.cbNEMX_ToFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_ToFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_ToFilter.Location = new System.Drawing.Point(3, 55);
            this.cbNEMX_ToFilter.Name = "cbNEMX_ToFilter";
            this.cbNEMX_ToFilter.Size = new System.Drawing.Size(45, 18);
            this.cbNEMX_ToFilter.TabIndex = 26;
            this.cbNEMX_ToFilter.Text = "To";
            this.cbNEMX_ToFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_ToFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_Rec_CheckedChanged);
            // 
            // cbNEMX_BccFilter
            // 
            this.cbNEMX_BccFilter.AutoSize = true;
            this.cbNEMX_BccFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_BccFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_BccFilter.Location = new System.Drawing.Point(54, 55);
            this.cbNEMX_BccFilter.Name = "cbNEMX_BccFilter";
            this.cbNEMX_BccFilter.Size = new System.Drawing.Size(51, 18);
            this.cbNEMX_BccFilter.TabIndex = 25;
            this.cbNEMX_BccFilter.Text = "Bcc";
            this.cbNEMX_BccFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_BccFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_Rec_CheckedChanged);
            // 
            // cbNEMX_CcFilter
            // 
            this.cbNEMX_CcFilter.AutoSize = true;
            this.cbNEMX_CcFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_CcFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_CcFilter.Location = new System.Drawing.Point(111, 55);
            this.cbNEMX_CcFilter.Name = "cbNEMX_CcFilter";
            this.cbNEMX_CcFilter.Size = new System.Drawing.Size(45, 18);
            this.cbNEMX_CcFilter.TabIndex = 24;
            this.cbNEMX_CcFilter.Text = "Cc";
            this.cbNEMX_CcFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_CcFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_Rec_CheckedChanged);
            // 
            // cbNEMX_SenderFromFilter
            // 
            this.cbNEMX_SenderFromFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.cbNEMX_SenderFromFilter.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.cbNEMX_SenderFromFilter, 4);
            this.cbNEMX_SenderFromFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_SenderFromFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_SenderFromFilter.Location = new System.Drawing.Point(3, 3);
            this.cbNEMX_SenderFromFilter.Name = "cbNEMX_SenderFromFilter";
            this.cbNEMX_SenderFromFilter.Size = new System.Drawing.Size(160, 18);
            this.cbNEMX_SenderFromFilter.TabIndex = 32;
            this.cbNEMX_SenderFromFilter.Text = "cbNEMX_SenderFromFilter";
            this.cbNEMX_SenderFromFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_SenderFromFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_SenderFromFilter_CheckedChanged);
            // 
            // groupBoxNEMX_FilterTextScope
            // 
            this.groupBoxNEMX_FilterTextScope.Controls.Add(this.tableLayoutPanel_NEMX_FilterTextScope);
            this.groupBoxNEMX_FilterTextScope.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxNEMX_FilterTextScope.Location = new System.Drawing.Point(6, 24);
            this.groupBoxNEMX_FilterTextScope.Margin = new System.Windows.Forms.Padding(6);
            this.groupBoxNEMX_FilterTextScope.Name = "groupBoxNEMX_FilterTextScope";
            this.groupBoxNEMX_FilterTextScope.Size = new System.Drawing.Size(383, 139);
            this.groupBoxNEMX_FilterTextScope.TabIndex = 8;
            this.groupBoxNEMX_FilterTextScope.TabStop = false;
            this.groupBoxNEMX_FilterTextScope.Text = "groupBoxNEMX_FilterTextScope";
            // 
            // tableLayoutPanel_NEMX_FilterTextScope
            // 
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnCount = 8;
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Subject, 1, 1);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Body, 1, 2);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_SenderFrom, 3, 2);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Headers, 3, 1);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_RawHTML, 1, 3);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Contacts, 1, 4);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Calendar, 1, 5);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_To, 3, 3);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Cc, 3, 4);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Bcc, 3, 5);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_AttFileName, 5, 1);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Attachments, 5, 2);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.buttonNEMX_AttachmentTypes, 5, 3);
            this.tableLayoutPanel_NEMX_FilterTextScope.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_NEMX_FilterTextScope.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel_NEMX_FilterTextScope.Name = "tableLayoutPanel_NEMX_FilterTextScope";
            this.tableLayoutPanel_NEMX_FilterTextScope.RowCount = 7;
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            this.tableLayoutPanel_NEMX_FilterTextScope.Size = new System.Drawing.Size(377, 120);
            this.tableLayoutPanel_NEMX_FilterTextScope.TabIndex = 0;
            // 
            // cbNEMX_Subject
            // 
            this.cbNEMX_Subject.AutoSize = true;
            this.cbNEMX_Subject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Subject.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Subject.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Subject.Location = new System.Drawing.Point(6, 6);
            this.cbNEMX_Subject.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Subject.Name = "cbNEMX_Subject";
            this.cbNEMX_Subject.Size = new System.Drawing.Size(133, 18);
            this.cbNEMX_Subject.TabIndex = 19;
            this.cbNEMX_Subject.Text = "cbNEMX_Subject";
            this.cbNEMX_Subject.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Body
            // 
            this.cbNEMX_Body.AutoSize = true;
            this.cbNEMX_Body.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Body.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Body.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Body.Location = new System.Drawing.Point(6, 28);
            this.cbNEMX_Body.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Body.Name = "cbNEMX_Body";
            this.cbNEMX_Body.Size = new System.Drawing.Size(133, 18);
            this.cbNEMX_Body.TabIndex = 20;
            this.cbNEMX_Body.Text = "cbNEMX_Body";
            this.cbNEMX_Body.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_SenderFrom
            // 
            this.cbNEMX_SenderFrom.AutoSize = true;
            this.cbNEMX_SenderFrom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_SenderFrom.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_SenderFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_SenderFrom.Location = new System.Drawing.Point(146, 28);
            this.cbNEMX_SenderFrom.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_SenderFrom.Name = "cbNEMX_SenderFrom";
            this.cbNEMX_SenderFrom.Size = new System.Drawing.Size(138, 18);
            this.cbNEMX_SenderFrom.TabIndex = 32;
            this.cbNEMX_SenderFrom.Text = "cbNEMX_SenderFrom";
            this.cbNEMX_SenderFrom.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Headers
            // 
            this.cbNEMX_Headers.AutoSize = true;
            this.cbNEMX_Headers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Headers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Headers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Headers.Location = new System.Drawing.Point(146, 6);
            this.cbNEMX_Headers.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Headers.Name = "cbNEMX_Headers";
            this.cbNEMX_Headers.Size = new System.Drawing.Size(138, 18);
            this.cbNEMX_Headers.TabIndex = 21;
            this.cbNEMX_Headers.Text = "cbNEMX_Headers";
            this.cbNEMX_Headers.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_RawHTML
            // 
            this.cbNEMX_RawHTML.AutoSize = true;
            this.cbNEMX_RawHTML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_RawHTML.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_RawHTML.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_RawHTML.Location = new System.Drawing.Point(6, 50);
            this.cbNEMX_RawHTML.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_RawHTML.Name = "cbNEMX_RawHTML";
            this.cbNEMX_RawHTML.Size = new System.Drawing.Size(133, 25);
            this.cbNEMX_RawHTML.TabIndex = 34;
            this.cbNEMX_RawHTML.Text = "cbNEMX_RawHTML";
            this.cbNEMX_RawHTML.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Contacts
            // 
            this.cbNEMX_Contacts.AutoSize = true;
            this.cbNEMX_Contacts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Contacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Contacts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Contacts.Location = new System.Drawing.Point(6, 79);
            this.cbNEMX_Contacts.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Contacts.Name = "cbNEMX_Contacts";
            this.cbNEMX_Contacts.Size = new System.Drawing.Size(133, 18);
            this.cbNEMX_Contacts.TabIndex = 25;
            this.cbNEMX_Contacts.Text = "Contacts";
            this.cbNEMX_Contacts.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Calendar
            // 
            this.cbNEMX_Calendar.AutoSize = true;
            this.cbNEMX_Calendar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Calendar.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Calendar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Calendar.Location = new System.Drawing.Point(6, 101);
            this.cbNEMX_Calendar.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Calendar.Name = "cbNEMX_Calendar";
            this.cbNEMX_Calendar.Size = new System.Drawing.Size(133, 18);
            this.cbNEMX_Calendar.TabIndex = 25;
            this.cbNEMX_Calendar.Text = "Calendar";
            this.cbNEMX_Calendar.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_To
            // 
            this.cbNEMX_To.AutoSize = true;
            this.cbNEMX_To.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_To.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_To.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_To.Location = new System.Drawing.Point(146, 50);
            this.cbNEMX_To.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_To.Name = "cbNEMX_To";
            this.cbNEMX_To.Size = new System.Drawing.Size(138, 25);
            this.cbNEMX_To.TabIndex = 26;
            this.cbNEMX_To.Text = "To";
            this.cbNEMX_To.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Cc
            // 
            this.cbNEMX_Cc.AutoSize = true;
            this.cbNEMX_Cc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Cc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Cc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Cc.Location = new System.Drawing.Point(146, 79);
            this.cbNEMX_Cc.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Cc.Name = "cbNEMX_Cc";
            this.cbNEMX_Cc.Size = new System.Drawing.Size(138, 18);
            this.cbNEMX_Cc.TabIndex = 24;
            this.cbNEMX_Cc.Text = "Cc";
            this.cbNEMX_Cc.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Bcc
            // 
            this.cbNEMX_Bcc.AutoSize = true;
            this.cbNEMX_Bcc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Bcc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Bcc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Bcc.Location = new System.Drawing.Point(146, 101);
            this.cbNEMX_Bcc.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Bcc.Name = "cbNEMX_Bcc";
            this.cbNEMX_Bcc.Size = new System.Drawing.Size(138, 18);
            this.cbNEMX_Bcc.TabIndex = 25;
            this.cbNEMX_Bcc.Text = "Bcc";
            this.cbNEMX_Bcc.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_AttFileName
            // 
            this.cbNEMX_AttFileName.AutoSize = true;
            this.tableLayoutPanel_NEMX_FilterTextScope.SetColumnSpan(this.cbNEMX_AttFileName, 2);
            this.cbNEMX_AttFileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_AttFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_AttFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_AttFileName.Location = new System.Drawing.Point(291, 6);
            this.cbNEMX_AttFileName.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_AttFileName.Name = "cbNEMX_AttFileName";
            this.cbNEMX_AttFileName.Size = new System.Drawing.Size(193, 18);
            this.cbNEMX_AttFileName.TabIndex = 27;
            this.cbNEMX_AttFileName.Text = "cbNEMX_AttFileName";
            this.cbNEMX_AttFileName.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Attachments
            // 
            this.cbNEMX_Attachments.AutoSize = true;
            this.cbNEMX_Attachments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbNEMX_Attachments.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Attachments.Location = new System.Drawing.Point(291, 28);
            this.cbNEMX_Attachments.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.cbNEMX_Attachments.Name = "cbNEMX_Attachments";
            this.cbNEMX_Attachments.Size = new System.Drawing.Size(119, 18);
            this.cbNEMX_Attachments.TabIndex = 35;
            this.cbNEMX_Attachments.Text = "Attachments";
            this.cbNEMX_Attachments.UseVisualStyleBackColor = true;
            // 
            // buttonNEMX_AttachmentTypes
            // 
            this.buttonNEMX_AttachmentTypes.AutoSize = true;
            this.buttonNEMX_AttachmentTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNEMX_AttachmentTypes.Location = new System.Drawing.Point(293, 51);
            this.buttonNEMX_AttachmentTypes.Name = "buttonNEMX_AttachmentTypes";
            this.buttonNEMX_AttachmentTypes.Size = new System.Drawing.Size(115, 23);
            this.buttonNEMX_AttachmentTypes.TabIndex = 36;
            this.buttonNEMX_AttachmentTypes.Text = "btnAttachmentTypes";
            this.buttonNEMX_AttachmentTypes.UseVisualStyleBackColor = true;
            // 
            // tabPageDatesFilters
            // 
            this.tabPageDatesFilters.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.tabPageDatesFilters.Controls.Add(this.searchFilter);
            this.tabPageDatesFilters.Location = new System.Drawing.Point(4, 22);
            this.tabPageDatesFilters.Name = "tabPageDatesFilters";
            this.tabPageDatesFilters.Size = new System.Drawing.Size(402, 297);
            this.tabPageDatesFilters.TabIndex = 2;
            this.tabPageDatesFilters.Text = "tabPageDatesFilters";
            // 
            // searchFilter
            // 
            this.searchFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchFilter.AutoSize = true;
            this.searchFilter.Location = new System.Drawing.Point(0, 0);
            this.searchFilter.Margin = new System.Windows.Forms.Padding(4);
            this.searchFilter.Name = "searchFilter";
            this.searchFilter.Size = new System.Drawing.Size(400, 295);
            this.searchFilter.TabIndex = 0;
            // 
            // FiltersPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FiltersTabControl);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FiltersPage";
            this.FiltersTabControl.ResumeLayout(false);
            this.tabPageCommon.ResumeLayout(false);
            this.tlpWholeCommon.ResumeLayout(false);
            this.tlpWholeCommon.PerformLayout();
            this.gbTextSearch.ResumeLayout(false);
            this.tlpTextSearch.ResumeLayout(false);
            this.gbHexSearch.ResumeLayout(false);
            this.tlplHexSearch.ResumeLayout(false);
            this.tlplHexSearch.PerformLayout();
            this.tabPageTextScope.ResumeLayout(false);
            this.tabPageTextScope.PerformLayout();
            this.groupBoxNEMX_SenderAndRec.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxNEMX_FilterTextScope.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_FilterTextScope.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_FilterTextScope.PerformLayout();
            this.tabPageDatesFilters.ResumeLayout(false);
            this.tabPageDatesFilters.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl FiltersTabControl;
        private System.Windows.Forms.TabPage tabPageCommon;
        private System.Windows.Forms.TabPage tabPageTextScope;
        private System.Windows.Forms.TabPage tabPageDatesFilters;
        private System.Windows.Forms.Label labelSearchText;
        private System.Windows.Forms.CheckBox checkBoxSearchHex;
        private System.Windows.Forms.Panel panelForSearchText;
        private System.Windows.Forms.GroupBox groupBoxNEMX_FilterTextScope;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_NEMX_FilterTextScope;
        private System.Windows.Forms.CheckBox cbNEMX_Subject;
        private System.Windows.Forms.CheckBox cbNEMX_Body;
        private System.Windows.Forms.CheckBox cbNEMX_Headers;
        private System.Windows.Forms.CheckBox cbNEMX_AttFileName;
        private System.Windows.Forms.CheckBox cbNEMX_Bcc;
        private System.Windows.Forms.CheckBox cbNEMX_Calendar;
        private System.Windows.Forms.CheckBox cbNEMX_Contacts;
        private System.Windows.Forms.CheckBox cbNEMX_Cc;
        private System.Windows.Forms.CheckBox cbNEMX_To;
        private System.Windows.Forms.GroupBox groupBoxNEMX_SenderAndRec;
        private System.Windows.Forms.CheckBox cbNEMX_SenderFromFilter;
        private System.Windows.Forms.CheckBox cbNEMX_ToFilter;
        private System.Windows.Forms.CheckBox cbNEMX_BccFilter;
        private System.Windows.Forms.CheckBox cbNEMX_CcFilter;
        private System.Windows.Forms.Panel panelNEMX_Sender;
        private System.Windows.Forms.Panel panelNEMX_Rec;
        private System.Windows.Forms.CheckBox checkBoxNEMX_Anywhere;
        private System.Windows.Forms.Button buttonBrowseLocale;
        private System.Windows.Forms.ComboBox comboBoxLocale;
        private System.Windows.Forms.Button buttonBrowseCodePage;
        private System.Windows.Forms.ComboBox comboBoxCodePage;
        private System.Windows.Forms.Label labelLocale;
        private System.Windows.Forms.Label labelCodePage;
        private System.Windows.Forms.TableLayoutPanel tlplHexSearch;
        private System.Windows.Forms.CheckBox cbNEMX_RawHTML;
        private System.Windows.Forms.CheckBox cbNEMX_SenderFrom;
        private System.Windows.Forms.CheckBox cbNEMX_Attachments;
        private System.Windows.Forms.TableLayoutPanel tlpWholeCommon;
        protected System.Windows.Forms.CheckBox cbUseFilters;
        private CommanderControlLib.Controls.ExtendedSearchFilter searchFilter;
        private System.Windows.Forms.GroupBox gbTextSearch;
        private System.Windows.Forms.TableLayoutPanel tlpTextSearch;
        private System.Windows.Forms.Button buttonLoadWords;
        private System.Windows.Forms.CheckBox cbMatchCase;
        private System.Windows.Forms.CheckBox cbWholeWord;
        private System.Windows.Forms.Label labelNOTE;
        private System.Windows.Forms.GroupBox gbHexSearch;
        private System.Windows.Forms.Panel panelForSearchHex;
        private System.Windows.Forms.Label labelHex;
        private System.Windows.Forms.Button buttonNEMX_AttachmentTypes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
