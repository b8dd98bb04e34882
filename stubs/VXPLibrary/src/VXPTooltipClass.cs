// Stand-in for the VXPLibrary ActiveX tooltip (VXPTooltipClass): a WinForms ToolTip shown over the active form.
using System.Drawing;
using System.Windows.Forms;

namespace VXPLibrary
{
    /// <summary>
    /// Shows the plain text of its HTML in a WinForms ToolTip at a screen point of the active form.
    /// </summary>
    public class VXPTooltipClass : VXPTooltip
    {
        private readonly ToolTip toolTip = new ToolTip();
        private readonly VXPHtml htmlContent = new VXPHtml();
        private Form owner;
        private int fadeHide;
        private int fadeShow;

        public VXPTooltipTheme Theme { get; set; }

        public int FadeHide
        {
            get { return fadeHide; }
            set { fadeHide = value; toolTip.UseFading = fadeShow > 0 || fadeHide > 0; }
        }

        public int FadeShow
        {
            get { return fadeShow; }
            set { fadeShow = value; toolTip.UseFading = fadeShow > 0 || fadeHide > 0; }
        }

        public bool Autohide { get; set; }

        public VXPHtml html
        {
            get { return htmlContent; }
        }

        /// <summary>
        /// With no active form there is nothing to place the tooltip on, and nothing is shown.
        /// </summary>
        public void ShowAt(short x, short y)
        {
            Hide(true);
            owner = Form.ActiveForm;
            if (owner == null)
                return;
            Point point = owner.PointToClient(new Point(x, y));
            if (Autohide)
                toolTip.Show(htmlContent.Text, owner, point, toolTip.AutoPopDelay);
            else
                toolTip.Show(htmlContent.Text, owner, point);
        }

        public void Hide(bool immediately)
        {
            if (owner != null)
            {
                toolTip.Hide(owner);
                owner = null;
            }
        }

        public void Destroy()
        {
            Hide(true);
            toolTip.Dispose();
        }
    }
}
