using System.Windows.Forms;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// This hosts a NumericUpDown so that it can sit on a ToolStrip.
    /// </summary>
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        //Call the base constructor passing in a NumericUpDown instance.
        public ToolStripNumericUpDown()
            : base(new NumericUpDown())
        {
        }

        //Expose the base Control as the actual type.
        public NumericUpDown NumericUpDownControl
        {
            // This is never null while Control is the NumericUpDown passed to the constructor.
            get { return Control as NumericUpDown; }
        }
    }
}
