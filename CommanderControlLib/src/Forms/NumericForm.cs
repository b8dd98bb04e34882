/*
 * Shows one whole number in a dialog. For SelectPos the number can be edited and the caller reads
 * it back through Value. For ShowResult it is read only and only displayed. The FormType picks the
 * title, the label and whether the box is read only, and the layout and common options are applied
 * after both controls are added.
 */
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for a position in a file to start from, or shows the position reached.
    /// </summary>
    public class NumericForm : Form
    {
        public enum FormType
        {
            SelectPos,
            ShowResult
        }

        private NumericUpDown numericValue = new NumericUpDown();

        public NumericForm(FormType type, long value)
        {
            Label label = new Label();
            label.SetBounds(12, 12, 280, 20);
            numericValue.SetBounds(12, 36, 280, 20);
            // NumericUpDown starts with a Maximum of 100 and throws when Value is set above
            // Maximum, so the limit is raised before the value is assigned.
            numericValue.Maximum = decimal.MaxValue;
            numericValue.Value = value;
            numericValue.ReadOnly = type == FormType.ShowResult;
            // With an increment of zero the up and down arrows leave the number unchanged, so it
            // changes only by typing.
            numericValue.Increment = 0;
            if (type == FormType.SelectPos)
            {
                Text = Common.ResourceManager.GetHeader("NumericForm.SelectPos.Title");
                label.Text = Common.ResourceManager.GetHeader("NumericForm.SelectPos.Label");
            }
            else
            {
                Text = Common.ResourceManager.GetHeader("NumericForm.ShowResult.Title");
                label.Text = Common.ResourceManager.GetHeader("NumericForm.ShowResult.Label");
            }
            Controls.Add(label);
            Controls.Add(numericValue);
            DialogLayout.Build(this, 304, 56, false);
            Common.SetCommonFormOptions(this);
        }

        public long Value
        {
            get { return (long)numericValue.Value; }
        }
    }
}
