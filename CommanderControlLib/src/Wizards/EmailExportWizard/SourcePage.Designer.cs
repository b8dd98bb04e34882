namespace CommanderControlLib.Wizards.EmailExportWizard
{
    partial class SourcePage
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelAll = new System.Windows.Forms.Panel();
            this.tableLayoutPanelFilters = new System.Windows.Forms.TableLayoutPanel();
            this.buttonFilters = new System.Windows.Forms.Button();
            this.checkBoxUseFilters = new System.Windows.Forms.CheckBox();
            this.groupBoxOutputFormat = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelOutputFormat = new System.Windows.Forms.TableLayoutPanel();
            this.listBoxOutputFormat = new System.Windows.Forms.ListBox();
            this.groupBoxSource = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSource = new System.Windows.Forms.TableLayoutPanel();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxSource = new System.Windows.Forms.TextBox();
            this.panelAll.SuspendLayout();
            this.tableLayoutPanelFilters.SuspendLayout();
            this.groupBoxOutputFormat.SuspendLayout();
            this.tableLayoutPanelOutputFormat.SuspendLayout();
            this.groupBoxSource.SuspendLayout();
            this.tableLayoutPanelSource.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelAll
            // 
            this.panelAll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelAll.Controls.Add(this.tableLayoutPanelFilters);
            this.panelAll.Controls.Add(this.groupBoxOutputFormat);
            this.panelAll.Controls.Add(this.groupBoxSource);
            this.panelAll.Location = new System.Drawing.Point(0, 66);
            this.panelAll.Name = "panelAll";
            this.panelAll.Size = new System.Drawing.Size(499, 257);
            this.panelAll.TabIndex = 1;
            // 
            // tableLayoutPanelFilters
            // 
            this.tableLayoutPanelFilters.ColumnCount = 4;
            this.tableLayoutPanelFilters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanelFilters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFilters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFilters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFilters.Controls.Add(this.buttonFilters, 2, 0);
            this.tableLayoutPanelFilters.Controls.Add(this.checkBoxUseFilters, 1, 0);
            this.tableLayoutPanelFilters.Location = new System.Drawing.Point(11, 59);
            this.tableLayoutPanelFilters.Name = "tableLayoutPanelFilters";
            this.tableLayoutPanelFilters.RowCount = 1;
            this.tableLayoutPanelFilters.RowStyles.Add(new System.Windows.Forms.RowStyle(
                System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFilters.Size = new System.Drawing.Size(476, 28);
            this.tableLayoutPanelFilters.TabIndex = 6;
            // 
            // buttonFilters
            // 
            this.buttonFilters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonFilters.AutoSize = true;
            this.buttonFilters.Enabled = false;
            this.buttonFilters.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonFilters.Location = new System.Drawing.Point(143, 3);
            this.buttonFilters.Name = "buttonFilters";
            this.buttonFilters.Size = new System.Drawing.Size(78, 22);
            this.buttonFilters.TabIndex = 0;
            this.buttonFilters.Text = "buttonFilters";
            this.buttonFilters.UseVisualStyleBackColor = true;
            this.buttonFilters.Click += new System.EventHandler(this.buttonFilters_Click);
            // 
            // checkBoxUseFilters
            // 
            this.checkBoxUseFilters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxUseFilters.AutoSize = true;
            this.checkBoxUseFilters.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxUseFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxUseFilters.Location = new System.Drawing.Point(11, 3);
            this.checkBoxUseFilters.Name = "checkBoxUseFilters";
            this.checkBoxUseFilters.Size = new System.Drawing.Size(126, 22);
            this.checkBoxUseFilters.TabIndex = 5;
            this.checkBoxUseFilters.Text = "checkBoxUseFilters";
            this.checkBoxUseFilters.UseVisualStyleBackColor = true;
            this.checkBoxUseFilters.CheckedChanged += new System.EventHandler(this.checkBoxUseFilters_CheckedChanged);
            // 
            // groupBoxOutputFormat
            // 
            this.groupBoxOutputFormat.Controls.Add(this.tableLayoutPanelOutputFormat);
            this.groupBoxOutputFormat.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxOutputFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxOutputFormat.Location = new System.Drawing.Point(8, 89);
            this.groupBoxOutputFormat.Name = "groupBoxOutputFormat";
            this.groupBoxOutputFormat.Size = new System.Drawing.Size(482, 155);
            this.groupBoxOutputFormat.TabIndex = 4;
            this.groupBoxOutputFormat.TabStop = false;
            this.groupBoxOutputFormat.Text = "groupBoxOutputFormat";
            // 
            // tableLayoutPanelOutputFormat
            // 
            this.tableLayoutPanelOutputFormat.ColumnCount = 3;
            this.tableLayoutPanelOutputFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanelOutputFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOutputFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanelOutputFormat.Controls.Add(this.listBoxOutputFormat, 1, 2);
            this.tableLayoutPanelOutputFormat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelOutputFormat.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelOutputFormat.Name = "tableLayoutPanelOutputFormat";
            this.tableLayoutPanelOutputFormat.RowCount = 3;
            this.tableLayoutPanelOutputFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(
                System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanelOutputFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOutputFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(
                System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOutputFormat.Size = new System.Drawing.Size(476, 136);
            this.tableLayoutPanelOutputFormat.TabIndex = 0;
            // 
            // listBoxOutputFormat
            // 
            this.listBoxOutputFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxOutputFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listBoxOutputFormat.FormattingEnabled = true;
            this.listBoxOutputFormat.Location = new System.Drawing.Point(11, 11);
            this.listBoxOutputFormat.Name = "listBoxOutputFormat";
            this.listBoxOutputFormat.Size = new System.Drawing.Size(454, 121);
            this.listBoxOutputFormat.TabIndex = 4;
            this.listBoxOutputFormat.SelectedIndexChanged += new System.EventHandler(this.listBoxOutputFormat_SelectedIndexChanged);
            // 
            // groupBoxSource
            // 
            this.groupBoxSource.Controls.Add(this.tableLayoutPanelSource);
            this.groupBoxSource.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxSource.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxSource.Location = new System.Drawing.Point(8, 6);
            this.groupBoxSource.Name = "groupBoxSource";
            this.groupBoxSource.Size = new System.Drawing.Size(482, 50);
            this.groupBoxSource.TabIndex = 3;
            this.groupBoxSource.TabStop = false;
            this.groupBoxSource.Text = "groupBoxSource";
            // 
            // tableLayoutPanelSource
            // 
            this.tableLayoutPanelSource.ColumnCount = 4;
            this.tableLayoutPanelSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanelSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(
                System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelSource.Controls.Add(this.buttonBrowse, 2, 1);
            this.tableLayoutPanelSource.Controls.Add(this.textBoxSource, 1, 1);
            this.tableLayoutPanelSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSource.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelSource.Name = "tableLayoutPanelSource";
            this.tableLayoutPanelSource.RowCount = 3;
            this.tableLayoutPanelSource.RowStyles.Add(new System.Windows.Forms.RowStyle(
                System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSource.RowStyles.Add(new System.Windows.Forms.RowStyle(
                System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSource.Size = new System.Drawing.Size(476, 31);
            this.tableLayoutPanelSource.TabIndex = 0;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.AutoSize = true;
            this.buttonBrowse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonBrowse.Location = new System.Drawing.Point(377, 4);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(86, 23);
            this.buttonBrowse.TabIndex = 0;
            this.buttonBrowse.Text = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxSource
            // 
            this.textBoxSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSource.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxSource.Location = new System.Drawing.Point(11, 4);
            this.textBoxSource.Name = "textBoxSource";
            this.textBoxSource.ReadOnly = true;
            this.textBoxSource.Size = new System.Drawing.Size(360, 20);
            this.textBoxSource.TabIndex = 1;
            // 
            // SourcePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelAll);
            this.Name = "SourcePage";
            this.Load += new System.EventHandler(this.SourcePage_Load);
            this.Controls.SetChildIndex(this.panelAll, 0);
            this.panelAll.ResumeLayout(false);
            this.tableLayoutPanelFilters.ResumeLayout(false);
            this.tableLayoutPanelFilters.PerformLayout();
            this.groupBoxOutputFormat.ResumeLayout(false);
            this.tableLayoutPanelOutputFormat.ResumeLayout(false);
            this.groupBoxSource.ResumeLayout(false);
            this.tableLayoutPanelSource.ResumeLayout(false);
            this.tableLayoutPanelSource.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelAll;
        private System.Windows.Forms.GroupBox groupBoxSource;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSource;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxSource;
        private System.Windows.Forms.GroupBox groupBoxOutputFormat;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOutputFormat;
        private System.Windows.Forms.ListBox listBoxOutputFormat;
        private System.Windows.Forms.Button buttonFilters;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFilters;
        private System.Windows.Forms.CheckBox checkBoxUseFilters;
    }
}
