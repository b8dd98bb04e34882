/*
 * Exercises exporting through the wizard, the explorer's export event and the acquire form. All
 * tests share one evidence fixture, which xUnit creates once for the whole class. The constructor
 * reads the fixture's evidence source so its children can be indexed. Export hooks an
 * ExportEventProcessor to a throwaway main form, raises the export and answers the folder dialog
 * from a timer. WaitForTask then polls the task pool's completed tasks until one matches the
 * destination. Because the fixture is shared, each test writes into its own subfolder of the
 * evidence folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards.NewWizard;
using CommanderControlLib.Wizards.NewWizard.ExportWizard;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using UI = CommanderControlLib.Common;

namespace Security.Tests
{
    /// <summary>
    /// Exporting: the export wizard's pages and the checks that keep it on its first page; the
    /// export of a file, of a selection and of the checked evidence through the explorer's export
    /// event, and the acquiring of the evidence source, each copied by the engine to a folder.
    /// </summary>
    public class CommanderExportTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        private LanneTraStorageNodesTests.Evidence evidence;
        private INode source;

        public CommanderExportTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            this.evidence = evidence;
            // The evidence source is the mount point's first child. Read fills its Nodes, which
            // the tests index as Nodes[0] and Nodes[1].
            source = evidence.MountPoint.Nodes[0];
            source.Read();
        }

        private static T Field<T>(object owner, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Next(WizardBase wizard)
        {
            // Next is private on WizardBase and takes no arguments. It moves forward only if the
            // current page's checks pass.
            typeof(WizardBase).GetMethod("Next", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, null);
        }

        [Fact]
        public void ExportWizardShowsSourceSettingsAndFiltersAndKeepsAnEmptyOrWrongSourceOrDestination()
        {
            List<Exception> errors = new List<Exception>();
            // Errors sent to the static ProcessException event are collected here instead of being
            // shown, and the handler is removed in finally.
            LanneTra.Model.ProcessExceptionDelegate onError = errors.Add;
            UI.ExplorerManager.ProcessException += onError;
            try
            {
                WalkTheExportWizard();
            }
            finally
            {
                UI.ExplorerManager.ProcessException -= onError;
            }
            Assert.Empty(errors);
        }

        private void WalkTheExportWizard()
        {
            using (ExportWizard wizard = new ExportWizard(null, new INodeCollection(source), null, null))
            {
                List<BasePage> pages = Field<List<BasePage>>(wizard, typeof(WizardBase), "pages");
                // The wizard has exactly these three pages, in this order.
                Assert.Equal(new[] { typeof(SourcePage), typeof(SettingsPage), typeof(FiltersPage) }, pages.ConvertAll(p => p.GetType()));
                // A folder evidence holds no mail storage to choose.
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoSource"), Field<Label>(pages[0], typeof(SourcePage), "labelError").Text);
            }

            string folder = Path.Combine(evidence.Folder, "out");
            // This wizard is built from a list of URLs instead of a node collection.
            using (ExportWizard wizard = new ExportWizard(null, new List<string> { "emx://Case/Evidence/box" }))
            {
                SourcePage page = wizard.SourcePage;
                Label error = Field<Label>(page, typeof(SourcePage), "labelError");
                // The stand-in engine's one export plugin writes .eml files, the format chosen first.
                Assert.Equal(ExportOutputFormat.EML, wizard.OutputFormat);

                // PST writes one file. An empty destination gives NoDestination, and a bare folder
                // gives WrongDestination while the wizard stays on page 0.
                wizard.OutputFormat = ExportOutputFormat.PST;
                page.DestinationPath = "";
                Next(wizard);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoDestination"), error.Text);
                page.DestinationPath = folder;
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.WrongDestination"), error.Text);

                // A path to a .pst file passes the check: the wizard moves to page 1, takes the
                // path as its Path and clears the error.
                page.DestinationPath = Path.Combine(folder, "box.pst");
                Next(wizard);
                Assert.Equal(1, wizard.CurrentPage);
                Assert.Equal(Path.Combine(folder, "box.pst"), wizard.Path);
                Assert.Equal("", error.Text);

                // A format writing many files takes a folder, not a file.
                wizard.OutputFormat = ExportOutputFormat.EML;
                page.DestinationPath = Path.Combine(evidence.Folder, "src", "a.txt");
                Assert.False(page.CheckDestinationPath(false));
                page.DestinationPath = folder;
                Assert.True(page.CheckDestinationPath(false));
            }
        }

        /// <summary>
        /// Runs the export the explorer is asked for, answering the folder dialog it opens: OK with
        /// no folder first, which must keep the dialog open, then OK with the folder given.
        /// </summary>
        private static void Export(INode parent, INodeCollection nodes, string folder)
        {
            // The folder is created first so that the dialog is given a folder that already
            // exists.
            Directory.CreateDirectory(folder);
            using (Form main = new Form())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer())
            {
                // The processor subscribes to the explorer's events on Hook and is unhooked in
                // finally, so later exports do not reach it.
                ExportEventProcessor processor = new ExportEventProcessor(main, new DockPanel());
                processor.Hook();
                int clicks = 0;
                answer.Interval = 100;
                answer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        RecursiveForm dialog = form as RecursiveForm;
                        if (dialog != null && dialog.Visible)
                        {
                            // The first tick sends an empty path and every later tick sends the
                            // folder. Only one dialog is answered per tick, and the counter
                            // records how many answers were given.
                            dialog.SelectedPath = clicks++ == 0 ? "" : folder;
                            ((Button)dialog.AcceptButton).PerformClick();
                            return;
                        }
                    }
                };
                answer.Start();
                try
                {
                    // This call returns only after the dialog has been answered, because the timer
                    // keeps ticking while the dialog pumps messages.
                    UI.ExplorerManager.OnExportData(parent, nodes);
                }
                finally
                {
                    answer.Stop();
                    processor.Unhook();
                }
                // Exactly two clicks show that the empty path kept the dialog open and the folder
                // closed it.
                Assert.Equal(2, clicks);
            }
        }

        /// <summary>
        /// Waits until the pool has finished the task writing to the folder given.
        /// </summary>
        private static void WaitForTask(string destination)
        {
            bool done = false;
            // A task counts only if its destination equals the given string exactly, so tasks from
            // other tests that write elsewhere never end the wait.
            TaskCollectionWithFilterDelegate find = delegate(IEnumerable<ITask> found, ITaskFilter filter)
            {
                foreach (ITask t in found)
                    done |= t.Info.Destination == destination;
            };
            // The wait polls at most 200 times, 50 ms apart, which is about ten seconds before the
            // assert fails.
            for (int i = 0; i < 200 && !done; i++)
            {
                Thread.Sleep(50);
                LanneTra.Model.Model.MainModel.TaskPool.CompletedTasksInterlockedAccess(find, null);
            }
            Assert.True(done);
        }

        [Fact]
        public void ExportingAFileOfAFolderEvidenceCopiesItToTheChosenFolder()
        {
            string folder = Path.Combine(evidence.Folder, "exported");
            // The child at index 1 is a.txt, and the assert below confirms it before the export.
            INode file = source.Nodes[1];
            Assert.Equal("a.txt", file.Name);
            Export(file, new INodeCollection(file), folder);
            // The chosen folder is remembered as Config.AcquiringFolder.
            Assert.Equal(folder, UI.Config.AcquiringFolder);
            // When a single file is exported, the task's destination is the file path itself, not
            // the folder.
            WaitForTask(Path.Combine(folder, "a.txt"));
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "a.txt")));
        }

        [Fact]
        public void ExportingAFolderAndAFileOfTheEvidenceRootCopiesThemAlone()
        {
            string folder = Path.Combine(evidence.Folder, "selection");
            // Exporting a file also writes an .MD5 file next to it. GetFiles lists files only, so
            // the folder's content is checked separately below.
            Export(null, new INodeCollection(new[] { source.Nodes[0], source.Nodes[1] }), folder);
            WaitForTask(folder);
            string[] files = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
            Array.Sort(files);
            Assert.Equal(new[] { "a.txt", "a.txt.MD5" }, files);
            Assert.Equal("d", File.ReadAllText(Path.Combine(folder, "b-folder", "d.txt")));
        }

        [Fact]
        public void ExportCheckedCopiesTheCheckedEvidenceWithItsNamesAndBytes()
        {
            string folder = Path.Combine(evidence.Folder, "checked");
            // Every node under the mount point is checked so that a null node list exports the
            // checked evidence. The checks are cleared in finally because the fixture is shared.
            evidence.MountPoint.UpdateChecks(true);
            try
            {
                Export(null, null, folder);
            }
            finally
            {
                evidence.MountPoint.UpdateChecks(false);
            }
            WaitForTask(folder);
            // The export keeps the evidence's "src" folder and the names inside it, and every
            // file's text must match its source.
            foreach (string name in new[] { "a.txt", "c.log", Path.Combine("b-folder", "d.txt") })
                Assert.Equal(File.ReadAllText(Path.Combine(evidence.Folder, "src", name)), File.ReadAllText(Path.Combine(folder, "src", name)));
        }

        [Fact]
        public void AcquiringTheEvidenceSourceCopiesTheWholeEvidence()
        {
            string folder = Path.Combine(evidence.Folder, "acquired");
            Directory.CreateDirectory(folder);
            using (AcquireEvidenceSourceForm form = new AcquireEvidenceSourceForm())
            {
                // The evidence list offers the fixture's evidence by name as its first item.
                CheckedListBox list = Field<CheckedListBox>(form, typeof(AcquireEvidenceSourceForm), "listEvidences");
                Assert.Equal("Evidence", list.GetItemText(list.Items[0]));
                form.Show();
                Field<TextBox>(form, typeof(AcquireEvidenceSourceForm), "textBoxPath").Text = folder;
                ((Button)form.AcceptButton).PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            WaitForTask(folder);
            // The whole evidence is copied, including the nested folder under "src".
            Assert.Equal("d", File.ReadAllText(Path.Combine(folder, "src", "b-folder", "d.txt")));
        }
    }
}
