/*
 * Checks the main window that Program builds: its File and View menus and toolbar, the log pane
 * toggle, the settings file that carries values from one start to the next, and the pipe that
 * passes a second start's command line to the running copy. The window tests run through
 * WithMainForm. It builds the form with no arguments, runs the test, then raises the form's
 * closing and disposes it. It also removes any trace listeners the form added, so they do not pile
 * up from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using P2CGui;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The program's main window as Program starts it: the Constructor's menus and toolbar joined to
    /// their handlers, and the pipe that hands a second start's command line to the running one.
    /// </summary>
    public class P2CGuiTests
    {
        /// <summary>
        /// Reads a non-public instance field by name through reflection; a misspelt name makes
        /// GetField return null, so the call fails with a NullReferenceException rather than
        /// returning null.
        /// </summary>
        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Builds the main window as Program does, runs the test on it, then ends it as its closing does.
        /// </summary>
        private static void WithMainForm(Action<MainForm> test)
        {
            TestModel.Start();
            // The listeners present before the form exists are recorded, so the cleanup can tell
            // which ones the form added and remove only those.
            List<TraceListener> listeners = new List<TraceListener>();
            foreach (TraceListener listener in Trace.Listeners)
                listeners.Add(listener);
            // An empty argument array stands for a start with nothing on the command line.
            MainForm form = new MainForm(new string[0]);
            try
            {
                test(form);
            }
            finally
            {
                // OnFormClosed is protected on Form, so it is reached by reflection; calling it
                // raises FormClosed with UserClosing, and the closing handlers run without the
                // window ever being shown or closed.
                typeof(Form).GetMethod("OnFormClosed", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { new FormClosedEventArgs(CloseReason.UserClosing) });
                form.Dispose();
                // The collection is copied first because removing listeners from Trace.Listeners
                // while enumerating it directly would break the enumeration.
                foreach (TraceListener listener in new List<TraceListener>(System.Linq.Enumerable.Cast<TraceListener>(Trace.Listeners)))
                {
                    if (!listeners.Contains(listener))
                    {
                        Trace.Listeners.Remove(listener);
                        // Closing the removed listener releases whatever it writes to, so a later
                        // test can open the same target again.
                        listener.Close();
                    }
                }
            }
        }

        [Fact]
        public void MainWindowMenusAndToolbarAreJoinedAndViewLogShowsTheLogPane()
        {
            WithMainForm(delegate(MainForm form)
            {
                object constructor = Field(form, "constructor");
                LogControl log = (LogControl)Field(constructor, "commonLog");
                // Menu items are looked up by item name; a missing name yields null and the
                // chained DropDownItems access throws, so a renamed item fails here.
                ToolStripMenuItem viewLog = (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items["menuItemView"]).DropDownItems["menuItemViewLog"];
                Assert.NotNull(((ToolStripMenuItem)form.MainMenuStrip.Items["menuItemFile"]).DropDownItems["menuItemAddEvidence"]);
                ToolStrip toolStrip = (ToolStrip)Field(constructor, "toolStrip");
                Assert.NotNull(toolStrip.Items["toolStripButtonAddEvidence"]);

                // The log pane starts hidden; each click on View > Log toggles it, the first
                // docking it into the constructor's dockPanel and checking the item, the second
                // hiding it and clearing the check.
                Assert.True(log.IsHidden);
                viewLog.PerformClick();
                Assert.False(log.IsHidden);
                Assert.Same(Field(constructor, "dockPanel"), log.DockPanel);
                Assert.True(viewLog.Checked);

                viewLog.PerformClick();
                Assert.True(log.IsHidden);
                Assert.False(viewLog.Checked);
            });
        }

        [Fact]
        public void SettingsSavedAtCloseComeBackAtTheNextStart()
        {
            // The real per-user settings file is used, so its current text is kept here and put
            // back in the finally block.
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "P2CGui", "settings.xml");
            string before = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
            try
            {
                CommanderControlLib.ConfigImpl config = new CommanderControlLib.ConfigImpl();
                config.MainFormSize = new System.Drawing.Size(812, 533);
                config.DeletedItemColor = System.Drawing.Color.Teal;
                config.HexViewerVisible = true;
                config.NEMXSettings.RawMode = true;
                // Cases are added one then two, and the assertion below expects them read back
                // newest first: two, then one.
                config.AddRecentCase("/cases/one.emx");
                config.AddRecentCase("/cases/two.emx");
                config.Save();

                CommanderControlLib.ConfigImpl next = new CommanderControlLib.ConfigImpl();
                Assert.Equal(new System.Drawing.Size(812, 533), next.MainFormSize);
                // Colours are compared by ToArgb because Color equality also compares the
                // known-colour name, which a colour read back from ARGB values may not carry.
                Assert.Equal(System.Drawing.Color.Teal.ToArgb(), next.DeletedItemColor.ToArgb());
                Assert.True(next.HexViewerVisible);
                Assert.True(next.NEMXSettings.RawMode);
                Assert.Equal(new[] { "/cases/two.emx", "/cases/one.emx" }, next.RecentCases);
                // SelectedCodePages is left at its default, so this checks that a value nobody set
                // survives the save and reload unchanged.
                Assert.Equal(config.SelectedCodePages, next.SelectedCodePages);
            }
            finally
            {
                // When no file existed before the test, the one it wrote is deleted instead of
                // being restored.
                if (before == null)
                    System.IO.File.Delete(path);
                else
                    System.IO.File.WriteAllText(path, before);
            }
        }

        [Fact]
        public void ASecondStartHandsItsCommandLineOverThePipe()
        {
            WithMainForm(delegate(MainForm form)
            {
                string received = null;
                // The handler may run on a thread other than the test's, so arrival is signalled
                // through an event the test waits on.
                ManualResetEvent arrived = new ManualResetEvent(false);
                CommanderControlLib.ProcessPipeArgumentsDelegate onArguments = delegate(string commandLine)
                {
                    received = commandLine;
                    arrived.Set();
                };
                // The handler is attached before the second process starts, so a quick hand-over
                // cannot be missed.
                CommanderControlLib.Common.ExplorerManager.PipeProcessArguments += onArguments;
                Process second = null;
                try
                {
                    // This copy runs as Program.Main leaves it: it holds the single-instance test. A
                    // second start of the program then finds it and ends once it has handed over its
                    // command line.
                    Assert.True((bool)typeof(MainForm).Assembly.GetType("P2CGui.Program")
                        .GetMethod("TestSingleAppInstance", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
                    // The second copy is started from the current process's own executable, given
                    // the P2CGui assembly's path followed by a /case argument.
                    ProcessStartInfo start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                        "\"" + typeof(MainForm).Assembly.Location + "\" /case=/cases/one.cemx");
                    start.UseShellExecute = false;
                    second = Process.Start(start);

                    Assert.True(arrived.WaitOne(20000));
                    // Only the end of the text is checked, because the command line that is handed
                    // over begins with a path that depends on where the program runs.
                    Assert.EndsWith("P2CGui.exe /case=/cases/one.cemx", received);
                    // After handing over its command line, the second copy must exit by itself
                    // within 10 seconds.
                    Assert.True(second.WaitForExit(10000));
                }
                finally
                {
                    CommanderControlLib.Common.ExplorerManager.PipeProcessArguments -= onArguments;
                    // A copy that is still running is killed, so a stalled hand-over does not
                    // outlive the test.
                    if (second != null && !second.HasExited)
                        second.Kill();
                }
            });
        }
    }
}
