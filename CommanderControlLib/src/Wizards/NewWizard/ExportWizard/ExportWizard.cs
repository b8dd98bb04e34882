using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using ExportTaskParams = LanneTra.Tasks.Storage.ExportTask.ExportTaskParams;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    /// <summary>
    /// The e-mail export wizard: the source, output format and destination, then the export
    /// options, then the filters. It only gathers the choices; the caller builds the export task
    /// from them after the dialog returns OK.
    /// </summary>
    public class ExportWizard : WizardBase
    {
        private SourcePage sourcePage;
        private SettingsPage settingsPage;
        private FiltersPage filtersPage;
        private ExportOutputFormat outputFormat;
        private bool outputFormatSet;
        private INode rootFolder;
        private List<StorageNode> selectedNodes = new List<StorageNode>();
        private Dictionary<INode, string> fileNames = new Dictionary<INode, string>();

        /// <summary>
        /// Raised whenever the output format is chosen anew.
        /// </summary>
        public event OutputFormatChangedDelegate OutputFormatChanged;

        /// <summary>
        /// Exports the items with the given URLs under the root storage node; the items are
        /// fixed, so they cannot be browsed.
        /// </summary>
        public ExportWizard(StorageNode root, List<string> urls)
        {
            List<INode> sources = new List<INode>();
            if (root != null)
                sources.Add(root);
            Init(sources, urls, false);
        }

        /// <summary>
        /// Exports the mail storages found under the given nodes, chosen by the user in the
        /// browse form. With a root folder given, each chosen root is exported as its own task
        /// (TasksToExport) instead of through SelectedNodes.
        /// </summary>
        public ExportWizard(INode parent, INodeCollection nodes, INode rootFolder, IConnection connection)
        {
            this.rootFolder = rootFolder;
            List<INode> sources = new List<INode>();
            foreach (INode node in nodes)
                sources.Add(node);
            Init(sources, null, true);
        }

        private void Init(List<INode> sources, List<string> urls, bool browsable)
        {
            Text = Common.ResourceManager.GetHeader("EmailExportWizard.Title");
            Icon = Common.ImageKeeper.GetIcon("export");
            sourcePage = new SourcePage(this, sources, urls, browsable);
            settingsPage = new SettingsPage(this);
            filtersPage = new FiltersPage();
            AddPages(sourcePage, settingsPage, filtersPage);
            // The pages that follow the format were made after the source page chose it.
            if (outputFormatSet && OutputFormatChanged != null)
                OutputFormatChanged(outputFormat);
            Common.SetCommonFormOptions(this);
        }

        #region Pages
        public SourcePage SourcePage
        {
            get { return sourcePage; }
        }
        #endregion

        #region Choices
        public ExportOutputFormat OutputFormat
        {
            get { return outputFormat; }
            set
            {
                outputFormat = value;
                outputFormatSet = true;
                if (OutputFormatChanged != null)
                    OutputFormatChanged(value);
            }
        }

        /// <summary>
        /// Whether an output format was chosen.
        /// </summary>
        public bool OutputFormatChosen
        {
            get { return outputFormatSet; }
        }

        /// <summary>
        /// The destination: a file for a single file format, a folder otherwise.
        /// </summary>
        public string Path = "";

        /// <summary>
        /// The storages chosen on the source page.
        /// </summary>
        public List<StorageNode> SelectedNodes
        {
            get { return selectedNodes; }
        }

        /// <summary>
        /// One export per chosen root when the wizard was given a root folder, else null.
        /// </summary>
        public List<ExportTaskParams> TasksToExport
        {
            get
            {
                if (rootFolder == null || sourcePage.browseForm == null)
                    return null;
                List<ExportTaskParams> tasks = new List<ExportTaskParams>();
                foreach (INode node in sourcePage.browseForm.SelectedNodes)
                {
                    StorageNode storage = node as StorageNode;
                    if (storage != null)
                        tasks.Add(new ExportTaskParams(new List<StorageNode>(new StorageNode[] { storage }), new List<string>(new string[] { "" })));
                }
                return tasks;
            }
        }

        /// <summary>
        /// Whether the wizard was given a root folder, so that it exports root by root.
        /// </summary>
        internal bool ExportsByRoots
        {
            get { return rootFolder != null; }
        }

        public bool SeparateFilesOptionEnabled = true;

        public bool ToSeparateFiles
        {
            get { return settingsPage != null && settingsPage.ToSeparateFiles; }
        }

        /// <summary>
        /// The file name of each storage exported to a file of its own.
        /// </summary>
        public Dictionary<INode, string> FileNames
        {
            get { return fileNames; }
            set { fileNames = value; }
        }

        public bool Recursive = true;
        public bool ExportSubFolder = true;
        public bool SaveAttachments;
        public bool SaveFoldersHier;
        public bool MD5Filenames;
        public bool LimitFileSize;
        public string XTagsPrefics = "";
        public string EMLXTags = "";

        /// <summary>
        /// Longest file name written; -1 for no limit.
        /// </summary>
        public int LimitFileName = -1;

        /// <summary>
        /// Which duplicates are exported: 0 all, 1 per folder, 2 per mailbox, 3 per storage.
        /// </summary>
        public int ExportAllMessages;

        public int BookMarkMessagesWithErrorsLimit;

        /// <summary>
        /// The filters of the filters page; kept only while the page uses filters.
        /// </summary>
        public SearchInfo SearchInfo;

        private SearchInfo UsedFilters
        {
            get { return filtersPage != null && filtersPage.UseFilters ? SearchInfo : null; }
        }

        /// <summary>
        /// The filters packed for the export session, null without filters.
        /// </summary>
        public byte[] Filters
        {
            get { return UsedFilters == null ? null : UsedFilters.CreateBuffer(selectedNodes); }
        }

        /// <summary>
        /// The filters as the task's log shows them, empty without filters.
        /// </summary>
        public string StrFilters
        {
            get { return UsedFilters == null ? "" : UsedFilters.ToString(); }
        }
        #endregion

        public override bool OnCanceled()
        {
            sourcePage.CloseForms();
            return true;
        }
    }
}
