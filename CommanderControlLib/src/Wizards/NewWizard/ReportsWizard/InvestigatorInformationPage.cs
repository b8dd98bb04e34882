using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.Utills;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// The investigator and case details printed in the report, starting from those of the case;
	/// they are written back to the case only when the user asks for it.
	/// </summary>
	public class InvestigatorInformationPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.InvestigatorInformationPage.";
		private TextBox textBoxInvestigatorName = new TextBox();
		private TextBox textBoxAgencyCompany = new TextBox();
		private TextBox textBoxAddress = new TextBox();
		private TextBox textBoxPhone = new TextBox();
		private TextBox textBoxFax = new TextBox();
		private TextBox textBoxEmail = new TextBox();
		private TextBox textBoxCaseDescription = new TextBox();
		private TextBox textBoxComments = new TextBox();
		private CheckBox checkBoxSaveToCase;

		public InvestigatorInformationPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			TextBox[] boxes = new TextBox[] { textBoxInvestigatorName, textBoxAgencyCompany, textBoxAddress, textBoxPhone, textBoxFax, textBoxEmail, textBoxCaseDescription, textBoxComments };
			string[] labels = new string[] { "labelInvestigatorName", "labelAgencyCompany", "labelAddress", "labelPhone", "labelFax", "labelEmail", "labelCaseDescription", "labelComments" };
			for (int i = 0; i < boxes.Length; i++)
			{
				Label label = AddLabel(prefix + labels[i], 10 + i * 34);
				label.Width = 130;
				boxes[i].SetBounds(140, 8 + i * 34, 272, 20);
				Controls.Add(boxes[i]);
			}
			checkBoxSaveToCase = AddCheckBox(prefix + "checkBoxSaveToCase", 286);
		}

		/// <summary>
		/// The details as entered.
		/// </summary>
		public InvestigatorInformation InvInfo
		{
			get
			{
				InvestigatorInformation info = new InvestigatorInformation();
				info.InvestigatorName = textBoxInvestigatorName.Text;
				info.AgencyCompany = textBoxAgencyCompany.Text;
				info.Address = textBoxAddress.Text;
				info.Phone = textBoxPhone.Text;
				info.Fax = textBoxFax.Text;
				info.Email = textBoxEmail.Text;
				info.CaseDescription = textBoxCaseDescription.Text;
				info.Comments = textBoxComments.Text;
				return info;
			}
		}

		public bool SaveToCase
		{
			get { return checkBoxSaveToCase.Checked; }
		}

		/// <summary>
		/// Shows the case's details and gives the wizard a copy of the case information for the
		/// report, so that the case's own stays as it is.
		/// </summary>
		public override void LoadSettings()
		{
			CaseInfo caseInfo = Common.Model.ActiveCase.Info;
			reportWizard.CaseInfo = DeepCopyUtil<CaseInfo>.DeepCopy(caseInfo);
			InvestigatorInformation info = caseInfo.InvestigatorInformation;
			textBoxInvestigatorName.Text = info.InvestigatorName;
			textBoxAgencyCompany.Text = info.AgencyCompany;
			textBoxAddress.Text = info.Address;
			textBoxPhone.Text = info.Phone;
			textBoxFax.Text = info.Fax;
			textBoxEmail.Text = info.Email;
			textBoxCaseDescription.Text = info.CaseDescription;
			textBoxComments.Text = info.Comments;
		}
	}
}
