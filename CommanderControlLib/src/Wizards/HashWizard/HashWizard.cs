/*
 * Wizard that collects a source path and a database path for a NIST or Wetstone hash database. The
 * constructor takes the database path from configuration and sets the window title to its plain or
 * update variant. Both paths are also exposed through properties. OnFinish checks both paths and,
 * for NIST, the source file's format before letting the wizard finish.
 */
using System.Windows.Forms;

using LanneTra.Parsers;

namespace CommanderControlLib.Wizards.HashWizard
{
  public class HashWizard : BaseWizard
  {
    private WizardType type;

    private string sourcePath;
    private string databasePath;

			/// <summary>
			/// Both pages receive the wizard type, and the base wizard gets them in this order, so
			/// the about page comes first.
			/// </summary>
			public HashWizard(WizardType type) : base(new BaseWizardPage[] {new AboutPage(type), new MainPage(type)})
    {
      this.type = type;

      // An empty configured path selects the plain title; any other path selects the update title.
      if (this.type == WizardType.NIST)
      {
        databasePath = Common.Config.DefaultNistDatabase.Path;
        if (databasePath.Length == 0)
          this.Text = Common.ResourceManager.GetHeader("HashWizard.NistTitle");
        else this.Text = Common.ResourceManager.GetHeader("HashWizard.NistTitle.Update");
      }
      else if (this.type == WizardType.Wetstone)
      {
        databasePath = Common.Config.DefaultWetstoneDatabase.Path;
        if (databasePath.Length == 0)
          this.Text = Common.ResourceManager.GetHeader("HashWizard.WetstoneTitle");
        else this.Text = Common.ResourceManager.GetHeader("HashWizard.WetstoneTitle.Update");
      }

      // When this configuration flag is set, the Next button's handler is invoked directly with
      // null arguments so the first page is skipped.
      if (Common.Config.HashWizardSkipPage)
        buttonNext_Click(null, null);

      Common.SetCommonFormOptions(this);
    }

    /////////////////////////////////////////////////////////////////////

    public override bool OnCanceled()
    {
      // Cancelling is always allowed.
      return true;
    }

    /// <summary>
    /// Returning false keeps the wizard open. The checks run in order (database path, source path,
    /// then NIST file format), and the first failure shows a warning and stops.
    /// </summary>
    public override bool OnFinish()
    {
      if (databasePath.Length == 0)
      {
        MessageBox.Show(null, Common.ResourceManager.GetMessage("HashWizard.NoDatabasePath"),
                        Common.ResourceManager.GetHeader("Warning"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      if (sourcePath.Length == 0)
      {
        MessageBox.Show(null, Common.ResourceManager.GetMessage("HashWizard.NoSourcePath"),
                        Common.ResourceManager.GetHeader("Warning"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      // Only NIST sources get a format check; a Wetstone source passes once its path is non-empty.
      if (type == WizardType.NIST)
      {
        NISTParser nistParser = new NISTParser();
        if (!nistParser.CheckNISTFile(sourcePath))
        {
          MessageBox.Show(null, Common.ResourceManager.GetMessage("NotNISTFile"),
                          Common.ResourceManager.GetHeader("Warning"),
                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
      }

      return true;
    }

    /////////////////////////////////////////////////////////////////////

    public string DatabasePath
    {
      get { return databasePath; }
      set { databasePath = value; }
    }

    public string SourcePath
    {
      get { return sourcePath; }
      set { sourcePath = value; }
    }
    
  }
}
