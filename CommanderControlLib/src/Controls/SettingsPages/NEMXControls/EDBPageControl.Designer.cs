using System;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages.NEMXControls
{
    partial class EDBPageControl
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
            this.tableLayoutPanelEDB = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxEDBSkipPages = new System.Windows.Forms.CheckBox();
            this.checkBoxEDBCheckLogicalStructure = new System.Windows.Forms.CheckBox();
            this.checkBoxEDBIgnoreSignature = new System.Windows.Forms.CheckBox();
            this.checkBoxEDBMessLimit = new System.Windows.Forms.CheckBox();
            this.nudEDBMessLimit = new System.Windows.Forms.NumericUpDown();
            this.tableLayoutPanelEDB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudEDBMessLimit)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelEDB
            // 
            this.tableLayoutPanelEDB.ColumnCount = 3;
            this.tableLayoutPanelEDB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelEDB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelEDB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelEDB.Controls.Add(this.checkBoxEDBSkipPages, 1, 1);
            this.tableLayoutPanelEDB.Controls.Add(this.checkBoxEDBCheckLogicalStructure, 1, 2);
            this.tableLayoutPanelEDB.Controls.Add(this.checkBoxEDBIgnoreSignature, 1, 3);
            this.tableLayoutPanelEDB.Controls.Add(this.checkBoxEDBMessLimit, 1, 4);
            this.tableLayoutPanelEDB.Controls.Add(this.nudEDBMessLimit, 1, 5);
            this.tableLayoutPanelEDB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelEDB.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelEDB.Name = "tableLayoutPanelEDB";
            this.tableLayoutPanelEDB.RowCount = 7;
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelEDB.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelEDB.Size = new System.Drawing.Size(310, 301);
            this.tableLayoutPanelEDB.TabIndex = 1;
            // 
            // checkBoxEDBSkipPages
            // 
            this.checkBoxEDBSkipPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxEDBSkipPages.AutoSize = true;
            this.checkBoxEDBSkipPages.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxEDBSkipPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxEDBSkipPages.Location = new System.Drawing.Point(13, 13);
            this.checkBoxEDBSkipPages.Name = "checkBoxEDBSkipPages";
            this.checkBoxEDBSkipPages.Size = new System.Drawing.Size(284, 18);
            this.checkBoxEDBSkipPages.TabIndex = 4;
            this.checkBoxEDBSkipPages.Text = "checkBoxEDBSkipPages";
            this.checkBoxEDBSkipPages.UseVisualStyleBackColor = true;
            // 
            // checkBoxEDBCheckLogicalStructure
            // 
            this.checkBoxEDBCheckLogicalStructure.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxEDBCheckLogicalStructure.AutoSize = true;
            this.checkBoxEDBCheckLogicalStructure.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxEDBCheckLogicalStructure.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxEDBCheckLogicalStructure.Location = new System.Drawing.Point(13, 37);
            this.checkBoxEDBCheckLogicalStructure.Name = "checkBoxEDBCheckLogicalStructure";
            this.checkBoxEDBCheckLogicalStructure.Size = new System.Drawing.Size(284, 18);
            this.checkBoxEDBCheckLogicalStructure.TabIndex = 4;
            this.checkBoxEDBCheckLogicalStructure.Text = "checkBoxEDBCheckLogicalStructure";
            this.checkBoxEDBCheckLogicalStructure.UseVisualStyleBackColor = true;
            // 
            // checkBoxEDBIgnoreSignature
            // 
            this.checkBoxEDBIgnoreSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxEDBIgnoreSignature.AutoSize = true;
            this.checkBoxEDBIgnoreSignature.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxEDBIgnoreSignature.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxEDBIgnoreSignature.Location = new System.Drawing.Point(13, 61);
            this.checkBoxEDBIgnoreSignature.Name = "checkBoxEDBIgnoreSignature";
            this.checkBoxEDBIgnoreSignature.Size = new System.Drawing.Size(284, 18);
            this.checkBoxEDBIgnoreSignature.TabIndex = 4;
            this.checkBoxEDBIgnoreSignature.Text = "checkBoxEDBIgnoreSignature";
            this.checkBoxEDBIgnoreSignature.UseVisualStyleBackColor = true;
            // 
            // checkBoxEDBMessLimit
            // 
            this.checkBoxEDBMessLimit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxEDBMessLimit.AutoSize = true;
            this.checkBoxEDBMessLimit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxEDBMessLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxEDBMessLimit.Location = new System.Drawing.Point(13, 85);
            this.checkBoxEDBMessLimit.Name = "checkBoxEDBMessLimit";
            this.checkBoxEDBMessLimit.Size = new System.Drawing.Size(284, 18);
            this.checkBoxEDBMessLimit.TabIndex = 4;
            this.checkBoxEDBMessLimit.Text = "checkBoxEDBMessLimit";
            this.checkBoxEDBMessLimit.UseVisualStyleBackColor = true;
            this.checkBoxEDBMessLimit.CheckedChanged += new System.EventHandler(this.checkBoxEDBMessLimit_CheckedChanged);
            // 
            // nudEDBMessLimit
            // 
            this.nudEDBMessLimit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.nudEDBMessLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.nudEDBMessLimit.Location = new System.Drawing.Point(33, 109);
            this.nudEDBMessLimit.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.nudEDBMessLimit.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.nudEDBMessLimit.Name = "nudEDBMessLimit";
            this.nudEDBMessLimit.Size = new System.Drawing.Size(120, 20);
            this.nudEDBMessLimit.TabIndex = 5;
            this.nudEDBMessLimit.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // EDBPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanelEDB);
            this.Name = "EDBPageControl";
            this.Size = new System.Drawing.Size(310, 301);
            this.tableLayoutPanelEDB.ResumeLayout(false);
            this.tableLayoutPanelEDB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudEDBMessLimit)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel tableLayoutPanelEDB;
        public CheckBox checkBoxEDBSkipPages;
        public CheckBox checkBoxEDBCheckLogicalStructure;
        public CheckBox checkBoxEDBIgnoreSignature;
        public CheckBox checkBoxEDBMessLimit;
        public NumericUpDown nudEDBMessLimit;
    }
}
