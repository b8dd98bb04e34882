/*
 * Shows a single-page wizard that edits indexing options for a storage node. The constructor seeds
 * the options from the configured defaults, adds the main options page and has every page load its
 * settings. On finish it turns on MD5 and SHA-1 and, if the page's save box is ticked, writes the
 * options back as the new defaults. Callers read the result through IndexingOptions, which sets
 * several flags to fixed values on every read.
 */
using System;
using System.Windows.Forms;
using LanneTra.NodesLogic;
using IndexingOptions = LanneTra.Tasks.Storage.IndexTask.IndexingOptions;
using UtilsLib.Utills;

namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{
  /// <summary>
  /// Класс визарда опций индексации
  /// </summary>
  public partial class FileSortingWizard : WizardBase
  {
    #region Members

    private IndexingOptions indexingOptions;
    private MainOptionsPage mainOptionsPage;
    private IAPage iaPage;
    private RecursiveOptionsPage recursiveOptionsPage;
    /// <summary>
    /// Topic inside the compiled help file that ShowHelp opens.
    /// </summary>
    private static string helpFileName = "/Indexing_data2.htm";
    #endregion

    #region Construction

    /// <summary>
    /// Конструктор визарда индексации
    /// </summary>
    /// <param name="node">Нода</param>
    public FileSortingWizard(StorageNode node)
    {
      indexingOptions = Common.Config.DefaultIndexingOptions;

      // Must run before Text is set below, since it assigns a placeholder title that would
      // otherwise replace the localized one.
      InitializeComponent();

      Icon = Common.ImageKeeper.GetIcon("indexing");
      this.Text = Common.ResourceManager.GetHeaderExt("IndexingOptionsForm.Title");


      mainOptionsPage = new MainOptionsPage(ref indexingOptions, node,null);
      
      AddPages(mainOptionsPage);

      // Settings are loaded only after AddPages, so the loop reaches the page just added.
      foreach (BasePage page in pages.ToArray())
      {
        page.LoadSettings();
      }

      Common.SetCommonFormOptions(this);
    }

    #endregion


    #region Operations

    public override bool OnCanceled()
    {
      return true;
    }

    #endregion

    #region Public properties

    public IndexingOptions IndexingOptions
    {
      // Each read overwrites these six flags on the stored options, so callers always get deep
      // enumeration on and the other five off, whatever the page chose.
      get
      {

        indexingOptions.IndexDeletedData = false;
        indexingOptions.IndexDiskHash = false;
        indexingOptions.IndexFileSlack = false;
        indexingOptions.IndexFreeSpaces = false;
        indexingOptions.DeepEnumerate = true;
        indexingOptions.UseImageAnalyzer = false;

        
        return indexingOptions;
      }
    }

    public override bool OnFinish()
    {
      indexingOptions.CalcMD5 = true;
      indexingOptions.CalcSha1 = true;
      if (mainOptionsPage.SaveOptionsAsDefault)
      {
        Common.Config.DefaultIndexingOptions = indexingOptions;
        Common.Config.Save();
      }
      return base.OnFinish();
    }

    protected override void ShowHelp()
    {
      Help.ShowHelp(this, dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
    }
    #endregion
  }
}
