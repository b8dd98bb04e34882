using System;
using System.Threading;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Modal box with a progress bar and a status line while workingFunc runs on a worker thread;
    /// the worker reports with SafeProgress and closes the box with SafeClose. The close button
    /// asks the subclass through OnCloseButtonClick.
    /// </summary>
    public class ProgressForm : Form
    {
        protected ThreadStart workingFunc;
        protected object sync = new object();
        private ProgressBar progressBar = new ProgressBar();
        private Label labelStatus = new Label();
        private Button buttonClose = new Button();

        public ProgressForm(ThreadStart workingFunc)
        {
            this.workingFunc = workingFunc;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(400, 110);
            progressBar.SetBounds(12, 12, 376, 20);
            labelStatus.SetBounds(12, 40, 376, 30);
            buttonClose.Text = Common.ResourceManager.GetHeader("Cancel");
            buttonClose.SetBounds(313, 76, 75, 23);
            buttonClose.Click += delegate { OnCloseButtonClick(); };
            Controls.AddRange(new Control[] { progressBar, labelStatus, buttonClose });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (workingFunc != null)
            {
                Thread thread = new Thread(workingFunc);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Shows the progress from any thread.
        /// </summary>
        public void SafeProgress(int percent, string status)
        {
            if (!IsHandleCreated)
                return;
            BeginInvoke(new MethodInvoker(delegate
            {
                progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, percent));
                labelStatus.Text = status;
            }));
        }

        /// <summary>
        /// Closes the box from any thread.
        /// </summary>
        public void SafeClose()
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Close));
        }

        /// <summary>
        /// The user asked to stop; closing by default.
        /// </summary>
        protected virtual void OnCloseButtonClick()
        {
            Close();
        }

        protected virtual void OnClosing(FormClosingEventArgs e)
        {
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            OnClosing(e);
            base.OnFormClosing(e);
        }
    }
}
