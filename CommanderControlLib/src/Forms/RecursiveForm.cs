using System;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for the folder to copy to and, when folders are among the items, whether their
    /// contents are copied too. It starts in the last folder copied to and remembers the new one
    /// on OK.
    /// </summary>
    public class RecursiveForm : Form
    {
        /// <summary>
        /// PathOnly asks for the folder alone; PathAndIncludeFolders also for the folders' contents.
        /// </summary>
        public enum RecursiveFormState
        {
            PathOnly,
            PathAndIncludeFolders
        }

        private Label labelPath = new Label();
        private TextBox textBoxPath = new TextBox();
        private Button buttonBrowse = new Button();
        private CheckBox checkBoxRecursive = new CheckBox();
        private RecursiveFormState state;

        public RecursiveForm()
            : this(RecursiveFormState.PathAndIncludeFolders)
        {
        }

        public RecursiveForm(RecursiveFormState state)
        {
            this.state = state;
            Text = Common.ResourceManager.GetHeader("RecursiveForm.Title");
            labelPath.SetBounds(12, 12, 376, 16);
            labelPath.Text = Common.ResourceManager.GetMessage("SelectFolderForExport");
            textBoxPath.SetBounds(12, 32, 295, 20);
            textBoxPath.Text = Common.Config.AcquiringFolder;
            buttonBrowse.SetBounds(313, 30, 75, 23);
            buttonBrowse.Text = Common.ResourceManager.GetHeader("Browse");
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            checkBoxRecursive.SetBounds(12, 60, 376, 20);
            checkBoxRecursive.Text = Common.ResourceManager.GetHeader("RecursiveForm.IncludeFolders");
            checkBoxRecursive.Checked = true;
            checkBoxRecursive.Visible = state == RecursiveFormState.PathAndIncludeFolders;
            Controls.AddRange(new Control[] { labelPath, textBoxPath, buttonBrowse, checkBoxRecursive });
            Button buttonOK = DialogLayout.Build(this, 400, 84, true);
            // Under Mono a dialog result set by the button closes the form before its Click can
            // keep it open, so OK sets the result itself.
            buttonOK.DialogResult = DialogResult.None;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The folder chosen.
        /// </summary>
        public string SelectedPath
        {
            get { return textBoxPath.Text.Trim(); }
            set { textBoxPath.Text = value; }
        }

        /// <summary>
        /// Whether the folders' contents are copied too; true when the form did not ask.
        /// </summary>
        public bool Recursive
        {
            get { return checkBoxRecursive.Checked; }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.SelectedPath = SelectedPath;
                    dlg.Description = labelPath.Text;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        SelectedPath = dlg.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// An empty folder keeps the form open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (SelectedPath.Length == 0)
            {
                textBoxPath.Focus();
                return;
            }
            Common.Config.AcquiringFolder = SelectedPath;
            DialogResult = DialogResult.OK;
        }
    }
}
