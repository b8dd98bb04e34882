namespace CommanderControlLib.Wizards.HashWizard {
    partial class AboutPage {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.lbText = new System.Windows.Forms.Label();
            this.cbSkipPage = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lbText
            // 
            this.lbText.Location = new System.Drawing.Point(171, 29);
            this.lbText.Name = "lbText";
            this.lbText.Size = new System.Drawing.Size(285, 187);
            this.lbText.TabIndex = 0;
            this.lbText.Text = "label1";
            // 
            // cbSkipPage
            // 
            this.cbSkipPage.AutoSize = true;
            this.cbSkipPage.Location = new System.Drawing.Point(174, 271);
            this.cbSkipPage.Name = "cbSkipPage";
            this.cbSkipPage.Size = new System.Drawing.Size(80, 17);
            this.cbSkipPage.TabIndex = 1;
            this.cbSkipPage.Text = "checkBox1";
            this.cbSkipPage.UseVisualStyleBackColor = true;
            // 
            // AboutPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbSkipPage);
            this.Controls.Add(this.lbText);
            this.Name = "AboutPage";
            this.Size = new System.Drawing.Size(468, 300);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lbText;
        private System.Windows.Forms.CheckBox cbSkipPage;
    }
}
