using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewWizard
{
    /// <summary>
    /// A page of a WizardBase: its title and text stand in the wizard's header, its list text
    /// names it in the list of pages. LoadSettings fills it, FillData hands its values on.
    /// </summary>
    public class BasePage : UserControl
    {
        private string headerTitle = "";
        private string headerText = "";
        private string listViewItemText = "";

        /// <summary>
        /// Whether the wizard shows the page; Next and Back pass over an inactive one.
        /// </summary>
        protected bool active = true;

        /// <summary>
        /// The wizard showing the page; set when the page is added to it.
        /// </summary>
        protected internal WizardBase wizard;

        public BasePage()
        {
        }

        public BasePage(WizardBase wizard)
        {
            this.wizard = wizard;
        }

        public bool Active
        {
            get { return active; }
        }

        public string HeaderTitle
        {
            get { return headerTitle; }
            set { headerTitle = value; }
        }

        public string HeaderText
        {
            get { return headerText; }
            set { headerText = value; }
        }

        public string ListViewItemText
        {
            get { return listViewItemText; }
            set { listViewItemText = value; }
        }

        /// <summary>
        /// Shows the values the page starts with.
        /// </summary>
        public virtual void LoadSettings()
        {
        }

        /// <summary>
        /// Whether the user may leave the page forward or finish on it; a page with an empty or
        /// wrong field says so itself and returns false.
        /// </summary>
        public virtual bool ValidatePage()
        {
            return true;
        }

        /// <summary>
        /// Hands the page's values to the wizard when the user leaves it forward or finishes.
        /// </summary>
        public virtual void FillData()
        {
        }

        /// <summary>
        /// Applies the options chosen on other pages to this one.
        /// </summary>
        public virtual void SetOptions()
        {
        }
    }
}
