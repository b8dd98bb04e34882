namespace CommanderControlLib.Controls
{
	partial class TaskListControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskListControl));
			this.toolStripActions = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonStartAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonResumePauseAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonStopAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDeleteAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonStart = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonResumePause = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparatorUpDown = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonUp = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDown = new System.Windows.Forms.ToolStripButton();
			this.panelMain = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.timerUpdate = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miStart = new System.Windows.Forms.ToolStripMenuItem();
			this.miResume = new System.Windows.Forms.ToolStripMenuItem();
			this.miPause = new System.Windows.Forms.ToolStripMenuItem();
			this.miStop = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.miUp = new System.Windows.Forms.ToolStripMenuItem();
			this.miDown = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpenReport = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripActions.SuspendLayout();
			this.panelMain.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripActions
			// 
			this.toolStripActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonStartAll,
			this.toolStripButtonResumePauseAll,
			this.toolStripButtonStopAll,
			this.toolStripButtonDeleteAll,
			this.toolStripSeparator1,
			this.toolStripButtonStart,
			this.toolStripButtonResumePause,
			this.toolStripButtonStop,
			this.toolStripButtonDelete,
			this.toolStripSeparatorUpDown,
			this.toolStripButtonUp,
			this.toolStripButtonDown});
			this.toolStripActions.Location = new System.Drawing.Point(0, 0);
			this.toolStripActions.Name = "toolStripActions";
			this.toolStripActions.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStripActions.Size = new System.Drawing.Size(667, 25);
			this.toolStripActions.TabIndex = 0;
			this.toolStripActions.Text = "toolStripActions";
			this.toolStripActions.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripActions_ItemClicked);
			// 
			// toolStripButtonStartAll
			// 
			this.toolStripButtonStartAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStartAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStartAll.Image")));
			this.toolStripButtonStartAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStartAll.Name = "toolStripButtonStartAll";
			this.toolStripButtonStartAll.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStartAll.Text = "toolStripButtonStartAll";
			// 
			// toolStripButtonResumePauseAll
			// 
			this.toolStripButtonResumePauseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonResumePauseAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonResumePauseAll.Image")));
			this.toolStripButtonResumePauseAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonResumePauseAll.Name = "toolStripButtonResumePauseAll";
			this.toolStripButtonResumePauseAll.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonResumePauseAll.Text = "toolStripButtonResumePauseAll";
			// 
			// toolStripButtonStopAll
			// 
			this.toolStripButtonStopAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStopAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStopAll.Image")));
			this.toolStripButtonStopAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStopAll.Name = "toolStripButtonStopAll";
			this.toolStripButtonStopAll.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStopAll.Text = "toolStripButtonStopAll";
			// 
			// toolStripButtonDeleteAll
			// 
			this.toolStripButtonDeleteAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDeleteAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDeleteAll.Image")));
			this.toolStripButtonDeleteAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDeleteAll.Name = "toolStripButtonDeleteAll";
			this.toolStripButtonDeleteAll.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDeleteAll.Text = "toolStripButtonDeleteAll";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonStart
			// 
			this.toolStripButtonStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStart.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStart.Image")));
			this.toolStripButtonStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStart.Name = "toolStripButtonStart";
			this.toolStripButtonStart.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStart.Text = "toolStripButtonStart";
			// 
			// toolStripButtonResumePause
			// 
			this.toolStripButtonResumePause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonResumePause.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonResumePause.Image")));
			this.toolStripButtonResumePause.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonResumePause.Name = "toolStripButtonResumePause";
			this.toolStripButtonResumePause.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonResumePause.Text = "toolStripButtonResumePause";
			// 
			// toolStripButtonStop
			// 
			this.toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonStop.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStop.Image")));
			this.toolStripButtonStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonStop.Name = "toolStripButtonStop";
			this.toolStripButtonStop.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonStop.Text = "toolStripButtonStop";
			// 
			// toolStripButtonDelete
			// 
			this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
			this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDelete.Name = "toolStripButtonDelete";
			this.toolStripButtonDelete.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDelete.Text = "toolStripButtonDelete";
			// 
			// toolStripSeparatorUpDown
			// 
			this.toolStripSeparatorUpDown.Name = "toolStripSeparatorUpDown";
			this.toolStripSeparatorUpDown.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButtonUp
			// 
			this.toolStripButtonUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonUp.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonUp.Image")));
			this.toolStripButtonUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonUp.Name = "toolStripButtonUp";
			this.toolStripButtonUp.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonUp.Text = "toolStripButtonUp";
			// 
			// toolStripButtonDown
			// 
			this.toolStripButtonDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDown.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDown.Image")));
			this.toolStripButtonDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDown.Name = "toolStripButtonDown";
			this.toolStripButtonDown.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonDown.Text = "toolStripButtonDown";
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.tabControl);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 25);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(667, 151);
			this.panelMain.TabIndex = 1;
			// 
			// tabControl
			// 
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(667, 151);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// timerUpdate
			// 
			this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miStart,
			this.miResume,
			this.miPause,
			this.miStop,
			this.toolStripMenuItem2,
			this.miUp,
			this.miDown,
			this.toolStripMenuItem1,
			this.miDelete,
			this.miSelectAll,
			this.miOpenReport});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(155, 214);
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			// 
			// miStart
			// 
			this.miStart.Name = "miStart";
			this.miStart.Size = new System.Drawing.Size(154, 22);
			this.miStart.Text = "miStart";
			this.miStart.Click += new System.EventHandler(this.miStart_Click);
			// 
			// miResume
			// 
			this.miResume.Name = "miResume";
			this.miResume.Size = new System.Drawing.Size(154, 22);
			this.miResume.Text = "miResume";
			this.miResume.Click += new System.EventHandler(this.miResume_Click);
			// 
			// miPause
			// 
			this.miPause.Name = "miPause";
			this.miPause.Size = new System.Drawing.Size(154, 22);
			this.miPause.Text = "miPause";
			this.miPause.Click += new System.EventHandler(this.miPause_Click);
			// 
			// miStop
			// 
			this.miStop.Name = "miStop";
			this.miStop.Size = new System.Drawing.Size(154, 22);
			this.miStop.Text = "miStop";
			this.miStop.Click += new System.EventHandler(this.miStop_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(151, 6);
			// 
			// miUp
			// 
			this.miUp.Name = "miUp";
			this.miUp.Size = new System.Drawing.Size(154, 22);
			this.miUp.Text = "miUp";
			this.miUp.Click += new System.EventHandler(this.miUp_Click);
			// 
			// miDown
			// 
			this.miDown.Name = "miDown";
			this.miDown.Size = new System.Drawing.Size(154, 22);
			this.miDown.Text = "miDown";
			this.miDown.Click += new System.EventHandler(this.miDown_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(151, 6);
			// 
			// miDelete
			// 
			this.miDelete.Name = "miDelete";
			this.miDelete.Size = new System.Drawing.Size(154, 22);
			this.miDelete.Text = "miDelete";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miSelectAll
			// 
			this.miSelectAll.Name = "miSelectAll";
			this.miSelectAll.Size = new System.Drawing.Size(154, 22);
			this.miSelectAll.Text = "miSelectAll";
			this.miSelectAll.Click += new System.EventHandler(this.miSelectAll_Click);
			// 
			// miOpenReport
			// 
			this.miOpenReport.Name = "miOpenReport";
			this.miOpenReport.Size = new System.Drawing.Size(154, 22);
			this.miOpenReport.Text = "miOpenReport";
			this.miOpenReport.Click += new System.EventHandler(this.miOpenReport_Click);
			// 
			// TaskListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(667, 176);
			this.CloseButton = false;
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.toolStripActions);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = "TaskListControl";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TaskListControl_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TaskListControl_FormClosing);
			this.toolStripActions.ResumeLayout(false);
			this.toolStripActions.PerformLayout();
			this.panelMain.ResumeLayout(false);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ToolStrip toolStripActions;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.ToolStripButton toolStripButtonStartAll;
		private System.Windows.Forms.ToolStripButton toolStripButtonStopAll;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton toolStripButtonStart;
		private System.Windows.Forms.ToolStripButton toolStripButtonResumePause;
		private System.Windows.Forms.ToolStripButton toolStripButtonStop;
		private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
		private System.Windows.Forms.Timer timerUpdate;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparatorUpDown;
		private System.Windows.Forms.ToolStripButton toolStripButtonUp;
		private System.Windows.Forms.ToolStripButton toolStripButtonDown;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem miStart;
		private System.Windows.Forms.ToolStripMenuItem miStop;
		private System.Windows.Forms.ToolStripMenuItem miResume;
		private System.Windows.Forms.ToolStripMenuItem miDelete;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem miUp;
		private System.Windows.Forms.ToolStripMenuItem miDown;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem miPause;
		private System.Windows.Forms.ToolStripMenuItem miSelectAll;
		private System.Windows.Forms.ToolStripButton toolStripButtonResumePauseAll;
		private System.Windows.Forms.ToolStripButton toolStripButtonDeleteAll;
		private System.Windows.Forms.ToolStripMenuItem miOpenReport;
		private System.Windows.Forms.TabControl tabControl;
	}
}
