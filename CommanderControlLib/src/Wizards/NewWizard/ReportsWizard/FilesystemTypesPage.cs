/*
 * Lets the report wizard user choose whether and how filesystem files go into a report, and which
 * file categories are added and exported. LoadSettings copies the wizard's stored settings into
 * the radio buttons and fills the grid with one row per entry of the shared category list. Grid
 * edits go through TypesGrid_CellEditEnded, which keeps the Add and Export columns consistent and
 * refreshes the tri-state column headers. FillData then reads the controls back into the public
 * Include, FSShowByTypes and the two category dictionaries, which the wizard can read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Reports;
using P2CTypes;
using UtilsLib.Generic;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	public partial class FilesystemTypesPage : ReportBasePage
	{
		/// <summary>
		/// Grid row payload for the type column; ToString supplies the text the cell displays.
		/// </summary>
		public class TypeGridItem
		{
			public readonly DetectCategoryType Category;
			public readonly string Name;
			public TypeGridItem(DetectCategoryType type, string name)
			{
				Category=type;
				Name=name;
			}
			public override string ToString()
			{
				return Name;
			}
		}

		public Including Include = Including.All;
		public bool FSShowByTypes = false;

		/// <summary>
		/// Static and filled once by the static constructor, so every page instance shows the same
		/// 13 categories in this order.
		/// </summary>
		private static List<TypeGridItem> typesList = new List<TypeGridItem>();

		/// <summary>
		/// Keyed by the category's integer value, so each category appears at most once per
		/// dictionary.
		/// </summary>
		public SerializableDictionary<int, DetectCategoryType>  FSFilesToAdd = new SerializableDictionary<int, DetectCategoryType>();
		public SerializableDictionary<int, DetectCategoryType>  FSFilesToExport = new SerializableDictionary<int, DetectCategoryType>();

		static FilesystemTypesPage()
		{
			typesList.Add(new TypeGridItem(DetectCategoryType.DocumentCategory, "Documents"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Mail, "Email"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Chat, "Chats"));
			typesList.Add(new TypeGridItem(DetectCategoryType.SpreadsheetCategory, "Spreadsheets"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Image, "Graphics"));
			typesList.Add(new TypeGridItem(DetectCategoryType.DatabaseCategory, "Databases"));
			typesList.Add(new TypeGridItem(DetectCategoryType.BinaryCategory, "Executable"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Archive, "Compressed"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Video, "Multimedia"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Text, "Text"));
			typesList.Add(new TypeGridItem(DetectCategoryType.XmlCategory, "XML"));
			typesList.Add(new TypeGridItem(DetectCategoryType.Encrypted, "Encrypted"));
			typesList.Add(new TypeGridItem(DetectCategoryType.UNKNOWN, "Others"));
		}

		public FilesystemTypesPage()
		{
			InitializeComponent();
			HeaderTitle = Common.ResourceManager.GetHeader("ReportsWizard.FilesystemTypesPage.HeaderTitle");
			HeaderText = Common.ResourceManager.GetHeader("ReportsWizard.FilesystemTypesPage.HeaderText");
			ListViewItemText = Common.ResourceManager.GetHeader("ReportsWizard.FilesystemTypesPage.HeaderTitle");
			Common.GetHeaderFromResources("ReportsWizard.FilesystemTypesPage.", radioButtonDontInclude, radioButtonIncludeAll, radioButtonIncludeChecked, radioButtonAsItIs, radioButtonByTypes, labelCheckAdd);

			((CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn)TypesGrid.Columns[0]).bCheckAll=true;

		}

		/// <summary>
		/// Runs on both checking and unchecking "don't include", so the grid, label, view radios
		/// and the file properties page always follow the current state before the pages are
		/// refreshed.
		/// </summary>
		private void checkBoxDontIncludeFSEvideneces_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				TypesGrid.Enabled = !radioButtonDontInclude.Checked;
				labelCheckAdd.Enabled = !radioButtonDontInclude.Checked;
				radioButtonAsItIs.Enabled = !radioButtonDontInclude.Checked;
				radioButtonByTypes.Enabled = !radioButtonDontInclude.Checked;
				reportWizard.filesPropertiesPage.SetControlEnabling(!radioButtonDontInclude.Checked);
				reportWizard.RefreshPages();
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Only No and All are matched; for any other IncludeFS value the designer default leaves
		/// radioButtonIncludeChecked selected.
		/// </summary>
		public override void LoadSettings()
		{
			if(reportWizard.ReportSettings!=null)
			{
				if(reportWizard.ReportSettings.IncludeFS==Including.No)
				{
					radioButtonDontInclude.Checked=true;
					reportWizard.filesPropertiesPage.SetActiveStatus(false);
				}
				else if(reportWizard.ReportSettings.IncludeFS == Including.All)
				{
					radioButtonIncludeAll.Checked=true;
				}

				if(reportWizard.ReportSettings.FSShowByTypes==false)
				{
					radioButtonAsItIs.Checked=true;
				}
				else
				{
					radioButtonByTypes.Checked=true;
				}
			}

			foreach(TypeGridItem typeItem in typesList)
			{
				// Without saved settings every category starts with Add checked and Export
				// unchecked.
				bool isAdd=true;
				bool isExport=false;

				if(reportWizard.ReportSettings!=null)
				{
					isAdd=reportWizard.ReportSettings.FSFilesToAdd.ContainsValue(typeItem.Category);
					isExport = reportWizard.ReportSettings.FSFilesToExport.ContainsValue(typeItem.Category);
				}

				Elegant.Grid.DataRow row = TypesGrid.NewDataRow();
				row.AddNewCell(typeof(Elegant.Grid.CheckBoxCell), columnAdd).DataValue=isAdd;
				row.AddNewCell(typeof(Elegant.Grid.CheckBoxCell), columnExport).DataValue=isExport;
				row.AddNewCell(typeof(Elegant.Grid.TextCell), columnTypes).DataValue=typeItem;
				TypesGrid.Rows.Add(row);
			}
		}

		/// <summary>
		/// The radio buttons are tested in order, so Checked is the fallback when neither No nor
		/// All is selected.
		/// </summary>
		public override void FillData()
		{
			if(radioButtonDontInclude.Checked)
			{
				Include = Including.No;
			}
			else if(radioButtonIncludeAll.Checked)
			{
				Include = Including.All;
			}
			else
			{
				Include = Including.Checked;
			}

			FSShowByTypes = radioButtonByTypes.Checked;

			// Cleared before the loop so the dictionaries mirror only the current grid rows.
			FSFilesToAdd.Clear();
			FSFilesToExport.Clear();

			foreach(Elegant.Grid.DataRow row in TypesGrid.Rows)
			{
				TypeGridItem typeItem = (TypeGridItem)row.Cells[columnTypes].DataValue;
				if((bool)row.Cells[columnAdd].DataValue)
				{
					FSFilesToAdd.Add((int)typeItem.Category, typeItem.Category);
				}
				if((bool)row.Cells[columnExport].DataValue)
				{
					FSFilesToExport.Add((int)typeItem.Category, typeItem.Category);
				}
			}
		}

		/// <summary>
		/// Sets a header to Unchecked, Checked or Intermediate from how many rows have the column
		/// ticked; with 13 rows, 0 gives Unchecked, 13 Checked and 5 Intermediate. An empty grid
		/// counts as 0 and gives Unchecked.
		/// </summary>
		private void UpdateCheckBoxColumn(CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn column)
		{
			int checkedCount=0;
			foreach(Elegant.Grid.Row row in TypesGrid.Rows)
			{
				if((bool)((Elegant.Grid.CellCollection)row.Children).FindByColumn(column).DataValue)
					checkedCount++;
			}
			if(checkedCount==0)
				column.UpdateCheckState(LanneTra.NodesLogic.NodeCheckState.Unchecked);
			else if(checkedCount==TypesGrid.Rows.Count)
				column.UpdateCheckState(LanneTra.NodesLogic.NodeCheckState.Checked);
			else
				column.UpdateCheckState(LanneTra.NodesLogic.NodeCheckState.Intermediate);
		}

		private void TypesGrid_CellEditEnded(object sender, Elegant.Grid.CellEventArgs e)
		{
			try
			{
				// An Export tick is only kept when the same row's Add cell is ticked.
				if(e.Cell.Column.HeaderText=="Export")
				{
					bool isAdd = (bool)(((TypesGrid.Rows[e.Cell.Row.Index]) as Elegant.Grid.DataRow).Cells[columnAdd].DataValue);
					if(!isAdd)
					{
						e.Cell.DataValue=false;
					}
				}
				else
				{
					// Other edits here come from the Add column, since the type cells are not
					// editable.
					if(!(bool)e.Cell.DataValue)
					{
						// Stays true only when no other row has Add ticked; any ticked Add in
						// another row sets it false and ends the loop.
						bool isAnyChecked = true;
						foreach(Elegant.Grid.DataRow row in TypesGrid.Rows)
						{
							if((row!=e.Cell.Row) && (bool)row.Cells[columnAdd].DataValue)
							{
								isAnyChecked=false;
								break;
							}
						}
						// The stored value is false at this point, so the result is isAnyChecked:
						// unchecking the only ticked Add cell turns it back on, e.g. one ticked
						// row stays ticked.
						e.Cell.DataValue= ((bool)e.Cell.DataValue) ? false : isAnyChecked;
						// A row whose Add is cleared also loses its Export tick, matching the rule
						// for the Export column.
						if(!(bool)e.Cell.DataValue)
						{
							((TypesGrid.Rows[e.Cell.Row.Index]) as Elegant.Grid.DataRow).Cells[columnExport].DataValue=false;
						}
					}
					else
					{
						e.Cell.DataValue = true;
					}
				}
				// Both check columns are header columns, so their header state is refreshed after
				// every edit.
				if(e.Cell.Column is CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn)
				{
					UpdateCheckBoxColumn(e.Cell.Column as CommanderControlLib.NodeControls.GridControls.ContentViewers.CheckBoxHeaderColumn);
				}
			}
			catch(Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
	}
}
