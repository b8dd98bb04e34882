/*
 * Offers two radio buttons and reports the choice through Source. Source maps a checked file
 * button to ssFile and anything else to ssFolder, which is right because only two buttons exist.
 */
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks whether the evidence to add is a file or a folder.
    /// </summary>
    public class SelectSourceForm : Form
    {
        public enum SourceType
        {
            ssFile,
            ssFolder
        }

        private RadioButton radioFile = new RadioButton();
        private RadioButton radioFolder = new RadioButton();

        public SelectSourceForm()
        {
            Text = Common.ResourceManager.GetHeader("SelectSourceForm.Title");
            radioFile.Text = Common.ResourceManager.GetHeader("SelectSourceForm.radioFile");
            radioFolder.Text = Common.ResourceManager.GetHeader("SelectSourceForm.radioFolder");
            radioFile.SetBounds(12, 12, 260, 20);
            radioFolder.SetBounds(12, 36, 260, 20);
            // Buttons in the same container are exclusive, so checking File here makes it the
            // answer when the user changes nothing.
            radioFile.Checked = true;
            Controls.Add(radioFile);
            Controls.Add(radioFolder);
            DialogLayout.Build(this, 284, 56, true);
            Common.SetCommonFormOptions(this);
        }

        public SourceType Source
        {
            get { return radioFile.Checked ? SourceType.ssFile : SourceType.ssFolder; }
        }
    }
}
