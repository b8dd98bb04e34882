/*
 * Builds the chat step of the report wizard: radio buttons for whether chat evidence is included,
 * a box for Hello chat pictures and a ticked list of message properties. Its properties read the
 * controls live, and LoadSettings fills the controls from the wizard's ReportSettings when there
 * are any.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which chat evidence goes into the report, which message properties, and whether the
	/// pictures of Hello chats are shown.
	/// </summary>
	public class ChatDBEvidencesPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.ChatDBEvidencesPage.";
		private RadioButton[] includeButtons;
		private CheckBox checkBoxHelloPicture;
		private CheckedListBox listProperties;

		public ChatDBEvidencesPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			checkBoxHelloPicture = AddCheckBox(prefix + "checkBoxHelloPicture", 80);
			// With one checkbox fewer than the bookmarks page, the label moves up to 106 and the
			// list starts at 126, just below it.
			AddLabel(prefix + "labelProperties", 106);
			// The texts the reports look for in ChatPropertiesToAdd.
			listProperties = AddPropertiesList(126, 120, "Properties.Trillian.MessageFrom", prefix + "PropertyTo",
				"Properties.Trillian.message time", prefix + "PropertyReceived", "Properties.Hello.message text");
		}

		public Including Include
		{
			get { return GetIncluding(includeButtons); }
		}

		public bool ChatIncludeHelloPicture
		{
			get { return checkBoxHelloPicture.Checked; }
		}

		public List<string> ChatPropertiesToAdd
		{
			get { return CheckedProperties(listProperties); }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			// Without saved settings the page keeps its defaults.
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeChat);
				checkBoxHelloPicture.Checked = settings.ChatIncludeHelloPicture;
				// Ticks the entries named in the saved ChatPropertiesToAdd, the same kind of texts
				// ChatPropertiesToAdd returns.
				CheckProperties(listProperties, settings.ChatPropertiesToAdd);
			}
		}
	}
}
