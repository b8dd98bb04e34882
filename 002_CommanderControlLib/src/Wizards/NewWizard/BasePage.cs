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
