/*
 * Builds the mail-storage step of the report wizard: include buttons, a pictures box, an export
 * box with an EML/MHT choice beneath it, and a ticked list of message properties. The export box
 * drives whether the format buttons can be used, both when the page is built and whenever it
 * changes. The properties read the controls live, and LoadSettings copies a saved ReportSettings
 * into them, the format buttons included.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which mail storage evidence goes into the report, which message properties, whether the
	/// pictures are shown and whether the messages are exported to a folder, as EML or MHT.
	/// </summary>
	public class MailstorageEvidPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.MailstorageEvidPage.";
		private RadioButton[] includeButtons;
		private CheckBox checkBoxIncludeGraphix;
		private CheckBox checkBoxExportMessages;
		/// <summary>
		/// Placed in their own panel below, which makes them a radio group apart from the include
		/// buttons, since Windows Forms groups radio buttons by their container.
		/// </summary>
		private RadioButton radioButtonEml = new RadioButton();
		private RadioButton radioButtonMht = new RadioButton();
		private CheckedListBox listProperties;

		public MailstorageEvidPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			checkBoxIncludeGraphix = AddCheckBox(prefix + "checkBoxIncludeGraphix", 80);
			checkBoxExportMessages = AddCheckBox(prefix + "checkBoxExportMessages", 102);
			Panel panel = new Panel();
			// Indented to 28 and placed at 124, under the export checkbox at 102, so the format
			// choice sits beneath it.
			panel.SetBounds(28, 124, 384, 20);
			radioButtonEml.Name = "radioButtonEml";
			radioButtonMht.Name = "radioButtonMht";
			radioButtonEml.SetBounds(0, 0, 120, 20);
			radioButtonMht.SetBounds(130, 0, 120, 20);
			// The names are assigned before the two buttons are handed to GetHeaderFromResources.
			Common.GetHeaderFromResources(prefix, radioButtonEml, radioButtonMht);
			// EML is the format chosen when nothing has been loaded.
			radioButtonEml.Checked = true;
			panel.Controls.AddRange(new Control[] { radioButtonEml, radioButtonMht });
			Controls.Add(panel);
			// The label sits at 150 and the list starts at 170, just below it.
			AddLabel(prefix + "labelProperties", 150);
			// The texts the mail reports look for in MailPropertiesToAdd.
			listProperties = AddPropertiesList(170, 140, "Properties.NEMX.subject", "Properties.NEMX.from", "Properties.NEMX.to",
				"Properties.NEMX.cc", "Properties.NEMX.bcc", "Properties.NEMX.creation_date", "Properties.NEMX.send_date",
				"Properties.NEMX.received_date", "Properties.NEMX.modification_date", "Properties.NEMX.deleted_date",
				"Properties.NEMX.message_size", "Properties.NEMX.message_class", "Properties.NEMX.importance",
				"Properties.NEMX.priority", "Properties.NEMX.sensitivity", "Properties.NEMX.sender_name",
				"Properties.NEMX.sender_email", "Properties.NEMX.sender_addr_type", "Properties.NEMX.aux_info",
				"Properties.NEMX.internet_message_id", "Properties.NEMX.read", "Properties.NEMX.encrypted",
				"Properties.NEMX.reply_requested", "Properties.NEMX.from_me", "Properties.NEMX.unmodified",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.Deleted");

			checkBoxExportMessages.CheckedChanged += new EventHandler(checkBoxExportMessages_CheckedChanged);
			// Runs the handler once by hand so the format buttons start disabled, as the export
			// box starts unticked.
			checkBoxExportMessages_CheckedChanged(this, null);
		}

		public Including Include
		{
			get { return GetIncluding(includeButtons); }
		}

		public bool IncludeGraphix
		{
			get { return checkBoxIncludeGraphix.Checked; }
		}

		public bool ExportMessagesToFolder
		{
			get { return checkBoxExportMessages.Checked; }
		}

		public ExportType ExportType
		{
			// Any state in which MHT is not checked, both buttons clear included, counts as EML.
			get { return radioButtonMht.Checked ? ExportType.mht_export : ExportType.eml_export; }
		}

		public List<string> MailPropertiesToAdd
		{
			get { return CheckedProperties(listProperties); }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeNEMX);
				checkBoxIncludeGraphix.Checked = settings.MailIncludeGraphix;
				checkBoxExportMessages.Checked = settings.MailExportMessagesToFolder;
				radioButtonMht.Checked = settings.ExportType == ExportType.mht_export;
				// Both are assigned, so a saved EML value takes the check back from MHT; a value
				// that is neither leaves both clear, which ExportType reads as EML.
				radioButtonEml.Checked = settings.ExportType == ExportType.eml_export;
				// Ticks the entries named in the saved MailPropertiesToAdd, the same kind of texts
				// MailPropertiesToAdd returns.
				CheckProperties(listProperties, settings.MailPropertiesToAdd);
			}
		}

		private void checkBoxExportMessages_CheckedChanged(object sender, EventArgs e)
		{
			// The format matters only when the messages are exported.
			radioButtonEml.Enabled = radioButtonMht.Enabled = checkBoxExportMessages.Checked;
		}
	}
}
