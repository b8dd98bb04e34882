/*
 * Builds a report-options wizard from twelve pages, switches each page on or off to match the
 * evidence found in the active case, and on Finish turns the page values into a ReportSettings
 * object and an output folder. The constructor takes the saved settings from Common.Config, scans
 * the case through SetPagesActive, and then has each page load its settings. SetPagesActive sets
 * the show flags and ends with OnReportTypeChanged, which overrides page states for the chosen
 * report type and asks every page to refresh its options. OnFinish checks the output path, creates
 * a unique folder inside it, copies every page's choices into ReportSettings, and can save the
 * investigator data to the case or the settings as defaults.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using LanneTra;
using LanneTra.Reports;
using LanneTra.NodesLogic;
using dorlafen.Interfaces;
using CaseDB = dorlafen.Interfaces.CaseDB;
using CommanderControlLib;
using UtilsLib.Utills;
using LanneTra.Tasks.Helpers;
using System.Collections.Generic;

namespace CommanderControlLib.Wizards.NewWizard.ReportsWizard
{
	/// <summary>
	/// Summary description for ReportsWizard.
	/// </summary>
	public class ReportsWizard : WizardBase
	{
		/// <summary>
		/// OnFinish writes the investigator information into this object, so a caller must assign
		/// it before the wizard finishes.
		/// </summary>
		public CaseDB.CaseInfo CaseInfo;

		/// <summary>
		/// The pages are created when their fields are initialised, so they already exist when the
		/// constructor body runs; the order of the array passed to AddPages sets their order in the
		/// wizard.
		/// </summary>
		internal GeneralOptionsPage generalOptionsPage = new GeneralOptionsPage();
		internal InvestigatorInformationPage investigatorInfoPage = new InvestigatorInformationPage();
		internal BookmarksPage bookmarksPage = new BookmarksPage();
		internal FilesystemTypesPage filesystemTypesPage = new FilesystemTypesPage();
		internal FilesPropertiesPage filesPropertiesPage = new FilesPropertiesPage();
		internal MailstorageEvidPage mailstorageEvidPage = new MailstorageEvidPage();
		internal ChatDBEvidencesPage chatDBEvidencesPage = new ChatDBEvidencesPage();
		internal IEPage iEPage = new IEPage();
		internal RegistryPage registryPage = new RegistryPage();
		internal SortedFilesPage sortedFilesPage = new SortedFilesPage();
		internal OthersPage othersPage = new OthersPage();
		internal SupplementaryFilesPage supplementaryFilesPage = new SupplementaryFilesPage();


		// output details
		public ReportTypes ReportType;
		/// <summary>
		/// OnFinish replaces this with the unique case subfolder it creates, ending in a backslash.
		/// </summary>
		public string OutputPath;
		public List<string> SuppFiles;

		// local options to fill
		public ReportBase.ReportSettings ReportSettings;

		/// <summary>
		/// SetPagesActive sets these flags, and OnReportTypeChanged reads them again to restore
		/// page states for ordinary report types.
		/// </summary>
		private bool showMailstorage = false;
		private bool showChat = false;
		private bool showFS = false;
		private bool showOle = false;
		private bool showArchive = false;
		public bool showIE = false;
		public bool showFF = false;
		public bool showChrome = false;
		private bool showRegistry;
		/// <summary>
		/// Stays true unless the constructor finds the case has no bookmarks.
		/// </summary>
		private bool showBookmarks = true;
		/// <summary>
		/// Topic path inside EMX.chm that ShowHelp opens.
		/// </summary>
		private static string helpFileName = "/Report._Wizard.htm";

		public GeneralOptionsPage GeneralOptionsPage
		{
			get { return generalOptionsPage; }
		}

		public InvestigatorInformationPage InvestigatorInformationPage
		{
			get { return investigatorInfoPage; }
		}

		public ReportsWizard()
		{
			Icon = Common.ImageKeeper.GetIcon("reports");

			Text = Common.ResourceManager.GetHeader("ReportsWizard.Title");

			// May be null; the constructor then scans detected VFS plugins as well, and OnFinish
			// creates fresh settings.
			ReportSettings = Common.Config.ReportSettings;
			AddPages(new BasePage[] 
			{
				generalOptionsPage,
				investigatorInfoPage,
				bookmarksPage,
				filesystemTypesPage,
				filesPropertiesPage,
				mailstorageEvidPage,
				chatDBEvidencesPage,
				iEPage,
				registryPage,
				sortedFilesPage,
				othersPage,
				supplementaryFilesPage
			});

			// With no bookmark root, or a root with no children, the bookmarks page stays off, and
			// OnReportTypeChanged keeps it off through showBookmarks.
			if(Common.Model.ActiveCase.RootBookmarkFolderNode == null || Common.Model.ActiveCase.RootBookmarkFolderNode.Nodes.Count == 0)
			{
				bookmarksPage.SetActiveStatus(false);
				showBookmarks = false;
			}

			// Saved settings decide whether detected VFS plugins count as evidence; without saved
			// settings they always count.
			if(ReportSettings != null)
			{
				SetPagesActive(ReportSettings.IncludeVfs);
			}
			else
			{
				SetPagesActive(true);	
			}

			// Pages load their stored values only after SetPagesActive has run, which has already
			// called SetOptions on each of them.
			foreach(BasePage bp in pages)
			{
				bp.LoadSettings();
			}
			Common.SetCommonFormOptions(this);
			// Opens the wizard on its first page.
			OnPageChange(0);
		}

		public override bool OnCanceled()
		{
			return true;
		}		
		
		/// <summary>
		/// Only turns flags on while scanning, after resetting most of them to false. Each child of
		/// the case node is read if needed, and only its first child's node types are examined. For
		/// example, a first child typed "NTFS" whose smart analyzer is present enables the registry
		/// page but not the file-system page, because only the "FS" type sets showFS.
		/// </summary>
		public void SetPagesActive(bool useVfs)
		{
			showMailstorage = false;
			showChat = false;
			showFS = false;
			showOle = false;
			showArchive = false;
			showIE = false;
			showRegistry = false;


		
			foreach(INode node in Common.Model.ActiveCase.CaseNode.Nodes)
			{
				// Reads children lazily so that Nodes.Count reflects the real contents before it
				// is tested.
				if (!node.NodesReaded) node.Read();
				if(node.Nodes.Count > 0)
				{
					foreach(string type in NodeTypeAttribute.GetNodeTypes(node.Nodes[0]))
					{
						switch(type)
						{
							case "NEMX":
								showMailstorage = true;
								break;
							case "CHAT":
								showChat = true;
								break;
							case "Archive":
								showArchive = true;
								break;
							case "FS":
								showFS = true;
								// A file system with a smart analyzer also has registry data to
								// report, so the registry page is enabled.
								IHasSmartAnalyzerNode fs = node.Nodes[0] as IHasSmartAnalyzerNode;
								if(fs != null && fs.HasSmartAnalyzer)
								{
									showRegistry = true;
								}
								break;
							case "OLE":
								showOle = true;
								break;
							case "Firefox":
								showFF = true;
								break;
							case "IECache":
								showIE = true;
								break;
							case "Registry":
								showRegistry = true;
								break;
							case "NTFS":
							case "FAT":
								IHasSmartAnalyzerNode nd = node.Nodes[0] as IHasSmartAnalyzerNode;
								if(nd != null && nd.HasSmartAnalyzer)
								{
									showRegistry = true;
								}
								break;
							case "Chrome":
								showChrome = true;
								break;
						}
					}
				}
			}

			// Each plugin name in VfsDetected maps to one evidence group; unknown names change
			// nothing.
			if(useVfs)
			{
				foreach(CaseDB.KeyPair pair in Common.Model.ActiveCase.Info.VfsDetected)
				{
					switch(pair.Value)
					{
						case "hello_import":
						case "icq03bImport":
						case "icq6Import":
						case "icq7Import":
						case "icq_1999-2003a_import":
						case "miranda_import":
						case "skype_import":
						case "trillian_import":
						case "yahoo_import":
							showChat = true;
							break;
						
						case "aol_import":
						case "dbx_import":
						case "edb_5.5_import":
						case "edb_import":
						case "eml_plugin":
						case "emx_plugin":
						case "eudor_plugin":
						case "gw_import":
						case "pst_import":
						case "thunderbird_plugin":
						case "nsf_import":
						case "nsf_import_new":
						case "bat_plugin":
						case "windows_mail_plugin":
							showMailstorage = true;
							break;
						
						case "ntfs_plugin":
						case "partition_plugin":
						case "ext_plugin":
						case "fat_plugin":
							showFS = true;
							break;
						
						case "storage_plugin":
							showOle = true;
							break;

						case "registry_plugin":
							showRegistry = true;
							break;

						case "ie_cache_plugin":
							showIE = true;
							break;

						case "firefox_plugin":
							showFF = true;
							break;

						case "archive_plugin":
							showArchive = true;
							break;
						case "chrome_plugin":
							showChrome = true;
							break;
						
					}
				}
			}

			// Pushes the collected flags to the pages; one browser page serves Internet Explorer,
			// Firefox and Chrome.
			mailstorageEvidPage.SetActiveStatus(showMailstorage);
			chatDBEvidencesPage.SetActiveStatus(showChat);
			filesystemTypesPage.SetActiveStatus(showFS);
			othersPage.SetActiveStatus(showOle, showArchive);
			iEPage.SetActiveStatus(showIE || showFF || showChrome);
			registryPage.SetActiveStatus(showRegistry);
			
			// Files properties is offered only when file systems exist and the saved settings do
			// not exclude them.
			if(ReportSettings != null)
			{
				filesPropertiesPage.SetActiveStatus(ReportSettings.IncludeFS != Including.No && showFS);
			}
			else
			{
				filesPropertiesPage.SetActiveStatus(showFS);							
			}

			// Sorted files is switched on only when the types root has children after being read;
			// this method never switches it off.
			LanneTra.Model.Model.MainModel.ActiveCase.TypesRootNode.Read();
			if(LanneTra.Model.Model.MainModel.ActiveCase.TypesRootNode.Nodes.Count > 0)
			{
				sortedFilesPage.SetActiveStatus(true);
			}

			// The VFS checkbox matters only for file systems or archives, and the HTML report
			// option only when mail storages are present.
			generalOptionsPage.SetActiveVFSCheckBox(showFS || showArchive);
			generalOptionsPage.SetActiveHTMLReport(showMailstorage);
			// Applies the report-type overrides last, so they win over the states set above.
			OnReportTypeChanged();
		}
		
		/// <summary>
		/// Returning false keeps the wizard open so the user can correct the input.
		/// </summary>
		public override bool OnFinish()
		{
			try
			{
				// A blank or whitespace-only path is rejected before any file-system call.
				if(OutputPath.Trim() == "")  //if Output folder path is empty
				{
					MessageBox.Show(this, Common.ResourceManager.GetMessage("Reports.PathEmpty"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
				// The trailing backslash makes the case name a child folder. For example, "C:\Out"
				// becomes "C:\Out\", and with case path "Case1" the name passed to
				// CreateUniqueDirName is "C:\Out\Case1".
				if(!OutputPath.EndsWith("\\"))
				{
					OutputPath += "\\";
				}
				if(Directory.Exists(OutputPath))
				{
					string caseName = "Report";
					caseName = LanneTra.Model.Model.MainModel.ActiveCase.CaseNode.Path;
					
					OutputPath = dorlafen.Framework.File.NameChecker.CreateUniqueDirName(OutputPath + caseName);
					OutputPath += "\\";
				}
				else
				{
					// A path that does not exist is refused rather than created.
					MessageBox.Show(this, Common.ResourceManager.GetMessage("Reports.PathNotValid"), Common.ResourceManager.GetHeader("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				Directory.CreateDirectory(OutputPath);  //create folder in Output folder
			}
			catch(UnauthorizedAccessException)  //if the caller does not have the required permission.
			{
				// Missing permission to create the folder leaves the wizard open with an error.
				MessageBox.Show(Common.ResourceManager.GetMessage("ReportUnauthorizedAccess"), Common.ResourceManager.GetHeader("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			catch(IOException)  //Base exception class for IO exceptions.
			{
				// Any other I/O failure while checking or creating the folder is reported the same
				// way.
				MessageBox.Show(Common.ResourceManager.GetMessage("ReportCantClearDirectory"), Common.ResourceManager.GetHeader("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// Without loaded settings, a new settings object is filled from the pages.
			if(ReportSettings == null)
			{
				ReportSettings = new ReportBase.ReportSettings();
			}

			ReportSettings.IncludeInvInfo = generalOptionsPage.IncludeInvInfo;
			ReportSettings.IncludeVfs = generalOptionsPage.IncludeVfs;
			ReportSettings.OpenReportOnFinish = generalOptionsPage.OpenReportOnFinish;

			ReportSettings.IncludeBookmarks = bookmarksPage.Include;
			ReportSettings.BookmarksAllToExternal = bookmarksPage.AllToExternal;
			ReportSettings.AddProperties = bookmarksPage.AddProperties;
			ReportSettings.BookmarksInsertThumbnails = bookmarksPage.InsertThumbnails;
			// Each property list is cleared before refilling so that values from earlier runs or
			// saved defaults do not remain.
			ReportSettings.BookmarksPropertiesToAdd.Clear();
			ReportSettings.BookmarksPropertiesToAdd.AddRange(bookmarksPage.BookmarksPropertiesToAdd);

			ReportSettings.IncludeNEMX = mailstorageEvidPage.Include;
			ReportSettings.MailPropertiesToAdd.Clear();
			ReportSettings.MailPropertiesToAdd.AddRange(mailstorageEvidPage.MailPropertiesToAdd);
			ReportSettings.MailIncludeGraphix = mailstorageEvidPage.IncludeGraphix;
			ReportSettings.MailExportMessagesToFolder = mailstorageEvidPage.ExportMessagesToFolder;
			ReportSettings.ExportType = mailstorageEvidPage.ExportType;
			
			ReportSettings.IncludeChat = chatDBEvidencesPage.Include;
			ReportSettings.ChatPropertiesToAdd.Clear();
			ReportSettings.ChatPropertiesToAdd.AddRange(chatDBEvidencesPage.ChatPropertiesToAdd);
			ReportSettings.ChatIncludeHelloPicture = chatDBEvidencesPage.ChatIncludeHelloPicture;
			
			ReportSettings.IncludeFS = filesystemTypesPage.Include;
			ReportSettings.FSShowByTypes = filesystemTypesPage.FSShowByTypes;

			ReportSettings.FSIncludeGraphix = filesPropertiesPage.FSIncludeGraphix;
			ReportSettings.CommonFSPropertiesToAdd.Clear();
			ReportSettings.CommonFSPropertiesToAdd.AddRange(filesPropertiesPage.CommonFSPropertiesToAdd);
			ReportSettings.NTFSInfoPropertiesToAdd.Clear();
			ReportSettings.NTFSInfoPropertiesToAdd.AddRange(filesPropertiesPage.NTFSInfoPropertiesToAdd);
			ReportSettings.FATInfoPropertiesToAdd.Clear();
			ReportSettings.FATInfoPropertiesToAdd.AddRange(filesPropertiesPage.FATInfoPropertiesToAdd);
			ReportSettings.HFSInfoPropertiesToAdd.Clear();
			ReportSettings.HFSInfoPropertiesToAdd.AddRange(filesPropertiesPage.FSHfsInfoPropertiesToAdd);
			ReportSettings.EXTInfoPropertiesToAdd.Clear();
			ReportSettings.EXTInfoPropertiesToAdd.AddRange(filesPropertiesPage.FSExtInfoPropertiesToAdd);

			ReportSettings.FSFilesToAdd.Clear();
			// Unlike the other lists, these two are replaced by the page's own collections instead
			// of being refilled.
			ReportSettings.FSFilesToAdd = filesystemTypesPage.FSFilesToAdd;
			ReportSettings.FSFilesToExport.Clear();
			ReportSettings.FSFilesToExport = filesystemTypesPage.FSFilesToExport;
			ReportSettings.FSIncludeAttr = filesPropertiesPage.FSIncludeAttr;
			ReportSettings.FSUseFilters = filesPropertiesPage.UseFilters;
			ReportSettings.FsFilters = filesPropertiesPage.FsFilters;
			
			ReportSettings.IncludeIE = iEPage.IncludeIE;
			ReportSettings.IncludeIEPics = iEPage.IncludeIEPics;
			ReportSettings.IEPropertiesToAdd.Clear();
			ReportSettings.FirefoxPropertiesToAdd.Clear();
			ReportSettings.ChromePropertiesToAdd.Clear();
			ReportSettings.IEPropertiesToAdd.AddRange(iEPage.IEPropertiesToAdd);
			ReportSettings.FirefoxPropertiesToAdd.AddRange(iEPage.FirefoxPropertiesToAdd);
			ReportSettings.ChromePropertiesToAdd.AddRange(iEPage.ChromePropertiesToAdd);

			ReportSettings.IncludeRegistry = registryPage.IncludeRegistry;
			ReportSettings.RegistryKeyPropertiesToAdd.Clear();
			ReportSettings.RegistryKeyPropertiesToAdd.AddRange(registryPage.RegistryKeyPropertiesToAdd);
			ReportSettings.RegistryValuePropertiesToAdd.Clear();
			ReportSettings.RegistryValuePropertiesToAdd.AddRange(registryPage.RegistryValuePropertiesToAdd);

			ReportSettings.IncludeOle = othersPage.IncludeOle;
			ReportSettings.OleGeneral = othersPage.IncludeGeneralInfo;
			ReportSettings.IncludeArchive = othersPage.IncludeArchive;

			ReportSettings.IncludeCaseLog = supplementaryFilesPage.IncludeCaseLog;
			ReportSettings.ExportCaseLog = supplementaryFilesPage.ExportCaseLog;

			ReportSettings.IncludeSortedFiles = sortedFilesPage.Include;
			ReportSettings.ExportSortedFiles = sortedFilesPage.ExportCheckedFiles;

			// The investigator information always goes into CaseInfo for this report, whether or
			// not it is saved to the case.
			CaseInfo.InvestigatorInformation = investigatorInfoPage.InvInfo;

			// Saving the case persists the investigator information for later reports.
			if (investigatorInfoPage.SaveToCase)
			{
				Common.Model.ActiveCase.Info.InvestigatorInformation = investigatorInfoPage.InvInfo;
				Common.Model.ActiveCase.Save();
			}
			
			// The report type is stored in the settings only when they are saved as defaults.
			if(generalOptionsPage.SaveOptionsAsDefault)
			{
				ReportSettings.ReportType = ReportType;
				Common.Config.ReportSettings = ReportSettings;
				Common.Config.Save();
			}

			return base.OnFinish();
		}

		/// <summary>
		/// An IE report turns off every evidence page except sorted files. An HTML_Email report
		/// turns on only the mail page. Any other type restores the states held in the show flags,
		/// after which every page refreshes its options and the wizard returns to its first page.
		/// </summary>
		public void OnReportTypeChanged()
		{
			if(ReportType == ReportTypes.IE)
			{
				mailstorageEvidPage.SetActiveStatus(false);
				bookmarksPage.SetActiveStatus(false);
				filesPropertiesPage.SetActiveStatus(false);
				filesystemTypesPage.SetActiveStatus(false);
				iEPage.SetActiveStatus(false);
				registryPage.SetActiveStatus(false);
				othersPage.SetActiveStatus(false);
				chatDBEvidencesPage.SetActiveStatus(false);
				sortedFilesPage.SetActiveStatus(true);
			}
			else if(ReportType == ReportTypes.HTML_Email)
			{
				mailstorageEvidPage.SetActiveStatus(true);
				bookmarksPage.SetActiveStatus(false);
				chatDBEvidencesPage.SetActiveStatus(false);
				filesPropertiesPage.SetActiveStatus(false);
				filesystemTypesPage.SetActiveStatus(false);
				iEPage.SetActiveStatus(false);
				registryPage.SetActiveStatus(false);
				// The two arguments switch off the OLE and archive parts of the page separately.
				othersPage.SetActiveStatus(false, false);
				sortedFilesPage.SetActiveStatus(false);
			}
			else
			{
				mailstorageEvidPage.SetActiveStatus(showMailstorage);
				bookmarksPage.SetActiveStatus(showBookmarks);
				chatDBEvidencesPage.SetActiveStatus(showChat);
				filesystemTypesPage.SetActiveStatus(showFS);
				// For ordinary report types this follows showFS alone, without the IncludeFS check
				// made in SetPagesActive.
				filesPropertiesPage.SetActiveStatus(showFS);
				iEPage.SetActiveStatus(showIE || showFF || showChrome);
				registryPage.SetActiveStatus(showRegistry);
				sortedFilesPage.SetActiveStatus(true);
				othersPage.SetActiveStatus(showOle, showArchive);
				generalOptionsPage.SetActiveVFSCheckBox(showFS || showArchive);
			}
			// Pages refresh their controls after their active status changes.
			foreach(BasePage page in pages)
			{
				page.SetOptions();
			}
			
			OnPageChange(0);
		}

		protected override void ShowHelp()
		{
            // Opens the help topic from EMX.chm in the application's base directory.
            Help.ShowHelp(this, dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
		}
	}
}
