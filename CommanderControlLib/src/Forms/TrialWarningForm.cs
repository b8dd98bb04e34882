using System;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Shown at the program's start when the licence check finds no key or a trial: tells how
    /// many days and runs of the trial are left. Continue goes on under that licence; Exit asks
    /// the start to end before the main window opens. No key is entered or granted here.
    /// </summary>
    public class TrialWarningForm : Form
    {
        private bool restartRequested = true;

        public TrialWarningForm(bool trial, int days, int exec)
        {
            Label label = new Label();
            label.SetBounds(12, 12, 360, 60);
            if (trial)
            {
                Text = Common.ResourceManager.GetHeader("TrialWarningForm.Trial.Title");
                label.Text = String.Format(Common.ResourceManager.GetMessage("TrialWarningForm.Trial"), days, exec);
            }
            else
            {
                Text = Common.ResourceManager.GetHeader("TrialWarningForm.NoKey.Title");
                label.Text = Common.ResourceManager.GetMessage("TrialWarningForm.NoKey");
            }
            Controls.Add(label);
            Button buttonContinue = DialogLayout.Build(this, 384, 72, true);
            buttonContinue.Text = Common.ResourceManager.GetHeader("TrialWarningForm.Continue");
            buttonContinue.Click += delegate { restartRequested = false; };
            ((Button)CancelButton).Text = Common.ResourceManager.GetHeader("TrialWarningForm.Exit");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// True unless the user chose to go on: the start then ends before the main window opens.
        /// </summary>
        public bool RestartRequested
        {
            get { return restartRequested; }
        }
    }
}
