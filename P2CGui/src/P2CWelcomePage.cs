using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace P2CGui
{
    /// <summary>
    /// The document shown at start when no case is opened.
    /// </summary>
    public class P2CWelcomePage : DockContent
    {
        public P2CWelcomePage()
        {
            Text = Common.ResourceManager.GetHeader("WelcomePage");
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label.Text = CommanderControlLib.Common.GetApplicationTitle();
            Controls.Add(label);
        }
    }
}
