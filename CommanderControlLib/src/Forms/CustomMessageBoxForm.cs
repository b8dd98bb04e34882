using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Shows a warning with a "show this message again" box, ticked at first.
    /// </summary>
    public class CustomMessageBoxForm : Form
    {
        private CheckBox checkBoxShowAgain = new CheckBox();

        public CustomMessageBoxForm(string message)
        {
            Label label = new Label();
            label.Text = message;
            label.SetBounds(12, 12, 376, 80);
            checkBoxShowAgain.Text = Common.ResourceManager.GetHeader("CustomMessageBoxForm.ShowAgain");
            checkBoxShowAgain.Checked = true;
            checkBoxShowAgain.SetBounds(12, 96, 376, 20);
            Text = Common.ResourceManager.GetHeader("Warning");
            Controls.Add(label);
            Controls.Add(checkBoxShowAgain);
            DialogLayout.Build(this, 400, 116, false);
            Common.SetCommonFormOptions(this);
        }

        public bool ShowThisMessageAgain
        {
            get { return checkBoxShowAgain.Checked; }
        }
    }
}
