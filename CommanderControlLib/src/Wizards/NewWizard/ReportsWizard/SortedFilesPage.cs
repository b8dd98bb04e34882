/*
 * Builds the sorted-files step of the report wizard: include buttons and a box for exporting the
 * checked files. Its two properties read the controls live, and LoadSettings copies the saved
 * choices into them when ReportSettings exists.
 */
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Whether the files sorted by type go into the report, and whether the checked ones are
	/// exported beside it.
	/// </summary>
	public class SortedFilesPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.SortedFilesPage.";
		private RadioButton[] includeButtons;
		private CheckBox checkBoxExportChecked;

		public SortedFilesPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			checkBoxExportChecked = AddCheckBox(prefix + "checkBoxExportChecked", 80);
		}

		public Including Include
		{
			// Read from the radio buttons on every call, so it gives the current choice.
			get { return GetIncluding(includeButtons); }
		}

		public bool ExportCheckedFiles
		{
			get { return checkBoxExportChecked.Checked; }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			// Without saved settings the page keeps its defaults.
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeSortedFiles);
				checkBoxExportChecked.Checked = settings.ExportSortedFiles;
			}
		}
	}
}
