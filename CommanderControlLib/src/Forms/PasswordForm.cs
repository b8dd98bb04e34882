/*
 * Builds a dialog with a label and a text box that hides what is typed with the system password
 * character. The caller reads the entry from the public textBoxPass field after the dialog closes,
 * since no property wraps it.
 */
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for the password of an image or archive.
    /// </summary>
    public class PasswordForm : Form
    {
        public TextBox textBoxPass = new TextBox();

        public PasswordForm()
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader("PasswordForm.Label");
            label.SetBounds(12, 12, 280, 20);
            textBoxPass.UseSystemPasswordChar = true;
            textBoxPass.SetBounds(12, 36, 280, 20);
            Text = Common.ResourceManager.GetHeader("PasswordForm.Title");
            Controls.Add(label);
            Controls.Add(textBoxPass);
            DialogLayout.Build(this, 304, 56, true);
            Common.SetCommonFormOptions(this);
        }
    }
}
