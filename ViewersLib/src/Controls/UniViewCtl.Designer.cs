using System;

namespace ViewersLib.Controls {
	partial class UniViewCtl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose ( bool disposing ) {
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
			this.labDef = new System.Windows.Forms.Label();
			this.panelStatus = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// labDef
			// 
			this.labDef.AutoSize = true;
			this.labDef.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labDef.Location = new System.Drawing.Point(91, 57);
			this.labDef.Name = "labDef";
			this.labDef.Size = new System.Drawing.Size(86, 20);
			this.labDef.TabIndex = 0;
			this.labDef.Text = "UniViewCtl";
			// 
			// panelStatus
			// 
			this.panelStatus.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelStatus.Location = new System.Drawing.Point(0, 0);
			this.panelStatus.Name = "panelStatus";
			this.panelStatus.Size = new System.Drawing.Size(260, 27);
			this.panelStatus.TabIndex = 1;
			this.panelStatus.Visible = false;
			// 
			// UniViewCtl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelStatus);
			this.Controls.Add(this.labDef);
			this.Name = "UniViewCtl";
			this.Size = new System.Drawing.Size(260, 143);
			this.Resize += new System.EventHandler(this.UniViewCtl_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labDef;
		private System.Windows.Forms.Panel panelStatus;
		

		#region Events
		public delegate void UniViewerLoadFileCompletedDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer );
		public delegate void UniViewerLoadFileStartDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer );
		public delegate void LoadFileErrorDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer, Exception e );
		public delegate void LoadFilePropertiesDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer, ViewersLib.Generic.FilePropertiesEventArgs e );
		public delegate void BeforeInternalViewerChangedDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer oldViewer, ViewersLib.Generic.ViewerType oldViewerType );
		public delegate void AfterInternalViewerChangedDelegate ( UniViewCtl sender, ViewersLib.Generic.IViewer newViewer, ViewersLib.Generic.ViewerType newViewerType );

		public event UniViewerLoadFileCompletedDelegate LoadFileCompleted;
		public event UniViewerLoadFileStartDelegate LoadFileStarted;
		public event LoadFileErrorDelegate LoadFileError;
		public event LoadFilePropertiesDelegate LoadFileProperties;
		public event BeforeInternalViewerChangedDelegate BeforeInternalViewerChanged;
		public event AfterInternalViewerChangedDelegate AfterInternalViewerChanged;

		protected void RaiseLoadFileCompleted ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer ) {
			if ( LoadFileCompleted != null ) {
				LoadFileCompleted( sender, viewer );
			}
		}
		protected void RaiseLoadFileStarted ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer ) {
			if ( LoadFileStarted != null ) {
				LoadFileStarted( sender, viewer );
			}
		}
		protected void RaiseLoadFileError ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer, Exception e ) {
			if ( LoadFileError != null ) {
				LoadFileError( sender, viewer, e );
			}
		}
		protected void RaiseLoadFileProperties ( UniViewCtl sender, ViewersLib.Generic.IViewer viewer, ViewersLib.Generic.FilePropertiesEventArgs e ) {
			if ( LoadFileProperties != null ) {
				LoadFileProperties( sender, viewer, e );
			}
		}
		protected void RaiseBeforeInternalViewerChanged ( UniViewCtl sender, ViewersLib.Generic.IViewer oldViewer, ViewersLib.Generic.ViewerType oldViewerType ) {
			if ( BeforeInternalViewerChanged != null ) {
				BeforeInternalViewerChanged( sender, oldViewer, oldViewerType );
			}
		}
		protected void RaiseAfterInternalViewerChanged ( UniViewCtl sender, ViewersLib.Generic.IViewer newViewer, ViewersLib.Generic.ViewerType newViewerType ) {
			if ( AfterInternalViewerChanged != null ) {
				AfterInternalViewerChanged( sender, newViewer, newViewerType );
			}
		}
		#endregion
	}
}
