/*
 * Builds a hash-import page with a source-file row and, only when the default database path for
 * the wizard type is empty, a database row. Each row is a label, a text box and a "..." button
 * whose dialog starts from the box's text and writes the chosen name back on OK. FillData then
 * copies the trimmed texts into the HashWizard.
 */
using System;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.HashWizard
{
    /// <summary>
    /// Asks for the file to import and for the database to import it into; the database is asked
    /// for only while no default database is set.
    /// </summary>
    public class MainPage : BaseWizardPage
    {
        private TextBox textBoxSource = new TextBox();
        private TextBox textBoxDatabase = new TextBox();

        public MainPage(WizardType type)
        {
            Title = Common.ResourceManager.GetHeader("HashWizard.MainPage.Title");
            // NIST uses the NIST default; every other type uses the Wetstone default.
            bool hasDatabase = (type == WizardType.NIST ? Common.Config.DefaultNistDatabase.Path : Common.Config.DefaultWetstoneDatabase.Path).Length > 0;
            AddPathRow(0, "HashWizard.MainPage.labelSource", textBoxSource, false);
            if (!hasDatabase)
                AddPathRow(1, "HashWizard.MainPage.labelDatabase", textBoxDatabase, true);
        }

        private void AddPathRow(int row, string header, TextBox textBox, bool save)
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader(header);
            // Rows are 56 pixels apart; row 1 puts its label at y 76 and its box at y 96.
            label.SetBounds(12, 20 + row * 56, 400, 18);
            textBox.SetBounds(12, 40 + row * 56, 360, 20);
            Button browse = new Button();
            browse.Text = "...";
            browse.SetBounds(378, 39, 30, 22);
            // Overrides the top set just above, so the button lines up with its row's box (y 95
            // for row 1).
            browse.Top = 39 + row * 56;
            browse.Click += delegate
            {
                // The database row passes save as true, so a database file that does not exist yet
                // can be named.
                FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
                using (dialog)
                {
                    dialog.FileName = textBox.Text;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        textBox.Text = dialog.FileName;
                }
            };
            Controls.AddRange(new Control[] { label, textBox, browse });
        }

        /// <summary>
        /// A database left empty keeps the default database.
        /// </summary>
        public override void FillData(BaseWizard wizard)
        {
            HashWizard hashWizard = (HashWizard)wizard;
            hashWizard.SourcePath = textBoxSource.Text.Trim();
            // When the database row is never added, its box stays empty, so DatabasePath is never
            // set.
            if (textBoxDatabase.Text.Trim().Length > 0)
                hashWizard.DatabasePath = textBoxDatabase.Text.Trim();
        }
    }
}
