using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
    /// Exporting: the export wizard's pages and the checks that keep it on its first page, and the
    /// export of a file of a folder evidence through the explorer's export event.
    /// </summary>
    public class CommanderExportTests : IClassFixture<LanneTraStorageNodesTests.Evidence>
    {
        private LanneTraStorageNodesTests.Evidence evidence;
        private INode source;

        public CommanderExportTests(LanneTraStorageNodesTests.Evidence evidence)
        {
            this.evidence = evidence;
            source = evidence.MountPoint.Nodes[0];
            source.Read();
        }

        private static T Field<T>(object owner, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Next(WizardBase wizard)
        {
            typeof(WizardBase).GetMethod("Next", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, null);
        }

        [Fact]
        public void ExportWizardShowsSourceSettingsAndFiltersAndKeepsAnEmptyOrWrongSourceOrDestination()
        {
            List<Exception> errors = new List<Exception>();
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
                Assert.Equal(new[] { typeof(SourcePage), typeof(SettingsPage), typeof(FiltersPage) }, pages.ConvertAll(p => p.GetType()));
                // A folder evidence holds no mail storage to choose.
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoSource"), Field<Label>(pages[0], typeof(SourcePage), "labelError").Text);
            }

            string folder = Path.Combine(evidence.Folder, "out");
            using (ExportWizard wizard = new ExportWizard(null, new List<string> { "emx://Case/Evidence/box" }))
            {
                SourcePage page = wizard.SourcePage;
                Label error = Field<Label>(page, typeof(SourcePage), "labelError");
                // The stand-in engine has no export plugin, so no format is offered.
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoOutputFormat"), error.Text);

                wizard.OutputFormat = ExportOutputFormat.PST;
                page.DestinationPath = "";
                Next(wizard);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoDestination"), error.Text);
                page.DestinationPath = folder;
                Next(wizard);
                Assert.Equal(0, wizard.CurrentPage);
                Assert.Equal(UI.ResourceManager.GetMessage("EmailExportWizard.SourcePage.WrongDestination"), error.Text);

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

        [Fact]
        public void ExportingAFileOfAFolderEvidenceQueuesItsCopyToTheChosenFolder()
        {
            string folder = Path.Combine(evidence.Folder, "exported");
            Directory.CreateDirectory(folder);
            INode file = source.Nodes[1];
            Assert.Equal("a.txt", file.Name);

            using (Form main = new Form())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer())
            {
                ExportEventProcessor processor = new ExportEventProcessor(main, new DockPanel());
                processor.Hook();
                bool asked = false;
                // The user picks the folder in the dialog the export opens and presses OK.
                answer.Interval = 100;
                answer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        RecursiveForm dialog = form as RecursiveForm;
                        if (dialog != null && dialog.Visible && !asked)
                        {
                            asked = true;
                            dialog.SelectedPath = folder;
                            ((Button)dialog.AcceptButton).PerformClick();
                            return;
                        }
                    }
                };
                answer.Start();
                try
                {
                    UI.ExplorerManager.OnExportData(file);
                }
                finally
                {
                    answer.Stop();
                    processor.Unhook();
                }
                Assert.True(asked);
            }

            // The copy itself is a stream acquiring task; the stand-in engine's writable handle is a
            // plain descriptor Mono's FileStream does not take, so only the queued task is checked.
            List<ITask> tasks = new List<ITask>();
            // Lists are read in the order a task moves through them, so it is seen at least once.
            TaskCollectionWithFilterDelegate collect = delegate(IEnumerable<ITask> found, ITaskFilter filter)
            {
                foreach (ITask t in found)
                    if (!tasks.Contains(t))
                        tasks.Add(t);
            };
            TaskPool pool = LanneTra.Model.Model.MainModel.TaskPool;
            pool.QueuedTasksInterlockedAccess(collect, null);
            pool.RunningTasksInterlockedAccess(collect, null);
            pool.CompletedTasksInterlockedAccess(collect, null);
            ITask task = Assert.Single(tasks.FindAll(t => t.Info.Source == file.URL));
            Assert.IsType<StreamAcquiringTask>(task);
            Assert.Equal(Path.Combine(folder, "a.txt"), task.Info.Destination);
            Assert.Equal(folder, UI.Config.AcquiringFolder);
        }
    }
}
