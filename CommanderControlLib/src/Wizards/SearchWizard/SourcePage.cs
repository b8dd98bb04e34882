/*
 * Builds the search wizard's first page by hand from fixed-position controls whose defaults match
 * the wizard's own field defaults: recursive search, attachments and hierarchy checked, EML
 * format. A format change is pushed to the wizard at once through SetOutputFormat. The other
 * choices stay on the page until FillData copies them into the wizard's public fields.
 * ValidatePage checks the typed paths and shows a resource message in red when a check fails. Both
 * reach the wizard through the inherited wizard field and leave it untouched when that is not a
 * SearchWizard.
 */
using System;
using System.IO;
using System.Windows.Forms;

using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;

using CommanderControlLib.Wizards.NewWizard;

namespace CommanderControlLib.Wizards.SearchWizard
{
	/// <summary>
	/// First page of the search wizard: the evidence file or folder to search, whether its
	/// subfolders are searched, and where and how the matches are exported. An empty or wrong
	/// source or destination keeps the wizard on the page.
	/// </summary>
	public class SourcePage : BasePage
	{
		private Label labelSource = new Label();
		private TextBox textBoxSource = new TextBox();
		private Button buttonBrowseSource = new Button();
		private CheckBox checkBoxRecursive = new CheckBox();
		private Label labelOutputFormat = new Label();
		private ComboBox comboBoxOutputFormat = new ComboBox();
		private Label labelDestination = new Label();
		private TextBox textBoxDestination = new TextBox();
		private Button buttonBrowseDestination = new Button();
		private CheckBox checkBoxSaveAttachments = new CheckBox();
		private CheckBox checkBoxMD5Filenames = new CheckBox();
		private CheckBox checkBoxSeparateFiles = new CheckBox();
		private CheckBox checkBoxSaveHierarchy = new CheckBox();
		private Label labelError = new Label();

		public SourcePage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader("SearchWizard.SourcePage.HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader("SearchWizard.SourcePage.HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader("SearchWizard.SourcePage.ListViewItemText");
			BackColor = System.Drawing.SystemColors.Window;

			labelSource.SetBounds(8, 8, 480, 16);
			textBoxSource.SetBounds(8, 26, 400, 20);
			buttonBrowseSource.SetBounds(414, 25, 75, 22);
			checkBoxRecursive.SetBounds(8, 52, 480, 20);
			labelOutputFormat.SetBounds(8, 84, 480, 16);
			comboBoxOutputFormat.SetBounds(8, 102, 200, 21);
			labelDestination.SetBounds(8, 134, 480, 16);
			textBoxDestination.SetBounds(8, 152, 400, 20);
			buttonBrowseDestination.SetBounds(414, 151, 75, 22);
			checkBoxSaveAttachments.SetBounds(8, 180, 240, 20);
			checkBoxMD5Filenames.SetBounds(250, 180, 240, 20);
			checkBoxSeparateFiles.SetBounds(8, 204, 240, 20);
			checkBoxSaveHierarchy.SetBounds(250, 204, 240, 20);
			labelError.SetBounds(8, 236, 480, 32);
			labelError.ForeColor = System.Drawing.Color.Red;

			// The headers are looked up by the controls' names.
			labelSource.Name = "labelSource";
			checkBoxRecursive.Name = "checkBoxRecursive";
			labelOutputFormat.Name = "labelOutputFormat";
			labelDestination.Name = "labelDestination";
			checkBoxSaveAttachments.Name = "checkBoxSaveAttachments";
			checkBoxMD5Filenames.Name = "checkBoxMD5Filenames";
			checkBoxSeparateFiles.Name = "checkBoxSeparateFiles";
			checkBoxSaveHierarchy.Name = "checkBoxSaveHierarchy";
			Common.GetHeaderFromResources("SearchWizard.SourcePage.", new Control[]
			{
				labelSource, checkBoxRecursive, labelOutputFormat, labelDestination,
				checkBoxSaveAttachments, checkBoxMD5Filenames, checkBoxSeparateFiles, checkBoxSaveHierarchy
			});
			// The buttons are not in the list passed to GetHeaderFromResources, so their shared
			// caption is set directly.
			buttonBrowseSource.Text = Common.ResourceManager.GetHeader("Browse");
			buttonBrowseDestination.Text = Common.ResourceManager.GetHeader("Browse");

			checkBoxRecursive.Checked = true;
			checkBoxSaveAttachments.Checked = true;
			checkBoxSaveHierarchy.Checked = true;

			comboBoxOutputFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (ExportOutputFormat format in Enum.GetValues(typeof(ExportOutputFormat)))
				comboBoxOutputFormat.Items.Add(format);
			// The initial item is selected before the handler is attached, so this default raises
			// no SetOutputFormat call. The wizard keeps its own EML default until the user changes
			// the format.
			comboBoxOutputFormat.SelectedItem = ExportOutputFormat.EML;
			comboBoxOutputFormat.SelectedIndexChanged += new EventHandler(comboBoxOutputFormat_SelectedIndexChanged);

			// Both buttons share Browse and differ only in the text box that supplies the start
			// path and receives the choice.
			buttonBrowseSource.Click += delegate { Browse(textBoxSource); };
			buttonBrowseDestination.Click += delegate { Browse(textBoxDestination); };

			Controls.AddRange(new Control[]
			{
				labelSource, textBoxSource, buttonBrowseSource, checkBoxRecursive,
				labelOutputFormat, comboBoxOutputFormat, labelDestination, textBoxDestination, buttonBrowseDestination,
				checkBoxSaveAttachments, checkBoxMD5Filenames, checkBoxSeparateFiles, checkBoxSaveHierarchy, labelError
			});
		}

