/*
 * Tests the task pane and the search control through their private fields. Each test object gets
 * its own temp folder and a new case that becomes the model's active case; Dispose clears that
 * case and deletes the folder. The pane test feeds two HeldExport tasks into the model's task pool
 * and uses PumpUntil to pump messages while the pane catches up. It drives pause and stop through
 * the tool strip with Click, reads state from the list rows with StateText, and reads the context
 * menu with MenuItems. The search test sets states on the control and checks which buttons it
 * enables and which events it raises.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using P2CDatabase;
using CommanderControlLib.Controls;
using CommanderControlLib.Controls.Search;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using UtilsLib.Utills;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The task pane: the tasks of the model's task pool on the Running, Completed and Queued tabs
    /// with their state, the buttons and menu items that a task's state allows, and the buttons of
    /// a search that follow its task's state.
    /// </summary>
    public class CommanderTaskListTests : IDisposable
    {
        /// <summary>
        /// An export that runs, pauses and resumes at once, without a session; stopped, it ends as
        /// any export without a session does.
        /// </summary>
        private class HeldExport : ExportTask
        {
            /// <summary>
            /// Uses EML output, one default task parameter set and default options. Only the state
            /// changes are faked, so Stop runs the base export's own path.
            /// </summary>
            public HeldExport(string folder)
                : base(ExportOutputFormat.EML, new List<ExportTaskParams> { new ExportTaskParams() }, new ExportOptions(), folder)
            {
            }

            /// <summary>
            /// Each override only reports the new state through OnUpdate, so the pane sees a
            /// running or paused task without any export work.
            /// </summary>
            public override void Start() { OnUpdate(TaskState.tsRunning); }
            public override void Pause() { OnUpdate(TaskState.tsPaused); }
            public override void Resume() { OnUpdate(TaskState.tsRunning); }
        }

        /// <summary>
        /// xUnit builds a new test class object for every test, so each test gets its own folder
        /// and case.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), "p2c-tasklist-" + Guid.NewGuid().ToString("N"));
        private Case _case;

        public CommanderTaskListTests()
        {
            Directory.CreateDirectory(folder);
            Model model = TestModel.Start();
            CaseInfo info = new CaseInfo();
            info.CaseName = "TaskList";
            // VfsDetected is given an empty list, not left unset, before the case file is created
            // in the folder.
            info.VfsDetected = new SerializableList();
            _case = Case.Create(Path.Combine(folder, "case.emx"), info);
            model.ActiveCase = _case;
        }

        public void Dispose()
        {
            // The active case is cleared before the folder is deleted, so the model no longer
            // refers to the case file being removed.
            Model.MainModel.ActiveCase = null;
            Directory.Delete(folder, true);
        }

        private static T Field<T>(object owner, string name)
        {
            // Looks the field up on the object's runtime type, so it finds only private fields
            // declared on that exact class, not on its bases.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void PumpUntil(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            // Waits up to 400 rounds of 25 ms, about ten seconds, pumping messages each round. If
            // the wait runs out, the final check fails with a message that names the waiting
            // call's position, which the compiler fills in through CallerLineNumber.
            for (int i = 0; i < 400 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Assert.True(condition(), "waited in vain at line " + line);
        }

        /// <summary>
        /// Clicks a tool button as its tool strip reports it (Mono's PerformClick does not reach the strip).
        /// </summary>
        private static void Click(ToolStripItem button)
        {
            // OnItemClicked is raised on the item's owning tool strip, so whatever handles that
            // strip's ItemClicked runs as it would for a real click.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button.Owner, new object[] { new ToolStripItemClickedEventArgs(button) });
        }

        private static string StateText(TaskPoolPage page, ITask task)
        {
            // Finds the row whose Task is the given task and returns its fourth column, the state
            // text. Returns null when the page does not list that task.
            foreach (TaskPoolPage.TaskListViewItem item in Field<ListView>(page, "listView").Items)
                if (item.Task == task)
                    return item.SubItems[3].Text;
            return null;
        }

        /// <summary>
        /// Opens the task menu as a right click does and gives the names of the items it shows.
        /// </summary>
        private static string[] MenuItems(TaskListControl list)
        {
            // The menu is shown so that its items' visibility is set for the selected task. Only
            // the names of visible items are returned, and the menu is closed again.
            ContextMenuStrip menu = list.GetContextMenu();
            menu.Show(list, Point.Empty);
            string[] shown = menu.Items.Cast<ToolStripItem>().Where(i => i.Visible).Select(i => i.Name).ToArray();
            menu.Close();
            return shown;
        }

        [Fact]
        public void PoolTasksShowOnTheirTabsAndTheButtonsFollowTheirState()
        {
            // The list is shown, given the case and then hooked. The finally block unhooks and
            // closes it even when an assertion fails.
            TaskListControl list = new TaskListControl();
            try
            {
                list.Show();
                list.ActiveCaseChanged(_case);
                list.Hook();
                TabControl tabs = Field<TabControl>(list, "tabControl");
                // Tabs 0, 1 and 2 hold the Running, Completed and Queued pages, each as the tab's
                // first control.
                TaskPoolPage running = (TaskPoolPage)tabs.TabPages[0].Controls[0];
                TaskPoolPage completed = (TaskPoolPage)tabs.TabPages[1].Controls[0];
                TaskPoolPage queued = (TaskPoolPage)tabs.TabPages[2].Controls[0];
                ToolStripItem start = Field<ToolStripItem>(list, "toolStripButtonStart");
                ToolStripItem resumePause = Field<ToolStripItem>(list, "toolStripButtonResumePause");
                ToolStripItem stop = Field<ToolStripItem>(list, "toolStripButtonStop");

                // An export is an agent's task: it starts at once, beside any other.
                HeldExport first = new HeldExport(folder), second = new HeldExport(folder);
                Model.MainModel.TaskPool.Add(new ITask[] { first, second });
                // The pane updates asynchronously, so messages are pumped until both exports
                // appear. The Running tab's title then carries the count, while the empty
                // Completed tab shows none.
                PumpUntil(() => running.GetTasks().Count == 2);
                Assert.Equal(TaskStates.ToString(TaskState.tsRunning), StateText(running, first));
                Assert.Equal("Running (2)", tabs.TabPages[0].Text);
                Assert.Equal("Completed", tabs.TabPages[1].Text);
                Assert.Empty(queued.GetTasks());

                tabs.SelectedIndex = 0;
                running.SelectTask(first);
                // The buttons change only after messages are handled, hence the wait on stop.
                // Start stays off for a running task.
                PumpUntil(() => stop.Enabled);
                Assert.True(resumePause.Enabled);
                Assert.False(start.Enabled);
                // A running task can be paused, not resumed; one separator parts the groups.
                Assert.Equal(new[] { "miPause", "miStop", "toolStripMenuItem2", "miDelete", "miSelectAll" }, MenuItems(list));

                // Pauses through the tool strip. The wait also needs the list to be enabled again,
                // which marks the command as done.
                Click(resumePause);
                PumpUntil(() => first.TaskState == TaskState.tsPaused && list.Enabled);
                Assert.Equal(TaskStates.ToString(TaskState.tsPaused), StateText(running, first));
                // The list is built again after each command, so the task is selected again.
                running.SelectTask(first);
                Assert.Equal(new[] { "miResume", "miStop", "toolStripMenuItem2", "miDelete", "miSelectAll" }, MenuItems(list));

                // The stopped task goes to Completed; the other runs on.
                Click(stop);
                // HeldExport does not override Stop, so the base export's stop runs. The task ends
                // as tsStopped on Completed, and second is left alone on Running.
                PumpUntil(() => completed.GetTasks().Contains(first) && list.Enabled);
                Assert.Equal(TaskStates.ToString(TaskState.tsStopped), StateText(completed, first));
                Assert.Equal(new ITask[] { second }, running.GetTasks());

                tabs.SelectedIndex = 1;
                completed.SelectTask(first);
                // On the Completed tab a stopped task can be started again, so start is enabled
                // and stop is not.
                PumpUntil(() => start.Enabled);
                Assert.False(stop.Enabled);
                Assert.Contains("miStart", MenuItems(list));

                // A search has no destination: its column is hidden while the search node is chosen.
                TreeView types = Field<TreeView>(completed, "treeViewTaskTypes");
                ListView rows = Field<ListView>(completed, "listView");
                // Node 2 narrows the list to searches, so no task remains. Node 0 shows every type
                // again, with the column back at 200 pixels.
                types.SelectedNode = types.Nodes[2];
                Assert.Equal(0, rows.Columns[2].Width);
                Assert.Empty(completed.GetTasks());
                types.SelectedNode = types.Nodes[0];
                Assert.Equal(200, rows.Columns[2].Width);
                Assert.Equal(new ITask[] { first }, completed.GetTasks());
            }
            finally
            {
                list.Unhook();
                list.Close();
            }
        }

        [Fact]
        public void SearchButtonsFollowTheSearchTaskState()
        {
            TestModel.Start();
            Fake<INode> node = new Fake<INode>();
            Fake<ISearchProcessor> processor = new Fake<ISearchProcessor>();
            // The fake processor answers BaseNode with a fake node and Id with -2. Any other
            // property it is asked for gives its type's default.
            processor.Values["BaseNode"] = node.Object;
            processor.Values["Id"] = -2;
            using (SearchManagementControl control = new SearchManagementControl())
            {
                // Reading Handle creates the control's window before any buttons are set or
                // clicked.
                IntPtr handle = control.Handle;
                control.SetSearchProcessor(processor.Object);
                List<TaskState> raised = new List<TaskState>();
                // Every SetButtonsState call raises SearchProcessorStateChanged with its state.
                // Each click raises ButtonPressed carrying what the button did, not the button's
                // name.
                control.SearchProcessorStateChanged += delegate(object sender, SearchManagementControl.TaskStateEventArgs e) { raised.Add(e.TaskState); };
                List<SearchManagementControl.ButtonType> pressed = new List<SearchManagementControl.ButtonType>();
                control.ButtonPressed += delegate(object sender, SearchManagementControl.ButtonPressedEventArgs e) { pressed.Add(e.ButtonType); };
                Button start = Field<Button>(control, "btnStart"), pause = Field<Button>(control, "btnPause"), stop = Field<Button>(control, "btnStop");
                Button browse = Field<Button>(control, "btnBrowse");

                control.SetButtonsState(TaskState.tsRunning);
                Assert.Equal(new[] { false, true, true, false }, new[] { start.Enabled, pause.Enabled, stop.Enabled, browse.Enabled });
                // Clicking pause while running reports Pause.
                pause.PerformClick();

                // Paused, the pause button resumes.
                control.SetButtonsState(TaskState.tsPaused);
                Assert.Equal(new[] { false, true, true }, new[] { start.Enabled, pause.Enabled, stop.Enabled });
                Assert.Equal(CommanderControlLib.Common.ResourceManager.GetHeader("SearchControl.buttonResume"), pause.Text);
                // The same button, clicked while paused, reports Resume.
                pause.PerformClick();

                // Finished enables start and browse again, disables pause and stop, and sets the
                // pause caption back.
                control.SetButtonsState(TaskState.tsFinished);
                Assert.Equal(new[] { true, false, false, true }, new[] { start.Enabled, pause.Enabled, stop.Enabled, browse.Enabled });
                Assert.Equal(CommanderControlLib.Common.ResourceManager.GetHeader("SearchControl.buttonPause"), pause.Text);
                // The two clicks gave Pause then Resume, and the three state calls gave running,
                // paused and finished in that order.
                Assert.Equal(new[] { SearchManagementControl.ButtonType.Pause, SearchManagementControl.ButtonType.Resume }, pressed.ToArray());
                Assert.Equal(new[] { TaskState.tsRunning, TaskState.tsPaused, TaskState.tsFinished }, raised.ToArray());
            }
        }
    }
}
