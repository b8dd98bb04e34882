namespace ViewersLib.Controls {
	partial class WaitControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing ) {
			Dispose_();
			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			this.components = new System.ComponentModel.Container();
			this.labWait = new System.Windows.Forms.Label();
			this.imglWait = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// labWait
			// 
			this.labWait.AutoSize = true;
			this.labWait.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labWait.Location = new System.Drawing.Point(4, 4);
			this.labWait.Name = "labWait";
			this.labWait.Size = new System.Drawing.Size(92, 16);
			this.labWait.TabIndex = 0;
			this.labWait.Text = "Please Wait";
			// 
			// imglWait
			// 
			this.imglWait.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imglWait.ImageSize = new System.Drawing.Size(16, 16);
			this.imglWait.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// WaitControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labWait);
			this.Name = "WaitControl";
			this.Size = new System.Drawing.Size(233, 27);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labWait;
		private System.Windows.Forms.ImageList imglWait;
	}
}
