using System;
using System.Drawing;
using System.Windows.Forms;
using LanneTra.NativeWrappers;

namespace P2CGui
{
    /// <summary>
    /// Registers the program with a licence key the user enters.
    /// </summary>
    public static class Registration
    {
        /// <summary>
        /// Shows the hardware id and asks for a key, which the licence library installs. Returns
        /// whether the licence is valid afterwards; registered tells whether the key was installed.
        /// atStart: shown by the start instead of the Help menu, so Cancel reads Exit.
        /// </summary>
        public static bool ShowLicenseWizard(bool atStart, out bool registered)
        {
            registered = false;
            using (Form form = new Form())
            {
                form.Text = Common.ResourceManager.GetHeader("Register.Title");
                Label labelId = new Label();
                labelId.SetBounds(12, 12, 396, 20);
                labelId.Text = Common.ResourceManager.GetHeader("Register.HardwareId") + " " + LicenseInfo.GetHardwareId();
                TextBox textBoxKey = new TextBox();
                textBoxKey.SetBounds(12, 40, 396, 20);
                Button buttonOK = new Button();
                buttonOK.Text = Common.ResourceManager.GetHeader("OK");
                buttonOK.DialogResult = DialogResult.OK;
                buttonOK.SetBounds(252, 72, 75, 23);
                Button buttonCancel = new Button();
                buttonCancel.Text = Common.ResourceManager.GetHeader(atStart ? "Exit" : "Cancel");
                buttonCancel.DialogResult = DialogResult.Cancel;
                buttonCancel.SetBounds(333, 72, 75, 23);
                form.Controls.AddRange(new Control[] { labelId, textBoxKey, buttonOK, buttonCancel });
                form.AcceptButton = buttonOK;
                form.CancelButton = buttonCancel;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(420, 107);
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                registered = LicenseInfo.InstallSmartKey(textBoxKey.Text.Trim());
                if (!registered)
                {
                    MessageBox.Show(Common.ResourceManager.GetMessage("Register.KeyCorrupted"),
                        Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            return LicenseInfo.LicenseValid;
        }
    }
}
