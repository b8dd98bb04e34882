using System;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using LanneTra.NativeWrappers;

namespace P2CGui
{
    /// <summary>
    /// The program's title and version, and the name and company the licence is registered to.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            string name, company;
            LicenseInfo.GetLicenseInfo(out name, out company);
            Text = Common.ResourceManager.GetHeader("AboutForm.Title");
            Label label = new Label();
            label.SetBounds(12, 12, 336, 80);
            label.Text = CommanderControlLib.Common.GetApplicationTitle() + Environment.NewLine
                + P2CVersionInfo.Version + Environment.NewLine + Environment.NewLine + name + Environment.NewLine + company;
            Controls.Add(label);
            CancelButton = DialogLayout.Build(this, 360, 92, false);
        }
    }
}
