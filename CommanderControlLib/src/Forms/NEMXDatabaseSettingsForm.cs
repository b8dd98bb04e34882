using System;
using System.Diagnostics;
using System.Windows.Forms;
using LanneTra.NodesLogic;
using LanneTra.PluginContexts;
using CommanderControlLib.Controls.SettingsPages.NEMXControls;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Edits the mail database settings of an evidence with the page of its kind of database;
    /// OK keeps them, after a warning that the evidence will be read again.
    /// </summary>
    public class NEMXDatabaseSettingsForm : Form
    {
        private IContextNode contextNode;
        private object param;
        private Control page;

        public NEMXDatabaseSettingsForm(IContextNode contextNode)
        {
            this.contextNode = contextNode;
            Text = Common.ResourceManager.GetHeader("NEMXDatabaseSettingsForm.Title");
            Icon = Common.ImageKeeper.GetIcon("mailbox");
            foreach (object parameter in contextNode.ContextData.parameters)
            {
                if (parameter is NEMXContext.EDBParams || parameter is NEMXContext.NSFParams ||
                    parameter is NEMXContext.GroupWiseParams || parameter is NEMXContext.PSTParams)
                {
                    param = parameter;
                    break;
                }
            }
            if (param == null)
                throw new Exception("Invalid ContextData for evidence " + contextNode.Name);
            page = CreatePage();
            page.SetBounds(0, 0, 387, 240);
            Controls.Add(page);
            Button buttonOK = DialogLayout.Build(this, 387, 240, true);
            buttonOK.Text = Common.ResourceManager.GetHeader("NEMXDatabaseSettingsForm.buttonReload");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Asks for the settings of a database about to be opened; OK keeps them in param.
        /// </summary>
        public NEMXDatabaseSettingsForm(object param, UserContext userContext)
            : this(param, null, userContext)
        {
        }

        public NEMXDatabaseSettingsForm(object param, string dbPath, UserContext userContext)
        {
            this.param = param;
            Text = Common.ResourceManager.GetHeader("NEMXDatabaseSettingsForm.Title");
            if (!String.IsNullOrEmpty(dbPath))
                Text += " - " + dbPath;
            Icon = Common.ImageKeeper.GetIcon("mailbox");
            page = CreatePage();
            page.SetBounds(0, 0, 387, 240);
            Controls.Add(page);
            DialogLayout.Build(this, 387, 240, true);
            Common.SetCommonFormOptions(this);
        }

        private Control CreatePage()
        {
            NEMXContext.EDBParams edb = param as NEMXContext.EDBParams;
            if (edb != null)
            {
                EDBPageControl pg = new EDBPageControl();
                pg.checkBoxEDBSkipPages.Checked = edb.skipPagesWithWrongCheckSup;
                pg.checkBoxEDBCheckLogicalStructure.Checked = edb.checkLogicalStructure;
                pg.checkBoxEDBIgnoreSignature.Checked = edb.ignoreDatabaseSignature;
                pg.checkBoxEDBMessLimit.Checked = edb.messageRetrivingLimit;
                pg.nudEDBMessLimit.Value = Math.Max(pg.nudEDBMessLimit.Minimum, Math.Min(pg.nudEDBMessLimit.Maximum, edb.messageRetrivingLimitValue));
                return pg;
            }
            NEMXContext.NSFParams nsf = param as NEMXContext.NSFParams;
            if (nsf != null)
            {
                NSFPageControl pg = new NSFPageControl();
                pg.textBoxNSFUserName.Text = nsf.userNameForUnreadNotes;
                pg.checkBoxNSFRemoveDBQuotaLimit.Checked = nsf.removeDatabaseQouteLimitation;
                pg.checkBoxNSFCreateMisView.Checked = nsf.createMissingView;
                pg.checkBoxNSFUseLotus.Checked = nsf.useLNSDates;
                return pg;
            }
            NEMXContext.GroupWiseParams groupWise = param as NEMXContext.GroupWiseParams;
            if (groupWise != null)
            {
                GroupWisePageControl pg = new GroupWisePageControl();
                pg.checkBoxGroupWiseMap.Checked = groupWise.mapGroupwiseMessageId;
                return pg;
            }
            PSTPageControl pstPage = new PSTPageControl();
            pstPage.checkBoxPSTScanDeletedMessages.Checked = ((NEMXContext.PSTParams)param).scanDeletedMessages;
            return pstPage;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                if (contextNode != null && MessageBox.Show(this, Common.ResourceManager.GetMessage("EvidenceWillBeReloaded"),
                    Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                string oldParam = param.ToString();
                ApplyPage();
                if (param.ToString() != oldParam && contextNode != null)
                    Trace.WriteLine(String.Format("Changed parameters for evidence \"{0}\" : {1}", contextNode.Name, param.ToString().Replace("\t", "    ")));
            }
            base.OnFormClosing(e);
        }

        private void ApplyPage()
        {
            NEMXContext.EDBParams edb = param as NEMXContext.EDBParams;
            if (edb != null)
            {
                EDBPageControl pg = (EDBPageControl)page;
                edb.skipPagesWithWrongCheckSup = pg.checkBoxEDBSkipPages.Checked;
                edb.checkLogicalStructure = pg.checkBoxEDBCheckLogicalStructure.Checked;
                edb.ignoreDatabaseSignature = pg.checkBoxEDBIgnoreSignature.Checked;
                edb.messageRetrivingLimit = pg.checkBoxEDBMessLimit.Checked;
                edb.messageRetrivingLimitValue = (long)pg.nudEDBMessLimit.Value;
                return;
            }
            NEMXContext.NSFParams nsf = param as NEMXContext.NSFParams;
            if (nsf != null)
            {
                NSFPageControl pg = (NSFPageControl)page;
                nsf.userNameForUnreadNotes = pg.textBoxNSFUserName.Text;
                nsf.removeDatabaseQouteLimitation = pg.checkBoxNSFRemoveDBQuotaLimit.Checked;
                nsf.createMissingView = pg.checkBoxNSFCreateMisView.Checked;
                nsf.useLNSDates = pg.checkBoxNSFUseLotus.Checked;
                return;
            }
            NEMXContext.GroupWiseParams groupWise = param as NEMXContext.GroupWiseParams;
            if (groupWise != null)
            {
                groupWise.mapGroupwiseMessageId = ((GroupWisePageControl)page).checkBoxGroupWiseMap.Checked;
                return;
            }
            ((NEMXContext.PSTParams)param).scanDeletedMessages = ((PSTPageControl)page).checkBoxPSTScanDeletedMessages.Checked;
        }
    }
}
