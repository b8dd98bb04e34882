using System.Windows.Forms;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Text box that explains what it takes in a tip shown over it.
    /// </summary>
    public class HintTextBox : TextBox
    {
        private ToolTip toolTip = new ToolTip();
        private string hintText = "";

        public string HintText
        {
            get { return hintText; }
            set
            {
                hintText = value;
                toolTip.SetToolTip(this, value);
            }
        }
    }
}
