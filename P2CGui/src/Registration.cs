using System;
using System.Windows.Forms;
using CommanderControlLib.Forms;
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
        /// The Help menu, its one caller, passes false for atStart, which changes nothing here.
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
                form.Controls.AddRange(new Control[] { labelId, textBoxKey });
                DialogLayout.Build(form, 420, 60, true);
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
