namespace CommanderControlLib.Controls.Search
{
	partial class SearchManagementControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnStart = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnSetDefault = new System.Windows.Forms.Button();
			this.btnPause = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point( 3, 18 );
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size( 99, 23 );
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "btnStart";
			this.btnStart.UseVisualStyleBackColor = true;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point( 3, 112 );
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size( 99, 23 );
			this.btnBrowse.TabIndex = 0;
			this.btnBrowse.Text = "btnBrowse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point( 3, 141 );
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size( 99, 23 );
			this.btnReset.TabIndex = 0;
			this.btnReset.Text = "btnReset";
			this.btnReset.UseVisualStyleBackColor = true;
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point( 3, 210 );
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size( 99, 23 );
			this.btnHelp.TabIndex = 0;
			this.btnHelp.Text = "btnHelp";
			this.btnHelp.UseVisualStyleBackColor = true;
			// 
			// btnSetDefault
			// 
			this.btnSetDefault.Location = new System.Drawing.Point( 3, 170 );
			this.btnSetDefault.Name = "btnSetDefault";
			this.btnSetDefault.Size = new System.Drawing.Size( 99, 23 );
			this.btnSetDefault.TabIndex = 0;
			this.btnSetDefault.Text = "btnSetDefault";
			this.btnSetDefault.UseVisualStyleBackColor = true;
			// 
			// btnPause
			// 
			this.btnPause.Enabled = false;
			this.btnPause.Location = new System.Drawing.Point( 3, 47 );
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size( 99, 23 );
			this.btnPause.TabIndex = 0;
			this.btnPause.Text = "btnPause";
			this.btnPause.UseVisualStyleBackColor = true;
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.Location = new System.Drawing.Point( 3, 76 );
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size( 99, 23 );
			this.btnStop.TabIndex = 0;
			this.btnStop.Text = "btnStop";
			this.btnStop.UseVisualStyleBackColor = true;
			// 
			// SearchManagementControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.btnHelp );
			this.Controls.Add( this.btnSetDefault );
			this.Controls.Add( this.btnReset );
			this.Controls.Add( this.btnBrowse );
			this.Controls.Add( this.btnStop );
			this.Controls.Add( this.btnPause );
			this.Controls.Add( this.btnStart );
			this.Name = "SearchManagementControl";
			this.Size = new System.Drawing.Size( 106, 236 );
			this.ResumeLayout( false );
		}

		internal System.Windows.Forms.Button btnStart;
		internal System.Windows.Forms.Button btnBrowse;
		internal System.Windows.Forms.Button btnReset;
		internal System.Windows.Forms.Button btnHelp;
		internal System.Windows.Forms.Button btnSetDefault;
		internal System.Windows.Forms.Button btnPause;
		internal System.Windows.Forms.Button btnStop;
		#endregion
	}
}
