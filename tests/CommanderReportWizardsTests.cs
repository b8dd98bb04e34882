/*
 * Drives the report and file sorting wizards by reflection: Pages reads WizardBase's private page
 * list, Call invokes its private Next or Finish, and Field reads the private controls of a page or
 * wizard. CommanderReportWizardsTests gives each test a fresh case with no bookmarks or evidence
 * in a temp folder of its own, made in the constructor and removed in Dispose after the active
 * case is cleared. CommanderReportTests instead uses a shared folder evidence, sets the reports
 * wizard's choices through its pages, then builds HTML and CSV reports from the wizard's settings
 * and reads back the written file. Finish answers any message box the wizard opens by closing it
 * from a timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommanderControlLib.Wizards.NewWizard;
using CommanderControlLib.Wizards.NewWizard.FileSortingWizard;
using CommanderControlLib.Wizards.NewWizard.ReportsWizard;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.Reports;
using LanneTra.Tasks.Storage;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The wizards that set up a report of the case and a file sorting: the order of their pages,
    /// the pages they pass over, the checks that keep them open, and the options they hand on.
    /// </summary>
    public class CommanderReportWizardsTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test class instance, so runs never share case or report files.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-reports-" + Guid.NewGuid().ToString("N"));

        public CommanderReportWizardsTests()
        {
            Directory.CreateDirectory(folder);
            Model model = TestModel.Start();
            CaseInfo info = new CaseInfo();
            info.CaseName = "Reports";
            info.InvestigatorName = "Jane Doe";
            // An empty list of detected file systems, set before the case is created from this
            // info.
            info.VfsDetected = new SerializableList();
            // Replaces the model's active case; Dispose sets it back to null before deleting the
            // folder.
            model.ActiveCase = Case.Create(Path.Combine(folder, "case.emx"), info);
        }

        public void Dispose()
        {
            Model.MainModel.ActiveCase = null;
            // The recursive delete also removes the case file and any report folders the tests
            // made.
            Directory.Delete(folder, true);
        }

        internal static T Field<T>(object owner, string name)
        {
            // Uses the runtime type, so only fields declared on the object's own class can be
            // reached.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        internal static List<BasePage> Pages(WizardBase wizard)
        {
            // This is the wizard's own list, so its indices match CurrentPage.
            return (List<BasePage>)typeof(WizardBase).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
        }

        internal static void Call(WizardBase wizard, string method)
        {
            // The named method must be a non-public instance method taking no arguments.
            typeof(WizardBase).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, null);
        }

        /// <summary>
        /// Finishes the wizard, answering the message it may show.
        /// </summary>
        private static bool Finish(WizardBase wizard)
        {
            // A Windows Forms timer ticks on the UI thread while a message box from OnFinish runs
            // its modal loop, so closing the box lets OnFinish go on and return.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Closes the first form whose type name contains MessageBox, at most one on
                    // each tick.
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        form.Close();
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                return wizard.OnFinish();
            }
            finally
            {
                // Disposed even when OnFinish throws, so no tick outlives the call.
                timer.Dispose();
            }
        }

        [Fact]
        public void ReportsWizardShowsItsPagesInOrderAndPassesOverThoseWithNoEvidence()
        {
            using (ReportsWizard wizard = new ReportsWizard())
            {
                // Twelve pages in this order; the indices used below (3, 5, 9 and 11) refer to it.
                Assert.Equal(new[] { typeof(GeneralOptionsPage), typeof(InvestigatorInformationPage), typeof(BookmarksPage), typeof(FilesystemTypesPage),
                    typeof(FilesPropertiesPage), typeof(MailstorageEvidPage), typeof(ChatDBEvidencesPage), typeof(IEPage), typeof(RegistryPage),
                    typeof(SortedFilesPage), typeof(OthersPage), typeof(SupplementaryFilesPage) },
                    Pages(wizard).ConvertAll(p => p.GetType()));
                Assert.Equal(0, wizard.CurrentPage);
                Call(wizard, "Next");
                Assert.Equal(1, wizard.CurrentPage);
                // The case has no bookmarks and no evidence: the sorted files page is next.
                Call(wizard, "Next");
                Assert.Equal(9, wizard.CurrentPage);

                // The mail report asks for the mail storage page whatever the case holds.
                wizard.ReportType = ReportTypes.HTML_Email;
                // Changing the report type sends the wizard back to page 0.
                wizard.OnReportTypeChanged();
                Assert.Equal(0, wizard.CurrentPage);
                Call(wizard, "Next");
                // Two Nexts go from 0 to 1 and then straight to MailstorageEvidPage at index 5.
                Call(wizard, "Next");
                Assert.Equal(5, wizard.CurrentPage);
            }
        }

        [Fact]
        public void ReportsWizardPagesTakeBackWhatTheUserUndoesBeforeGoingOnAgain()
        {
            using (ReportsWizard wizard = new ReportsWizard())
            {
                FilesystemTypesPage types = (FilesystemTypesPage)Pages(wizard)[3];
                Field<RadioButton>(types, "radioButtonByTypes").Checked = true;
                // FillData reads the radio buttons on every call, so choosing as-it-is again
                // clears FSShowByTypes.
                types.FillData();
                Assert.True(types.FSShowByTypes);
                Field<RadioButton>(types, "radioButtonAsItIs").Checked = true;
                types.FillData();
                Assert.False(types.FSShowByTypes);

                SupplementaryFilesPage files = (SupplementaryFilesPage)Pages(wizard)[11];
                ListBox names = Field<ListBox>(files, "listBoxFileNames");
                names.Items.Add(Path.Combine(folder, "notes.txt"));
                // One name in the list gives one supplementary file, and an emptied list gives
                // null rather than an empty collection.
                files.FillData();
                Assert.Single(wizard.SuppFiles);
                names.Items.Clear();
                files.FillData();
                Assert.Null(wizard.SuppFiles);
            }
        }

        [Fact]
        public void ReportsWizardKeepsOpenWithoutAnExistingFolderAndFillsTheReportOptionsFromItsPages()
        {
            using (ReportsWizard wizard = new ReportsWizard())
            {
                TextBox outputPath = Field<TextBox>(wizard.GeneralOptionsPage, "textBoxOutputPath");
                outputPath.Text = " ";
                // A blank path and a folder that does not exist both make Finish return false,
                // which leaves the wizard open.
                Assert.False(Finish(wizard));
                outputPath.Text = Path.Combine(folder, "missing");
                Assert.False(Finish(wizard));

                // The wizard adds a backslash before making the report's folder in the one chosen.
                string output = Path.Combine(folder, "out");
                Directory.CreateDirectory(output);
                Directory.CreateDirectory(output + "\\");
                outputPath.Text = output;
                // The investigator page starts from the case's investigator name, which the test
                // then replaces.
                Assert.Equal("Jane Doe", Field<TextBox>(wizard.InvestigatorInformationPage, "textBoxInvestigatorName").Text);
                Field<TextBox>(wizard.InvestigatorInformationPage, "textBoxInvestigatorName").Text = "John Roe";
                Field<CheckBox>(wizard.GeneralOptionsPage, "checkBoxIncludeInvInfo").Checked = false;
                MailstorageEvidPage mailPage = Field<MailstorageEvidPage>(wizard, "mailstorageEvidPage");
                CheckedListBox mailProperties = Field<CheckedListBox>(mailPage, "listProperties");
                // Unticks the first mail property and picks the first include button, which the
                // settings then report as Including.All.
                mailProperties.SetItemChecked(0, false);
                Field<RadioButton[]>(mailPage, "includeButtons")[0].Checked = true;

                // With an existing folder Finish succeeds, and OutputPath names a folder that now
                // exists.
                Assert.True(Finish(wizard));
                Assert.True(Directory.Exists(wizard.OutputPath));
                Assert.False(wizard.ReportSettings.IncludeInvInfo);
                Assert.Equal(Including.All, wizard.ReportSettings.IncludeNEMX);
                // Only ticked mail properties reach MailPropertiesToAdd: item 0 is left out and
                // item 1 is kept.
                Assert.DoesNotContain((string)mailProperties.Items[0], wizard.ReportSettings.MailPropertiesToAdd);
                Assert.Contains((string)mailProperties.Items[1], wizard.ReportSettings.MailPropertiesToAdd);
                Assert.Equal("John Roe", wizard.CaseInfo.InvestigatorName);
                // The case keeps its own details unless the page is told to save them.
                Assert.Equal("Jane Doe", Model.MainModel.ActiveCase.Info.InvestigatorName);
            }
        }

        [Fact]
        public void FileSortingWizardAsksTheMainOptionsAndHandsThemOnWithHashing()
        {
            // Built with null, the wizard has a single MainOptionsPage.
            using (FileSortingWizard wizard = new FileSortingWizard(null))
            {
                List<BasePage> pages = Pages(wizard);
                Assert.Equal(new[] { typeof(MainOptionsPage) }, pages.ConvertAll(p => p.GetType()));
                Field<CheckBox>(pages[0], "checkBoxIndexUnknown").Checked = false;
                // Finish sets DialogResult to OK and hands on indexing options in which
                // IndexUnknown follows the unticked box, while MD5 hashing and deep enumeration
                // are on.
                Call(wizard, "Finish");
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                Assert.False(wizard.IndexingOptions.IndexUnknown);
                Assert.True(wizard.IndexingOptions.CalcMD5);
                Assert.True(wizard.IndexingOptions.DeepEnumerate);
            }
        }
    }

    /// <summary>
    /// The HTML report of a case holding a folder evidence, set up in the reports wizard.
    /// </summary>
    public class CommanderReportTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        /// <summary>
        /// The shared folder evidence, into which the report folder is written.
        /// </summary>
        private LanneTraStorageNodesTests.Evidence evidence;

        public CommanderReportTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            this.evidence = evidence;
        }

        [Fact]
        public void HtmlAndCsvReportsOfAllTheFileSystemEvidenceListItsFiles()
        {
            string output = Path.Combine(evidence.Folder, "report");
            Directory.CreateDirectory(output);
            using (ReportsWizard wizard = new ReportsWizard())
            {
                CommanderReportWizardsTests.Field<TextBox>(wizard.GeneralOptionsPage, "textBoxOutputPath").Text = output;
                // Here two Nexts reach FilesystemTypesPage at index 3, as the IsType check below
                // confirms.
                CommanderReportWizardsTests.Call(wizard, "Next");
                CommanderReportWizardsTests.Call(wizard, "Next");
                BasePage page = CommanderReportWizardsTests.Pages(wizard)[wizard.CurrentPage];
                // Include-all makes the file system section list every file of the evidence.
                CommanderReportWizardsTests.Field<RadioButton>(Assert.IsType<FilesystemTypesPage>(page), "radioButtonIncludeAll").Checked = true;
                // Finish is invoked directly, without the message-box timer used in the class
                // above.
                CommanderReportWizardsTests.Call(wizard, "Finish");

                string html = Generate(wizard, wizard.ReportType);
                foreach (string name in new[] { "a.txt", "c.log", "d.txt" })
                    Assert.Contains("<td>Name</td><td>" + name + "</td>", html);
                // The file's own properties meet the report's by their names.
                Assert.Contains("<b>Last modification time</b>: " + DateTime.Now.Year, html);
                // Each file's size in bytes, as Size is ticked.
                Assert.Contains("<b>Size (bytes)</b>: 1</td>", html);

                // The CSV report of the same choices gives the size and the allocated length each under its own header.
                string[] lines = Generate(wizard, ReportTypes.CSV_Text).Split('\n');
                // The header row and the row of a.txt are found by their first cells, and the
                // columns are then located by header text, so the check does not depend on column
                // order.
                List<string> header = new List<string>(Array.Find(lines, l => l.StartsWith("Name\t")).Split('\t'));
                string[] row = Array.Find(lines, l => l.StartsWith("\"a.txt\"\t")).Split('\t');
                // IndexOf gives -1 for a missing header, and indexing the row with it throws,
                // which fails the test.
                Assert.Equal("1", row[header.IndexOf(Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Size"))]);
                Assert.Equal("4096", row[header.IndexOf(Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.AllocatedLength"))]);
            }
        }

        private static string Generate(ReportsWizard wizard, ReportTypes type)
        {
            // Builds a report task of the given type from the wizard's case info, settings and
            // output path, then reads back the whole file it wrote.
            ExtendReportTask task = new ExtendReportTask(type);
            task.Report.InvestigatorInfo = wizard.CaseInfo;
            task.Report.NewReportSettings = wizard.ReportSettings;
            // FilePath starts as the wizard's output folder; it is read as a text file after
            // GenerateReport, so generating must leave it naming the written report.
            task.Report.FilePath = wizard.OutputPath;
            task.Report.P2cVersion = "P2C v.1.0";
            task.Report.GenerateReport();
            return File.ReadAllText(task.Report.FilePath);
        }
    }
}
