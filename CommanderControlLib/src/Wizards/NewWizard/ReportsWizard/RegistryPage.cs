using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which registry evidence goes into the report and which properties of its values.
	/// </summary>
	public class RegistryPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.RegistryPage.";
		private RadioButton[] includeButtons;
		private CheckedListBox listValueProperties;

		public RegistryPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			AddLabel(prefix + "labelValueProperties", 80);
			// HTMLReport matches the value properties by their plain names.
			listValueProperties = new CheckedListBox();
			listValueProperties.CheckOnClick = true;
			listValueProperties.SetBounds(8, 100, 404, 80);
			foreach (string name in new string[] { "Data", "Type", "MD5", "SHA1" })
				listValueProperties.Items.Add(name, true);
			Controls.Add(listValueProperties);
		}

		public Including IncludeRegistry
		{
			get { return GetIncluding(includeButtons); }
		}

		/// <summary>
		/// The page offers no key properties: the names of a key's properties come from the
		/// evidence.
		/// </summary>
		public List<string> RegistryKeyPropertiesToAdd = new List<string>();

		public List<string> RegistryValuePropertiesToAdd
		{
			get { return CheckedProperties(listValueProperties); }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeRegistry);
				CheckProperties(listValueProperties, settings.RegistryValuePropertiesToAdd);
			}
		}
	}
}
