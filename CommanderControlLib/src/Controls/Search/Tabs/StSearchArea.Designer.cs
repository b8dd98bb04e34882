namespace CommanderControlLib.Controls.Search.Tabs
{
    partial class StSearchArea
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
            this.chkRecursiveSearch = new System.Windows.Forms.CheckBox();
            this.gbSearchGroups = new System.Windows.Forms.GroupBox();
            this.clbSearchGroups = new System.Windows.Forms.CheckedListBox();
            this.gbSearchGroups.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkRecursiveSearch
            // 
            this.chkRecursiveSearch.AutoSize = true;
            this.chkRecursiveSearch.Location = new System.Drawing.Point(6, 6);
            this.chkRecursiveSearch.Name = "chkRecursiveSearch";
            this.chkRecursiveSearch.Size = new System.Drawing.Size(120, 17);
            this.chkRecursiveSearch.TabIndex = 0;
            this.chkRecursiveSearch.Text = "chkRecursiveSearch";
            this.chkRecursiveSearch.UseVisualStyleBackColor = true;
            // 
            // gbSearchGroups
            // 
            this.gbSearchGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbSearchGroups.Controls.Add(this.clbSearchGroups);
            this.gbSearchGroups.Location = new System.Drawing.Point(3, 29);
            this.gbSearchGroups.Name = "gbSearchGroups";
            this.gbSearchGroups.Size = new System.Drawing.Size(717, 187);
            this.gbSearchGroups.TabIndex = 1;
            this.gbSearchGroups.TabStop = false;
            this.gbSearchGroups.Text = "gbSearchGroups";
            // 
            // clbSearchGroups
            // 
            this.clbSearchGroups.CheckOnClick = true;
            this.clbSearchGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbSearchGroups.FormattingEnabled = true;
            this.clbSearchGroups.Location = new System.Drawing.Point(3, 16);
            this.clbSearchGroups.Name = "clbSearchGroups";
            this.clbSearchGroups.Size = new System.Drawing.Size(711, 168);
            this.clbSearchGroups.TabIndex = 0;
            // 
            // StSearchArea
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbSearchGroups);
            this.Controls.Add(this.chkRecursiveSearch);
            this.Name = "StSearchArea";
            this.Size = new System.Drawing.Size(723, 219);
            this.gbSearchGroups.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkRecursiveSearch;
        private System.Windows.Forms.GroupBox gbSearchGroups;
        private System.Windows.Forms.CheckedListBox clbSearchGroups;
    }
}
