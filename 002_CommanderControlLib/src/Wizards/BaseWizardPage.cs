using System.Windows.Forms;

namespace CommanderControlLib.Wizards
{
    /// <summary>
    /// A page of a wizard: its title is shown above it, and FillData hands its values to the
    /// wizard when the user leaves it forward.
    /// </summary>
    public class BaseWizardPage : UserControl
    {
        private string title = "";

        public string Title
        {
            get { return title; }
            set { title = value; }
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
