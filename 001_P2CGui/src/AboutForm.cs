using System;
using System.Drawing;
using System.Windows.Forms;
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
            Button buttonOK = new Button();
            buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(273, 104, 75, 23);
            Controls.Add(label);
            Controls.Add(buttonOK);
            AcceptButton = CancelButton = buttonOK;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 139);
        }
    }
}
