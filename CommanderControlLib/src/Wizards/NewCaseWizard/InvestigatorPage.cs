/*
 * Shows three labelled text boxes, 56 pixels apart, for investigator, agency or company and
 * description. The description box is made multi-line and taller. FillData copies the three values
 * into the NewCaseWizard's CaseInfo.
 */
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewCaseWizard
{
    /// <summary>
    /// Asks for the investigator, the agency or company and a description of the case; each may
    /// stay empty.
    /// </summary>
    public class InvestigatorPage : BaseWizardPage
    {
        private TextBox textBoxInvestigator = new TextBox();
        private TextBox textBoxAgency = new TextBox();
        private TextBox textBoxDescription = new TextBox();

        public InvestigatorPage()
        {
            Title = Common.ResourceManager.GetHeader("NewCaseWizard.InvestigatorPage.Title");
            AddRow(0, "NewCaseWizard.InvestigatorPage.labelInvestigator", textBoxInvestigator);
            AddRow(1, "NewCaseWizard.InvestigatorPage.labelAgency", textBoxAgency);
            AddRow(2, "NewCaseWizard.InvestigatorPage.labelDescription", textBoxDescription);
            // Multiline is set before Height because a single-line box keeps a font-based height.
            textBoxDescription.Multiline = true;
            textBoxDescription.Height = 80;
        }

        private void AddRow(int row, string header, TextBox textBox)
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader(header);
            label.SetBounds(12, 20 + row * 56, 400, 18);
            // The description starts at y 152 and, at 80 high, ends near y 232.
            textBox.SetBounds(12, 40 + row * 56, 400, 20);
            Controls.AddRange(new Control[] { label, textBox });
        }

        public override void FillData(BaseWizard wizard)
        {
            NewCaseWizard newCaseWizard = (NewCaseWizard)wizard;
            newCaseWizard.CaseInfo.InvestigatorName = textBoxInvestigator.Text.Trim();
            newCaseWizard.CaseInfo.AgencyCompany = textBoxAgency.Text.Trim();
            // The description is not trimmed, so its line breaks and spacing are kept.
            newCaseWizard.CaseInfo.CaseDescription = textBoxDescription.Text;
        }
    }
}
