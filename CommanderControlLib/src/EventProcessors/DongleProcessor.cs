using System;
using System.Windows.Forms;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// Answers the model's licence dongle callbacks: a lost dongle is reported, a forced close
    /// closes the main form. Nothing here grants a licence.
    /// </summary>
    public class DongleProcessor
    {
        private Form parentForm;
        private bool forceDongleClose;

        public DongleProcessor(Form parentForm, ref bool appClosed)
        {
            this.parentForm = parentForm;
        }

        /// <summary>
        /// Set once the dongle has forced the application to close; the main form then closes
        /// without asking.
        /// </summary>
        public bool ForceDongleClose
        {
            get { return forceDongleClose; }
        }

        /// <summary>
        /// The dongle is not found; the application closes after the given seconds.
        /// </summary>
        public void DongleFail(int seconds)
        {
            Invoke(delegate
            {
                MessageBox.Show(parentForm, String.Format("The licence dongle is not found. The application will be closed in {0} seconds.", seconds),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            });
        }

        public void DongleForceClose()
        {
            forceDongleClose = true;
            Invoke(delegate { parentForm.Close(); });
        }

        /// <summary>
        /// The dongle is back; the close stays in force once it was forced.
        /// </summary>
        public void DongleFound()
        {
        }

        private void Invoke(MethodInvoker method)
        {
            if (parentForm.InvokeRequired)
                parentForm.BeginInvoke(method);
            else
                method();
        }
    }
}
