using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// The program's picture, shown modally while the start-up work runs on a thread of its own;
    /// the box closes itself when the work ends, so ShowDialog returns only after it.
    /// </summary>
    public class SplashForm : Form
    {
        private ThreadStart work;
        private PictureBox pictureBox = new PictureBox();

        public SplashForm(ThreadStart work)
        {
            this.work = work;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 240);
            Text = Common.GetApplicationTitle();
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Image = Common.GetApplicationBigImage();
            Controls.Add(pictureBox);
        }

        /// <summary>
        /// Starts the work once the box is shown and closes the box from the work's thread when it
        /// ends, whether it ended well or not.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Thread thread = new Thread(delegate()
            {
                try
                {
                    work();
                }
                finally
                {
                    BeginInvoke(new MethodInvoker(Close));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
