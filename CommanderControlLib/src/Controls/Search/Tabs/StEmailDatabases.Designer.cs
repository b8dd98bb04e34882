namespace CommanderControlLib.Controls.Search.Tabs
{
    partial class StEmailDatabases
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
            this.chkAnywhere = new System.Windows.Forms.CheckBox();
            this.gbScope = new System.Windows.Forms.GroupBox();
            this.clbScope = new System.Windows.Forms.CheckedListBox();
            this.gbScope.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkAnywhere
            // 
            this.chkAnywhere.AutoSize = true;
            this.chkAnywhere.Location = new System.Drawing.Point(6, 6);
            this.chkAnywhere.Name = "chkAnywhere";
            this.chkAnywhere.Size = new System.Drawing.Size(90, 17);
            this.chkAnywhere.TabIndex = 0;
            this.chkAnywhere.Text = "chkAnywhere";
            this.chkAnywhere.UseVisualStyleBackColor = true;
            // 
            // gbScope
            // 
            this.gbScope.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbScope.Controls.Add(this.clbScope);
            this.gbScope.Location = new System.Drawing.Point(3, 29);
            this.gbScope.Name = "gbScope";
            this.gbScope.Size = new System.Drawing.Size(717, 187);
            this.gbScope.TabIndex = 1;
            this.gbScope.TabStop = false;
            this.gbScope.Text = "gbScope";
            // 
            // clbScope
            // 
            this.clbScope.CheckOnClick = true;
            this.clbScope.ColumnWidth = 180;
            this.clbScope.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbScope.FormattingEnabled = true;
            this.clbScope.Location = new System.Drawing.Point(3, 16);
            this.clbScope.MultiColumn = true;
            this.clbScope.Name = "clbScope";
            this.clbScope.Size = new System.Drawing.Size(711, 168);
            this.clbScope.TabIndex = 0;
            // 
            // StEmailDatabases
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbScope);
            this.Controls.Add(this.chkAnywhere);
            this.Name = "StEmailDatabases";
            this.Size = new System.Drawing.Size(723, 219);
            this.gbScope.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkAnywhere;
        private System.Windows.Forms.GroupBox gbScope;
        private System.Windows.Forms.CheckedListBox clbScope;
    }
}
