/*
 * Collects file paths for the report in a list box, plus two check boxes for including and
 * exporting the case log. LoadSettings copies saved choices from reportWizard.ReportSettings into
 * the check boxes. FillData reads the page back, replacing reportWizard.SuppFiles and setting the
 * two public flags. Two event handlers keep the buttons and boxes consistent: Remove is enabled
 * only while a file is selected, and export is enabled only while include is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
  /// <summary>
  /// Wizard page that collects extra files for the report and the user's choice to include and
  /// export the case log.
  /// </summary>
  public class SupplementaryFilesPage : ReportBasePage 
  {
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label labelInfo;
    private System.Windows.Forms.Button buttonAdd;
    private System.Windows.Forms.ListBox listBoxFileNames;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSplitter;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.CheckBox checkBoxExportCaseLog;
    private System.Windows.Forms.CheckBox checkBoxAddCaseLog;
    private System.Windows.Forms.Label labelCaseLog;
    private System.Windows.Forms.Label labelNote;
    
    /// <summary>
    /// Set only by FillData from the check boxes, so they hold the state from the last FillData
    /// call.
    /// </summary>
    public bool IncludeCaseLog;
    /// <summary>
    /// This flag can be true while IncludeCaseLog is false. If the user checks both boxes and then
    /// unchecks include, the export box is disabled but stays checked, and FillData copies Checked
    /// without looking at Enabled.
    /// </summary>
    public bool ExportCaseLog;

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
        components.Dispose();

      base.Dispose( disposing );
    }

    #region Component Designer generated code
    
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanelSplitter = new System.Windows.Forms.TableLayoutPanel();
      this.labelInfo = new System.Windows.Forms.Label();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxExportCaseLog = new System.Windows.Forms.CheckBox();
      this.checkBoxAddCaseLog = new System.Windows.Forms.CheckBox();
      this.labelCaseLog = new System.Windows.Forms.Label();
      this.buttonAdd = new System.Windows.Forms.Button();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.listBoxFileNames = new System.Windows.Forms.ListBox();
      this.labelNote = new System.Windows.Forms.Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 4;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelSplitter, 0, 9);
      this.tableLayoutPanel1.Controls.Add(this.labelInfo, 1, 6);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 5);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxExportCaseLog, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxAddCaseLog, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelCaseLog, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.buttonAdd, 1, 8);
      this.tableLayoutPanel1.Controls.Add(this.buttonRemove, 2, 8);
      this.tableLayoutPanel1.Controls.Add(this.listBoxFileNames, 1, 7);
      this.tableLayoutPanel1.Controls.Add(this.labelNote, 1, 4);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 10;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(420, 323);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // tableLayoutPanelSplitter
      // 
      this.tableLayoutPanelSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanelSplitter.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
      this.tableLayoutPanelSplitter.ColumnCount = 1;
      this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanelSplitter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanelSplitter.Location = new System.Drawing.Point(3, 320);
      this.tableLayoutPanelSplitter.Name = "tableLayoutPanelSplitter";
      this.tableLayoutPanelSplitter.RowCount = 1;
      this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanelSplitter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanelSplitter.Size = new System.Drawing.Size(1, 1);
      this.tableLayoutPanelSplitter.TabIndex = 12;
      // 
      // labelInfo
      // 
      this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelInfo.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelInfo, 2);
      this.labelInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.labelInfo.Location = new System.Drawing.Point(6, 87);
      this.labelInfo.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelInfo.Name = "labelInfo";
      this.labelInfo.Size = new System.Drawing.Size(405, 13);
      this.labelInfo.TabIndex = 0;
      this.labelInfo.Text = "labelInfo";
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel2.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
      this.tableLayoutPanel2.ColumnCount = 1;
      this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 79);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 1;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.Size = new System.Drawing.Size(402, 2);
      this.tableLayoutPanel2.TabIndex = 13;
      // 
      // checkBoxExportCaseLog
      // 
      this.checkBoxExportCaseLog.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxExportCaseLog, 2);
      this.checkBoxExportCaseLog.Enabled = false;
      this.checkBoxExportCaseLog.Location = new System.Drawing.Point(9, 40);
      this.checkBoxExportCaseLog.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.checkBoxExportCaseLog.Name = "checkBoxExportCaseLog";
      this.checkBoxExportCaseLog.Size = new System.Drawing.Size(146, 17);
      this.checkBoxExportCaseLog.TabIndex = 14;
      this.checkBoxExportCaseLog.Text = "checkBoxExportCaseLog";
      this.checkBoxExportCaseLog.UseVisualStyleBackColor = true;
      // 
      // checkBoxAddCaseLog
      // 
      this.checkBoxAddCaseLog.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxAddCaseLog, 2);
      this.checkBoxAddCaseLog.Location = new System.Drawing.Point(9, 23);
      this.checkBoxAddCaseLog.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.checkBoxAddCaseLog.Name = "checkBoxAddCaseLog";
      this.checkBoxAddCaseLog.Size = new System.Drawing.Size(135, 17);
      this.checkBoxAddCaseLog.TabIndex = 15;
      this.checkBoxAddCaseLog.Text = "checkBoxAddCaseLog";
      this.checkBoxAddCaseLog.UseVisualStyleBackColor = true;
      this.checkBoxAddCaseLog.CheckedChanged += new System.EventHandler(this.checkBoxAddCaseLog_CheckedChanged);
      // 
      // labelCaseLog
      // 
      this.labelCaseLog.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelCaseLog, 2);
      this.labelCaseLog.Location = new System.Drawing.Point(6, 7);
      this.labelCaseLog.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelCaseLog.Name = "labelCaseLog";
      this.labelCaseLog.Size = new System.Drawing.Size(71, 13);
      this.labelCaseLog.TabIndex = 16;
      this.labelCaseLog.Text = "labelCaseLog";
      // 
      // buttonAdd
      // 
      this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.buttonAdd.Location = new System.Drawing.Point(9, 248);
      this.buttonAdd.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
      this.buttonAdd.Name = "buttonAdd";
      this.buttonAdd.Size = new System.Drawing.Size(79, 25);
      this.buttonAdd.TabIndex = 2;
      this.buttonAdd.Text = "buttonAdd";
      this.buttonAdd.UseVisualStyleBackColor = true;
      this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
      // 
      // buttonRemove
      // 
      this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.buttonRemove.Location = new System.Drawing.Point(94, 248);
      this.buttonRemove.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
      this.buttonRemove.Name = "buttonRemove";
      this.buttonRemove.Size = new System.Drawing.Size(79, 25);
      this.buttonRemove.TabIndex = 1;
      this.buttonRemove.Text = "buttonRemove";
      this.buttonRemove.UseVisualStyleBackColor = true;
      this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
      // 
      // listBoxFileNames
      // 
      this.listBoxFileNames.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.SetColumnSpan(this.listBoxFileNames, 2);
      this.listBoxFileNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.listBoxFileNames.FormattingEnabled = true;
      this.listBoxFileNames.Location = new System.Drawing.Point(9, 106);
      this.listBoxFileNames.Name = "listBoxFileNames";
      this.listBoxFileNames.Size = new System.Drawing.Size(402, 134);
      this.listBoxFileNames.TabIndex = 3;
      this.listBoxFileNames.SelectedIndexChanged += new System.EventHandler(this.listBoxFileNames_SelectedIndexChanged);
      // 
      // labelNote
      // 
      this.labelNote.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelNote, 2);
      this.labelNote.Location = new System.Drawing.Point(6, 60);
      this.labelNote.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelNote.Name = "labelNote";
      this.labelNote.Size = new System.Drawing.Size(52, 13);
      this.labelNote.TabIndex = 17;
      this.labelNote.Text = "labelNote";
      // 
      // SupplementaryFilesPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "SupplementaryFilesPage";
      this.Size = new System.Drawing.Size(420, 323);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    public SupplementaryFilesPage()
    {
      // This must run first, because it creates every control that the lines below use.
      InitializeComponent();

      HeaderTitle = Common.ResourceManager.GetHeader( "ReportsWizard.SupplementaryFilesPage.FormHeaderTitle" );
      HeaderText = Common.ResourceManager.GetHeader( "ReportsWizard.SupplementaryFilesPage.HeaderText" );
      ListViewItemText = Common.ResourceManager.GetHeader( "ReportsWizard.SupplementaryFilesPage.HeaderTitle" );

      Common.GetHeaderFromResources( "ReportsWizard.SupplementaryFilesPage.",
                                    labelInfo, buttonAdd, buttonRemove, 
                                    checkBoxAddCaseLog, checkBoxExportCaseLog,
                                    labelCaseLog, labelNote);

      // Remove stays disabled until a list item is selected; listBoxFileNames_SelectedIndexChanged
      // keeps it in step after that.
      buttonRemove.Enabled = false;
    }

    private void buttonRemove_Click( object sender, System.EventArgs e)
    {
      // Removing with no selection would pass SelectedIndex -1 to RemoveAt, which throws.
      if( listBoxFileNames.SelectedItems.Count != 0 )
        listBoxFileNames.Items.RemoveAt( listBoxFileNames.SelectedIndex );
    }

    private void listBoxFileNames_SelectedIndexChanged( object sender, System.EventArgs e )
    {
      // This is the only place after the constructor that changes Remove's enabled state, so it
      // runs on every selection change.
      buttonRemove.Enabled = ( listBoxFileNames.SelectedItems.Count != 0 );
    }

    private void buttonAdd_Click( object sender, System.EventArgs e )
    {
      OpenFileDialog fileDialog = new OpenFileDialog();

      fileDialog.ShowDialog( this );
      // A cancelled dialog leaves FileName empty, so nothing is added. Picking the same file twice
      // adds it twice.
      if( fileDialog.FileName != "" )
        listBoxFileNames.Items.Add( fileDialog.FileName );
    }

    public override void LoadSettings()
    {
      // Without saved settings the check boxes keep their designer defaults: both unchecked, and
      // export disabled.
      if (reportWizard.ReportSettings != null)
      {
        // For example, saved settings with ExportCaseLog true and IncludeCaseLog false leave
        // export checked, and the include handler then disables it.
        checkBoxExportCaseLog.Checked = reportWizard.ReportSettings.ExportCaseLog;
        // Include is set after export. Its CheckedChanged handler then enables or disables the
        // export box to match.
        checkBoxAddCaseLog.Checked = reportWizard.ReportSettings.IncludeCaseLog;
      }
    }

    public override void FillData()
    {
      // SuppFiles is replaced on every call. With an empty list it is set to null, so the report
      // gets no supplementary files section.
      if( listBoxFileNames.Items.Count > 0 )
      {
        reportWizard.SuppFiles = new List<string>();
        // The cast to string holds because buttonAdd_Click only ever adds FileName strings. The
        // list order, including any duplicates, is copied as is.
        foreach( string fileName in listBoxFileNames.Items )
          reportWizard.SuppFiles.Add( fileName );
      }
      else
        reportWizard.SuppFiles = null;

      // The flags are written after SuppFiles, and only here, so they reflect the boxes at the
      // moment FillData is called.
      IncludeCaseLog = checkBoxAddCaseLog.Checked;
      ExportCaseLog = checkBoxExportCaseLog.Checked;
    }

    private void checkBoxAddCaseLog_CheckedChanged(object sender, EventArgs e)
    {
      // Export depends on including the log, so the export box is enabled only while the include
      // box is checked.
      checkBoxExportCaseLog.Enabled = checkBoxAddCaseLog.Checked;
    }
  }
}
