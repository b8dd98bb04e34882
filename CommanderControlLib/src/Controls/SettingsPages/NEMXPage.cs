/*
 * Shows mail-storage options on a tab control: a common tab with two checkboxes, plus per-format
 * tabs that each host a separate page control. The constructor builds the layout, loads localized
 * headers by control name, and docks the four page controls into their tabs. It then copies each
 * field of Common.Config.NEMXSettings into a control and detaches the EDB, GroupWise and NSF tabs,
 * leaving the common and PST tabs on screen. ApplyChanges reads the same controls back into a new
 * NEMXSettings, so loading and saving must cover the same fields.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommanderControlLib.Controls.SettingsPages.NEMXControls;
namespace CommanderControlLib.Controls.SettingsPages
{
    public class NEMXPage : BaseSettingsPage
    {
        /// <summary>
        /// Dispose releases this container only when it is non-null; InitializeComponent never
        /// assigns it.
        /// </summary>
        private IContainer components = null;
        private TabControl tabControlEmailBases;
        private TabPage tabPageEDB;
        private TabPage tabPageNSF;
        private TabPage tabPageGroupWise;
        private TabPage tabPageCommon;
        private TableLayoutPanel tableLayoutPanelCommon;
        private CheckBox checkBoxRowMode;
        private TabPage tabPagePST;
        private CheckBox checkBoxShowCorruptedWarning;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while properties are set and resumed at the end, so the controls are
        /// not relaid out after each change. The order of Controls.Add sets the tab order: Common,
        /// PST, EDB, NSF, GroupWise. The Text values set here are replaced in the constructor by
        /// GetHeaderFromResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlEmailBases = new TabControl();
            this.tabPageCommon = new TabPage();
            this.tableLayoutPanelCommon = new TableLayoutPanel();
            this.checkBoxRowMode = new CheckBox();
            this.checkBoxShowCorruptedWarning = new CheckBox();
            this.tabPagePST = new TabPage();
            this.tabPageEDB = new TabPage();
            this.tabPageNSF = new TabPage();
            this.tabPageGroupWise = new TabPage();
            this.tabControlEmailBases.SuspendLayout();
            this.tabPageCommon.SuspendLayout();
            this.tableLayoutPanelCommon.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlEmailBases
            // 
            this.tabControlEmailBases.Controls.Add(this.tabPageCommon);
            this.tabControlEmailBases.Controls.Add(this.tabPagePST);
            this.tabControlEmailBases.Controls.Add(this.tabPageEDB);
            this.tabControlEmailBases.Controls.Add(this.tabPageNSF);
            this.tabControlEmailBases.Controls.Add(this.tabPageGroupWise);
            this.tabControlEmailBases.Dock = DockStyle.Fill;
            this.tabControlEmailBases.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabControlEmailBases.Location = new Point(0, 0);
            this.tabControlEmailBases.Name = "tabControlEmailBases";
            this.tabControlEmailBases.SelectedIndex = 0;
            this.tabControlEmailBases.Size = new Size(387, 362);
            this.tabControlEmailBases.TabIndex = 0;
            // 
            // tabPageCommon
            // 
            this.tabPageCommon.BackColor = SystemColors.Window;
            this.tabPageCommon.Controls.Add(this.tableLayoutPanelCommon);
            this.tabPageCommon.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabPageCommon.Location = new Point(4, 22);
            this.tabPageCommon.Name = "tabPageCommon";
            this.tabPageCommon.Padding = new Padding(3);
            this.tabPageCommon.Size = new Size(379, 336);
            this.tabPageCommon.TabIndex = 3;
            this.tabPageCommon.Text = "tabPageCommon";
            // 
            // tableLayoutPanelCommon
            // 
            this.tableLayoutPanelCommon.ColumnCount = 3;
            this.tableLayoutPanelCommon.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelCommon.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanelCommon.Controls.Add(this.checkBoxRowMode, 1, 1);
            this.tableLayoutPanelCommon.Controls.Add(this.checkBoxShowCorruptedWarning, 1, 2);
            this.tableLayoutPanelCommon.Dock = DockStyle.Fill;
            this.tableLayoutPanelCommon.Location = new Point(3, 3);
            this.tableLayoutPanelCommon.Name = "tableLayoutPanelCommon";
            this.tableLayoutPanelCommon.RowCount = 4;
            this.tableLayoutPanelCommon.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanelCommon.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelCommon.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelCommon.RowStyles.Add(new RowStyle(SizeType.Absolute, 17F));
            this.tableLayoutPanelCommon.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelCommon.Size = new Size(373, 330);
            this.tableLayoutPanelCommon.TabIndex = 1;
            // 
            // checkBoxRowMode
            // 
            this.checkBoxRowMode.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.checkBoxRowMode.AutoSize = true;
            this.checkBoxRowMode.FlatStyle = FlatStyle.System;
            this.checkBoxRowMode.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.checkBoxRowMode.Location = new Point(13, 11);
            this.checkBoxRowMode.Name = "checkBoxRowMode";
            this.checkBoxRowMode.Size = new Size(347, 18);
            this.checkBoxRowMode.TabIndex = 5;
            this.checkBoxRowMode.Text = "checkBoxRowMode";
            this.checkBoxRowMode.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowCorruptedWarning
            // 
            this.checkBoxShowCorruptedWarning.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.checkBoxShowCorruptedWarning.AutoSize = true;
            this.checkBoxShowCorruptedWarning.FlatStyle = FlatStyle.System;
            this.checkBoxShowCorruptedWarning.Location = new Point(13, 35);
            this.checkBoxShowCorruptedWarning.Name = "checkBoxShowCorruptedWarning";
            this.checkBoxShowCorruptedWarning.Size = new Size(347, 18);
            this.checkBoxShowCorruptedWarning.TabIndex = 6;
            this.checkBoxShowCorruptedWarning.Text = "checkBoxShowCorruptedWarning";
            this.checkBoxShowCorruptedWarning.UseVisualStyleBackColor = true;
            // 
            // tabPagePST
            // 
            this.tabPagePST.BackColor = SystemColors.Window;
            this.tabPagePST.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabPagePST.Location = new Point(4, 22);
            this.tabPagePST.Name = "tabPagePST";
            this.tabPagePST.Size = new Size(379, 336);
            this.tabPagePST.TabIndex = 4;
            this.tabPagePST.Text = "tabPagePST";
            // 
            // tabPageEDB
            // 
            this.tabPageEDB.BackColor = SystemColors.Window;
            this.tabPageEDB.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabPageEDB.Location = new Point(4, 22);
            this.tabPageEDB.Name = "tabPageEDB";
            this.tabPageEDB.Padding = new Padding(3);
            this.tabPageEDB.Size = new Size(379, 336);
            this.tabPageEDB.TabIndex = 0;
            this.tabPageEDB.Text = "tabPageEDB";
            // 
            // tabPageNSF
            // 
            this.tabPageNSF.BackColor = SystemColors.Window;
            this.tabPageNSF.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabPageNSF.Location = new Point(4, 22);
            this.tabPageNSF.Name = "tabPageNSF";
            this.tabPageNSF.Padding = new Padding(3);
            this.tabPageNSF.Size = new Size(379, 336);
            this.tabPageNSF.TabIndex = 1;
            this.tabPageNSF.Text = "tabPageNSF";
            // 
            // tabPageGroupWise
            // 
            this.tabPageGroupWise.BackColor = SystemColors.Window;
            this.tabPageGroupWise.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.tabPageGroupWise.Location = new Point(4, 22);
            this.tabPageGroupWise.Name = "tabPageGroupWise";
            this.tabPageGroupWise.Padding = new Padding(3);
            this.tabPageGroupWise.Size = new Size(379, 336);
            this.tabPageGroupWise.TabIndex = 2;
            this.tabPageGroupWise.Text = "tabPageGroupWise";
            // 
            // NEMXPage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControlEmailBases);
            this.Name = "NEMXPage";
            this.Size = new Size(387, 362);
            this.tabControlEmailBases.ResumeLayout(false);
            this.tabPageCommon.ResumeLayout(false);
            this.tableLayoutPanelCommon.ResumeLayout(false);
            this.tableLayoutPanelCommon.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The four page controls are created as field initializers, so they exist before the
        /// constructor body runs and stay alive even when their tab is removed.
        /// </summary>
        NEMXControls.EDBPageControl ebdPage = new EDBPageControl();
        NEMXControls.NSFPageControl nsfPage = new NSFPageControl();
        NEMXControls.GroupWisePageControl groupWisePage = new GroupWisePageControl();
        NEMXControls.PSTPageControl pstPage = new PSTPageControl();
        public NEMXPage()
        {
            InitializeComponent();
            // Each control's Text becomes the header for "NEMXPage." plus its Name. For example,
            // tabPagePST looks up "NEMXPage.tabPagePST", so renaming a control changes the
            // resource key it uses.
            GetHeaderFromResources(new Control[] { tabPageCommon, tabPageEDB, tabPageNSF, tabPageGroupWise,tabPagePST, checkBoxRowMode, checkBoxShowCorruptedWarning});
            ebdPage.Dock = DockStyle.Fill;
            nsfPage.Dock = DockStyle.Fill;
            groupWisePage.Dock = DockStyle.Fill;
            pstPage.Dock = DockStyle.Fill;
            tabPageEDB.Controls.Add(ebdPage);
            tabPageNSF.Controls.Add(nsfPage);
            tabPageGroupWise.Controls.Add(groupWisePage);
            tabPagePST.Controls.Add(pstPage);

            // Each setting is loaded into exactly one control, and ApplyChanges writes the same
            // set back; a field added here must also be added there.
            NEMXSettings settings = Common.Config.NEMXSettings;
            checkBoxRowMode.Checked = settings.RawMode;
            checkBoxShowCorruptedWarning.Checked = settings.ShowCorruptedWarning;
            ebdPage.checkBoxEDBSkipPages.Checked = settings.EDBSkipPages;
            ebdPage.checkBoxEDBCheckLogicalStructure.Checked = settings.EDBCheckLogicalStructure;
            ebdPage.checkBoxEDBIgnoreSignature.Checked = settings.EDBIgnoreSignature;
            ebdPage.checkBoxEDBMessLimit.Checked = settings.EDBMessLimit;
            ebdPage.nudEDBMessLimit.Value = settings.EDBMessLimitValue;
            nsfPage.textBoxNSFUserName.Text = settings.NSFUserName;
            nsfPage.checkBoxNSFRemoveDBQuotaLimit.Checked = settings.NSFRemoveDBQuotaLimit;
            nsfPage.checkBoxNSFCreateMisView.Checked = settings.NSFCreateMisView;
            nsfPage.checkBoxNSFUseLotus.Checked = settings.NSFUseLotus;
            groupWisePage.checkBoxGroupWiseMap.Checked = settings.GroupWiseMap;
            pstPage.checkBoxPSTScanDeletedMessages.Checked = settings.PSTScanDeletedMessages;
            // Removing a tab only detaches it from the tab control; its page control keeps the
            // values loaded above, and ApplyChanges still saves them.
            tabControlEmailBases.Controls.Remove(tabPageEDB);
            tabControlEmailBases.Controls.Remove(tabPageGroupWise);
            tabControlEmailBases.Controls.Remove(tabPageNSF);
        }

        /// <summary>
        /// Checks the tabs in a fixed order (EDB, GroupWise, NSF, PST) and returns the path paired
        /// with the first visible one. If none is visible, it returns the general mail-storage
        /// page.
        /// </summary>
        public string GetHelpUrl()
        {
            if (tabPageEDB.Visible)
            {
                return "/EDB_Settings.htm";
            }
            if (tabPageGroupWise.Visible)
            {
                return "/LotusNotes_Settings.htm";
            }
            if (tabPageNSF.Visible)
            {
                return "/NSF_Settings.htm";
            }
            if (tabPagePST.Visible)
            {
                return "/PST_settings.htm";
            }
            return "/Setting_mailstorage_options.htm";
        }

        /// <summary>
        /// Page title.
        /// </summary>
        public override string Title
        {
            get { return Common.ResourceManager.GetHeader("NEMXPage.Title"); }
        }

        /// <summary>
        /// Name of page's icon.
        /// </summary>
        public override string IconName
        {
            get { return "mailbox"; }
        }

        /// <summary>
        /// Applies changes on page and makes it ineffective.
        /// </summary>
        public override void ApplyChanges()
        {
            // A fresh object is built rather than the stored one being edited, so any NEMXSettings
            // property not set below keeps its default. The stored settings are replaced by the
            // single assignment at the end.
            NEMXSettings settings = new NEMXSettings();
            settings.RawMode = checkBoxRowMode.Checked;
            settings.ShowCorruptedWarning = checkBoxShowCorruptedWarning.Checked;
            settings.EDBSkipPages = ebdPage.checkBoxEDBSkipPages.Checked;
            settings.EDBCheckLogicalStructure = ebdPage.checkBoxEDBCheckLogicalStructure.Checked;
            settings.EDBIgnoreSignature = ebdPage.checkBoxEDBIgnoreSignature.Checked;
            settings.EDBMessLimit = ebdPage.checkBoxEDBMessLimit.Checked;
            settings.EDBMessLimitValue = ebdPage.nudEDBMessLimit.Value;
            settings.NSFUserName = nsfPage.textBoxNSFUserName.Text;
            settings.NSFRemoveDBQuotaLimit = nsfPage.checkBoxNSFRemoveDBQuotaLimit.Checked;
            settings.NSFCreateMisView = nsfPage.checkBoxNSFCreateMisView.Checked;
            settings.NSFUseLotus = nsfPage.checkBoxNSFUseLotus.Checked;
            settings.GroupWiseMap = groupWisePage.checkBoxGroupWiseMap.Checked;
            settings.PSTScanDeletedMessages = pstPage.checkBoxPSTScanDeletedMessages.Checked;
            Common.Config.NEMXSettings = settings;
        }


        /// <summary>
        /// Sets every passed control's Text from the resource header keyed by "NEMXPage." and the
        /// control's Name.
        /// </summary>
        private void GetHeaderFromResources(Control[] controls)
        {
            foreach (Control control in controls)
            {
                control.Text = Common.Model.ResourceManager.GetHeader("NEMXPage." + control.Name);
            }
        }
    }
}
