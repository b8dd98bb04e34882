using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Modal box with a message and a running progress bar, shown while a worker thread does the
    /// job; the worker closes it with SafeClose when it ends.
    /// </summary>
    public class WaitingForm : Form
    {
        private ThreadStart work;
        private Label labelMessage = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private bool closeRequested;
        private object sync = new object();

        public WaitingForm(ThreadStart work)
        {
            this.work = work;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 80);
            Text = Common.GetApplicationTitle();
            labelMessage.SetBounds(12, 12, 316, 20);
            progressBar.SetBounds(12, 42, 316, 18);
            progressBar.Style = ProgressBarStyle.Marquee;
            Controls.Add(labelMessage);
            Controls.Add(progressBar);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The worker gets argument when it starts.
        /// </summary>
        public WaitingForm(ParameterizedThreadStart work, object argument)
            : this(delegate { work(argument); })
        {
        }

        public string Message
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        /// <summary>
        /// Starts the worker once the box is shown; a worker that ended before stays closed.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lock (sync)
            {
                if (closeRequested)
                {
                    Close();
                    return;
                }
            }
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Closes the box from any thread.
        /// </summary>
        public void SafeClose()
        {
            lock (sync)
            {
                closeRequested = true;
                if (IsHandleCreated)
                    BeginInvoke(new MethodInvoker(Close));
            }
        }
    }
}
