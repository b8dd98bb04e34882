/*
 * Provides the wizard page that maps indexing options to check boxes for unknown files, deleted
 * data and disk hash, plus a box for saving the options as defaults. The constructor classifies
 * the node, loads localized texts and removes the deleted-data and disk-hash boxes from the
 * layout, so only the unknown-files box and the save box stay visible. LoadSettings copies options
 * into the boxes and FillData copies them back, and the hidden boxes still take part in both.
 */
using System.Windows.Forms;
using LanneTra.NodesLogic;
using IndexingOptions = LanneTra.Tasks.Storage.IndexTask.IndexingOptions;

namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{
  public partial class MainOptionsPage : BasePage
  {
    #region Members

    private IndexingOptions indexingOptions;
    private StorageNode node;
    private bool isPartitionPluginNode;
    private bool isFsNode;
    #endregion

    #region Construction

    /// <summary>
    /// Конструктор страницы основных опций
    /// </summary>
    /// <param name="indexingOptions">Опции индексации</param>
    /// <param name="node">Нода</param>
    public MainOptionsPage(ref IndexingOptions indexingOptions, StorageNode node,
      IDeepEnumerateChangeNotifier deepEnumerateNotifier)
    {
      InitializeComponent();

      this.indexingOptions = indexingOptions;
      this.node = node;
      // True only for storage types FS/Drive and FS/Partition; a null node gives false here, and
      // the disk-hash rule handles null separately.
      isPartitionPluginNode = node != null && (node.StorageType == "FS/Drive" || node.StorageType == "FS/Partition");
      isFsNode = node != null && NodeTypeAttribute.ContainsNodeType(this.node, "FS");

      #region Работа с текстами для формы

      // Работа с текстами для формы
      // ------------------------------------------
      HeaderTitle = Common.ResourceManager.GetHeaderExt("FileSortingWizard.MainOptinsForm.HeaderTitle");
      HeaderText = Common.ResourceManager.GetHeaderExt("FileSortingWizard.MainOptinsForm.HeaderText");
      ListViewItemText = Common.ResourceManager.GetHeader("FileSortingWizard.MainOptinsForm.ListViewItemText");
      saveDefault.Text = Common.ResourceManager.GetHeader("FileSortingWizard.WelcomePage.saveDefault");

      Common.GetHeaderFromResources("IndexingOptionsForm.",
        checkBoxIndexUnknown,
        checkBoxIndexDeletedData,
        checkBoxIndexDiskHash,
        labelAdditionalIndexingSpace);

      #endregion
      tableLayoutPanel2.Controls.Remove(checkBoxIndexDeletedData);
      tableLayoutPanel2.Controls.Remove(checkBoxIndexDiskHash);
    }

    #endregion

    #region Public methods

    public override void LoadSettings()
    {

      checkBoxIndexUnknown.Checked = indexingOptions.IndexUnknown;

      checkBoxIndexDiskHash.Checked = indexingOptions.IndexDiskHash;
      checkBoxIndexDeletedData.Checked = indexingOptions.IndexDeletedData;

      if (node != null && !isFsNode)
      {
        checkBoxIndexDeletedData.Checked = false;
        checkBoxIndexDeletedData.Enabled = false;
      }

      // Applies the disk-hash enable rule once, using the current DeepEnumerate value.
      deepEnumerateNotifier_DeepEnumerateChanged(indexingOptions.DeepEnumerate);

      // Runs last, so both hidden boxes always end unchecked whatever the options or the rules
      // above set; only their Enabled state is kept.
      checkBoxIndexDeletedData.Checked = false;
      checkBoxIndexDiskHash.Checked = false;
    }

    public override void FillData()
    {
      indexingOptions.IndexUnknown = checkBoxIndexUnknown.Checked;
      // A disabled disk-hash box yields false even if it is checked.
      indexingOptions.IndexDiskHash = checkBoxIndexDiskHash.Enabled && checkBoxIndexDiskHash.Checked;
      indexingOptions.IndexDeletedData = checkBoxIndexDeletedData.Checked;
    }

    private void deepEnumerateNotifier_DeepEnumerateChanged(bool flag)
    {
      // && binds tighter than ||, so the box is enabled when there is no node, for a drive or
      // partition node, or for an FS node when deep enumeration is on. Example: a non-FS node with
      // flag true falls to the else branch and the box is cleared and locked.
      if (node == null || isPartitionPluginNode || isFsNode && flag != false)
      {
        checkBoxIndexDiskHash.Checked = indexingOptions.IndexDiskHash;
        checkBoxIndexDiskHash.Enabled = true;
      }
      else
      {
        checkBoxIndexDiskHash.Checked = false;
        checkBoxIndexDiskHash.Enabled = false;
      }
    }
    #endregion

    #region Public properties

    public bool SaveOptionsAsDefault
    {
      get { return saveDefault.Checked; }
    }

    #endregion
  }
}
