using System.Windows.Forms;

namespace CommanderControlLib.Wizards.Base
{
    /// <summary>
    /// An opening or closing page of a wizard, with the program's picture at its left.
    /// </summary>
    public class CompletionPage : BaseWizardPage
    {
        public CompletionPage()
        {
            PictureBox picture = new PictureBox();
            picture.SetBounds(0, 0, 164, 300);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Image = Common.GetApplicationBigImage();
            Controls.Add(picture);
        }
    }
}
