using System.Windows.Forms;

namespace CommanderControlLib.Wizards
{
    /// <summary>
    /// A page of a wizard: its title and subtitle are shown above it, and FillData hands its
    /// values to the wizard when the user leaves it forward.
    /// </summary>
    public class BaseWizardPage : UserControl
    {
        private string title = "";
        private string subtitle = "";

        /// <summary>
        /// The wizard that shows the page, set by the wizard before the page is shown.
        /// </summary>
        protected internal BaseWizard wizard;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; }
        }

        public virtual void FillData(BaseWizard wizard)
        {
        }

        /// <summary>
        /// Whether the user may leave the page forward; a page with an empty or wrong field
        /// says so itself and returns false.
        /// </summary>
        public virtual bool CanLeave()
        {
            return true;
        }
    }
}
