/*
 * Builds the bookmarks step of the report wizard and exposes its choices as read-only properties
 * that read the controls each time they are asked. The constructor stacks radio buttons,
 * checkboxes, a label and a ticked list down the page, the number given to each helper growing
 * from 8 to 170 as they go lower. LoadSettings later copies the wizard's saved ReportSettings into
 * the same controls; with no settings the controls keep the state the constructor gave them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Which bookmarks go into the report, which of their properties, and whether the bookmarked
	/// data is exported beside the report and shown as thumbnails.
	/// </summary>
	public class BookmarksPage : ReportBasePage
	{
		private static readonly string prefix = "ReportsWizard.BookmarksPage.";
		private RadioButton[] includeButtons;
		private CheckBox checkBoxAllToExternal;
		private CheckBox checkBoxInsertThumbnails;
		private CheckBox checkBoxAddProperties;
		private CheckedListBox listProperties;

		public BookmarksPage()
		{
			HeaderTitle = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader(prefix + "HeaderText");
			// The list entry of the page reuses the header title key rather than a key of its own.
			ListViewItemText = Common.ResourceManager.GetHeader(prefix + "HeaderTitle");

			includeButtons = AddIncludingButtons(prefix, 8);
			checkBoxAllToExternal = AddCheckBox(prefix + "checkBoxAllToExternal", 80);
			checkBoxInsertThumbnails = AddCheckBox(prefix + "checkBoxInsertThumbnails", 102);
			checkBoxAddProperties = AddCheckBox(prefix + "checkBoxAddProperties", 124);
			// The label sits at 150 and the list starts at 170, just below it.
			AddLabel(prefix + "labelProperties", 150);
			// The texts HTMLReport looks for in BookmarksPropertiesToAdd.
			listProperties = AddPropertiesList(170, 140, "Bookmark.Name", "Bookmark.URL", "Bookmark.Source", "Bookmark.Description",
				"Bookmark.Data", "Bookmark.Created", "Bookmark.Modified", "Bookmark.FileProperties");
		}

		public Including Include
		{
			// Read from the radio buttons on every call, so it gives the current choice, not the
			// loaded one.
			get { return GetIncluding(includeButtons); }
		}

		public bool AllToExternal
		{
			get { return checkBoxAllToExternal.Checked; }
		}

		public bool InsertThumbnails
		{
			get { return checkBoxInsertThumbnails.Checked; }
		}

		public bool AddProperties
		{
			get { return checkBoxAddProperties.Checked; }
		}

		public List<string> BookmarksPropertiesToAdd
		{
			// Gives the texts of the entries whose boxes are ticked at the time of the call.
			get { return CheckedProperties(listProperties); }
		}

		public override void LoadSettings()
		{
			ReportBase.ReportSettings settings = reportWizard.ReportSettings;
			// A null ReportSettings leaves every control as the constructor made it.
			if (settings != null)
			{
				SetIncluding(includeButtons, settings.IncludeBookmarks);
				checkBoxAllToExternal.Checked = settings.BookmarksAllToExternal;
				checkBoxInsertThumbnails.Checked = settings.BookmarksInsertThumbnails;
				checkBoxAddProperties.Checked = settings.AddProperties;
				// Ticks entries from the saved BookmarksPropertiesToAdd, which holds the same kind
				// of texts this property returns.
				CheckProperties(listProperties, settings.BookmarksPropertiesToAdd);
			}
		}
	}
}
