using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;

using CommanderControlLib.Wizards.NewWizard;

namespace CommanderControlLib.Wizards.SearchWizard
{
	/// <summary>
	/// The search wizard: the evidence folder and the destination on SourcePage, the search text on
	/// the filters page, the common options on CommonPage, then ProcessingPage scans the folder,
	/// mounts what it finds and exports the matches. Standalone (the program started with
	/// /wizard) it starts the model itself and cannot close the main window.
	/// </summary>
	public class SearchWizard : WizardBase
	{
		public delegate void OutputFormatChangedDelegate(ExportOutputFormat outputFormat);
		public delegate void CancelDelegate();

		/// <summary>
		/// Raised when the output format is chosen; pages follow it.
		/// </summary>
		public event OutputFormatChangedDelegate OutputFormatChanged;

		/// <summary>
		/// Raised when the user cancels; the processing page stops its tasks.
		/// </summary>
		public event CancelDelegate Canceled;

		#region Search parameters filled by the pages
		public List<SourceItem> sourcePathes = new List<SourceItem>();
		public List<string> sourcePlugins = new List<string>();
		public bool recursiveSource = true;

		private SearchInfo searchInfo;

		public ExportOutputFormat outputFormat = ExportOutputFormat.EML;
		public string outputPath = "";
		public bool SaveAttachments = true;
		public bool MD5Filenames = false;
		public bool SeparateFiles = false;
		public bool SaveHierarchy = true;

		public bool skipErrors = false;
		public bool openResultFolder = false;
		public bool closeEmx = false;
		public bool openResult = false;
		#endregion

		private bool isStandalone;
		private LiteInitializer liteInitializer;
		private ProcessingPage processingPage;
		private bool started = false;
		private bool searchFinished = false;
		private bool searchResult = false;

		public SearchWizard(bool isStandalone)
		{
			this.isStandalone = isStandalone;
			Text = Common.ResourceManager.GetHeader("SearchWizard.Title");
			Icon = Common.ImageKeeper.GetIcon("search");
			if (isStandalone)
			{
				ShowInTaskbar = true;
				StartPosition = FormStartPosition.CenterScreen;
			}

			processingPage = new ProcessingPage(this);
			AddPages(new SourcePage(),
				new NewWizard.ExportWizard.FiltersPage(),
				new CommonPage(this, isStandalone),
				processingPage);

			// The search starts when its page is shown, once.
			processingPage.ParentChanged += new EventHandler(processingPage_ParentChanged);
		}

		/// <summary>
		/// The search criteria; with none given, an empty search text. Made when first read, since
		/// standalone the model (which a new one reads its defaults from) starts after the wizard.
		/// </summary>
		public SearchInfo SearchInfo
		{
			get
			{
				if (searchInfo == null)
				{
					searchInfo = new SearchInfo();
					searchInfo.SearchData = new byte[0];
				}
				return searchInfo;
			}
			set { searchInfo = value; }
		}

		/// <summary>
		/// Keeps the format and tells the pages about it.
		/// </summary>
		public void SetOutputFormat(ExportOutputFormat format)
		{
			outputFormat = format;
			if (OutputFormatChanged != null)
				OutputFormatChanged(format);
		}

		/// <summary>
		/// Called by the processing page from the tasks' threads when the search ends: found tells
		/// whether anything was exported. Then the result folder is opened and the program closed
		/// if the common options ask for it.
		/// </summary>
		public void SetSearchResult(bool found)
		{
			searchResult = found;
			searchFinished = true;
			try
			{
				if (found && openResultFolder)
					Process.Start(outputPath);
				if (closeEmx && !isStandalone)
					Common.ExplorerManager.OnCloseApplication();
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		/// <summary>
		/// Standalone, the model is started here (behind the splash screen) before the user picks
		/// anything.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (isStandalone && liteInitializer == null)
				liteInitializer = new LiteInitializer(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (liteInitializer != null)
				liteInitializer.Uninit();
			base.OnFormClosed(e);
		}

		private void processingPage_ParentChanged(object sender, EventArgs e)
		{
			if (processingPage.Parent == null || started)
				return;
			started = true;
			// Every mount plugin loaded may find a source.
			sourcePlugins = new List<string>(Common.Model.ConnectionManager.LocalConnection.StreamDetectorManager.LoadedPlugins);
			BeginInvoke(new MethodInvoker(processingPage.Start));
		}

		/// <summary>
		/// Stops the running tasks; the wizard closes.
		/// </summary>
		public override bool OnCanceled()
		{
			if (Canceled != null)
				Canceled();
			return true;
		}

		/// <summary>
		/// The wizard closes by Finish only once the search has ended.
		/// </summary>
		public override bool OnFinish()
		{
			return searchFinished;
		}
	}
}
