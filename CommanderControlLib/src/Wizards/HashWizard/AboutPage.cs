/*
 * Wizard page whose intro text depends on the wizard type and on whether a default hash database
 * path is already configured, with a skip-this-page checkbox bound to Config.HashWizardSkipPage.
 */
using System.Windows.Forms;
using CommanderControlLib.Wizards.Base;

namespace CommanderControlLib.Wizards.HashWizard {
    public partial class AboutPage : CompletionPage {
        public AboutPage(WizardType type) {
            InitializeComponent();

            Title = Common.ResourceManager.GetHeader("HashWizard.AboutPage.Title");
            cbSkipPage.Text = Common.ResourceManager.GetHeader("NewCaseWizard.SkipThisPage");
            cbSkipPage.Checked = Common.Config.HashWizardSkipPage;

            // Any other WizardType leaves the label with its designer text.
            switch (type) {
                case WizardType.NIST:
                    // An empty path selects the first-time text; any set path selects the update
                    // variant.
                    if (Common.Config.DefaultNistDatabase.Path.Length == 0)
                        lbText.Text = Common.ResourceManager.GetHeaderExt("HashWizard.AboutPage.NistText");
                    else
                        lbText.Text = Common.ResourceManager.GetHeaderExt("HashWizard.AboutPage.NistText.Update");
                    break;
                case WizardType.Wetstone:
                    if (Common.Config.DefaultWetstoneDatabase.Path.Length == 0)
                        lbText.Text = Common.ResourceManager.GetHeaderExt("HashWizard.AboutPage.WetstoneText");
                    else
                        lbText.Text = Common.ResourceManager.GetHeaderExt("HashWizard.AboutPage.WetstoneText.Update");
                    break;
            }
        }

        /// <summary>
        /// The checkbox state is written straight to the shared Config rather than to the wizard
        /// passed in.
        /// </summary>
        public override void FillData(BaseWizard wizard) {
            Common.Config.HashWizardSkipPage = cbSkipPage.Checked;
        }
    }
}
