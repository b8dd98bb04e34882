namespace CommanderControlLib.Controls.Search
{
	partial class SearchDesignTimeControl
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
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.managementButtons = new CommanderControlLib.Controls.Search.SearchManagementControl();
			this.panelResultsCaption = new System.Windows.Forms.FlowLayoutPanel();
			this.labSearchResultsCaption = new System.Windows.Forms.Label();
			this.labSearchResultsValue = new System.Windows.Forms.Label();
			this.searchResultsControl = new CommanderControlLib.Controls.Search.SearchResultsControl();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.panelResultsCaption.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point( 0, 0 );
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add( this.tabControl );
			this.splitContainer.Panel1.Controls.Add( this.managementButtons );
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add( this.searchResultsControl );
			this.splitContainer.Panel2.Controls.Add( this.panelResultsCaption );
			this.splitContainer.Size = new System.Drawing.Size( 850, 520 );
			this.splitContainer.SplitterDistance = 260;
			this.splitContainer.TabIndex = 0;
			// 
			// tabControl
			// 
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point( 0, 0 );
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size( 740, 260 );
			this.tabControl.TabIndex = 0;
			// 
			// managementButtons
			// 
			this.managementButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.managementButtons.Location = new System.Drawing.Point( 740, 0 );
			this.managementButtons.Name = "managementButtons";
			this.managementButtons.Size = new System.Drawing.Size( 110, 260 );
			this.managementButtons.TabIndex = 1;
			// 
			// panelResultsCaption
			// 
			this.panelResultsCaption.AutoSize = true;
			this.panelResultsCaption.Controls.Add( this.labSearchResultsCaption );
			this.panelResultsCaption.Controls.Add( this.labSearchResultsValue );
			this.panelResultsCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelResultsCaption.Location = new System.Drawing.Point( 0, 0 );
			this.panelResultsCaption.Name = "panelResultsCaption";
			this.panelResultsCaption.Size = new System.Drawing.Size( 850, 19 );
			this.panelResultsCaption.TabIndex = 0;
			// 
			// labSearchResultsCaption
			// 
			this.labSearchResultsCaption.AutoSize = true;
			this.labSearchResultsCaption.Location = new System.Drawing.Point( 3, 3 );
			this.labSearchResultsCaption.Name = "labSearchResultsCaption";
			this.labSearchResultsCaption.Size = new System.Drawing.Size( 120, 13 );
			this.labSearchResultsCaption.TabIndex = 0;
			this.labSearchResultsCaption.Text = "labSearchResultsCaption";
			// 
			// labSearchResultsValue
			// 
			this.labSearchResultsValue.AutoSize = true;
			this.labSearchResultsValue.Location = new System.Drawing.Point( 129, 3 );
			this.labSearchResultsValue.Name = "labSearchResultsValue";
			this.labSearchResultsValue.Size = new System.Drawing.Size( 0, 13 );
			this.labSearchResultsValue.TabIndex = 1;
			// 
			// searchResultsControl
			// 
			this.searchResultsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.searchResultsControl.Location = new System.Drawing.Point( 0, 19 );
			this.searchResultsControl.Name = "searchResultsControl";
			this.searchResultsControl.Size = new System.Drawing.Size( 850, 237 );
			this.searchResultsControl.TabIndex = 1;
			// 
			// SearchDesignTimeControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.splitContainer );
			this.Name = "SearchDesignTimeControl";
			this.Size = new System.Drawing.Size( 850, 520 );
			this.splitContainer.Panel1.ResumeLayout( false );
			this.splitContainer.Panel2.ResumeLayout( false );
			this.splitContainer.Panel2.PerformLayout();
			this.splitContainer.ResumeLayout( false );
			this.panelResultsCaption.ResumeLayout( false );
			this.panelResultsCaption.PerformLayout();
			this.ResumeLayout( false );
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.FlowLayoutPanel panelResultsCaption;
		public System.Windows.Forms.TabControl tabControl;
		public CommanderControlLib.Controls.Search.SearchManagementControl managementButtons;
		public CommanderControlLib.Controls.Search.SearchResultsControl searchResultsControl;
		public System.Windows.Forms.Label labSearchResultsValue;
		public System.Windows.Forms.Label labSearchResultsCaption;
	}
}
