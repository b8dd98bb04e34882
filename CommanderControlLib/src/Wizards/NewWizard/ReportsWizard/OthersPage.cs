/*
 * A Windows Forms wizard page that lets the user choose how OLE data and archive data go into a
 * report, plus a choice between general info and all OLE data. LoadSettings sets the radio buttons
 * from reportWizard.ReportSettings. SetActiveStatus enables or greys the OLE and archive groups
 * according to which collections the report contains. FillData reads the buttons back into the
 * public IncludeOle, IncludeArchive and IncludeGeneralInfo fields. The radioButtonDontInclude
 * handler keeps the general/all pair disabled while "do not include" is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanneTra;
using Including = LanneTra.Reports.Including;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
    /// <summary>
    /// Wizard page for how attached documents and archive data go into the report. The three radio
    /// sets map onto Including: None = include all, Filtered = checked only, NoOle = do not
    /// include.
    /// </summary>
    public class OthersPage : ReportBasePage
    {
        #region Designer fields
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelOle;
        private TableLayoutPanel tableLayoutPanelSplitter;
        private Panel panel1;
        private RadioButton radioButtonOleAll;
        private RadioButton radioButtonOleGeneral;
        private RadioButton radioButtonOleChecked;
        private RadioButton radioButtonOleIncludeAll;
        private RadioButton radioButtonDontInclude;
        private Label labelArch;
        private RadioButton radioButtonArchChecked;
        private RadioButton radioButtonArchAll;
        private RadioButton radioButtonArchDont;
        private Panel panel2;
        private Label labelOleData;
        #endregion

        #region Public properties
        /// <summary>
        /// On this page only FillData writes these three fields, so they keep their default values
        /// until it has run.
        /// </summary>
        public Including IncludeOle;
        public bool IncludeGeneralInfo;
        public Including IncludeArchive;
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Radio buttons group by parent container. OleChecked, OleIncludeAll and DontInclude sit
        /// directly in tableLayoutPanel1 and form one group. OleAll and OleGeneral in panel1 form a
        /// second group, and the three archive buttons in panel2 form a third. The defaults are
        /// OleChecked, OleGeneral and ArchChecked, with the panel1 pair starting disabled.
        /// </summary>
        private void InitializeComponent()
        {
            Font fontCyrillic = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            Font fontDefault = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            AnchorStyles anchorAll = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelOle = new Label();
            this.panel1 = new Panel();
            this.radioButtonOleAll = new RadioButton();
            this.radioButtonOleGeneral = new RadioButton();
            this.tableLayoutPanelSplitter = new TableLayoutPanel();
            this.radioButtonOleChecked = new RadioButton();
            this.radioButtonOleIncludeAll = new RadioButton();
            this.radioButtonDontInclude = new RadioButton();
            this.labelArch = new Label();
            this.panel2 = new Panel();
            this.radioButtonArchDont = new RadioButton();
            this.radioButtonArchAll = new RadioButton();
            this.radioButtonArchChecked = new RadioButton();
            this.labelOleData = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanel1.Controls.Add(this.labelOle, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelSplitter, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonOleChecked, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonOleIncludeAll, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonDontInclude, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelArch, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.labelOleData, 1, 5);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 11;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 17F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 11.51515F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 88.48485F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(420, 323);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelOle
            // 
            this.labelOle.AutoSize = true;
            this.labelOle.Dock = DockStyle.Fill;
            this.labelOle.Font = fontCyrillic;
            this.labelOle.Location = new Point(6, 5);
            this.labelOle.Margin = new Padding(1, 0, 3, 0);
            this.labelOle.Name = "labelOle";
            this.labelOle.Size = new Size(406, 17);
            this.labelOle.TabIndex = 0;
            this.labelOle.Text = "labelOle";
            this.labelOle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Anchor = anchorAll;
            this.panel1.Controls.Add(this.radioButtonOleAll);
            this.panel1.Controls.Add(this.radioButtonOleGeneral);
            this.panel1.Location = new Point(5, 112);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(410, 29);
            this.panel1.TabIndex = 13;
            // 
            // radioButtonOleAll
            // 
            this.radioButtonOleAll.Anchor = anchorAll;
            this.radioButtonOleAll.AutoSize = true;
            this.radioButtonOleAll.Enabled = false;
            this.radioButtonOleAll.FlatStyle = FlatStyle.System;
            this.radioButtonOleAll.Font = fontCyrillic;
            this.radioButtonOleAll.Location = new Point(213, 5);
            this.radioButtonOleAll.Name = "radioButtonOleAll";
            this.radioButtonOleAll.Size = new Size(96, 18);
            this.radioButtonOleAll.TabIndex = 1;
            this.radioButtonOleAll.Text = "radioButtonAll";
            this.radioButtonOleAll.UseVisualStyleBackColor = true;
            // 
            // radioButtonOleGeneral
            // 
            this.radioButtonOleGeneral.AutoSize = true;
            this.radioButtonOleGeneral.Checked = true;
            this.radioButtonOleGeneral.Enabled = false;
            this.radioButtonOleGeneral.FlatStyle = FlatStyle.System;
            this.radioButtonOleGeneral.Font = fontCyrillic;
            this.radioButtonOleGeneral.Location = new Point(19, 5);
            this.radioButtonOleGeneral.Name = "radioButtonOleGeneral";
            this.radioButtonOleGeneral.Size = new Size(122, 18);
            this.radioButtonOleGeneral.TabIndex = 0;
            this.radioButtonOleGeneral.TabStop = true;
            this.radioButtonOleGeneral.Text = "radioButtonGeneral";
            this.radioButtonOleGeneral.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelSplitter
            // 
            this.tableLayoutPanelSplitter.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanelSplitter.CellBorderStyle = TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanelSplitter.ColumnCount = 1;
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Location = new Point(8, 144);
            this.tableLayoutPanelSplitter.Name = "tableLayoutPanelSplitter";
            this.tableLayoutPanelSplitter.RowCount = 1;
            this.tableLayoutPanelSplitter.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelSplitter.Size = new Size(404, 2);
            this.tableLayoutPanelSplitter.TabIndex = 11;
            // 
            // radioButtonOleChecked
            // 
            this.radioButtonOleChecked.AutoSize = true;
            this.radioButtonOleChecked.Checked = true;
            this.radioButtonOleChecked.FlatStyle = FlatStyle.System;
            this.radioButtonOleChecked.Font = fontDefault;
            this.radioButtonOleChecked.Location = new Point(8, 25);
            this.radioButtonOleChecked.Name = "radioButtonOleChecked";
            this.radioButtonOleChecked.Size = new Size(144, 18);
            this.radioButtonOleChecked.TabIndex = 15;
            this.radioButtonOleChecked.TabStop = true;
            this.radioButtonOleChecked.Text = "radioButtonOleChecked";
            this.radioButtonOleChecked.UseVisualStyleBackColor = true;
            // 
            // radioButtonOleIncludeAll
            // 
            this.radioButtonOleIncludeAll.AutoSize = true;
            this.radioButtonOleIncludeAll.FlatStyle = FlatStyle.System;
            this.radioButtonOleIncludeAll.Font = fontDefault;
            this.radioButtonOleIncludeAll.Location = new Point(8, 49);
            this.radioButtonOleIncludeAll.Name = "radioButtonOleIncludeAll";
            this.radioButtonOleIncludeAll.Size = new Size(147, 18);
            this.radioButtonOleIncludeAll.TabIndex = 16;
            this.radioButtonOleIncludeAll.Text = "radioButtonOleIncludeAll";
            this.radioButtonOleIncludeAll.UseVisualStyleBackColor = true;
            // 
            // radioButtonDontInclude
            // 
            this.radioButtonDontInclude.AutoSize = true;
            this.radioButtonDontInclude.FlatStyle = FlatStyle.System;
            this.radioButtonDontInclude.Font = fontDefault;
            this.radioButtonDontInclude.Location = new Point(8, 73);
            this.radioButtonDontInclude.Name = "radioButtonDontInclude";
            this.radioButtonDontInclude.Size = new Size(143, 18);
            this.radioButtonDontInclude.TabIndex = 17;
            this.radioButtonDontInclude.Text = "radioButtonDontInclude";
            this.radioButtonDontInclude.UseVisualStyleBackColor = true;
            this.radioButtonDontInclude.CheckedChanged += new EventHandler(this.radioButtonDontInclude_CheckedChanged);
            // 
            // labelArch
            // 
            this.labelArch.Anchor = anchorAll;
            this.labelArch.AutoSize = true;
            this.labelArch.Font = fontCyrillic;
            this.labelArch.Location = new Point(8, 149);
            this.labelArch.Name = "labelArch";
            this.labelArch.Size = new Size(404, 19);
            this.labelArch.TabIndex = 18;
            this.labelArch.Text = "labelArch";
            this.labelArch.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButtonArchDont);
            this.panel2.Controls.Add(this.radioButtonArchAll);
            this.panel2.Controls.Add(this.radioButtonArchChecked);
            this.panel2.Location = new Point(5, 168);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(410, 71);
            this.panel2.TabIndex = 22;
            // 
            // radioButtonArchDont
            // 
            this.radioButtonArchDont.AutoSize = true;
            this.radioButtonArchDont.FlatStyle = FlatStyle.System;
            this.radioButtonArchDont.Font = fontDefault;
            this.radioButtonArchDont.Location = new Point(4, 51);
            this.radioButtonArchDont.Name = "radioButtonArchDont";
            this.radioButtonArchDont.Size = new Size(130, 18);
            this.radioButtonArchDont.TabIndex = 21;
            this.radioButtonArchDont.TabStop = true;
            this.radioButtonArchDont.Text = "radioButtonArchDont";
            this.radioButtonArchDont.UseVisualStyleBackColor = true;
            // 
            // radioButtonArchAll
            // 
            this.radioButtonArchAll.AutoSize = true;
            this.radioButtonArchAll.FlatStyle = FlatStyle.System;
            this.radioButtonArchAll.Font = fontDefault;
            this.radioButtonArchAll.Location = new Point(3, 27);
            this.radioButtonArchAll.Name = "radioButtonArchAll";
            this.radioButtonArchAll.Size = new Size(118, 18);
            this.radioButtonArchAll.TabIndex = 20;
            this.radioButtonArchAll.TabStop = true;
            this.radioButtonArchAll.Text = "radioButtonArchAll";
            this.radioButtonArchAll.UseVisualStyleBackColor = true;
            // 
            // radioButtonArchChecked
            // 
            this.radioButtonArchChecked.AutoSize = true;
            this.radioButtonArchChecked.Checked = true;
            this.radioButtonArchChecked.FlatStyle = FlatStyle.System;
            this.radioButtonArchChecked.Font = fontDefault;
            this.radioButtonArchChecked.Location = new Point(3, 3);
            this.radioButtonArchChecked.Name = "radioButtonArchChecked";
            this.radioButtonArchChecked.Size = new Size(150, 18);
            this.radioButtonArchChecked.TabIndex = 19;
            this.radioButtonArchChecked.TabStop = true;
            this.radioButtonArchChecked.Text = "radioButtonArchChecked";
            this.radioButtonArchChecked.UseVisualStyleBackColor = true;
            // 
            // labelOleData
            // 
            this.labelOleData.Location = new Point(8, 94);
            this.labelOleData.Name = "labelOleData";
            this.labelOleData.Size = new Size(198, 18);
            this.labelOleData.TabIndex = 23;
            this.labelOleData.Text = "labelOleData";
            this.labelOleData.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // OthersPage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OthersPage";
            this.Size = new Size(420, 323);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Init
        public OthersPage()
        {
            // This must run first, because the resource lookups below change Text on controls that
            // only exist once it has built them.
            InitializeComponent();
            HeaderTitle = Common.ResourceManager.GetHeader("ReportsWizard.OthersPage.HeaderTitle");
            HeaderText = Common.ResourceManager.GetHeader("ReportsWizard.OthersPage.HeaderText");
            // The list item reuses the HeaderTitle key rather than a key of its own.
            ListViewItemText = Common.ResourceManager.GetHeader("ReportsWizard.OthersPage.HeaderTitle");
            // Texts for these controls come from resources under this key prefix. The designer
            // Text values are placeholders.
            Common.GetHeaderFromResources("ReportsWizard.OthersPage.",
                                          new Control[]
                                              {
                                                  labelOle, radioButtonOleAll, radioButtonOleChecked,
                                                  radioButtonDontInclude, labelOleData, radioButtonOleGeneral,
                                                  radioButtonOleIncludeAll, radioButtonArchAll, radioButtonArchChecked,
                                                  radioButtonArchDont, labelArch
                                              });

        }
        #endregion

        #region Load settings from database

        /// <summary>
        /// When reportWizard or its ReportSettings is null, nothing is changed and the designer
        /// defaults stay in place. Checking any button in a group unchecks the others in that
        /// group, so setting one button is enough.
        /// </summary>
        public override void LoadSettings()
        {
            if (reportWizard != null && reportWizard.ReportSettings != null )
            {
                // Including.None means "include all", not "include nothing". Any value other than
                // None or NoOle keeps the designer default, the "checked only" button.
                if (reportWizard.ReportSettings.IncludeOle == Including.All)
                    radioButtonOleIncludeAll.Checked = true;
                else if (reportWizard.ReportSettings.IncludeOle == Including.No )
                {
                    radioButtonDontInclude.Checked = true;
                    // Checking DontInclude also fires its CheckedChanged handler. This line
                    // disables the pair even if that handler already did.
                    radioButtonOleGeneral.Enabled = radioButtonOleAll.Enabled = false;
                }
                // OleAll and OleGeneral share panel1, so they form one radio group. Unchecking
                // OleAll leaves OleGeneral checked from the designer default, which gives general
                // info when OleGeneral is true.
                radioButtonOleAll.Checked = !reportWizard.ReportSettings.OleGeneral;
                // Same pattern as for OLE. All selects ArchAll, No selects ArchDont, and any other
                // value leaves ArchChecked from the designer.
                if (reportWizard.ReportSettings.IncludeArchive == Including.All)
                    radioButtonArchAll.Checked = true;
                else if (reportWizard.ReportSettings.IncludeArchive == Including.No)
                    radioButtonArchDont.Checked = true;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Ole and Archive say whether the report contains those collections. Each flag drives its
        /// own group of controls.
        /// </summary>
        public void SetActiveStatus(bool Ole, bool Archive)
        {
            // reportWizard may not be set yet when this runs before LoadSettings, so it is taken
            // from the hosting wizard.
            if (reportWizard == null)
                reportWizard = (wizard as ReportsWizard);
            if (!Ole && !Archive) //we have only Administration or other static tables in report. Collections OLE and Archive can't be included in report
            {
                // With both flags false the whole page is inactive and greyed.
                active = false;
                // Controls holds only tableLayoutPanel1. Disabling it greys every child while each
                // child keeps its own Enabled value.
                foreach (Control c in Controls)
                    c.Enabled = false;
            }
            else
            {
                active = true;
                // This re-enables tableLayoutPanel1, which may have been disabled by an earlier
                // call with both flags false.
                foreach (Control c in Controls)
                    c.Enabled = true;

                // OLE controls follow the Ole flag only. Archive controls are set on their own
                // below, so one group can stay usable while the other is off.
                radioButtonOleAll.Enabled = radioButtonDontInclude.Enabled = radioButtonOleChecked.Enabled =
                radioButtonOleIncludeAll.Enabled = radioButtonOleGeneral.Enabled = labelOle.Enabled = labelOleData.Enabled = Ole;
                // Rechecked after the blanket enable above. It reads the saved setting, not the
                // current radio state, so the general/all pair stays disabled for a saved NoOle.
                if (reportWizard.ReportSettings != null && reportWizard.ReportSettings.IncludeOle == Including.No)
                    radioButtonOleAll.Enabled = radioButtonOleGeneral.Enabled = labelOle.Enabled = labelOleData.Enabled = false ;
               

                // For example, Ole=false and Archive=true leaves only the archive label and
                // buttons usable.
                radioButtonArchAll.Enabled = radioButtonArchChecked.Enabled = radioButtonArchDont.Enabled = labelArch.Enabled = Archive;
            }

            // Passes true whenever at least one of the two groups is usable.
            SetControlEnabling(Ole || Archive);
        }
        #endregion

        #region Common functions
        /// <summary>
        /// For example, with OleIncludeAll, ArchDont and OleGeneral checked, this yields
        /// IncludeOle=All, IncludeArchive=No and IncludeGeneralInfo=true.
        /// </summary>
        public override void FillData()
        {
            // The checks run in this order, so any state with neither button checked falls through
            // to NoOle.
            if (radioButtonOleIncludeAll.Checked == true)
                IncludeOle = Including.All;
            else if (radioButtonOleChecked.Checked == true)
                IncludeOle = Including.Checked;
            else
                IncludeOle = Including.No;

            // ArchDont is never tested directly. It is the fall-through case when neither of the
            // other two archive buttons is checked.
            if (radioButtonArchAll.Checked == true)
                IncludeArchive = Including.All;
            else if (radioButtonArchChecked.Checked == true)
                IncludeArchive = Including.Checked;
            else
                IncludeArchive = Including.No;

            // This is read even when "do not include" is chosen. Callers should ignore it when
            // IncludeOle is NoOle.
            IncludeGeneralInfo = radioButtonOleGeneral.Checked;

        }
        #endregion

        #region UI handlers
        /// <summary>
        /// CheckedChanged fires both when the button becomes checked and when it becomes unchecked.
        /// Picking either of the other two OLE buttons therefore re-enables the general/all pair
        /// and labelOleData.
        /// </summary>
        private void radioButtonDontInclude_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                radioButtonOleGeneral.Enabled = radioButtonOleAll.Enabled = labelOleData.Enabled = !radioButtonDontInclude.Checked;
            }
            catch (Exception exc)
            {
                // Any exception is passed to the shared exception handler instead of propagating
                // out of the event.
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        #endregion
    }
}
