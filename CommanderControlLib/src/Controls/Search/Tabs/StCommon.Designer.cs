namespace CommanderControlLib.Controls.Search.Tabs
{
    partial class StCommon
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labSearchType = new System.Windows.Forms.Label();
            this.cmbSearchType = new System.Windows.Forms.ComboBox();
            this.labUse = new System.Windows.Forms.Label();
            this.cmbUse = new System.Windows.Forms.ComboBox();
            this.gbSearchFor = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.chkWholeWord = new System.Windows.Forms.CheckBox();
            this.chkMatchCase = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labSearchWhat = new System.Windows.Forms.Label();
            this.txtSearchPlaceHolder = new System.Windows.Forms.TextBox();
            this.btnLoadWords = new System.Windows.Forms.Button();
            this.gbBinaryData = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.labCaption1 = new System.Windows.Forms.Label();
            this.btnCodePageBrowse = new System.Windows.Forms.Button();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbCodePage = new System.Windows.Forms.ComboBox();
            this.labCodePage = new System.Windows.Forms.Label();
            this.btnLocaleBrowse = new System.Windows.Forms.Button();
            this.labLocale = new System.Windows.Forms.Label();
            this.cmbLocale = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.gbSearchFor.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.gbBinaryData.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 146F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 118F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 71F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 163F));
            this.tableLayoutPanel.Controls.Add(this.labSearchType, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.cmbSearchType, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labUse, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.cmbUse, 4, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(578, 28);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // labSearchType
            // 
            this.labSearchType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labSearchType.AutoSize = true;
            this.labSearchType.Location = new System.Drawing.Point(3, 1);
            this.labSearchType.Name = "labSearchType";
            this.labSearchType.Size = new System.Drawing.Size(73, 26);
            this.labSearchType.TabIndex = 0;
            this.labSearchType.Text = "labSearchType";
            // 
            // cmbSearchType
            // 
            this.cmbSearchType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSearchType.FormattingEnabled = true;
            this.cmbSearchType.Location = new System.Drawing.Point(83, 3);
            this.cmbSearchType.Name = "cmbSearchType";
            this.cmbSearchType.Size = new System.Drawing.Size(140, 21);
            this.cmbSearchType.TabIndex = 1;
            // 
            // labUse
            // 
            this.labUse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labUse.AutoSize = true;
            this.labUse.Location = new System.Drawing.Point(347, 7);
            this.labUse.Name = "labUse";
            this.labUse.Size = new System.Drawing.Size(40, 13);
            this.labUse.TabIndex = 2;
            this.labUse.Text = "labUse";
            // 
            // cmbUse
            // 
            this.cmbUse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbUse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUse.FormattingEnabled = true;
            this.cmbUse.Location = new System.Drawing.Point(418, 3);
            this.cmbUse.Name = "cmbUse";
            this.cmbUse.Size = new System.Drawing.Size(157, 21);
            this.cmbUse.TabIndex = 3;
            this.cmbUse.SelectedIndexChanged += new System.EventHandler(this.cmbUse_SelectedIndexChanged);
            // 
            // gbSearchFor
            // 
            this.gbSearchFor.Controls.Add(this.tableLayoutPanel3);
            this.gbSearchFor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSearchFor.Location = new System.Drawing.Point(3, 3);
            this.gbSearchFor.Name = "gbSearchFor";
            this.gbSearchFor.Size = new System.Drawing.Size(717, 133);
            this.gbSearchFor.TabIndex = 1;
            this.gbSearchFor.TabStop = false;
            this.gbSearchFor.Text = "gbSearchFor";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 82.23684F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17.76316F));
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.btnLoadWords, 1, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(711, 114);
            this.tableLayoutPanel3.TabIndex = 5;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.chkWholeWord, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.chkMatchCase, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 80);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(578, 31);
            this.tableLayoutPanel2.TabIndex = 4;
            // 
            // chkWholeWord
            // 
            this.chkWholeWord.AutoSize = true;
            this.chkWholeWord.Location = new System.Drawing.Point(187, 3);
            this.chkWholeWord.Name = "chkWholeWord";
            this.chkWholeWord.Size = new System.Drawing.Size(101, 17);
            this.chkWholeWord.TabIndex = 3;
            this.chkWholeWord.Text = "chkWholeWord";
            this.chkWholeWord.UseVisualStyleBackColor = true;
            // 
            // chkMatchCase
            // 
            this.chkMatchCase.AutoSize = true;
            this.chkMatchCase.Location = new System.Drawing.Point(83, 3);
            this.chkMatchCase.Name = "chkMatchCase";
            this.chkMatchCase.Size = new System.Drawing.Size(98, 17);
            this.chkMatchCase.TabIndex = 2;
            this.chkMatchCase.Text = "chkMatchCase";
            this.chkMatchCase.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labSearchWhat, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtSearchPlaceHolder, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 37);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(578, 37);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // labSearchWhat
            // 
            this.labSearchWhat.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labSearchWhat.AutoSize = true;
            this.labSearchWhat.Location = new System.Drawing.Point(3, 5);
            this.labSearchWhat.Name = "labSearchWhat";
            this.labSearchWhat.Size = new System.Drawing.Size(72, 26);
            this.labSearchWhat.TabIndex = 0;
            this.labSearchWhat.Text = "labSearchWhat";
            // 
            // txtSearchPlaceHolder
            // 
            this.txtSearchPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchPlaceHolder.Location = new System.Drawing.Point(83, 8);
            this.txtSearchPlaceHolder.Name = "txtSearchPlaceHolder";
            this.txtSearchPlaceHolder.Size = new System.Drawing.Size(492, 20);
            this.txtSearchPlaceHolder.TabIndex = 1;
            this.txtSearchPlaceHolder.Text = "txtSearchPlaceHolder";
            // 
            // btnLoadWords
            // 
            this.btnLoadWords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLoadWords.Location = new System.Drawing.Point(587, 44);
            this.btnLoadWords.Name = "btnLoadWords";
            this.btnLoadWords.Size = new System.Drawing.Size(121, 23);
            this.btnLoadWords.TabIndex = 5;
            this.btnLoadWords.Text = "btnLoadWords";
            this.btnLoadWords.UseVisualStyleBackColor = true;
            this.btnLoadWords.Click += new System.EventHandler(this.btnLoadWords_Click);
            // 
            // gbBinaryData
            // 
            this.gbBinaryData.Controls.Add(this.tableLayoutPanel5);
            this.gbBinaryData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBinaryData.Location = new System.Drawing.Point(3, 142);
            this.gbBinaryData.Name = "gbBinaryData";
            this.gbBinaryData.Size = new System.Drawing.Size(717, 74);
            this.gbBinaryData.TabIndex = 2;
            this.gbBinaryData.TabStop = false;
            this.gbBinaryData.Text = "gbBinaryData";
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 82.24F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 17.76F));
            this.tableLayoutPanel5.Controls.Add(this.labCaption1, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.btnCodePageBrowse, 1, 1);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 2;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(711, 55);
            this.tableLayoutPanel5.TabIndex = 9;
            // 
            // labCaption1
            // 
            this.labCaption1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labCaption1.AutoSize = true;
            this.labCaption1.Location = new System.Drawing.Point(3, 3);
            this.labCaption1.Name = "labCaption1";
            this.labCaption1.Size = new System.Drawing.Size(63, 13);
            this.labCaption1.TabIndex = 0;
            this.labCaption1.Text = "labCaption1";
            // 
            // btnCodePageBrowse
            // 
            this.btnCodePageBrowse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnCodePageBrowse.Location = new System.Drawing.Point(587, 25);
            this.btnCodePageBrowse.Name = "btnCodePageBrowse";
            this.btnCodePageBrowse.Size = new System.Drawing.Size(33, 24);
            this.btnCodePageBrowse.TabIndex = 8;
            this.btnCodePageBrowse.Text = "...";
            this.btnCodePageBrowse.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 5;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 118F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 72F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.cmbCodePage, 4, 0);
            this.tableLayoutPanel4.Controls.Add(this.labCodePage, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnLocaleBrowse, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.labLocale, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.cmbLocale, 1, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 23);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(578, 29);
            this.tableLayoutPanel4.TabIndex = 1;
            // 
            // cmbCodePage
            // 
            this.cmbCodePage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbCodePage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCodePage.FormattingEnabled = true;
            this.cmbCodePage.Location = new System.Drawing.Point(419, 4);
            this.cmbCodePage.Name = "cmbCodePage";
            this.cmbCodePage.Size = new System.Drawing.Size(156, 21);
            this.cmbCodePage.TabIndex = 9;
            // 
            // labCodePage
            // 
            this.labCodePage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labCodePage.AutoSize = true;
            this.labCodePage.Location = new System.Drawing.Point(347, 2);
            this.labCodePage.Name = "labCodePage";
            this.labCodePage.Size = new System.Drawing.Size(65, 26);
            this.labCodePage.TabIndex = 7;
            this.labCodePage.Text = "labCodePage";
            // 
            // btnLocaleBrowse
            // 
            this.btnLocaleBrowse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnLocaleBrowse.Location = new System.Drawing.Point(229, 3);
            this.btnLocaleBrowse.Name = "btnLocaleBrowse";
            this.btnLocaleBrowse.Size = new System.Drawing.Size(33, 24);
            this.btnLocaleBrowse.TabIndex = 6;
            this.btnLocaleBrowse.Text = "...";
            this.btnLocaleBrowse.UseVisualStyleBackColor = true;
            // 
            // labLocale
            // 
            this.labLocale.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labLocale.AutoSize = true;
            this.labLocale.Location = new System.Drawing.Point(3, 8);
            this.labLocale.Name = "labLocale";
            this.labLocale.Size = new System.Drawing.Size(53, 13);
            this.labLocale.TabIndex = 1;
            this.labLocale.Text = "labLocale";
            // 
            // cmbLocale
            // 
            this.cmbLocale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLocale.FormattingEnabled = true;
            this.cmbLocale.Location = new System.Drawing.Point(83, 4);
            this.cmbLocale.Name = "cmbLocale";
            this.cmbLocale.Size = new System.Drawing.Size(140, 21);
            this.cmbLocale.TabIndex = 2;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.gbSearchFor, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.gbBinaryData, 0, 1);
            this.tableLayoutPanel6.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 3;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel6.Size = new System.Drawing.Size(723, 221);
            this.tableLayoutPanel6.TabIndex = 3;
            // 
            // StCommon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel6);
            this.Name = "StCommon";
            this.Size = new System.Drawing.Size(723, 221);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.gbSearchFor.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gbBinaryData.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.GroupBox gbSearchFor;
        private System.Windows.Forms.Label labSearchType;
        private System.Windows.Forms.ComboBox cmbSearchType;
        private System.Windows.Forms.Label labUse;
        private System.Windows.Forms.ComboBox cmbUse;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labSearchWhat;
        private System.Windows.Forms.TextBox txtSearchPlaceHolder;
        private System.Windows.Forms.CheckBox chkMatchCase;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.CheckBox chkWholeWord;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Button btnLoadWords;
        private System.Windows.Forms.GroupBox gbBinaryData;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button btnCodePageBrowse;
        private System.Windows.Forms.Label labCodePage;
        private System.Windows.Forms.Button btnLocaleBrowse;
        private System.Windows.Forms.Label labLocale;
        private System.Windows.Forms.ComboBox cmbLocale;
        private System.Windows.Forms.Label labCaption1;
        private System.Windows.Forms.ComboBox cmbCodePage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
    }
}
