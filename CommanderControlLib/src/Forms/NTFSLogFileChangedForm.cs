using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Tells that the NTFS log file has changed since deleted files were searched, and asks
    /// whether to search again (Yes), not to search (No) or to use the stored results (Cancel).
    /// </summary>
    public class NTFSLogFileChangedForm : Form
    {
        public NTFSLogFileChangedForm()
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetMessage("NTFSLogFileChanged");
            label.SetBounds(12, 12, 376, 60);
            Text = Common.ResourceManager.GetHeader("Warning");
            Controls.Add(label);
            Button buttonYes = DialogLayout.Build(this, 400, 72, true);
            buttonYes.Text = Common.ResourceManager.GetHeader("Yes");
            buttonYes.DialogResult = DialogResult.Yes;
            Button buttonNo = new Button();
            buttonNo.Text = Common.ResourceManager.GetHeader("No");
            buttonNo.DialogResult = DialogResult.No;
            buttonNo.SetBounds(buttonYes.Left - 81, buttonYes.Top, 75, 23);
            Controls.Add(buttonNo);
            Common.SetCommonFormOptions(this);
        }
    }
}
