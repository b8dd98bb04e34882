using System;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// The first page of the reports wizard: the report type, the folder the report is written
	/// to, and the options that apply to the whole report. The type and the folder reach the
	/// wizard as soon as they change.
	/// </summary>
	public class GeneralOptionsPage : ReportBasePage
	{
		/// <summary>
		/// A report type offered, shown by its resource text.
		/// </summary>
		private class ReportTypeItem
		{
			public readonly ReportTypes Type;

			public ReportTypeItem(ReportTypes type)
			{
				Type = type;
			}

			public override string ToString()
			{
				return Common.ResourceManager.GetHeader("ReportsWizard.GeneralOptionsPage.ReportType." + Type);
			}
		}

		private static readonly string prefix = "ReportsWizard.GeneralOptionsPage.";
		private ComboBox comboBoxReportType = new ComboBox();
		private TextBox textBoxOutputPath = new TextBox();
		private Button buttonBrowse = new Button();
		private CheckBox checkBoxIncludeInvInfo;
		private CheckBox checkBoxIncludeVfs;
		private CheckBox checkBoxOpenReport;
		private CheckBox checkBoxSaveAsDefault;
		/// <summary>
		/// The mail report, offered only when the case holds mail storage.
		/// </summary>
		private ReportTypeItem emailItem = new ReportTypeItem(ReportTypes.HTML_Email);

		public GeneralOptionsPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			AddLabel(prefix + "labelReportType", 8);
			comboBoxReportType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxReportType.SetBounds(8, 28, 404, 21);
			foreach (ReportTypes type in new ReportTypes[] { ReportTypes.HTML_Investigator, ReportTypes.HTML_Summary, ReportTypes.SimpleText, ReportTypes.CSV_Text })
				comboBoxReportType.Items.Add(new ReportTypeItem(type));
			comboBoxReportType.SelectedIndex = 0;
			Controls.Add(comboBoxReportType);

			AddLabel(prefix + "labelOutputPath", 60);
			textBoxOutputPath.SetBounds(8, 80, 320, 20);
			buttonBrowse.Text = Common.ResourceManager.GetHeader(prefix + "buttonBrowse");
			buttonBrowse.SetBounds(336, 79, 76, 23);
			Controls.AddRange(new Control[] { textBoxOutputPath, buttonBrowse });

			checkBoxIncludeInvInfo = AddCheckBox(prefix + "checkBoxIncludeInvInfo", 116);
			checkBoxIncludeVfs = AddCheckBox(prefix + "checkBoxIncludeVfs", 140);
			checkBoxOpenReport = AddCheckBox(prefix + "checkBoxOpenReport", 164);
			checkBoxSaveAsDefault = AddCheckBox(prefix + "checkBoxSaveAsDefault", 200);
			checkBoxIncludeInvInfo.Checked = true;
			checkBoxIncludeVfs.Checked = true;

			comboBoxReportType.SelectedIndexChanged += new EventHandler(comboBoxReportType_SelectedIndexChanged);
			textBoxOutputPath.TextChanged += delegate { if (reportWizard != null) reportWizard.OutputPath = textBoxOutputPath.Text; };
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			checkBoxIncludeVfs.CheckedChanged += new EventHandler(checkBoxIncludeVfs_CheckedChanged);
		}

		public bool IncludeInvInfo
		{
			get { return checkBoxIncludeInvInfo.Checked; }
		}

		public bool IncludeVfs
		{
			get { return checkBoxIncludeVfs.Checked; }
		}

		public bool OpenReportOnFinish
		{
			get { return checkBoxOpenReport.Checked; }
		}

		public bool SaveOptionsAsDefault
		{
			get { return checkBoxSaveAsDefault.Checked; }
		}

		/// <summary>
		/// The virtual file system option applies only when the case holds file system or
		/// archive evidence.
		/// </summary>
		public void SetActiveVFSCheckBox(bool active)
		{
			checkBoxIncludeVfs.Enabled = active;
		}

		/// <summary>
		/// Offers the mail report or takes it away; when it was chosen the first type is chosen
		/// instead.
		/// </summary>
		public void SetActiveHTMLReport(bool active)
		{
			if (active && !comboBoxReportType.Items.Contains(emailItem))
			{
				comboBoxReportType.Items.Add(emailItem);
			}
			else if (!active && comboBoxReportType.Items.Contains(emailItem))
			{
				bool chosen = comboBoxReportType.SelectedItem == emailItem;
				comboBoxReportType.Items.Remove(emailItem);
				if (chosen)
					comboBoxReportType.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Shows the saved options, if any, and hands the type and folder shown to the wizard.
		/// </summary>
		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			if (settings != null)
			{
				foreach (ReportTypeItem item in comboBoxReportType.Items)
				{
					if (item.Type == settings.ReportType)
						comboBoxReportType.SelectedItem = item;
				}
				checkBoxIncludeInvInfo.Checked = settings.IncludeInvInfo;
				checkBoxIncludeVfs.Checked = settings.IncludeVfs;
				checkBoxOpenReport.Checked = settings.OpenReportOnFinish;
			}
			reportWizard.OutputPath = textBoxOutputPath.Text;
			reportWizard.ReportType = ((ReportTypeItem)comboBoxReportType.SelectedItem).Type;
		}

		private void comboBoxReportType_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (reportWizard == null || comboBoxReportType.SelectedItem == null)
					return;
				ReportTypes type = ((ReportTypeItem)comboBoxReportType.SelectedItem).Type;
				if (type != reportWizard.ReportType)
				{
					reportWizard.ReportType = type;
					reportWizard.OnReportTypeChanged();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void checkBoxIncludeVfs_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Evidence found by virtual file system plugins counts only while it is included.
				if (reportWizard != null)
					reportWizard.SetPagesActive(checkBoxIncludeVfs.Checked);
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = textBoxOutputPath.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					textBoxOutputPath.Text = dialog.SelectedPath;
			}
		}
	}
}
