using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lays out the small dialogs of the program: fixed border, centred on the parent, with OK
    /// and Cancel at the bottom right.
    /// </summary>
    public static class DialogLayout
    {
        /// <summary>
        /// Sets the dialog style and adds the buttons under contentHeight pixels of content; the
        /// OK button is returned.
        /// </summary>
        public static Button Build(Form form, int width, int contentHeight, bool withCancel)
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ClientSize = new Size(width, contentHeight + 47);
            Button buttonOK = new Button();
            buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(width - (withCancel ? 168 : 87), contentHeight + 12, 75, 23);
            form.AcceptButton = buttonOK;
            form.Controls.Add(buttonOK);
            if (withCancel)
            {
                Button buttonCancel = new Button();
                buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
                buttonCancel.DialogResult = DialogResult.Cancel;
                buttonCancel.SetBounds(width - 87, contentHeight + 12, 75, 23);
                form.CancelButton = buttonCancel;
                form.Controls.Add(buttonCancel);
            }
            return buttonOK;
        }
    }
}
