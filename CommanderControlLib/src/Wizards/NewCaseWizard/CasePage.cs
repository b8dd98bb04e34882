/*
 * Shows a page with a case-name row, a folder row with a folder browser, and a red error label.
 * CanLeave runs its checks in a fixed order and shows only the first failure; it clears the label
 * once all checks pass. FillData stores the trimmed name and builds the case file path from the
 * folder, the name and the ".cemx" extension. Folder lets other code preset or read the folder
 * text as typed.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewCaseWizard
{
    /// <summary>
    /// Asks for the case's name and the folder it is made in. An empty name, or one a file may
    /// not bear, keeps the wizard on the page.
    /// </summary>
    public class CasePage : BaseWizardPage
    {
        private TextBox textBoxName = new TextBox();
        private TextBox textBoxFolder = new TextBox();
        private Label labelError = new Label();

        public CasePage()
        {
            Title = Common.ResourceManager.GetHeader("NewCaseWizard.CasePage.Title");
            AddRow(0, "NewCaseWizard.CasePage.labelName", textBoxName);
            AddRow(1, "NewCaseWizard.CasePage.labelFolder", textBoxFolder);
            Button browse = new Button();
            browse.Text = "...";
            // Placed beside the folder box, which row 1 puts at y 96.
            browse.SetBounds(378, 95, 30, 22);
            browse.Click += delegate
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.SelectedPath = textBoxFolder.Text;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        textBoxFolder.Text = dialog.SelectedPath;
                }
            };
            // Sits below both rows; row 1's box ends near y 116.
            labelError.SetBounds(12, 140, 400, 36);
            labelError.ForeColor = Color.Red;
            Controls.AddRange(new Control[] { browse, labelError });
        }

        private void AddRow(int row, string header, TextBox textBox)
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader(header);
            label.SetBounds(12, 20 + row * 56, 400, 18);
            textBox.SetBounds(12, 40 + row * 56, 360, 20);
            Controls.AddRange(new Control[] { label, textBox });
        }

        /// <summary>
        /// The folder the case is made in.
        /// </summary>
        public string Folder
        {
            // Returns the raw text, untrimmed, unlike FillData.
            get { return textBoxFolder.Text; }
            set { textBoxFolder.Text = value; }
        }

        public override bool CanLeave()
        {
            string name = textBoxName.Text.Trim();
            string message = null;
            // The first failing check wins; e.g. an empty name with an empty folder reports only
            // NoCaseName.
            if (name.Length == 0)
                message = "NewCaseWizard.NoCaseName";
            else if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                message = "NewCaseWizard.WrongCaseName";
            else if (textBoxFolder.Text.Trim().Length == 0)
                message = "NewCaseWizard.NoCaseFolder";
            // An empty text on success removes a message left by an earlier failed attempt.
            labelError.Text = message == null ? "" : Common.ResourceManager.GetMessage(message);
            return message == null;
        }

        public override void FillData(BaseWizard wizard)
        {
            NewCaseWizard newCaseWizard = (NewCaseWizard)wizard;
            newCaseWizard.CaseInfo.CaseName = textBoxName.Text.Trim();
            // E.g. folder "C:\Cases " and name "Theft" give "C:\Cases\Theft.cemx" once the folder
            // is trimmed.
            newCaseWizard.SetCasePath(Path.Combine(textBoxFolder.Text.Trim(), newCaseWizard.CaseInfo.CaseName + ".cemx"));
        }
    }
}
