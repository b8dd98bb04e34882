using System.Collections.Generic;
using CommanderControlLib.Views;

namespace CommanderControlLib
{
    /// <summary>
    /// The program's settings: the model's settings and those of its windows.
    /// </summary>
    public interface IConfig : LanneTra.Model.IConfig
    {
        #region Folders
        string AcquiringFolder { get; set; }

        string LastEvidenceFolder { get; set; }

        /// <summary>
        /// The folder the last e-mail export went to.
        /// </summary>
        string EMAIL_ExportFolderLocation { get; set; }

        /// <summary>
        /// The case files opened last, the latest first.
        /// </summary>
        string[] RecentCases { get; }
        #endregion

        #region Views
        /// <summary>
        /// Longest bookmark data kept, in characters or bytes.
        /// </summary>
        int BookmarkDataMaxSize { get; }

        int IndexReportItemsOnPage { get; set; }

        /// <summary>
        /// Milliseconds a grid waits after a selection before showing the selected node.
        /// </summary>
        int SelectionDelay { get; }

        int ThumbnailsRefreshInterval { get; }

        NEMXSettings NEMXSettings { get; set; }

        /// <summary>
        /// The NTFS settings a new image evidence starts from.
        /// </summary>
        LanneTra.PluginContexts.ImageContext.NTFSParams NTFSParams { get; }

        /// <summary>
        /// Whether the hash wizard skips its opening page.
        /// </summary>
        bool HashWizardSkipPage { get; set; }

        /// <summary>
        /// The print options last chosen (a Printing.PrintSettings), null before the first print.
        /// </summary>
        object PrintingSettings { get; set; }

        /// <summary>
        /// Milliseconds between two progress reports of a NIST import.
        /// </summary>
        int NISTProgressIntervalMs { get; }

        /// <summary>
        /// Most hash databases a case attaches.
        /// </summary>
        int MaxHashesDatabaseToAttachCount { get; }

        /// <summary>
        /// The layout of the grids, by node type.
        /// </summary>
        Dictionary<string, GridView.GridSortingRules> RecentGridSettings { get; }

        void addTypeGridSettings(GridView.GridSortingRules rules);
        #endregion

        #region Tasks
        /// <summary>
        /// Most tasks the task pool runs at once.
        /// </summary>
        int RunningTasksMaxCount { get; set; }

        /// <summary>
        /// Whether the tasks saved with a case start again when the case is opened.
        /// </summary>
        bool ResumeSavedTasksOnStart { get; set; }
        #endregion

        #region Wizards
        /// <summary>
        /// The report options the reports wizard saved as defaults, null until it first does.
        /// </summary>
        LanneTra.Reports.ReportBase.ReportSettings ReportSettings { get; set; }

        /// <summary>
        /// The indexing options the file sorting wizard starts from.
        /// </summary>
        LanneTra.Tasks.Storage.IndexTask.IndexingOptions DefaultIndexingOptions { get; set; }
        #endregion

        #region Log
        /// <summary>
        /// Most characters the log window keeps.
        /// </summary>
        int LogGuiLimitSize { get; }

        int LogRefreshInterval { get; }
        #endregion

        #region Code pages
        /// <summary>
        /// The code pages offered for reading text, the ones chosen by the user.
        /// </summary>
        List<string> SelectedCodePages { get; }

        bool AddCodePageToSelected(string codePage);

        /// <summary>
        /// Adds the code page unless it is there already; true when it was added.
        /// </summary>
        bool AddCodePageToSelected(string codePage, bool notify);
        #endregion

        #region Search
        /// <summary>
        /// The search parameters a new search starts from (set by the search panel's Default button).
        /// </summary>
        LanneTra.Tasks.Helpers.SearchInfo SearchParameters { get; set; }

        /// <summary>
        /// Most characters the search text box takes.
        /// </summary>
        int SearchFieldMaxLength { get; }

        /// <summary>
        /// The locales offered for searching text, the ones chosen by the user.
        /// </summary>
        List<string> SelectedLocales { get; }

        /// <summary>
        /// Adds the locale unless it is there already; true when it was added.
        /// </summary>
        bool AddLocaleToSelected(string locale, bool notify);
        #endregion

        #region Main window
        string CasesFolder { get; set; }

        /// <summary>
        /// Fewest free bytes a drive must have to save a case on it.
        /// </summary>
        long MinCaseSize { get; }

        /// <summary>
        /// Whether the tool buttons show their text beside the image.
        /// </summary>
        bool UseTextToolbar { get; }

        bool ShowWelcomePage { get; }

        bool EmailDataVisible { get; set; }

        bool TextViewerVisible { get; set; }

        bool HexViewerVisible { get; set; }

        bool FileViewerVisible { get; set; }

        System.Drawing.Point MainFormLocation { get; set; }

        System.Drawing.Size MainFormSize { get; set; }

        /// <summary>
        /// Puts the case first in RecentCases.
        /// </summary>
        void AddRecentCase(string path);

        /// <summary>
        /// Keeps the settings for the next start.
        /// </summary>
        void Save();
        #endregion
    }
}
