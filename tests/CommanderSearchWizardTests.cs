/*
 * Drives the search wizard through reflection. Private fields such as the page list and the source
 * page's text boxes are read so a test can type into them, and the wizard's non-public Next is
 * called in place of a button click. The first two tests check the source page's validation and
 * the options the pages write back to the wizard. The last two walk the wizard to its processing
 * page with Run, then poll its private searchFinished flag while pumping window messages. Each
 * test makes its own temp folder, disposes the wizard and only then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Wizards.NewWizard;
using CommanderControlLib.Wizards.SearchWizard;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The search wizard as the main window's search button opens it: the order of its pages,
    /// the checks that keep it on the source page, the options its pages hand on, and a run of
    /// its tasks over a folder.
    /// </summary>
    public class CommanderSearchWizardTests
    {
        /// <summary>
        /// Reads a private instance field declared on the given type. The type is passed in because
        /// reflection on a derived type does not return a base class's private fields, so a field
        /// such as pages must be looked up on WizardBase. A wrong name makes GetField return null,
        /// and the call then throws.
        /// </summary>
        private static T Field<T>(object owner, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Next(SearchWizard wizard)
        {
            // Calls WizardBase's non-public Next on the wizard. As the tests show, the page index
            // only moves when the current page accepts its input.
            typeof(WizardBase).GetMethod("Next", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, null);
        }

        private static string NewFolder()
        {
            // A GUID in the name keeps each test's folder apart, so tests running side by side
            // never share or delete each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "swizard_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void SearchWizardRefusesAnEmptyOrWrongSourceOrDestinationAndTakesTheFolder()
        {
            TestModel.Start();
            string source = NewFolder();
            using (SearchWizard wizard = new SearchWizard(false))
            {
                List<BasePage> pages = Field<List<BasePage>>(wizard, typeof(WizardBase), "pages");
                // Four pages in this order: source, the export wizard's filters page, common
                // options and processing. This order is why the processing page is index 3 in Run.
                Assert.Equal(new[] { typeof(SourcePage), typeof(CommanderControlLib.Wizards.NewWizard.ExportWizard.FiltersPage), typeof(CommonPage), typeof(ProcessingPage) },
                    pages.ConvertAll(p => p.GetType()).ToArray());
                TextBox textBoxSource = Field<TextBox>(pages[0], typeof(SourcePage), "textBoxSource");
                TextBox textBoxDestination = Field<TextBox>(pages[0], typeof(SourcePage), "textBoxDestination");
                Label labelError = Field<Label>(pages[0], typeof(SourcePage), "labelError");

                // A source made only of a space is refused: the wizard stays on page 0 and the
                // error label gets text.
                textBoxSource.Text = " ";
                textBoxDestination.Text = Path.Combine(source, "out");
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.NotEqual("", labelError.Text);

                // A source path that does not exist is refused the same way.
                textBoxSource.Text = Path.Combine(source, "missing");
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);

                textBoxSource.Text = source;
                // An empty destination is refused even when the source is valid.
                textBoxDestination.Text = "";
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);

                // The destination need not exist yet, since out is never created. The page still
                // advances to index 1, clears the error, and writes one recursive folder source
                // and the output path into the wizard's public fields.
                textBoxDestination.Text = Path.Combine(source, "out");
                Next(wizard);
                Assert.Equal(1, wizard.CurrentPage);
                Assert.Equal("", labelError.Text);
                Assert.Single(wizard.sourcePathes);
                Assert.Equal(source, wizard.sourcePathes[0].sourcePath);
                Assert.Equal(SourceItem.SourceType.Folder, wizard.sourcePathes[0].sourceType);
                Assert.True(wizard.recursiveSource);
                Assert.Equal(Path.Combine(source, "out"), wizard.outputPath);
            }
            // The folder is removed only after the using block has disposed the wizard.
            Directory.Delete(source, true);
        }

        [Fact]
        public void SearchWizardOffersToOpenTheResultOnlyForFormatsTheProgramOpensAndHandsOnTheCommonOptions()
        {
            TestModel.Start();
            using (SearchWizard wizard = new SearchWizard(false))
            {
                List<BasePage> pages = Field<List<BasePage>>(wizard, typeof(WizardBase), "pages");
                ComboBox format = Field<ComboBox>(pages[0], typeof(SourcePage), "comboBoxOutputFormat");
                CheckBox openResult = Field<CheckBox>(pages[2], typeof(CommonPage), "cbOpenResult");
                CheckBox closeEmx = Field<CheckBox>(pages[2], typeof(CommonPage), "cbCloseEmx");

                // A selected format reaches wizard.outputFormat at once, with no Next. HTML leaves
                // the open-result box disabled, while PST enables it.
                format.SelectedItem = ExportOutputFormat.HTML;
                Assert.Equal(ExportOutputFormat.HTML, wizard.outputFormat);
                Assert.False(openResult.Enabled);
                format.SelectedItem = ExportOutputFormat.PST;
                Assert.True(openResult.Enabled);

                // closing the program and opening the result in it exclude each other
                openResult.Checked = true;
                Assert.False(closeEmx.Enabled);
                // The common page's boxes reach the wizard only when FillData runs, so it is
                // called before skipErrors, openResult and closeEmx are read. cbContinueOnError
                // maps to skipErrors.
                Field<CheckBox>(pages[2], typeof(CommonPage), "cbContinueOnError").Checked = true;
                pages[2].FillData();
                Assert.True(wizard.skipErrors);
                Assert.True(wizard.openResult);
                Assert.False(wizard.closeEmx);
            }
        }

        /// <summary>
        /// Gives the wizard its source and destination, walks it to its processing page and waits
        /// until the search has ended there.
        /// </summary>
        private static List<BasePage> Run(SearchWizard wizard, string source, string destination)
        {
            List<BasePage> pages = Field<List<BasePage>>(wizard, typeof(WizardBase), "pages");
            Field<TextBox>(pages[0], typeof(SourcePage), "textBoxSource").Text = source;
            Field<TextBox>(pages[0], typeof(SourcePage), "textBoxDestination").Text = destination;
            // The wizard is shown before the three Next calls. They go from source to filters to
            // common and land on processing at index 3.
            wizard.Show();
            Next(wizard);
            Next(wizard);
            Next(wizard);
            Assert.Equal(3, wizard.CurrentPage);

            // Polls the private searchFinished flag for at most 60 seconds. Between 50 ms sleeps,
            // DoEvents handles the messages queued for the form while the test waits.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!Field<bool>(wizard, typeof(SearchWizard), "searchFinished") && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // One more pump after the loop handles messages posted just before the flag was set,
            // so the task list is current when the caller reads it. If the deadline passed
            // instead, the assertion below fails.
            Application.DoEvents();
            Assert.True(Field<bool>(wizard, typeof(SearchWizard), "searchFinished"));
            return pages;
        }

        [Fact]
        public void SearchWizardScansAFileWithNothingToMountAndEndsWithAWarning()
        {
            TestModel.Start();
            string source = NewFolder();
            File.WriteAllText(Path.Combine(source, "note.txt"), "nothing to mount");
            using (SearchWizard wizard = new SearchWizard(false))
            {
                // a text file is no mail store: no source is mounted
                List<BasePage> pages = Run(wizard, Path.Combine(source, "note.txt"), Path.Combine(source, "out"));
                // For this run searchResult stays false, and the single task row carries the
                // warning icon.
                Assert.False(Field<bool>(wizard, typeof(SearchWizard), "searchResult"));
                ListView tasks = Field<ListView>(pages[3], typeof(ProcessingPage), "lwTaskView");
                // the row's icon is the status: Warning, the last of the six
                Assert.Equal(5, tasks.Items[0].ImageIndex);
                wizard.Close();
            }
            Directory.Delete(source, true);
        }

        [Fact]
        public void SearchWizardExportsTheMessagesOfAFolderThatHoldTheWordAndNoOther()
        {
            TestModel.Start();
            // Three mail files go under source/mail. Messages a and c mention zebrafish and b does
            // not, so the filter keeps two.
            string source = NewFolder(), mail = Path.Combine(source, "mail"), output = Path.Combine(source, "out");
            Directory.CreateDirectory(mail);
            foreach (string name in new[] { "a", "b", "c" })
                File.WriteAllText(Path.Combine(mail, name + ".eml"), "From: ann@example.org\r\nSubject: " + name + "\r\n\r\n"
                    + (name == "b" ? "Lunch at noon?" : "The zebrafish hatched."));
            using (SearchWizard wizard = new SearchWizard(false))
            {
                BasePage filters = Field<List<BasePage>>(wizard, typeof(WizardBase), "pages")[1];
                Type filtersType = typeof(CommanderControlLib.Wizards.NewWizard.ExportWizard.FiltersPage);
                // Filtering is switched on in the filters page, and the boolean search box is
                // given one word.
                Field<CheckBox>(filters, filtersType, "cbUseFilters").Checked = true;
                Field<CommanderControlLib.Controls.BooleanSearchTextBox>(filters, filtersType, "booleanSearchTextBox").Text = "zebrafish";

                // the scan queues the folder with the mail plugin of the detectors' plugin map; the export keeps the matches
                List<BasePage> pages = Run(wizard, mail, output);
                Assert.True(Field<bool>(wizard, typeof(SearchWizard), "searchResult"));
                // The found count is compared as the string the processing page holds: two of the
                // three messages match.
                Assert.Equal("2", Field<string>(pages[3], typeof(ProcessingPage), "foundItemsCount"));
                // Exported files are gathered from every subfolder under the output and sorted,
                // because GetFiles gives no set order. b.eml is absent because its body lacks the
                // word.
                string[] exported = Array.ConvertAll(Directory.GetFiles(output, "*.eml", SearchOption.AllDirectories), Path.GetFileName);
                Array.Sort(exported);
                Assert.Equal(new[] { "a.eml", "c.eml" }, exported);
                wizard.Close();
            }
            Directory.Delete(source, true);
        }
    }
}
