namespace CommanderControlLib.Forms
{
    using CommanderControlLib.Controls;

   
    partial class ExportFiltersForm
    {
        private System.ComponentModel.IContainer components = null;
        private CommanderControlLib.Controls.ExtendedSearchFilter dateFilter;

        private BooleanSearchTextBox booleanSearchTextBox = new BooleanSearchTextBox();
        private BooleanSearchHexBox booleanSearchHexBox = new BooleanSearchHexBox();
        private BooleanSearchTextBox booleanSearchTextBoxSender = new BooleanSearchTextBox();
        private BooleanSearchTextBox booleanSearchTextBoxRec = new BooleanSearchTextBox();
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelFull = new System.Windows.Forms.Panel();
            this.tableLayoutPanelSplitter = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageCommon = new System.Windows.Forms.TabPage();
            this.tableLayoutPanelCommon = new System.Windows.Forms.TableLayoutPanel();
            this.labelSearchText = new System.Windows.Forms.Label();
            this.checkBoxSearchHex = new System.Windows.Forms.CheckBox();
            this.panelForSearchHex = new System.Windows.Forms.Panel();
            this.panelForCheckBoxes = new System.Windows.Forms.Panel();
            this.tableLayoutPanelCheckboxes = new System.Windows.Forms.TableLayoutPanel();
            this.cbMatchCase = new System.Windows.Forms.CheckBox();
            this.cbWholeWord = new System.Windows.Forms.CheckBox();
            this.groupBoxEncodings = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelEncodings = new System.Windows.Forms.TableLayoutPanel();
            this.panelLocale = new System.Windows.Forms.Panel();
            this.buttonBrowseLocale = new System.Windows.Forms.Button();
            this.comboBoxLocale = new System.Windows.Forms.ComboBox();
            this.panelCodePage = new System.Windows.Forms.Panel();
            this.buttonBrowseCodePage = new System.Windows.Forms.Button();
            this.comboBoxCodePage = new System.Windows.Forms.ComboBox();
            this.labelLocale = new System.Windows.Forms.Label();
            this.labelCodePage = new System.Windows.Forms.Label();
            this.panelForSearchText = new System.Windows.Forms.Panel();
            this.buttonLoadWords = new System.Windows.Forms.Button();
            this.tabPageNEMX = new System.Windows.Forms.TabPage();
            this.tabControlNEMX = new System.Windows.Forms.TabControl();
            this.tabPageNEMX_SearchScope = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_NEMX_Main = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxNEMX_Anywhere = new System.Windows.Forms.CheckBox();
            this.groupBoxNEMX_FilterTextScope = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_NEMX_FilterTextScope = new System.Windows.Forms.TableLayoutPanel();
            this.cbNEMX_Subject = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Body = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Headers = new System.Windows.Forms.CheckBox();
            this.cbNEMX_AttFileName = new System.Windows.Forms.CheckBox();
            this.cbNEMX_SenderFrom = new System.Windows.Forms.CheckBox();
            this.cbNEMX_RawHTML = new System.Windows.Forms.CheckBox();
            this.panelNemx_Rec_Cb = new System.Windows.Forms.Panel();
            this.tableLayoutPanelNEMXRec = new System.Windows.Forms.TableLayoutPanel();
            this.cbNEMX_To = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Cc = new System.Windows.Forms.CheckBox();
            this.cbNEMX_Bcc = new System.Windows.Forms.CheckBox();
            this.groupBoxNEMX_SenderAndRec = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelNEMX_SenderAnrRec = new System.Windows.Forms.TableLayoutPanel();
            this.cbNEMX_SenderFromFilter = new System.Windows.Forms.CheckBox();
            this.panelNEMX_RecipientsCheckBoxes = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_NEMX_RecCheckboxes = new System.Windows.Forms.TableLayoutPanel();
            this.cbNEMX_ToFilter = new System.Windows.Forms.CheckBox();
            this.cbNEMX_BccFilter = new System.Windows.Forms.CheckBox();
            this.cbNEMX_CcFilter = new System.Windows.Forms.CheckBox();
            this.panelNEMX_Sender = new System.Windows.Forms.Panel();
            this.panelNEMX_Rec = new System.Windows.Forms.Panel();
            this.tableLayoutPanelNEMX_FilterByDates = new System.Windows.Forms.TableLayoutPanel();
            this.labelNEMX_CreatedBetween = new System.Windows.Forms.Label();
            this.labelNEMX_SendBetween = new System.Windows.Forms.Label();
            this.labelNEMX_ReceivedBetween = new System.Windows.Forms.Label();
            this.labelNEMX_DeletedBetween = new System.Windows.Forms.Label();
            this.dtpNEMX_CreatedFrom = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_CreatedTo = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_SendFrom = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_SendTo = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_ReceivedFrom = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_ReceivedTo = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_DeletedFrom = new System.Windows.Forms.DateTimePicker();
            this.dtpNEMX_DeletedTo = new System.Windows.Forms.DateTimePicker();
            this.tabPageNEMX_FilterByDates = new System.Windows.Forms.TabPage();
            this.dateFilter = new CommanderControlLib.Controls.ExtendedSearchFilter(false);
            this.panelFull.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageCommon.SuspendLayout();
            this.tableLayoutPanelCommon.SuspendLayout();
            this.panelForCheckBoxes.SuspendLayout();
            this.tableLayoutPanelCheckboxes.SuspendLayout();
            this.groupBoxEncodings.SuspendLayout();
            this.tableLayoutPanelEncodings.SuspendLayout();
            this.panelLocale.SuspendLayout();
            this.panelCodePage.SuspendLayout();
            this.tabPageNEMX.SuspendLayout();
            this.tabControlNEMX.SuspendLayout();
            this.tabPageNEMX_SearchScope.SuspendLayout();
            this.tableLayoutPanel_NEMX_Main.SuspendLayout();
            this.groupBoxNEMX_FilterTextScope.SuspendLayout();
            this.tableLayoutPanel_NEMX_FilterTextScope.SuspendLayout();
            this.panelNemx_Rec_Cb.SuspendLayout();
            this.tableLayoutPanelNEMXRec.SuspendLayout();
            this.groupBoxNEMX_SenderAndRec.SuspendLayout();
            this.tableLayoutPanelNEMX_SenderAnrRec.SuspendLayout();
            this.panelNEMX_RecipientsCheckBoxes.SuspendLayout();
            this.tableLayoutPanel_NEMX_RecCheckboxes.SuspendLayout();
            this.tabPageNEMX_FilterByDates.SuspendLayout();
            this.tableLayoutPanelNEMX_FilterByDates.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFull
            // 
            this.panelFull.Controls.Add(this.tableLayoutPanelSplitter);
            this.panelFull.Controls.Add(this.buttonCancel);
            this.panelFull.Controls.Add(this.buttonOK);
            this.panelFull.Controls.Add(this.tabControl);
            this.panelFull.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFull.Location = new System.Drawing.Point(0, 0);
            this.panelFull.Name = "panelFull";
            this.panelFull.Size = new System.Drawing.Size(654, 265);
            this.panelFull.TabIndex = 1;
            // 
            // tableLayoutPanelSplitter
            // 
            this.tableLayoutPanelSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelSplitter.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanelSplitter.ColumnCount = 1;
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Location = new System.Drawing.Point(8, 225);
            this.tableLayoutPanelSplitter.Name = "tableLayoutPanelSplitter";
            this.tableLayoutPanelSplitter.RowCount = 1;
            this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Size = new System.Drawing.Size(636, 2);
            this.tableLayoutPanelSplitter.TabIndex = 8;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonCancel.Location = new System.Drawing.Point(569, 233);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonOK.Location = new System.Drawing.Point(488, 233);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageCommon);
            this.tabControl.Controls.Add(this.tabPageNEMX);
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(654, 219);
            this.tabControl.TabIndex = 5;
            // 
            // tabPageCommon
            // 
            this.tabPageCommon.Controls.Add(this.tableLayoutPanelCommon);
            this.tabPageCommon.Location = new System.Drawing.Point(4, 22);
            this.tabPageCommon.Name = "tabPageCommon";
            this.tabPageCommon.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCommon.Size = new System.Drawing.Size(646, 193);
            this.tabPageCommon.TabIndex = 0;
            this.tabPageCommon.Text = "tabPageCommon";
            // 
            // tableLayoutPanelCommon
            // 
            this.tableLayoutPanelCommon.ColumnCount = 6;
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.Controls.Add(this.labelSearchText, 1, 1);
            this.tableLayoutPanelCommon.Controls.Add(this.checkBoxSearchHex, 1, 2);
            this.tableLayoutPanelCommon.Controls.Add(this.panelForSearchHex, 3, 2);
            this.tableLayoutPanelCommon.Controls.Add(this.panelForCheckBoxes, 3, 3);
            this.tableLayoutPanelCommon.Controls.Add(this.groupBoxEncodings, 1, 6);
            this.tableLayoutPanelCommon.Controls.Add(this.panelForSearchText, 3, 1);
            this.tableLayoutPanelCommon.Controls.Add(this.buttonLoadWords, 5, 1);
            this.tableLayoutPanelCommon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCommon.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelCommon.Name = "tableLayoutPanelCommon";
            this.tableLayoutPanelCommon.RowCount = 8;
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelCommon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelCommon.Size = new System.Drawing.Size(640, 187);
            this.tableLayoutPanelCommon.TabIndex = 0;
            // 
            // labelSearchText
            // 
            this.labelSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSearchText.AutoSize = true;
            this.labelSearchText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelSearchText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelSearchText.Location = new System.Drawing.Point(6, 11);
            this.labelSearchText.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelSearchText.Name = "labelSearchText";
            this.labelSearchText.Size = new System.Drawing.Size(133, 19);
            this.labelSearchText.TabIndex = 0;
            this.labelSearchText.Text = "labelSearchText";
            this.labelSearchText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // checkBoxSearchHex
            // 
            this.checkBoxSearchHex.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxSearchHex.AutoSize = true;
            this.checkBoxSearchHex.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxSearchHex.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxSearchHex.Location = new System.Drawing.Point(6, 36);
            this.checkBoxSearchHex.Name = "checkBoxSearchHex";
            this.checkBoxSearchHex.Size = new System.Drawing.Size(133, 20);
            this.checkBoxSearchHex.TabIndex = 1;
            this.checkBoxSearchHex.Text = "checkBoxSearchHex";
            this.checkBoxSearchHex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxSearchHex.UseVisualStyleBackColor = true;
            this.checkBoxSearchHex.CheckedChanged += new System.EventHandler(this.checkBoxSearchHex_CheckedChanged);
            // 
            // panelForSearchHex
            // 
            this.panelForSearchHex.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelCommon.SetColumnSpan(this.panelForSearchHex, 3);
            this.panelForSearchHex.Location = new System.Drawing.Point(148, 36);
            this.panelForSearchHex.Name = "panelForSearchHex";
            this.panelForSearchHex.Size = new System.Drawing.Size(489, 20);
            this.panelForSearchHex.TabIndex = 3;
            // 
            // panelForCheckBoxes
            // 
            this.panelForCheckBoxes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelForCheckBoxes.Controls.Add(this.tableLayoutPanelCheckboxes);
            this.panelForCheckBoxes.Location = new System.Drawing.Point(148, 62);
            this.panelForCheckBoxes.Name = "panelForCheckBoxes";
            this.panelForCheckBoxes.Size = new System.Drawing.Size(374, 29);
            this.panelForCheckBoxes.TabIndex = 3;
            // 
            // tableLayoutPanelCheckboxes
            // 
            this.tableLayoutPanelCheckboxes.ColumnCount = 5;
            this.tableLayoutPanelCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCheckboxes.Controls.Add(this.cbMatchCase, 2, 0);
            this.tableLayoutPanelCheckboxes.Controls.Add(this.cbWholeWord, 0, 0);
            this.tableLayoutPanelCheckboxes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCheckboxes.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelCheckboxes.Name = "tableLayoutPanelCheckboxes";
            this.tableLayoutPanelCheckboxes.RowCount = 1;
            this.tableLayoutPanelCheckboxes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCheckboxes.Size = new System.Drawing.Size(374, 29);
            this.tableLayoutPanelCheckboxes.TabIndex = 0;
            // 
            // cbMatchCase
            // 
            this.cbMatchCase.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbMatchCase.AutoSize = true;
            this.cbMatchCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbMatchCase.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMatchCase.Location = new System.Drawing.Point(120, 3);
            this.cbMatchCase.Name = "cbMatchCase";
            this.cbMatchCase.Size = new System.Drawing.Size(98, 23);
            this.cbMatchCase.TabIndex = 2;
            this.cbMatchCase.Text = "cbMatchCase";
            this.cbMatchCase.UseVisualStyleBackColor = true;
            // 
            // cbWholeWord
            // 
            this.cbWholeWord.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbWholeWord.AutoSize = true;
            this.cbWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbWholeWord.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbWholeWord.Location = new System.Drawing.Point(3, 3);
            this.cbWholeWord.Name = "cbWholeWord";
            this.cbWholeWord.Size = new System.Drawing.Size(101, 23);
            this.cbWholeWord.TabIndex = 2;
            this.cbWholeWord.Text = "cbWholeWord";
            this.cbWholeWord.UseVisualStyleBackColor = true;
            // 
            // groupBoxEncodings
            // 
            this.groupBoxEncodings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelCommon.SetColumnSpan(this.groupBoxEncodings, 5);
            this.groupBoxEncodings.Controls.Add(this.tableLayoutPanelEncodings);
            this.groupBoxEncodings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxEncodings.Location = new System.Drawing.Point(6, 97);
            this.groupBoxEncodings.Name = "groupBoxEncodings";
            this.groupBoxEncodings.Size = new System.Drawing.Size(631, 76);
            this.groupBoxEncodings.TabIndex = 4;
            this.groupBoxEncodings.TabStop = false;
            this.groupBoxEncodings.Text = "groupBoxEncodings";
            // 
            // tableLayoutPanelEncodings
            // 
            this.tableLayoutPanelEncodings.ColumnCount = 2;
            this.tableLayoutPanelEncodings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelEncodings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelEncodings.Controls.Add(this.panelLocale, 1, 1);
            this.tableLayoutPanelEncodings.Controls.Add(this.panelCodePage, 1, 0);
            this.tableLayoutPanelEncodings.Controls.Add(this.labelLocale, 0, 1);
            this.tableLayoutPanelEncodings.Controls.Add(this.labelCodePage, 0, 0);
            this.tableLayoutPanelEncodings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelEncodings.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelEncodings.Name = "tableLayoutPanelEncodings";
            this.tableLayoutPanelEncodings.RowCount = 2;
            this.tableLayoutPanelEncodings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelEncodings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelEncodings.Size = new System.Drawing.Size(625, 57);
            this.tableLayoutPanelEncodings.TabIndex = 0;
            // 
            // panelLocale
            // 
            this.panelLocale.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLocale.Controls.Add(this.buttonBrowseLocale);
            this.panelLocale.Controls.Add(this.comboBoxLocale);
            this.panelLocale.Location = new System.Drawing.Point(88, 31);
            this.panelLocale.Name = "panelLocale";
            this.panelLocale.Size = new System.Drawing.Size(534, 23);
            this.panelLocale.TabIndex = 3;
            // 
            // buttonBrowseLocale
            // 
            this.buttonBrowseLocale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowseLocale.Location = new System.Drawing.Point(380, 0);
            this.buttonBrowseLocale.Name = "buttonBrowseLocale";
            this.buttonBrowseLocale.Size = new System.Drawing.Size(38, 21);
            this.buttonBrowseLocale.TabIndex = 1;
            this.buttonBrowseLocale.Text = "...";
            this.buttonBrowseLocale.UseVisualStyleBackColor = true;
            this.buttonBrowseLocale.Click += new System.EventHandler(this.buttonBrowseLocale_Click);
            // 
            // comboBoxLocale
            // 
            this.comboBoxLocale.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxLocale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxLocale.FormattingEnabled = true;
            this.comboBoxLocale.Location = new System.Drawing.Point(0, 0);
            this.comboBoxLocale.Name = "comboBoxLocale";
            this.comboBoxLocale.Size = new System.Drawing.Size(363, 21);
            this.comboBoxLocale.TabIndex = 0;
            // 
            // panelCodePage
            // 
            this.panelCodePage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCodePage.Controls.Add(this.buttonBrowseCodePage);
            this.panelCodePage.Controls.Add(this.comboBoxCodePage);
            this.panelCodePage.Location = new System.Drawing.Point(88, 3);
            this.panelCodePage.Name = "panelCodePage";
            this.panelCodePage.Size = new System.Drawing.Size(534, 22);
            this.panelCodePage.TabIndex = 3;
            // 
            // buttonBrowseCodePage
            // 
            this.buttonBrowseCodePage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowseCodePage.Location = new System.Drawing.Point(380, 0);
            this.buttonBrowseCodePage.Name = "buttonBrowseCodePage";
            this.buttonBrowseCodePage.Size = new System.Drawing.Size(38, 21);
            this.buttonBrowseCodePage.TabIndex = 1;
            this.buttonBrowseCodePage.Text = "...";
            this.buttonBrowseCodePage.UseVisualStyleBackColor = true;
            this.buttonBrowseCodePage.Click += new System.EventHandler(this.buttonBrowseCodePage_Click);
            // 
            // comboBoxCodePage
            // 
            this.comboBoxCodePage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxCodePage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxCodePage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxCodePage.FormattingEnabled = true;
            this.comboBoxCodePage.Location = new System.Drawing.Point(0, 0);
            this.comboBoxCodePage.Name = "comboBoxCodePage";
            this.comboBoxCodePage.Size = new System.Drawing.Size(363, 21);
            this.comboBoxCodePage.TabIndex = 0;
            // 
            // labelLocale
            // 
            this.labelLocale.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLocale.AutoSize = true;
            this.labelLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelLocale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelLocale.Location = new System.Drawing.Point(3, 34);
            this.labelLocale.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelLocale.Name = "labelLocale";
            this.labelLocale.Size = new System.Drawing.Size(79, 20);
            this.labelLocale.TabIndex = 0;
            this.labelLocale.Text = "labelLocale";
            this.labelLocale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelCodePage
            // 
            this.labelCodePage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCodePage.AutoSize = true;
            this.labelCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelCodePage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelCodePage.Location = new System.Drawing.Point(3, 6);
            this.labelCodePage.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelCodePage.Name = "labelCodePage";
            this.labelCodePage.Size = new System.Drawing.Size(79, 19);
            this.labelCodePage.TabIndex = 0;
            this.labelCodePage.Text = "labelCodePage";
            this.labelCodePage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelForSearchText
            // 
            this.panelForSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelForSearchText.Location = new System.Drawing.Point(148, 8);
            this.panelForSearchText.Name = "panelForSearchText";
            this.panelForSearchText.Size = new System.Drawing.Size(374, 22);
            this.panelForSearchText.TabIndex = 3;
            // 
            // buttonLoadWords
            // 
            this.buttonLoadWords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLoadWords.AutoSize = true;
            this.buttonLoadWords.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonLoadWords.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonLoadWords.Location = new System.Drawing.Point(531, 8);
            this.buttonLoadWords.Name = "buttonLoadWords";
            this.buttonLoadWords.Size = new System.Drawing.Size(106, 22);
            this.buttonLoadWords.TabIndex = 5;
            this.buttonLoadWords.Text = "buttonLoadWords";
            this.buttonLoadWords.UseVisualStyleBackColor = true;
            this.buttonLoadWords.Click += new System.EventHandler(this.buttonLoadWords_Click);
            // 
            // tabPageNEMX
            // 
            this.tabPageNEMX.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageNEMX.Controls.Add(this.tabControlNEMX);
            this.tabPageNEMX.Location = new System.Drawing.Point(4, 22);
            this.tabPageNEMX.Name = "tabPageNEMX";
            this.tabPageNEMX.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNEMX.Size = new System.Drawing.Size(646, 193);
            this.tabPageNEMX.TabIndex = 3;
            this.tabPageNEMX.Text = "tabPageNEMX";
            // 
            // tabControlNEMX
            // 
            this.tabControlNEMX.Controls.Add(this.tabPageNEMX_SearchScope);
            this.tabControlNEMX.Controls.Add(this.tabPageNEMX_FilterByDates);
            this.tabControlNEMX.Controls.Add(this.tabPageNEMX_FilterByDates);
            this.tabControlNEMX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlNEMX.Location = new System.Drawing.Point(3, 3);
            this.tabControlNEMX.Name = "tabControlNEMX";
            this.tabControlNEMX.SelectedIndex = 0;
            this.tabControlNEMX.Size = new System.Drawing.Size(640, 187);
            this.tabControlNEMX.TabIndex = 0;
            // 
            // tabPageNEMX_SearchScope
            // 
            this.tabPageNEMX_SearchScope.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageNEMX_SearchScope.Controls.Add(this.tableLayoutPanel_NEMX_Main);
            this.tabPageNEMX_SearchScope.Location = new System.Drawing.Point(4, 22);
            this.tabPageNEMX_SearchScope.Name = "tabPageNEMX_SearchScope";
            this.tabPageNEMX_SearchScope.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNEMX_SearchScope.Size = new System.Drawing.Size(632, 161);
            this.tabPageNEMX_SearchScope.TabIndex = 0;
            this.tabPageNEMX_SearchScope.Text = "tabPageNEMX_SearchScope";
            // 
            // tableLayoutPanel_NEMX_Main
            // 
            this.tableLayoutPanel_NEMX_Main.ColumnCount = 2;
            this.tableLayoutPanel_NEMX_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_NEMX_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_NEMX_Main.Controls.Add(this.checkBoxNEMX_Anywhere, 0, 0);
            this.tableLayoutPanel_NEMX_Main.Controls.Add(this.groupBoxNEMX_FilterTextScope, 0, 1);
            this.tableLayoutPanel_NEMX_Main.Controls.Add(this.groupBoxNEMX_SenderAndRec, 1, 1);
            this.tableLayoutPanel_NEMX_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_NEMX_Main.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel_NEMX_Main.Name = "tableLayoutPanel_NEMX_Main";
            this.tableLayoutPanel_NEMX_Main.RowCount = 2;
            this.tableLayoutPanel_NEMX_Main.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_Main.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_NEMX_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_NEMX_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_NEMX_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_NEMX_Main.Size = new System.Drawing.Size(626, 155);
            this.tableLayoutPanel_NEMX_Main.TabIndex = 3;
            // 
            // checkBoxNEMX_Anywhere
            // 
            this.checkBoxNEMX_Anywhere.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxNEMX_Anywhere.AutoSize = true;
            this.checkBoxNEMX_Anywhere.Checked = true;
            this.checkBoxNEMX_Anywhere.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel_NEMX_Main.SetColumnSpan(this.checkBoxNEMX_Anywhere, 2);
            this.checkBoxNEMX_Anywhere.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxNEMX_Anywhere.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxNEMX_Anywhere.Location = new System.Drawing.Point(3, 3);
            this.checkBoxNEMX_Anywhere.Name = "checkBoxNEMX_Anywhere";
            this.checkBoxNEMX_Anywhere.Size = new System.Drawing.Size(620, 18);
            this.checkBoxNEMX_Anywhere.TabIndex = 4;
            this.checkBoxNEMX_Anywhere.Text = "checkBoxNEMX_Anywhere";
            this.checkBoxNEMX_Anywhere.UseVisualStyleBackColor = true;
            this.checkBoxNEMX_Anywhere.CheckedChanged += new System.EventHandler(this.checkBoxNEMX_Anywhere_CheckedChanged);
            // 
            // groupBoxNEMX_FilterTextScope
            // 
            this.groupBoxNEMX_FilterTextScope.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxNEMX_FilterTextScope.Controls.Add(this.tableLayoutPanel_NEMX_FilterTextScope);
            this.groupBoxNEMX_FilterTextScope.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxNEMX_FilterTextScope.Location = new System.Drawing.Point(3, 27);
            this.groupBoxNEMX_FilterTextScope.Name = "groupBoxNEMX_FilterTextScope";
            this.groupBoxNEMX_FilterTextScope.Size = new System.Drawing.Size(307, 146);
            this.groupBoxNEMX_FilterTextScope.TabIndex = 7;
            this.groupBoxNEMX_FilterTextScope.TabStop = false;
            this.groupBoxNEMX_FilterTextScope.Text = "groupBoxNEMX_FilterTextScope";
            // 
            // tableLayoutPanel_NEMX_FilterTextScope
            // 
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnCount = 3;
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel_NEMX_FilterTextScope.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Subject, 0, 0);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Body, 0, 1);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_Headers, 0, 2);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_AttFileName, 2, 0);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_SenderFrom, 2, 2);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.cbNEMX_RawHTML, 2, 1);
            this.tableLayoutPanel_NEMX_FilterTextScope.Controls.Add(this.panelNemx_Rec_Cb, 0, 4);
            this.tableLayoutPanel_NEMX_FilterTextScope.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_NEMX_FilterTextScope.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel_NEMX_FilterTextScope.Name = "tableLayoutPanel_NEMX_FilterTextScope";
            this.tableLayoutPanel_NEMX_FilterTextScope.RowCount = 5;
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel_NEMX_FilterTextScope.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_NEMX_FilterTextScope.Size = new System.Drawing.Size(301, 127);
            this.tableLayoutPanel_NEMX_FilterTextScope.TabIndex = 0;
            // 
            // cbNEMX_Subject
            // 
            this.cbNEMX_Subject.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_Subject.AutoSize = true;
            this.cbNEMX_Subject.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Subject.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Subject.Location = new System.Drawing.Point(3, 3);
            this.cbNEMX_Subject.Name = "cbNEMX_Subject";
            this.cbNEMX_Subject.Size = new System.Drawing.Size(121, 18);
            this.cbNEMX_Subject.TabIndex = 19;
            this.cbNEMX_Subject.Text = "cbNEMX_Subject";
            this.cbNEMX_Subject.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Body
            // 
            this.cbNEMX_Body.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_Body.AutoSize = true;
            this.cbNEMX_Body.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Body.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Body.Location = new System.Drawing.Point(3, 27);
            this.cbNEMX_Body.Name = "cbNEMX_Body";
            this.cbNEMX_Body.Size = new System.Drawing.Size(121, 18);
            this.cbNEMX_Body.TabIndex = 20;
            this.cbNEMX_Body.Text = "cbNEMX_Body";
            this.cbNEMX_Body.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Headers
            // 
            this.cbNEMX_Headers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)  
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_Headers.AutoSize = true;
            this.cbNEMX_Headers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Headers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Headers.Location = new System.Drawing.Point(3, 51);
            this.cbNEMX_Headers.Name = "cbNEMX_Headers";
            this.cbNEMX_Headers.Size = new System.Drawing.Size(121, 18);
            this.cbNEMX_Headers.TabIndex = 21;
            this.cbNEMX_Headers.Text = "cbNEMX_Headers";
            this.cbNEMX_Headers.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_AttFileName
            // 
            this.cbNEMX_AttFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_AttFileName.AutoSize = true;
            this.cbNEMX_AttFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_AttFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_AttFileName.Location = new System.Drawing.Point(135, 3);
            this.cbNEMX_AttFileName.Name = "cbNEMX_AttFileName";
            this.cbNEMX_AttFileName.Size = new System.Drawing.Size(163, 18);
            this.cbNEMX_AttFileName.TabIndex = 27;
            this.cbNEMX_AttFileName.Text = "cbNEMX_AttFileName";
            this.cbNEMX_AttFileName.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_SenderFrom
            // 
            this.cbNEMX_SenderFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_SenderFrom.AutoSize = true;
            this.cbNEMX_SenderFrom.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_SenderFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_SenderFrom.Location = new System.Drawing.Point(135, 51);
            this.cbNEMX_SenderFrom.Name = "cbNEMX_SenderFrom";
            this.cbNEMX_SenderFrom.Size = new System.Drawing.Size(163, 18);
            this.cbNEMX_SenderFrom.TabIndex = 32;
            this.cbNEMX_SenderFrom.Text = "cbNEMX_SenderFrom";
            this.cbNEMX_SenderFrom.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_RawHTML
            // 
            this.cbNEMX_RawHTML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_RawHTML.AutoSize = true;
            this.cbNEMX_RawHTML.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_RawHTML.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_RawHTML.Location = new System.Drawing.Point(135, 27);
            this.cbNEMX_RawHTML.Name = "cbNEMX_RawHTML";
            this.cbNEMX_RawHTML.Size = new System.Drawing.Size(163, 18);
            this.cbNEMX_RawHTML.TabIndex = 26;
            this.cbNEMX_RawHTML.Text = "cbNEMX_RawHTML";
            this.cbNEMX_RawHTML.UseVisualStyleBackColor = true;
            // 
            // panelNemx_Rec_Cb
            // 
            this.panelNemx_Rec_Cb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel_NEMX_FilterTextScope.SetColumnSpan(this.panelNemx_Rec_Cb, 3);
            this.panelNemx_Rec_Cb.Controls.Add(this.tableLayoutPanelNEMXRec);
            this.panelNemx_Rec_Cb.Location = new System.Drawing.Point(3, 75);
            this.panelNemx_Rec_Cb.Name = "panelNemx_Rec_Cb";
            this.panelNemx_Rec_Cb.Size = new System.Drawing.Size(295, 49);
            this.panelNemx_Rec_Cb.TabIndex = 0;
            // 
            // tableLayoutPanelNEMXRec
            // 
            this.tableLayoutPanelNEMXRec.ColumnCount = 4;
            this.tableLayoutPanelNEMXRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelNEMXRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelNEMXRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelNEMXRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelNEMXRec.Controls.Add(this.cbNEMX_To, 0, 0);
            this.tableLayoutPanelNEMXRec.Controls.Add(this.cbNEMX_Cc, 1, 0);
            this.tableLayoutPanelNEMXRec.Controls.Add(this.cbNEMX_Bcc, 2, 0);
            this.tableLayoutPanelNEMXRec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelNEMXRec.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelNEMXRec.Name = "tableLayoutPanelNEMXRec";
            this.tableLayoutPanelNEMXRec.RowCount = 1;
            this.tableLayoutPanelNEMXRec.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelNEMXRec.Size = new System.Drawing.Size(295, 49);
            this.tableLayoutPanelNEMXRec.TabIndex = 27;
            // 
            // cbNEMX_To
            // 
            this.cbNEMX_To.AutoSize = true;
            this.cbNEMX_To.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_To.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_To.Location = new System.Drawing.Point(3, 3);
            this.cbNEMX_To.Name = "cbNEMX_To";
            this.cbNEMX_To.Size = new System.Drawing.Size(45, 18);
            this.cbNEMX_To.TabIndex = 26;
            this.cbNEMX_To.Text = "To";
            this.cbNEMX_To.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Cc
            // 
            this.cbNEMX_Cc.AutoSize = true;
            this.cbNEMX_Cc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Cc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Cc.Location = new System.Drawing.Point(54, 3);
            this.cbNEMX_Cc.Name = "cbNEMX_Cc";
            this.cbNEMX_Cc.Size = new System.Drawing.Size(45, 18);
            this.cbNEMX_Cc.TabIndex = 24;
            this.cbNEMX_Cc.Text = "Cc";
            this.cbNEMX_Cc.UseVisualStyleBackColor = true;
            // 
            // cbNEMX_Bcc
            // 
            this.cbNEMX_Bcc.AutoSize = true;
            this.cbNEMX_Bcc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_Bcc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_Bcc.Location = new System.Drawing.Point(105, 3);
            this.cbNEMX_Bcc.Name = "cbNEMX_Bcc";
            this.cbNEMX_Bcc.Size = new System.Drawing.Size(51, 18);
            this.cbNEMX_Bcc.TabIndex = 25;
            this.cbNEMX_Bcc.Text = "Bcc";
            this.cbNEMX_Bcc.UseVisualStyleBackColor = true;
            // 
            // groupBoxNEMX_SenderAndRec
            // 
            this.groupBoxNEMX_SenderAndRec.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxNEMX_SenderAndRec.Controls.Add(this.tableLayoutPanelNEMX_SenderAnrRec);
            this.groupBoxNEMX_SenderAndRec.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxNEMX_SenderAndRec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxNEMX_SenderAndRec.Location = new System.Drawing.Point(316, 27);
            this.groupBoxNEMX_SenderAndRec.Name = "groupBoxNEMX_SenderAndRec";
            this.groupBoxNEMX_SenderAndRec.Size = new System.Drawing.Size(307, 146);
            this.groupBoxNEMX_SenderAndRec.TabIndex = 2;
            this.groupBoxNEMX_SenderAndRec.TabStop = false;
            this.groupBoxNEMX_SenderAndRec.Text = "groupBoxNEMX_SenderAndRec";
            // 
            // tableLayoutPanelNEMX_SenderAnrRec
            // 
            this.tableLayoutPanelNEMX_SenderAnrRec.ColumnCount = 4;
            this.tableLayoutPanelNEMX_SenderAnrRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelNEMX_SenderAnrRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelNEMX_SenderAnrRec.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelNEMX_SenderAnrRec.Controls.Add(this.cbNEMX_SenderFromFilter, 1, 0);
            this.tableLayoutPanelNEMX_SenderAnrRec.Controls.Add(this.panelNEMX_RecipientsCheckBoxes, 1, 2);
            this.tableLayoutPanelNEMX_SenderAnrRec.Controls.Add(this.panelNEMX_Sender, 1, 1);
            this.tableLayoutPanelNEMX_SenderAnrRec.Controls.Add(this.panelNEMX_Rec, 1, 3);
            this.tableLayoutPanelNEMX_SenderAnrRec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelNEMX_SenderAnrRec.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelNEMX_SenderAnrRec.Name = "tableLayoutPanelNEMX_SenderAnrRec";
            this.tableLayoutPanelNEMX_SenderAnrRec.RowCount = 6;
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelNEMX_SenderAnrRec.Size = new System.Drawing.Size(301, 127);
            this.tableLayoutPanelNEMX_SenderAnrRec.TabIndex = 0;
            // 
            // cbNEMX_SenderFromFilter
            // 
            this.cbNEMX_SenderFromFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNEMX_SenderFromFilter.AutoSize = true;
            this.cbNEMX_SenderFromFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_SenderFromFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_SenderFromFilter.Location = new System.Drawing.Point(10, 6);
            this.cbNEMX_SenderFromFilter.Margin = new System.Windows.Forms.Padding(5, 6, 3, 3);
            this.cbNEMX_SenderFromFilter.Name = "cbNEMX_SenderFromFilter";
            this.cbNEMX_SenderFromFilter.Size = new System.Drawing.Size(160, 18);
            this.cbNEMX_SenderFromFilter.TabIndex = 32;
            this.cbNEMX_SenderFromFilter.Text = "cbNEMX_SenderFromFilter";
            this.cbNEMX_SenderFromFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_SenderFromFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_SenderFrom_CheckedChanged);
            // 
            // panelNEMX_RecipientsCheckBoxes
            // 
            this.panelNEMX_RecipientsCheckBoxes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelNEMX_SenderAnrRec.SetColumnSpan(this.panelNEMX_RecipientsCheckBoxes, 2);
            this.panelNEMX_RecipientsCheckBoxes.Controls.Add(this.tableLayoutPanel_NEMX_RecCheckboxes);
            this.panelNEMX_RecipientsCheckBoxes.Location = new System.Drawing.Point(8, 58);
            this.panelNEMX_RecipientsCheckBoxes.Name = "panelNEMX_RecipientsCheckBoxes";
            this.panelNEMX_RecipientsCheckBoxes.Size = new System.Drawing.Size(285, 22);
            this.panelNEMX_RecipientsCheckBoxes.TabIndex = 0;
            // 
            // tableLayoutPanel_NEMX_RecCheckboxes
            // 
            this.tableLayoutPanel_NEMX_RecCheckboxes.ColumnCount = 4;
            this.tableLayoutPanel_NEMX_RecCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_RecCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_RecCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel_NEMX_RecCheckboxes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_NEMX_RecCheckboxes.Controls.Add(this.cbNEMX_ToFilter, 0, 0);
            this.tableLayoutPanel_NEMX_RecCheckboxes.Controls.Add(this.cbNEMX_BccFilter, 2, 0);
            this.tableLayoutPanel_NEMX_RecCheckboxes.Controls.Add(this.cbNEMX_CcFilter, 1, 0);
            this.tableLayoutPanel_NEMX_RecCheckboxes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_NEMX_RecCheckboxes.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_NEMX_RecCheckboxes.Name = "tableLayoutPanel_NEMX_RecCheckboxes";
            this.tableLayoutPanel_NEMX_RecCheckboxes.RowCount = 1;
            this.tableLayoutPanel_NEMX_RecCheckboxes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_NEMX_RecCheckboxes.Size = new System.Drawing.Size(285, 22);
            this.tableLayoutPanel_NEMX_RecCheckboxes.TabIndex = 27;
            // 
            // cbNEMX_ToFilter
            // 
            this.cbNEMX_ToFilter.AutoSize = true;
            this.cbNEMX_ToFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbNEMX_ToFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbNEMX_ToFilter.Location = new System.Drawing.Point(3, 3);
            this.cbNEMX_ToFilter.Name = "cbNEMX_ToFilter";
            this.cbNEMX_ToFilter.Size = new System.Drawing.Size(45, 16);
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
            this.cbNEMX_BccFilter.Location = new System.Drawing.Point(105, 3);
            this.cbNEMX_BccFilter.Name = "cbNEMX_BccFilter";
            this.cbNEMX_BccFilter.Size = new System.Drawing.Size(51, 16);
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
            this.cbNEMX_CcFilter.Location = new System.Drawing.Point(54, 3);
            this.cbNEMX_CcFilter.Name = "cbNEMX_CcFilter";
            this.cbNEMX_CcFilter.Size = new System.Drawing.Size(45, 16);
            this.cbNEMX_CcFilter.TabIndex = 24;
            this.cbNEMX_CcFilter.Text = "Cc";
            this.cbNEMX_CcFilter.UseVisualStyleBackColor = true;
            this.cbNEMX_CcFilter.CheckedChanged += new System.EventHandler(this.cbNEMX_Rec_CheckedChanged);
            // 
            // panelNEMX_Sender
            // 
            this.panelNEMX_Sender.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelNEMX_SenderAnrRec.SetColumnSpan(this.panelNEMX_Sender, 2);
            this.panelNEMX_Sender.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelNEMX_Sender.Location = new System.Drawing.Point(8, 30);
            this.panelNEMX_Sender.Name = "panelNEMX_Sender";
            this.panelNEMX_Sender.Size = new System.Drawing.Size(285, 22);
            this.panelNEMX_Sender.TabIndex = 33;
            // 
            // panelNEMX_Rec
            // 
            this.panelNEMX_Rec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelNEMX_SenderAnrRec.SetColumnSpan(this.panelNEMX_Rec, 2);
            this.panelNEMX_Rec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelNEMX_Rec.Location = new System.Drawing.Point(8, 86);
            this.panelNEMX_Rec.Name = "panelNEMX_Rec";
            this.panelNEMX_Rec.Size = new System.Drawing.Size(285, 22);
            this.panelNEMX_Rec.TabIndex = 33;
            // 
            // tableLayoutPanelNEMX_FilterByDates
            // 
            this.tableLayoutPanelNEMX_FilterByDates.ColumnCount = 6;
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelNEMX_FilterByDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.labelNEMX_CreatedBetween, 1, 0);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.labelNEMX_SendBetween, 1, 1);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.labelNEMX_ReceivedBetween, 1, 2);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.labelNEMX_DeletedBetween, 1, 3);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_CreatedFrom, 2, 0);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_CreatedTo, 4, 0);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_SendFrom, 2, 1);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_SendTo, 4, 1);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_ReceivedFrom, 2, 2);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_ReceivedTo, 4, 2);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_DeletedFrom, 2, 3);
            this.tableLayoutPanelNEMX_FilterByDates.Controls.Add(this.dtpNEMX_DeletedTo, 4, 3);
            this.tableLayoutPanelNEMX_FilterByDates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelNEMX_FilterByDates.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelNEMX_FilterByDates.Name = "tableLayoutPanelNEMX_FilterByDates";
            this.tableLayoutPanelNEMX_FilterByDates.RowCount = 4;
            this.tableLayoutPanelNEMX_FilterByDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelNEMX_FilterByDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelNEMX_FilterByDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelNEMX_FilterByDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelNEMX_FilterByDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelNEMX_FilterByDates.Size = new System.Drawing.Size(626, 155);
            this.tableLayoutPanelNEMX_FilterByDates.TabIndex = 0;
            // 
            // labelNEMX_CreatedBetween
            // 
            this.labelNEMX_CreatedBetween.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNEMX_CreatedBetween.AutoSize = true;
            this.labelNEMX_CreatedBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNEMX_CreatedBetween.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelNEMX_CreatedBetween.Location = new System.Drawing.Point(13, 6);
            this.labelNEMX_CreatedBetween.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelNEMX_CreatedBetween.Name = "labelNEMX_CreatedBetween";
            this.labelNEMX_CreatedBetween.Size = new System.Drawing.Size(154, 29);
            this.labelNEMX_CreatedBetween.TabIndex = 1;
            this.labelNEMX_CreatedBetween.Text = "labelNEMX_CreatedBetween";
            // 
            // labelNEMX_SendBetween
            // 
            this.labelNEMX_SendBetween.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNEMX_SendBetween.AutoSize = true;
            this.labelNEMX_SendBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNEMX_SendBetween.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelNEMX_SendBetween.Location = new System.Drawing.Point(13, 44);
            this.labelNEMX_SendBetween.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelNEMX_SendBetween.Name = "labelNEMX_SendBetween";
            this.labelNEMX_SendBetween.Size = new System.Drawing.Size(154, 29);
            this.labelNEMX_SendBetween.TabIndex = 1;
            this.labelNEMX_SendBetween.Text = "labelNEMX_SendBetween";
            // 
            // labelNEMX_ReceivedBetween
            // 
            this.labelNEMX_ReceivedBetween.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNEMX_ReceivedBetween.AutoSize = true;
            this.labelNEMX_ReceivedBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNEMX_ReceivedBetween.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelNEMX_ReceivedBetween.Location = new System.Drawing.Point(13, 82);
            this.labelNEMX_ReceivedBetween.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelNEMX_ReceivedBetween.Name = "labelNEMX_ReceivedBetween";
            this.labelNEMX_ReceivedBetween.Size = new System.Drawing.Size(154, 29);
            this.labelNEMX_ReceivedBetween.TabIndex = 1;
            this.labelNEMX_ReceivedBetween.Text = "labelNEMX_ReceivedBetween";
            // 
            // labelNEMX_DeletedBetween
            // 
            this.labelNEMX_DeletedBetween.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNEMX_DeletedBetween.AutoSize = true;
            this.labelNEMX_DeletedBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNEMX_DeletedBetween.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelNEMX_DeletedBetween.Location = new System.Drawing.Point(13, 120);
            this.labelNEMX_DeletedBetween.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelNEMX_DeletedBetween.Name = "labelNEMX_DeletedBetween";
            this.labelNEMX_DeletedBetween.Size = new System.Drawing.Size(154, 32);
            this.labelNEMX_DeletedBetween.TabIndex = 1;
            this.labelNEMX_DeletedBetween.Text = "labelNEMX_DeletedBetween";
            // 
            // dtpNEMX_CreatedFrom
            // 
            this.dtpNEMX_CreatedFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_CreatedFrom.Checked = false;
            this.dtpNEMX_CreatedFrom.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_CreatedFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_CreatedFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_CreatedFrom.Location = new System.Drawing.Point(173, 3);
            this.dtpNEMX_CreatedFrom.Name = "dtpNEMX_CreatedFrom";
            this.dtpNEMX_CreatedFrom.ShowCheckBox = true;
            this.dtpNEMX_CreatedFrom.Size = new System.Drawing.Size(163, 20);
            this.dtpNEMX_CreatedFrom.TabIndex = 2;
            // 
            // dtpNEMX_CreatedTo
            // 
            this.dtpNEMX_CreatedTo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_CreatedTo.Checked = false;
            this.dtpNEMX_CreatedTo.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_CreatedTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_CreatedTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_CreatedTo.Location = new System.Drawing.Point(352, 3);
            this.dtpNEMX_CreatedTo.Name = "dtpNEMX_CreatedTo";
            this.dtpNEMX_CreatedTo.ShowCheckBox = true;
            this.dtpNEMX_CreatedTo.Size = new System.Drawing.Size(162, 20);
            this.dtpNEMX_CreatedTo.TabIndex = 2;
            // 
            // dtpNEMX_SendFrom
            // 
            this.dtpNEMX_SendFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_SendFrom.Checked = false;
            this.dtpNEMX_SendFrom.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_SendFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_SendFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_SendFrom.Location = new System.Drawing.Point(173, 41);
            this.dtpNEMX_SendFrom.Name = "dtpNEMX_SendFrom";
            this.dtpNEMX_SendFrom.ShowCheckBox = true;
            this.dtpNEMX_SendFrom.Size = new System.Drawing.Size(163, 20);
            this.dtpNEMX_SendFrom.TabIndex = 2;
            // 
            // dtpNEMX_SendTo
            // 
            this.dtpNEMX_SendTo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_SendTo.Checked = false;
            this.dtpNEMX_SendTo.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_SendTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_SendTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_SendTo.Location = new System.Drawing.Point(352, 41);
            this.dtpNEMX_SendTo.Name = "dtpNEMX_SendTo";
            this.dtpNEMX_SendTo.ShowCheckBox = true;
            this.dtpNEMX_SendTo.Size = new System.Drawing.Size(162, 20);
            this.dtpNEMX_SendTo.TabIndex = 2;
            // 
            // dtpNEMX_ReceivedFrom
            // 
            this.dtpNEMX_ReceivedFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_ReceivedFrom.Checked = false;
            this.dtpNEMX_ReceivedFrom.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_ReceivedFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_ReceivedFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_ReceivedFrom.Location = new System.Drawing.Point(173, 79);
            this.dtpNEMX_ReceivedFrom.Name = "dtpNEMX_ReceivedFrom";
            this.dtpNEMX_ReceivedFrom.ShowCheckBox = true;
            this.dtpNEMX_ReceivedFrom.Size = new System.Drawing.Size(163, 20);
            this.dtpNEMX_ReceivedFrom.TabIndex = 2;
            // 
            // dtpNEMX_ReceivedTo
            // 
            this.dtpNEMX_ReceivedTo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)   
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_ReceivedTo.Checked = false;
            this.dtpNEMX_ReceivedTo.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_ReceivedTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_ReceivedTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_ReceivedTo.Location = new System.Drawing.Point(352, 79);
            this.dtpNEMX_ReceivedTo.Name = "dtpNEMX_ReceivedTo";
            this.dtpNEMX_ReceivedTo.ShowCheckBox = true;
            this.dtpNEMX_ReceivedTo.Size = new System.Drawing.Size(162, 20);
            this.dtpNEMX_ReceivedTo.TabIndex = 2;
            // 
            // dtpNEMX_DeletedFrom
            // 
            this.dtpNEMX_DeletedFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_DeletedFrom.Checked = false;
            this.dtpNEMX_DeletedFrom.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_DeletedFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_DeletedFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_DeletedFrom.Location = new System.Drawing.Point(173, 117);
            this.dtpNEMX_DeletedFrom.Name = "dtpNEMX_DeletedFrom";
            this.dtpNEMX_DeletedFrom.ShowCheckBox = true;
            this.dtpNEMX_DeletedFrom.Size = new System.Drawing.Size(163, 20);
            this.dtpNEMX_DeletedFrom.TabIndex = 2;
            // 
            // dtpNEMX_DeletedTo
            // 
            this.dtpNEMX_DeletedTo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpNEMX_DeletedTo.Checked = false;
            this.dtpNEMX_DeletedTo.CustomFormat = "dd.MM.yyyy  HH:mm:ss";
            this.dtpNEMX_DeletedTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.dtpNEMX_DeletedTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpNEMX_DeletedTo.Location = new System.Drawing.Point(352, 117);
            this.dtpNEMX_DeletedTo.Name = "dtpNEMX_DeletedTo";
            this.dtpNEMX_DeletedTo.ShowCheckBox = true;
            this.dtpNEMX_DeletedTo.Size = new System.Drawing.Size(162, 20);
            this.dtpNEMX_DeletedTo.TabIndex = 2;
            // 
            // dateFilter
            // 
            this.dateFilter.Location = new System.Drawing.Point(0, 0);
            this.dateFilter.Name = "dateFilter";
            this.dateFilter.Size = new System.Drawing.Size(632, 161);
            this.dateFilter.TabIndex = 2;
            // 
            // tabPageNEMX_FilterByDates
            // 
            this.tabPageNEMX_FilterByDates.Location = new System.Drawing.Point(4, 22);
            this.tabPageNEMX_FilterByDates.Name = "tabPage1";
            this.tabPageNEMX_FilterByDates.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNEMX_FilterByDates.Size = new System.Drawing.Size(632, 161);
            this.tabPageNEMX_FilterByDates.TabIndex = 2;
            this.tabPageNEMX_FilterByDates.Text = "tabPage1";
            this.tabPageNEMX_FilterByDates.UseVisualStyleBackColor = true;
            this.tabPageNEMX_FilterByDates.Controls.Add(this.dateFilter);
            // 
            // ExportFiltersForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(654, 265);
            this.Controls.Add(this.panelFull);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFiltersForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ExportFiltersForm";
            this.Load += new System.EventHandler(this.ExportFiltersForm_Load);
            this.panelFull.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageCommon.ResumeLayout(false);
            this.tableLayoutPanelCommon.ResumeLayout(false);
            this.tableLayoutPanelCommon.PerformLayout();
            this.panelForCheckBoxes.ResumeLayout(false);
            this.tableLayoutPanelCheckboxes.ResumeLayout(false);
            this.tableLayoutPanelCheckboxes.PerformLayout();
            this.groupBoxEncodings.ResumeLayout(false);
            this.tableLayoutPanelEncodings.ResumeLayout(false);
            this.tableLayoutPanelEncodings.PerformLayout();
            this.panelLocale.ResumeLayout(false);
            this.panelCodePage.ResumeLayout(false);
            this.tabPageNEMX.ResumeLayout(false);
            this.tabControlNEMX.ResumeLayout(false);
            this.tabPageNEMX_SearchScope.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_Main.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_Main.PerformLayout();
            this.groupBoxNEMX_FilterTextScope.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_FilterTextScope.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_FilterTextScope.PerformLayout();
            this.panelNemx_Rec_Cb.ResumeLayout(false);
            this.tableLayoutPanelNEMXRec.ResumeLayout(false);
            this.tableLayoutPanelNEMXRec.PerformLayout();
            this.groupBoxNEMX_SenderAndRec.ResumeLayout(false);
            this.tableLayoutPanelNEMX_SenderAnrRec.ResumeLayout(false);
            this.tableLayoutPanelNEMX_SenderAnrRec.PerformLayout();
            this.panelNEMX_RecipientsCheckBoxes.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_RecCheckboxes.ResumeLayout(false);
            this.tableLayoutPanel_NEMX_RecCheckboxes.PerformLayout();
            this.tabPageNEMX_FilterByDates.ResumeLayout(false);
            this.tableLayoutPanelNEMX_FilterByDates.ResumeLayout(false);
            this.tableLayoutPanelNEMX_FilterByDates.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelFull;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageCommon;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCommon;
        private System.Windows.Forms.Label labelSearchText;
        private System.Windows.Forms.CheckBox checkBoxSearchHex;
        private System.Windows.Forms.Panel panelForSearchHex;
        private System.Windows.Forms.Panel panelForCheckBoxes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCheckboxes;
        private System.Windows.Forms.CheckBox cbMatchCase;
        private System.Windows.Forms.CheckBox cbWholeWord;
        private System.Windows.Forms.GroupBox groupBoxEncodings;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelEncodings;
        private System.Windows.Forms.Panel panelLocale;
        private System.Windows.Forms.Button buttonBrowseLocale;
        private System.Windows.Forms.ComboBox comboBoxLocale;
        private System.Windows.Forms.Panel panelCodePage;
        private System.Windows.Forms.Button buttonBrowseCodePage;
        private System.Windows.Forms.ComboBox comboBoxCodePage;
        private System.Windows.Forms.Label labelLocale;
        private System.Windows.Forms.Label labelCodePage;
        private System.Windows.Forms.Panel panelForSearchText;
        private System.Windows.Forms.TabPage tabPageNEMX;
        private System.Windows.Forms.TabControl tabControlNEMX;
        private System.Windows.Forms.TabPage tabPageNEMX_SearchScope;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_NEMX_Main;
        private System.Windows.Forms.CheckBox checkBoxNEMX_Anywhere;
        private System.Windows.Forms.GroupBox groupBoxNEMX_FilterTextScope;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_NEMX_FilterTextScope;
        private System.Windows.Forms.CheckBox cbNEMX_Subject;
        private System.Windows.Forms.CheckBox cbNEMX_Body;
        private System.Windows.Forms.CheckBox cbNEMX_Headers;
        private System.Windows.Forms.CheckBox cbNEMX_AttFileName;
        private System.Windows.Forms.CheckBox cbNEMX_SenderFrom;
        private System.Windows.Forms.CheckBox cbNEMX_RawHTML;
        private System.Windows.Forms.Panel panelNemx_Rec_Cb;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelNEMXRec;
        private System.Windows.Forms.CheckBox cbNEMX_To;
        private System.Windows.Forms.CheckBox cbNEMX_Cc;
        private System.Windows.Forms.CheckBox cbNEMX_Bcc;
        private System.Windows.Forms.GroupBox groupBoxNEMX_SenderAndRec;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelNEMX_SenderAnrRec;
        private System.Windows.Forms.CheckBox cbNEMX_SenderFromFilter;
        private System.Windows.Forms.Panel panelNEMX_RecipientsCheckBoxes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_NEMX_RecCheckboxes;
        private System.Windows.Forms.CheckBox cbNEMX_ToFilter;
        private System.Windows.Forms.CheckBox cbNEMX_BccFilter;
        private System.Windows.Forms.CheckBox cbNEMX_CcFilter;
        private System.Windows.Forms.Panel panelNEMX_Sender;
        private System.Windows.Forms.Panel panelNEMX_Rec;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelNEMX_FilterByDates;
        private System.Windows.Forms.Label labelNEMX_CreatedBetween;
        private System.Windows.Forms.Label labelNEMX_SendBetween;
        private System.Windows.Forms.Label labelNEMX_ReceivedBetween;
        private System.Windows.Forms.Label labelNEMX_DeletedBetween;
        private System.Windows.Forms.DateTimePicker dtpNEMX_CreatedFrom;
        private System.Windows.Forms.DateTimePicker dtpNEMX_CreatedTo;
        private System.Windows.Forms.DateTimePicker dtpNEMX_SendFrom;
        private System.Windows.Forms.DateTimePicker dtpNEMX_SendTo;
        private System.Windows.Forms.DateTimePicker dtpNEMX_ReceivedFrom;
        private System.Windows.Forms.DateTimePicker dtpNEMX_ReceivedTo;
        private System.Windows.Forms.DateTimePicker dtpNEMX_DeletedFrom;
        private System.Windows.Forms.DateTimePicker dtpNEMX_DeletedTo;
        private System.Windows.Forms.Button buttonLoadWords;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSplitter;
        private System.Windows.Forms.TabPage tabPageNEMX_FilterByDates;
    }
}
