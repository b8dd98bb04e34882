/*
 * Tests drive the start-up forms and wizards without a user, reaching private state through
 * reflection: wizard page arrays, the current page index, text boxes, and the private Next button
 * handler. Each test first calls TestModel.Start. Modal dialogs are answered by Windows Forms
 * timers whose ticks run on the UI thread while the dialog's message loop runs. Each timer closes
 * the windows it finds and counts them. A test can then check how many dialogs appeared as well as
 * the values the forms return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards;
using CommanderControlLib.Wizards.NewCaseWizard;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.PluginContexts;
using UtilsLib.Generic;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The forms and wizards a user meets at the start and when making a case: the order of a
    /// wizard's pages, the checks that keep it on a page, and the licence warning's answer.
    /// </summary>
    public class CommanderFormsTests
    {
        /// <summary>
        /// The declaring type is passed explicitly because GetField on a derived type does not
        /// return private fields declared in a base class.
        /// </summary>
        private static T Field<T>(object owner, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Simulates a press of the wizard's Next button by calling its private click handler with
        /// a null sender and null event arguments.
        /// </summary>
        private static void Next(BaseWizard wizard)
        {
            typeof(BaseWizard).GetMethod("buttonNext_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new object[] { null, null });
        }

        [Fact]
        public void NewCaseWizardRefusesAnEmptyOrWrongCaseNameAndBuildsTheCase()
        {
            TestModel.Start();
            using (NewCaseWizard wizard = new NewCaseWizard())
            {
                BaseWizardPage[] pages = Field<BaseWizardPage[]>(wizard, typeof(BaseWizard), "pages");
                Assert.Equal(new[] { typeof(CasePage), typeof(InvestigatorPage) }, Array.ConvertAll(pages, p => p.GetType()));
                string folder = Path.GetTempPath();
                wizard.SelectedPath = folder;
                TextBox name = Field<TextBox>(pages[0], typeof(CasePage), "textBoxName");

                // A whitespace-only name and a name containing a slash must each leave the wizard
                // on page 0.
                name.Text = "  ";
                Next(wizard);
                Assert.Equal(0, Field<int>(wizard, typeof(BaseWizard), "current"));
                name.Text = "a/b";
                Next(wizard);
                Assert.Equal(0, Field<int>(wizard, typeof(BaseWizard), "current"));

                name.Text = "Case 1";
                Next(wizard);
                Assert.Equal(1, Field<int>(wizard, typeof(BaseWizard), "current"));
                Assert.Equal("Case 1", wizard.CaseInfo.CaseName);
                // The name gains the .cemx extension and is joined to the chosen folder, so a temp
                // path of /tmp/ becomes /tmp/Case 1.cemx.
                Assert.Equal(Path.Combine(folder, "Case 1.cemx"), wizard.SelectedPath);
            }
        }

        [Fact]
        public void APassiveProcessorAsksNothingOfARegistryToSkipOrAChangedNtfsLog()
        {
            TestModel.Start();
            using (Form main = new Form())
            using (Timer timer = new Timer())
            {
                // Reading Handle forces the main form's window to be created before the processor
                // is attached to it.
                Assert.NotEqual(IntPtr.Zero, main.Handle);
                int shown = 0;
                timer.Interval = 50;
                // Every 50 ms, any visible skip list or NTFS log form is counted and closed, so a
                // dialog the processor wrongly shows cannot block the test.
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => (f is SkipList || f is NTFSLogFileChangedForm) && f.Visible).ToList())
                    {
                        shown++;
                        open.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                // The processor is built with true, the mode the test's name calls passive.
                ContextParamsProcessor processor = new ContextParamsProcessor(main, true);
                processor.Hook();
                try
                {
                    List<SkipItemInfo> approved = new List<SkipItemInfo>();
                    Model.MainModel.OnApproveFailedItems(new RegistrySkipContext(null, null, false),
                        new List<SkipItemInfo> { new SkipItemInfo("1", "ev", "SYSTEM", "Registry", "", "", "0") }, approved);
                    ObjectRef<DeletedFileReSearching> selection = new ObjectRef<DeletedFileReSearching>(DeletedFileReSearching.No);
                    Model.MainModel.OnNTFSLogFileChanged(new ImageContext(null, null, false), null, selection);

                    Assert.Equal(0, shown);
                    Assert.Empty(approved);
                    // With no dialog shown, nothing is approved and the selection changes from its
                    // starting value of No to Yes.
                    Assert.Equal(DeletedFileReSearching.Yes, selection.Value);
                }
                finally
                {
                    // Unhooking in finally keeps the processor from handling model events raised
                    // by later tests.
                    processor.Unhook();
                }
            }
        }

        /// <summary>
        /// Counts its FillData calls so a test can tell which pages were asked to store their data.
        /// </summary>
        private class CountingPage : CommanderControlLib.Wizards.NewWizard.BasePage
        {
            public int Filled;
            public override void FillData() { Filled++; }
        }

        private class TwoPageWizard : CommanderControlLib.Wizards.NewWizard.WizardBase
        {
            public CountingPage First = new CountingPage(), Second = new CountingPage();
            public TwoPageWizard() { AddPages(First, Second); }
            /// <summary>
            /// Exposes the protected Next step so the test can advance without a button.
            /// </summary>
            public void GoNext() { Next(); }
        }

        [Fact]
        public void WizardBaseShowsPagesInTheOrderAddedAndHandsOnTheLeftPage()
        {
            TestModel.Start();
            using (TwoPageWizard wizard = new TwoPageWizard())
            {
                Assert.Equal(0, wizard.CurrentPage);
                wizard.GoNext();
                Assert.Equal(1, wizard.CurrentPage);
                // After one step, only the page being left has had FillData called.
                Assert.Equal(1, wizard.First.Filled);
                Assert.Equal(0, wizard.Second.Filled);
            }
        }

        [Fact]
        public void HashWizardShowsTheAboutPageFirst()
        {
            TestModel.Start();
            using (CommanderControlLib.Wizards.HashWizard.HashWizard wizard = new CommanderControlLib.Wizards.HashWizard.HashWizard(CommanderControlLib.Wizards.HashWizard.WizardType.NIST))
            {
                BaseWizardPage[] pages = Field<BaseWizardPage[]>(wizard, typeof(BaseWizard), "pages");
                Assert.Equal(new[] { typeof(CommanderControlLib.Wizards.HashWizard.AboutPage), typeof(CommanderControlLib.Wizards.HashWizard.MainPage) },
                    Array.ConvertAll(pages, p => p.GetType()));
            }
        }

        [Fact]
        public void AddMd5FormRefusesAWrongHashAndLetsItsWarningGo()
        {
            TestModel.Start();
            using (AddMd5Form form = new AddMd5Form())
            using (Timer press = new Timer())
            using (Timer answer = new Timer())
            {
                form.Group = "Known";
                // abc123 is far shorter than the 32 hex digits of an MD5 value, so OK must raise a
                // warning instead of closing the form.
                Field<TextBox>(form, typeof(AddMd5Form), "textBoxMd5").Text = "abc123";
                // owned starts at -1, so the final assert also proves the second press branch ran.
                int shown = 0, owned = -1;
                // OK first, which shows the warning (answered by the other timer); then the form,
                // still open, is cancelled.
                press.Interval = answer.Interval = 100;
                // The first tick presses OK. Once the warning has been answered, the next tick
                // records the form's owned windows and cancels the form.
                press.Tick += delegate
                {
                    if (shown > 0)
                        owned = form.OwnedForms.Length;
                    form.DialogResult = shown > 0 ? DialogResult.Cancel : DialogResult.OK;
                };
                answer.Tick += delegate
                {
                    Form box = null;
                    // The warning is found by its type name and by having no result yet, so a box
                    // already answered is not counted twice.
                    foreach (Form open in Application.OpenForms)
                        if (open.GetType().Name.Contains("MessageBox") && open.Visible && open.DialogResult == DialogResult.None)
                            box = open;
                    if (box != null)
                    {
                        shown++;
                        box.DialogResult = DialogResult.OK;
                    }
                };
                press.Start();
                answer.Start();
                // Cancel can only arrive after the warning was counted, so together the two
                // asserts show exactly one warning came and went.
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
                Assert.Equal(1, shown);
                // Under Mono a box still owned by the form fails the program when both are
                // finalized.
                Assert.Equal(0, owned);
            }
        }

        [Fact]
        public void TrialWarningEndsTheStartUnlessTheUserGoesOn()
        {
            TestModel.Start();
            using (TrialWarningForm form = new TrialWarningForm(false, 0, 0))
            {
                // Built with false, the form asks for a restart without ever being shown.
                Assert.True(form.RestartRequested);
            }
            using (TrialWarningForm form = new TrialWarningForm(true, 10, 5))
            {
                // The form is shown first, because PerformClick does nothing on a button that
                // cannot be selected.
                form.Show();
                ((Button)form.AcceptButton).PerformClick();
                Assert.False(form.RestartRequested);
            }
        }
    }
}
