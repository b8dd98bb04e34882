/*
 * Builds the file-properties step of the report wizard: two checkboxes, one ticked list of
 * properties per file system held in tabs, and six date pickers that bound creation, modification
 * and last-access dates. The constructor creates the lists, moves each into its tab, lays the
 * pickers out in three rows of from/to pairs and ties their enabled state to the filter checkbox.
 * The properties read the controls live; FsFilters turns the pickers into nullable bounds through
 * Bound, and LoadSettings writes saved values back through SetBound, so the two must keep the same
 * picker order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which properties of the files of each file system go into the report, whether pictures
	/// and attributes are shown, and the dates a file must fall in when the filters are used.
	/// </summary>
	public class FilesPropertiesPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.FilesPropertiesPage.";
		private CheckBox checkBoxIncludeGraphix;
		private CheckBox checkBoxIncludeAttr;
		private CheckBox checkBoxUseFilters;
		/// <summary>
		/// Holds one tab per file system; it is filled in the constructor and added to the page
		/// after its lists.
		/// </summary>
		private TabControl tabControl = new TabControl();
		private CheckedListBox listCommon;
		private CheckedListBox listNtfs;
		private CheckedListBox listFat;
		private CheckedListBox listHfs;
		private CheckedListBox listExt;
		/// <summary>
		/// From and to for creation, modification and last access, in that order; an unticked
		/// picker sets no bound.
		/// </summary>
		private DateTimePicker[] pickers = new DateTimePicker[6];

		public FilesPropertiesPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			// This page has no include buttons, so its checkboxes start at the top, 4 and 24.
			checkBoxIncludeGraphix = AddCheckBox(prefix + "checkBoxIncludeGraphix", 4);
			checkBoxIncludeAttr = AddCheckBox(prefix + "checkBoxIncludeAttr", 24);

			// The texts the reports look for in each list; the CSV report's rows give the allocated
			// length before the size.
			listCommon = AddPropertiesList(0, 0, "ReportsWizard.FilesPropertiesPage.CommonProperties.AllocatedLength",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.Size", "ReportsWizard.FilesPropertiesPage.CommonProperties.CreationTime",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.LastAccessTime", "ReportsWizard.FilesPropertiesPage.CommonProperties.LastModificationTime",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.ReadOnly", "ReportsWizard.FilesPropertiesPage.CommonProperties.Hidden",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.Archive", "ReportsWizard.FilesPropertiesPage.CommonProperties.Directory",
				"ReportsWizard.FilesPropertiesPage.CommonProperties.Deleted");
			// Each list is created at position and size zero; the tab loop below docks it to fill
			// its tab, which gives it its real size.
			listNtfs = AddPropertiesList(0, 0, "Properties.NTFS.complete_size", "Properties.NTFS.compressed", "Properties.NTFS.mft_number",
				"Properties.NTFS.encrypted", "Properties.NTFS.last_change_time", "Nodes.Properties.FileAttributes.NotContentIndexed",
				"Nodes.Properties.FileAttributes.Offline", "Properties.NTFS.dos", "Properties.NTFS.is_link",
				"Nodes.Properties.FileAttributes.SparseFile", "Properties.NTFS.namespace");
			listFat = AddPropertiesList(0, 0, "Properties.FAT.short_name", "Properties.FAT.check_sum", "Properties.FAT.cluster", "Properties.FAT.is_recursive");
			listHfs = AddPropertiesList(0, 0, "Properties.HFS.general_file_class", "Properties.HFS.general_file_size",
				"Properties.HFS.general_phisical_size", "Properties.HFS.general_start_cluster", "Properties.HFS.creation_time",
				"Properties.HFS.last_access_time", "Properties.HFS.last_modification_time", "Properties.HFS.BSD_security",
				"Properties.HFS.BSD_UID", "Properties.HFS.BSD_GID", "Properties.HFS.file_id", "Properties.HFS.file_type",
				"Properties.HFS.file_creator", "Properties.HFS.locked", "Properties.HFS.name_locked", "Properties.HFS.invisible",
				"Properties.HFS.valence");
			listExt = AddPropertiesList(0, 0, "Properties.EXT.file_size", "Properties.EXT.allocated_size", "Properties.EXT.is_directory",
				"Properties.EXT.is_deleted", "Properties.EXT.last_access_time", "Properties.EXT.last_modification_time",
				"Properties.EXT.creation_time", "Properties.EXT.is_recursive");
			// Starts at 46, below the two checkboxes, and ends at 46 + 150 = 196.
			tabControl.SetBounds(8, 46, 404, 150);
			string[] tabs = new string[] { "tabCommon", "tabNTFS", "tabFAT", "tabHFS", "tabEXT" };
			// Paired with tabs by index: tab key i holds list i, so the two orders must stay in
			// step.
			CheckedListBox[] lists = new CheckedListBox[] { listCommon, listNtfs, listFat, listHfs, listExt };
			for (int i = 0; i < tabs.Length; i++)
			{
				TabPage tab = new TabPage(Common.ResourceManager.GetHeader(prefix + tabs[i]));
				// The list is taken off the page's own controls before it goes into its tab, so it
				// has a single parent.
				Controls.Remove(lists[i]);
				lists[i].Dock = DockStyle.Fill;
				tab.Controls.Add(lists[i]);
				tabControl.TabPages.Add(tab);
			}
			Controls.Add(tabControl);

			// Placed at 200, just under the tab control's bottom edge at 196.
			checkBoxUseFilters = AddCheckBox(prefix + "checkBoxUseFilters", 200);
			string[] labels = new string[] { "labelCreated", "labelModified", "labelLastAccessed" };
			// Even indexes are "from" pickers and odd ones "to" pickers; i / 2 picks the row and
			// its label. For i = 3 that is the modified row, at x 270 and y 222 + 1 * 32 = 254.
			for (int i = 0; i < pickers.Length; i++)
			{
				// One label per row, added only with the row's first picker.
				if (i % 2 == 0)
				{
					Label label = AddLabel(prefix + labels[i / 2], 224 + i / 2 * 32);
					label.Width = 110;
				}
				pickers[i] = new DateTimePicker();
				pickers[i].ShowCheckBox = true;
				// With ShowCheckBox on and Checked off, each bound starts unticked, which Bound
				// reads as no bound.
				pickers[i].Checked = false;
				pickers[i].SetBounds(i % 2 == 0 ? 120 : 270, 222 + i / 2 * 32, 142, 20);
				Controls.Add(pickers[i]);
			}
			checkBoxUseFilters.CheckedChanged += new EventHandler(checkBoxUseFilters_CheckedChanged);
			// Runs the handler once by hand so the pickers start disabled to match the unticked
			// filter box, because CheckedChanged is raised only when the value changes.
			checkBoxUseFilters_CheckedChanged(this, null);
		}

		public bool FSIncludeGraphix
		{
			get { return checkBoxIncludeGraphix.Checked; }
		}

		public bool FSIncludeAttr
		{
			get { return checkBoxIncludeAttr.Checked; }
		}

		public bool UseFilters
		{
			get { return checkBoxUseFilters.Checked; }
		}

		/// <summary>
		/// The date bounds ticked.
		/// </summary>
		public ReportBase.FsFilters FsFilters
		{
			get
			{
				// Every picker is read whether or not the filter box is ticked; UseFilters is
				// given separately.
				ReportBase.FsFilters filters = new ReportBase.FsFilters();
				filters.CreatedFrom = Bound(0);
				filters.CreatedTo = Bound(1);
				filters.ModifiedFrom = Bound(2);
				filters.ModifiedTo = Bound(3);
				filters.LastAccessedFrom = Bound(4);
				filters.LastAccessedTo = Bound(5);
				return filters;
			}
		}

		public List<string> CommonFSPropertiesToAdd
		{
			get { return CheckedProperties(listCommon); }
		}

		public List<string> NTFSInfoPropertiesToAdd
		{
			get { return CheckedProperties(listNtfs); }
		}

		public List<string> FATInfoPropertiesToAdd
		{
			get { return CheckedProperties(listFat); }
		}

		public List<string> FSHfsInfoPropertiesToAdd
		{
			get { return CheckedProperties(listHfs); }
		}

		public List<string> FSExtInfoPropertiesToAdd
		{
			get { return CheckedProperties(listExt); }
		}

		private DateTime? Bound(int index)
		{
			// An unticked picker gives null whatever date it shows; a ticked one gives its Value,
			// so a ticked pickers[3] gives the modified-to date.
			return pickers[index].Checked ? pickers[index].Value : (DateTime?)null;
		}

		private static void SetBound(DateTimePicker picker, DateTime? value)
		{
			// The tick follows HasValue; on null the picker's date is left as it was and only the
			// tick is cleared.
			picker.Checked = value.HasValue;
			if (value.HasValue)
				picker.Value = value.Value;
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			if (settings != null)
			{
				checkBoxIncludeGraphix.Checked = settings.FSIncludeGraphix;
				checkBoxIncludeAttr.Checked = settings.FSIncludeAttr;
				// Raises CheckedChanged when the value changes, which enables or disables the
				// pickers to match.
				checkBoxUseFilters.Checked = settings.FSUseFilters;
				// A null FsFilters leaves all six pickers as they are.
				if (settings.FsFilters != null)
				{
					// Same index order as FsFilters: from and to for created, modified, last
					// accessed.
					SetBound(pickers[0], settings.FsFilters.CreatedFrom);
					SetBound(pickers[1], settings.FsFilters.CreatedTo);
					SetBound(pickers[2], settings.FsFilters.ModifiedFrom);
					SetBound(pickers[3], settings.FsFilters.ModifiedTo);
					SetBound(pickers[4], settings.FsFilters.LastAccessedFrom);
					SetBound(pickers[5], settings.FsFilters.LastAccessedTo);
				}
				// Each list takes the ticks of its own saved list; the HFS and EXT lists read the
				// settings under the HFS and EXT names.
				CheckProperties(listCommon, settings.CommonFSPropertiesToAdd);
				CheckProperties(listNtfs, settings.NTFSInfoPropertiesToAdd);
				CheckProperties(listFat, settings.FATInfoPropertiesToAdd);
				CheckProperties(listHfs, settings.HFSInfoPropertiesToAdd);
				CheckProperties(listExt, settings.EXTInfoPropertiesToAdd);
			}
		}

		private void checkBoxUseFilters_CheckedChanged(object sender, EventArgs e)
		{
			// Disabling a picker keeps its tick and date, so FsFilters still reports them.
			foreach (DateTimePicker picker in pickers)
				picker.Enabled = checkBoxUseFilters.Checked;
		}
	}
}
