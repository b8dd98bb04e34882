/*
 * Dialog that edits an NTFSParams object through an NTFSPage settings control placed in its top
 * panel. One constructor takes the parameters and a user context directly and can work in folder
 * mode. The other finds the parameters in a context node's data and warns that the evidence will
 * be reloaded. Both constructors build the controls, copy the parameter values into the page's
 * checkboxes and apply the common form options. Confirming writes the checkbox states back into
 * the same parameter object, traces the new values and closes with DialogResult.OK. Cancel closes
 * through the form's CancelButton.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing ;

using LanneTra.PluginContexts;
using static LanneTra.PluginContexts.ImageContext;
using LanneTra.NodesLogic;


namespace CommanderControlLib.Forms
{
	public class NTFSSettingsForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Disposes the designer component container when disposing managed resources, then lets
        /// the base form dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Text Accessors

        /// <summary>
        /// The settings page hosted in panelPage. Both constructors create it through
        /// SetControlSettings.
        /// </summary>
        public System.Windows.Forms.Control PageControl
        {
            get { return this.page; }
        }

		#endregion

        private void InitializeComponent()
        {
            this.panelPage = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonReload = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // panelPage
            //
            this.panelPage.BackColor = System.Drawing.SystemColors.Window;
            this.panelPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPage.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPage.Location = new System.Drawing.Point(0, 0);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(370, 120);
            this.panelPage.TabIndex = 1;
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(279, 129);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(81, 25);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // buttonReload
            //
            this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReload.Location = new System.Drawing.Point(188, 129);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(84, 25);
            this.buttonReload.TabIndex = 3;
            this.buttonReload.Text = "buttonReload";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            //
            // NTFSSettingsForm
            //
            this.AcceptButton = this.buttonReload;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(370, 163);
            this.Controls.Add(this.buttonReload);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelPage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NTFSSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NTFSSettingsForm";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.NTFSSettingsForm_HelpButtonClicked);
            this.ResumeLayout(false);

        }

		#region Constructors

		/// <exclude />
		public NTFSSettingsForm( NTFSParams param, UserContext userContext, bool forFolder )
		{
			// Must come first, because the buttons and panel whose texts and contents are set
			// below are created here.
			this.InitializeComponent();
            this.Icon = Common.ImageKeeper.GetIcon("filesystem");
			this.buttonReload.Text = Common.ResourceManager.GetHeader( "OK" );
			this.buttonCancel.Text = Common.ResourceManager.GetHeader( "Cancel" );
            
			this.param = param;
			this.userContext = userContext;

			// Reads this.param, so it must run after param is assigned.
			this.SetControlSettings( forFolder );
			// No reload warning in this mode; OK applies the values directly.
			showReloadWarning = false;
            Common.SetCommonFormOptions(this);
		}

		/// <exclude />
		public NTFSSettingsForm( IContextNode contextNode )
		{
			this.InitializeComponent();

			this.Icon = Common.ImageKeeper.GetIcon( "filesystem" );
			this.buttonReload.Text = Common.ResourceManager.GetHeader( "NEMXDatabaseSettingsForm.buttonReload" );
			this.buttonCancel.Text = Common.ResourceManager.GetHeader( "Cancel" );
            
			this.contextNode = contextNode;

			// FindParam supplies param, so it must run before SetControlSettings. It throws if the
			// context data holds no NTFSParams.
			this.FindParam();
			this.SetControlSettings( false );
			showReloadWarning = true;
            Common.SetCommonFormOptions(this);
		}
		
		#endregion

		#region Private Methods

		private void SetControlSettings( bool forFolder )
        {
            // Each call creates a new page. In folder mode the trash and empty-space boxes are
            // forced unchecked and disabled, so saving writes false for both settings.
            Controls.SettingsPages.NTFSPage pg = new CommanderControlLib.Controls.SettingsPages.NTFSPage(forFolder);
            this.page = pg; 

            this.Text = Common.ResourceManager.GetHeader("NTFSSettingsPage.Title");
            pg.labelDefauLtNTFSText.Visible = false;
           
            pg.checkBoxSearchDeleted.Checked = this.param.SearchDeleted;
            pg.checkBoxTrashEnabled.Checked = this.param.TrashEnabled;
            pg.checkBoxRecoverFolders.Checked = param.RecoverFolders;
            pg.checkBoxEmptySpacesEnabled.Checked = this.param.EmptySpacesEnabled;
            pg.checkBoxShowDOSNames.Checked = this.param.ShowDOSNames;
            
            if (forFolder)
            {
                pg.checkBoxTrashEnabled.Checked = false;
                pg.checkBoxEmptySpacesEnabled.Checked = false;
                pg.checkBoxTrashEnabled.Enabled = false;
                pg.checkBoxEmptySpacesEnabled.Enabled = false;
            }

			// add page
			this.page.Dock = DockStyle.Fill;
			this.panelPage.Controls.Add( this.page );
        }

		private void FindParam()
		{
			try
			{
				// The first NTFSParams in the parameter list is used; any others are ignored.
				for ( int i=0; i < this.contextNode.ContextData.parameters.Count; i++ )
				{
					if ( this.contextNode.ContextData.parameters[i] is NTFSParams )
					{
						this.param = (NTFSParams)this.contextNode.ContextData.parameters[i];
						return;
					}
				}

				throw( new Exception( "Invalid ContextData for evidence " + this.contextNode.Name ) );
			}
			finally
			{
				// Records the parameters' text before editing, so that saving can log only real
				// changes.
				if( this.param != null )
				{
					this.oldParamStr = this.param.ToString();
				}
			}
		}
		#endregion

		#region Event Processing

        private void buttonReload_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (showReloadWarning)
                {
                    // Answering No keeps the dialog open and leaves the parameters unchanged.
                    if (MessageBox.Show(this,
                        Common.ResourceManager.GetMessage("EvidenceWillBeReloaded"),
                        Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                    {
                        return;
                    }
                }
                Controls.SettingsPages.NTFSPage pg = (CommanderControlLib.Controls.SettingsPages.NTFSPage)(object)page;
                
                // The values are written into the param object itself, which is the instance
                // passed in or the one found in the context data.
                this.param.SearchDeleted = pg.checkBoxSearchDeleted.Checked;
                this.param.TrashEnabled = pg.checkBoxTrashEnabled.Checked;
                this.param.RecoverFolders = pg.checkBoxRecoverFolders.Checked;

                this.param.EmptySpacesEnabled = pg.checkBoxEmptySpacesEnabled.Checked;
                this.param.ShowDOSNames = pg.checkBoxShowDOSNames.Checked;


                // Log new parameters
                if (this.param != null)
                {
                    string newParamStr = this.param.ToString();
										// With a context node, a trace line is written only when
										// the text differs from the snapshot. With a user context,
										// one is always written if its Tag yields a URL, taken
										// from an INode or from a string. Tabs are widened to four
										// spaces in both cases.
										if (this.contextNode != null )
										{
											if (newParamStr != oldParamStr)
											{
												Trace.WriteLine(String.Format(
														"Changed parameters for evidence \"{0}\" : {1}",
														this.contextNode.Name, newParamStr.Replace("\t","    ") ));
											}
                    }
										else if ( this.userContext != null )
										{
											string strURL = null;
											if( this.userContext.Tag is INode )
											{
												strURL = ((INode)this.userContext.Tag).URL;
											}
											else if( this.userContext.Tag is String )
											{
												strURL = (string)this.userContext.Tag;
											}
											if( strURL != null )
											{
												Trace.WriteLine( String.Format(
													Common.ResourceManager.GetMessage( "SettingParameters" ),strURL, newParamStr.Replace("\t","    ") ) );
											}
										}
                }

                // Reached only after the values are stored and logged. An exception above skips
                // it, and the dialog stays open.
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void NTFSSettingsForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            try
            {
                // Opens this form's help topic in EMX.chm from the application's base directory.
                Help.ShowHelp(this, dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }
        #endregion

        #region Private Fields
        
        System.ComponentModel.IContainer components = null;
		IContextNode contextNode;
		string oldParamStr;

		UserContext userContext;
		NTFSParams param;
        /// <summary>
        /// Topic path inside the help file, passed as the help keyword.
        /// </summary>
        static private string helpFileName = "/Defining_NTFS_filesystem_evidence_settings.htm";

		/// <summary>
		/// True only for the context-node constructor, where confirming reloads the evidence.
		/// </summary>
		bool showReloadWarning;
		#endregion
        private Panel panelPage;
        private Button buttonCancel;
        private Button buttonReload;
        private Control page;
	}

}
