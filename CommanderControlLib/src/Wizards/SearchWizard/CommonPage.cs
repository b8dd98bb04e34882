/*
 * Builds the last page of the search wizard, with four options: continue on error, close the
 * application after finishing, open the result folder and open the result in the application. The
 * constructor builds the designer controls, loads their texts and tooltips from resources and
 * follows the wizard's output format. The close and open-result boxes disable each other, the
 * output format can switch off opening the result, and standalone mode keeps the close box
 * disabled. FillData copies the four boxes into the search wizard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LanneTra;
using LanneTra.Tasks.Helpers;

using Common = CommanderControlLib.Common;
using CommanderControlLib.Wizards.NewWizard;

namespace CommanderControlLib.Wizards.SearchWizard
{
	/// <summary>
	/// Summary description for CommonPage.
	/// </summary>
	public class CommonPage : BasePage
	{
		/// <summary>
		/// Owns the tooltip, which is created with it, so disposing it disposes the tooltip too.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private CheckBox cbContinueOnError;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lbContinueOnError;
        private CheckBox cbCloseEmx;
        private CheckBox cbOpenFolder;
        private CheckBox cbOpenResult;
        private ToolTip toolTip;

		/// <summary>
		/// In standalone mode the close checkbox stays disabled whatever other boxes do.
		/// </summary>
		private bool isStandalone = false;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposing the container also disposes the tooltip it owns.
					components.Dispose();
				}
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
            this.components = new System.ComponentModel.Container();
            this.cbContinueOnError = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lbContinueOnError = new System.Windows.Forms.Label();
            this.cbCloseEmx = new System.Windows.Forms.CheckBox();
            this.cbOpenFolder = new System.Windows.Forms.CheckBox();
            this.cbOpenResult = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbContinueOnError
            // 
            this.cbContinueOnError.AutoSize = true;
            this.cbContinueOnError.Location = new System.Drawing.Point(8, 8);
            this.cbContinueOnError.Name = "cbContinueOnError";
            this.cbContinueOnError.Size = new System.Drawing.Size(107, 17);
            this.cbContinueOnError.TabIndex = 0;
            this.cbContinueOnError.Text = "Continue on error";
            this.cbContinueOnError.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.Controls.Add(this.cbContinueOnError, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbContinueOnError, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbCloseEmx, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.cbOpenFolder, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.cbOpenResult, 1, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 8;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(394, 294);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // lbContinueOnError
            // 
            this.lbContinueOnError.AutoSize = true;
            this.lbContinueOnError.Location = new System.Drawing.Point(8, 28);
            this.lbContinueOnError.Name = "lbContinueOnError";
            this.lbContinueOnError.Size = new System.Drawing.Size(35, 13);
            this.lbContinueOnError.TabIndex = 1;
            this.lbContinueOnError.Text = "label1";
            // 
            // cbCloseEmx
            // 
            this.cbCloseEmx.AutoSize = true;
            this.cbCloseEmx.Location = new System.Drawing.Point(8, 44);
            this.cbCloseEmx.Name = "cbCloseEmx";
            this.cbCloseEmx.Size = new System.Drawing.Size(125, 17);
            this.cbCloseEmx.TabIndex = 2;
            this.cbCloseEmx.Text = "Close emx after finish";
            this.cbCloseEmx.UseVisualStyleBackColor = true;
            this.cbCloseEmx.CheckedChanged += new System.EventHandler(this.cbCloseEmx_CheckedChanged);
            // 
            // cbOpenFolder
            // 
            this.cbOpenFolder.AutoSize = true;
            this.cbOpenFolder.Location = new System.Drawing.Point(8, 67);
            this.cbOpenFolder.Name = "cbOpenFolder";
            this.cbOpenFolder.Size = new System.Drawing.Size(81, 17);
            this.cbOpenFolder.TabIndex = 4;
            this.cbOpenFolder.Text = "Open folder";
            this.cbOpenFolder.UseVisualStyleBackColor = true;
            // 
            // cbOpenResult
            // 
            this.cbOpenResult.AutoSize = true;
            this.cbOpenResult.Location = new System.Drawing.Point(8, 90);
            this.cbOpenResult.Name = "cbOpenResult";
            this.cbOpenResult.Size = new System.Drawing.Size(85, 17);
            this.cbOpenResult.TabIndex = 5;
            this.cbOpenResult.Text = "Open in emx";
            this.cbOpenResult.UseVisualStyleBackColor = true;
            this.cbOpenResult.CheckedChanged += new System.EventHandler(this.cbOpenResult_CheckedChanged);
            // 
            // CommonPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CommonPage";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
		#endregion

		public CommonPage(SearchWizard searchWizard, bool isStandalone)
		{
			// Must run first, since every later line uses the controls it creates.
			InitializeComponent();

            // Stored before any handler can run, because cbOpenResult_CheckedChanged reads it.
            this.isStandalone = isStandalone;

			HeaderTitle = Common.ResourceManager.GetHeader("SearchWizard.CommonPage.HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader("SearchWizard.CommonPage.HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader("SearchWizard.CommonPage.ListViewItemText");


            if (isStandalone)
            {
                // Standalone mode starts the close box disabled; cbOpenResult_CheckedChanged keeps
                // it so.
                this.cbCloseEmx.Enabled = false;
            }

            // The designer texts of these three controls are replaced with resource texts.
            Common.GetHeaderFromResources("SearchWizard.CommonPage.", new Control[]
            {
                cbContinueOnError,
                lbContinueOnError,
                cbOpenFolder
            });

            // These two take their text through GetHeaderExt, unlike the controls above.
            this.cbCloseEmx.Text = Common.ResourceManager.GetHeaderExt("SearchWizard.CommonPage.cbCloseEmx");
            this.cbOpenResult.Text = Common.ResourceManager.GetHeaderExt("SearchWizard.CommonPage.cbOpenResult");

            toolTip.SetToolTip(this.cbContinueOnError, Common.ResourceManager.GetHeader("SearchWizard.CommonPage.cbContinueOnError.toolTip"));
            toolTip.SetToolTip(this.cbCloseEmx, Common.ResourceManager.GetHeaderExt("SearchWizard.CommonPage.cbCloseEmx.toolTip"));
            toolTip.SetToolTip(this.cbOpenFolder, Common.ResourceManager.GetHeader("SearchWizard.CommonPage.cbOpenFolder.toolTip"));
            toolTip.SetToolTip(this.cbOpenResult, Common.ResourceManager.GetHeaderExt("SearchWizard.CommonPage.cbOpenResult.toolTip"));

			// Page follows the output format chosen elsewhere in the search wizard.
			searchWizard.OutputFormatChanged += new SearchWizard.OutputFormatChangedDelegate(searchWizard_OutputFormatChanged);
		}

		/// <summary>
		/// Comma delimited and HTML output cannot be opened in the application, so that option is
		/// disabled and cleared for them; every other format enables it again unless close-after-finish is checked.
		/// </summary>
		private void searchWizard_OutputFormatChanged(ExportOutputFormat outputFormat)
		{
			try
			{
                // First enabled from the close box alone; for example, with close unticked and
                // HTML chosen, this sets it enabled and the branch below then disables and clears
                // it.
                this.cbOpenResult.Enabled = !this.cbCloseEmx.Checked;

                // For these two formats the box is also unticked, so an earlier tick is not
                // carried over.
                if (outputFormat == ExportOutputFormat.COMMA_DELIMETED ||
                    outputFormat == ExportOutputFormat.HTML)
                {
                    this.cbOpenResult.Checked = false;
                    this.cbOpenResult.Enabled = false;
                }                
			}
			catch (Exception ex)
			{
				// Errors from the handler are passed on rather than thrown out of the event.
				Common.ExplorerManager.OnProcessException(ex);
			}           
		}

        /// <summary>
        /// Closing the application and opening the result in it exclude each other, so checking one
        /// disables the other.
        /// </summary>
        private void cbCloseEmx_CheckedChanged(object sender, EventArgs e)
        {
            // Only enables or disables the open-result box; its tick is left as it is.
            this.cbOpenResult.Enabled = !this.cbCloseEmx.Checked;
        }

        private void cbOpenResult_CheckedChanged(object sender, EventArgs e)
        {
            // When a format change clears the open-result box, this runs and enables the close box
            // again, unless in standalone mode.
            this.cbCloseEmx.Enabled = !this.cbOpenResult.Checked;

            // Standalone mode overrides the line above and keeps the close checkbox disabled.
            if (isStandalone)
            {
                this.cbCloseEmx.Enabled = false;
            }
        }

		/// <summary>
		/// Copies the checkbox states to the search wizard; does nothing when the page is hosted by
		/// another wizard type.
		/// </summary>
		public override void FillData()
		{
			// The page's wizard may be some other kind; in that case nothing is copied.
			SearchWizard searchWizard = wizard as SearchWizard;
			if(searchWizard == null)
			{
				return;
			}

            // Each box is copied as it stands, even when disabled.
            searchWizard.skipErrors = this.cbContinueOnError.Checked;
            searchWizard.openResultFolder = this.cbOpenFolder.Checked;
            searchWizard.closeEmx = this.cbCloseEmx.Checked;
            searchWizard.openResult = this.cbOpenResult.Checked;
		}
	}
}
