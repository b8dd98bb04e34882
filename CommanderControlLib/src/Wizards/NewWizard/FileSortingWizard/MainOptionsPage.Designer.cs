namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{
  partial class MainOptionsPage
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
      this.labelAdditionalIndexingSpace = new System.Windows.Forms.GroupBox();
      this.checkBoxIndexUnknown = new System.Windows.Forms.CheckBox();
      this.checkBoxIndexDeletedData = new System.Windows.Forms.CheckBox();
      this.saveDefault = new System.Windows.Forms.CheckBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxIndexDiskHash = new System.Windows.Forms.CheckBox();
      this.labelAdditionalIndexingSpace.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelAdditionalIndexingSpace
      // 
      this.labelAdditionalIndexingSpace.AutoSize = true;
      this.labelAdditionalIndexingSpace.Controls.Add(this.tableLayoutPanel2);
      this.labelAdditionalIndexingSpace.Dock = System.Windows.Forms.DockStyle.Top;
      this.labelAdditionalIndexingSpace.Location = new System.Drawing.Point(14, 5);
      this.labelAdditionalIndexingSpace.Margin = new System.Windows.Forms.Padding(14, 5, 14, 5);
      this.labelAdditionalIndexingSpace.Name = "labelAdditionalIndexingSpace";
      this.labelAdditionalIndexingSpace.Size = new System.Drawing.Size(392, 91);
      this.labelAdditionalIndexingSpace.TabIndex = 22;
      this.labelAdditionalIndexingSpace.TabStop = false;
      this.labelAdditionalIndexingSpace.Text = "labelAdditionalIndexingSpace";
      // 
      // checkBoxIndexUnknown
      // 
      this.checkBoxIndexUnknown.AutoSize = true;
      this.checkBoxIndexUnknown.Checked = true;
      this.checkBoxIndexUnknown.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxIndexUnknown.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkBoxIndexUnknown.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxIndexUnknown.Location = new System.Drawing.Point(3, 3);
      this.checkBoxIndexUnknown.Name = "checkBoxIndexUnknown";
      this.checkBoxIndexUnknown.Size = new System.Drawing.Size(380, 18);
      this.checkBoxIndexUnknown.TabIndex = 18;
      this.checkBoxIndexUnknown.Text = "checkBoxIndexUnknown";
      this.checkBoxIndexUnknown.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.checkBoxIndexUnknown.UseVisualStyleBackColor = true;
      // 
      // checkBoxIndexDeletedData
      // 
      this.checkBoxIndexDeletedData.AutoSize = true;
      this.checkBoxIndexDeletedData.Checked = true;
      this.checkBoxIndexDeletedData.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxIndexDeletedData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkBoxIndexDeletedData.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxIndexDeletedData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.checkBoxIndexDeletedData.Location = new System.Drawing.Point(3, 27);
      this.checkBoxIndexDeletedData.Name = "checkBoxIndexDeletedData";
      this.checkBoxIndexDeletedData.Size = new System.Drawing.Size(380, 18);
      this.checkBoxIndexDeletedData.TabIndex = 16;
      this.checkBoxIndexDeletedData.Text = "checkBoxIndexDeletedData";
      this.checkBoxIndexDeletedData.UseVisualStyleBackColor = true;
      // 
      // saveDefault
      // 
      this.saveDefault.AutoSize = true;
      this.saveDefault.Location = new System.Drawing.Point(14, 104);
      this.saveDefault.Margin = new System.Windows.Forms.Padding(14, 3, 3, 3);
      this.saveDefault.Name = "saveDefault";
      this.saveDefault.Padding = new System.Windows.Forms.Padding(3);
      this.saveDefault.Size = new System.Drawing.Size(89, 23);
      this.saveDefault.TabIndex = 24;
      this.saveDefault.Text = "saveDefault";
      this.saveDefault.UseVisualStyleBackColor = true;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
      this.tableLayoutPanel1.Controls.Add(this.saveDefault, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.labelAdditionalIndexingSpace, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.Size = new System.Drawing.Size(420, 323);
      this.tableLayoutPanel1.TabIndex = 25;
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.AutoSize = true;
      this.tableLayoutPanel2.ColumnCount = 1;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel2.Controls.Add(this.checkBoxIndexUnknown, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.checkBoxIndexDiskHash, 0, 2);
      this.tableLayoutPanel2.Controls.Add(this.checkBoxIndexDeletedData, 0, 1);
      this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 3;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.Size = new System.Drawing.Size(386, 72);
      this.tableLayoutPanel2.TabIndex = 19;
      // 
      // checkBoxIndexDiskHash
      // 
      this.checkBoxIndexDiskHash.AutoSize = true;
      this.checkBoxIndexDiskHash.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkBoxIndexDiskHash.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxIndexDiskHash.Location = new System.Drawing.Point(3, 51);
      this.checkBoxIndexDiskHash.Name = "checkBoxIndexDiskHash";
      this.checkBoxIndexDiskHash.Size = new System.Drawing.Size(352, 18);
      this.checkBoxIndexDiskHash.TabIndex = 18;
      this.checkBoxIndexDiskHash.Text = "checkBoxIndexDiskHash";
      this.checkBoxIndexDiskHash.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.checkBoxIndexDiskHash.UseVisualStyleBackColor = true;
      // 
      // MainOptionsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.Name = "MainOptionsPage";
      this.Size = new System.Drawing.Size(420, 323);
      this.labelAdditionalIndexingSpace.ResumeLayout(false);
      this.labelAdditionalIndexingSpace.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.ResumeLayout(false);
    }


    #endregion

    private System.Windows.Forms.GroupBox labelAdditionalIndexingSpace;
    private System.Windows.Forms.CheckBox checkBoxIndexDeletedData;
    private System.Windows.Forms.CheckBox saveDefault;
    private System.Windows.Forms.CheckBox checkBoxIndexUnknown;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.CheckBox checkBoxIndexDiskHash;
  }
}
