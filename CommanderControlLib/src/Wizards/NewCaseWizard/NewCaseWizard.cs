using dorlafen.Interfaces.CaseDB;

namespace CommanderControlLib.Wizards.NewCaseWizard
{
    /// <summary>
    /// Asks for the new case's name and folder, then for the investigator's details. SelectedPath
    /// holds the cases folder on entry and the new case's path after Finish.
    /// </summary>
    public class NewCaseWizard : BaseWizard
    {
        private CaseInfo caseInfo = new CaseInfo();
        private string selectedPath = "";
        private CasePage casePage;

        /// <summary>
        /// The order of the pages array sets the page order: the case page comes first, then the
        /// investigator page.
        /// </summary>
        public NewCaseWizard() : this(new CasePage())
        {
        }

        private NewCaseWizard(CasePage casePage) : base(new BaseWizardPage[] { casePage, new InvestigatorPage() })
        {
            this.casePage = casePage;
            Text = Common.ResourceManager.GetHeader("NewCaseWizard.Title");
            Common.SetCommonFormOptions(this);
        }

        public string SelectedPath
        {
            get { return selectedPath; }
            set
            {
                selectedPath = value ?? "";
                casePage.Folder = selectedPath;
            }
        }

        /// <summary>
        /// Set by the case page when it is left: the folder joined with the case's name and the case file extension, .cemx.
        /// </summary>
        internal void SetCasePath(string path)
        {
            selectedPath = path;
        }

        public CaseInfo CaseInfo
        {
            get { return caseInfo; }
        }
    }
}
