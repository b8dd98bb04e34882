using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which Internet Explorer, Firefox and Chrome evidence goes into the report, and whether the
	/// cached pictures are shown.
	/// </summary>
	public class IEPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.IEPage.";
		private RadioButton[] includeButtons;
		private CheckBox checkBoxIncludePics;

		/// <summary>
		/// The page offers no record properties: the names of a browser record's properties come
		/// from the evidence.
		/// </summary>
		public List<string> IEPropertiesToAdd = new List<string>();
		public List<string> FirefoxPropertiesToAdd = new List<string>();
		public List<string> ChromePropertiesToAdd = new List<string>();

		public IEPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			checkBoxIncludePics = AddCheckBox(prefix + "checkBoxIncludePics", 80);
		}

		public Including IncludeIE
		{
			get { return GetIncluding(includeButtons); }
		}

		public bool IncludeIEPics
		{
			get { return checkBoxIncludePics.Checked; }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeIE);
				checkBoxIncludePics.Checked = settings.IncludeIEPics;
			}
		}
	}
}