		private void Browse(TextBox textBox)
		{
			try
			{
				using (FolderBrowserDialog dlg = new FolderBrowserDialog())
				{
					// The dialog opens at whatever is typed in the box, and cancelling leaves the
					// text unchanged. The dialog picks folders only, so a file source has to be
					// typed.
					dlg.SelectedPath = textBox.Text;
					if (dlg.ShowDialog(this) == DialogResult.OK)
						textBox.Text = dlg.SelectedPath;
				}
			}
			catch (Exception ex)
			{
				// Errors from the dialog go to the shared handler instead of leaving the click
				// event.
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// The chosen format goes to the wizard at once, so the other pages follow it.
		/// </summary>
		private void comboBoxOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			SearchWizard searchWizard = wizard as SearchWizard;
			// SelectedIndex is -1 when nothing is selected, so the cast is only done on a real
			// item.
			if (searchWizard != null && comboBoxOutputFormat.SelectedIndex != -1)
				searchWizard.SetOutputFormat((ExportOutputFormat)comboBoxOutputFormat.SelectedItem);
		}

		/// <summary>
		/// The source must be an existing file or folder; the destination must be given and must
		/// not be a file.
		/// </summary>
		public override bool ValidatePage()
		{
			string source = textBoxSource.Text.Trim();
			string destination = textBoxDestination.Text.Trim();
			string message = null;
			// The checks run in order and the first failure wins. For example, with both boxes
			// empty only NoSource is reported. The destination does not have to exist; it is
			// rejected only when it names an existing file.
			if (source.Length == 0)
				message = "SearchWizard.NoSource";
			else if (!Directory.Exists(source) && !File.Exists(source))
				message = "SearchWizard.WrongSource";
			else if (destination.Length == 0)
				message = "SearchWizard.NoDestination";
			else if (File.Exists(destination))
				message = "SearchWizard.WrongDestination";
			// The key is turned into a localized message. On success the label is emptied so an
			// earlier error disappears.
			labelError.Text = message == null ? "" : Common.ResourceManager.GetMessage(message);
			return message == null;
		}

		public override void FillData()
		{
			SearchWizard searchWizard = wizard as SearchWizard;
			if (searchWizard == null)
				return;

			string source = textBoxSource.Text.Trim();
			// Clearing first keeps exactly one source in the list, even if the page is filled
			// again after the user goes back.
			searchWizard.sourcePathes.Clear();
			// A path naming an existing folder becomes Folder, and anything else becomes File.
			// Because the disk is checked again here, the type reflects the disk at this moment,
			// not at validation.
			searchWizard.sourcePathes.Add(new SourceItem(source,
				Directory.Exists(source) ? SourceItem.SourceType.Folder : SourceItem.SourceType.File));
			searchWizard.recursiveSource = checkBoxRecursive.Checked;
			// The destination is stored trimmed, the same text ValidatePage checked.
			searchWizard.outputPath = textBoxDestination.Text.Trim();
			searchWizard.SaveAttachments = checkBoxSaveAttachments.Checked;
			searchWizard.MD5Filenames = checkBoxMD5Filenames.Checked;
			searchWizard.SeparateFiles = checkBoxSeparateFiles.Checked;
			searchWizard.SaveHierarchy = checkBoxSaveHierarchy.Checked;
		}
	}
}
