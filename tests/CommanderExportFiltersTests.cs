using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CommanderControlLib;
using CommanderControlLib.Controls;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards;
using CommanderControlLib.Wizards.EmailExportWizard;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The filters a user sets for an export, the options dialog's code pages, and the e-mail
    /// export wizard.
    /// </summary>
    public class CommanderExportFiltersTests
    {
        private static T Field<T>(object owner, Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Runs the action and answers every message box it shows; returns how many were shown.
        /// </summary>
        private static int AnsweringMessages(Action action)
        {
            int shown = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (open.GetType().Name.Contains("MessageBox") && open.Visible)
                        {
                            shown++;
                            open.DialogResult = DialogResult.OK;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void ExportFiltersFormRefusesAWrongExpressionAndBuildsTheFilterFromTheUsersChoices()
        {
            TestModel.Start();
            SearchInfo searchInfo = new SearchInfo();
            ExportFiltersForm form = new ExportFiltersForm(searchInfo);
            form.Show();
            Button ok = Field<Button>(form, typeof(ExportFiltersForm), "buttonOK");
            BooleanSearchTextBox text = Field<BooleanSearchTextBox>(form, typeof(ExportFiltersForm), "booleanSearchTextBox");

            // Nothing to filter by.
            Assert.Equal(1, AnsweringMessages(ok.PerformClick));
            Assert.True(form.Visible);

            text.Text = "invoice AND (paid";
            Assert.Equal(1, AnsweringMessages(ok.PerformClick));
            Assert.True(form.Visible);

            // A new filter searches the subject and body; with no place to search, it is refused.
            text.Text = "invoice AND (paid OR due)";
            foreach (CheckBox scope in Field<CheckBox[]>(form, typeof(ExportFiltersForm), "sourceCheckArray"))
                scope.Checked = false;
            Assert.Equal(1, AnsweringMessages(ok.PerformClick));
            Assert.True(form.Visible);

            Field<CheckBox>(form, typeof(ExportFiltersForm), "cbNEMX_Body").Checked = true;
            Assert.Equal(0, AnsweringMessages(ok.PerformClick));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.True(form.IsDisposed);

            Assert.Equal("invoice AND (paid OR due)", Encoding.Unicode.GetString(searchInfo.SearchData));
            Assert.Equal(SearchTypesNativeEnum.BooleanSearch, searchInfo.SearchTypeNative);
            Assert.Equal(CommanderControlLib.Common.Config.SelectedCodePages[0], searchInfo.CodePage);
            Assert.Equal(CommanderControlLib.Common.Config.SelectedLocales[0], searchInfo.Locale);
            Assert.False(searchInfo.NEMXParams.NEMX_Anywhere);
            Assert.False(searchInfo.NEMXParams.NEMX_Subject);
            Assert.True(searchInfo.NEMXParams.NEMX_Body);

            // Saved filters of dates alone are shown again and pass; a reversed range is refused.
            DateTimeFilter year = new DateTimeFilter();
            year.From = new DateTime(2020, 1, 1);
            year.To = new DateTime(2020, 12, 31);
            SearchInfo dates = new SearchInfo();
            dates.NEMXParams.NEMX_dateTimeFilters.Add(year);
            form = new ExportFiltersForm(dates);
            form.Show();
            Assert.Single(Field<ExtendedSearchFilter>(form, typeof(ExportFiltersForm), "dateFilter").SearchFilters);
            year.From = new DateTime(2021, 1, 1);
            Assert.Equal(1, AnsweringMessages(Field<Button>(form, typeof(ExportFiltersForm), "buttonOK").PerformClick));
            year.From = new DateTime(2020, 1, 1);
            Assert.Equal(0, AnsweringMessages(Field<Button>(form, typeof(ExportFiltersForm), "buttonOK").PerformClick));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(year, Assert.Single(dates.NEMXParams.NEMX_dateTimeFilters));
        }

        [Fact]
        public void OptionsFormAddsTheTickedCodePageOnOkOnly()
        {
            TestModel.Start();
            using (OptionsForm all = new OptionsForm())
            {
                Assert.Equal(Enum.GetValues(typeof(Options)).Length, Find<ListView>(all).Items.Count);
            }

            string codePage = CommanderControlLib.Common.ResourceManager.GetEncodings().First(e => !CommanderControlLib.Common.Config.SelectedCodePages.Contains(e));
            List<string> before = new List<string>(CommanderControlLib.Common.Config.SelectedCodePages);
            try
            {
                foreach (bool accept in new[] { false, true })
                {
                    using (OptionsForm form = new OptionsForm(new[] { Options.CodePage }))
                    {
                        form.Show();
                        CheckedListBox list = Find<CheckedListBox>(form);
                        list.SetItemChecked(list.Items.IndexOf(codePage), true);
                        ((Button)(accept ? form.AcceptButton : form.CancelButton)).PerformClick();
                    }
                    Assert.Equal(accept ? before.Concat(new[] { codePage }) : before, CommanderControlLib.Common.Config.SelectedCodePages);
                }
            }
            finally
            {
                CommanderControlLib.Common.Config.SelectedCodePages.Remove(codePage);
            }
        }

        [Fact]
        public void OptionsFormKeepsTheFontSizeChosenFromItsList()
        {
            TestModel.Start();
            try
            {
                using (OptionsForm form = new OptionsForm(new[] { Options.ColorFont }))
                {
                    form.Show();
                    ComboBox sizes = Field<ComboBox>(Find<CommanderControlLib.Controls.SettingsPages.ColorFontSettingsPage>(form), typeof(CommanderControlLib.Controls.SettingsPages.ColorFontSettingsPage), "comboBoxFontSize");
                    sizes.SelectedIndex = sizes.Items.IndexOf("Medium(125%)");
                    ((Button)form.AcceptButton).PerformClick();
                }
                Assert.Equal(LanneTra.Model.FontSizeType.Medium, CommanderControlLib.Common.Config.FontSize);
            }
            finally
            {
                CommanderControlLib.Common.Config.FontSize = LanneTra.Model.FontSizeType.Small;
            }
        }

        [Fact]
        public void EmailExportWizardNeedsSourcesAndHandsTheSourcePageChoicesOn()
        {
            TestModel.Start();
            Assert.Throws<Exception>(() => new EmailExportWizard(new INodeCollection()));

            using (Evidence evidence = new Evidence())
            {
                INodeCollection sources = new INodeCollection();
                sources.Add(evidence.Root);
                sources.Add(evidence.MountPoint);
                using (EmailExportWizard wizard = new EmailExportWizard(sources))
                {
                    BaseWizardPage[] pages = Field<BaseWizardPage[]>(wizard, typeof(BaseWizard), "pages");
                    Assert.Equal(new[] { typeof(SourcePage) }, Array.ConvertAll(pages, p => p.GetType()));
                    SourcePage page = (SourcePage)pages[0];
                    Assert.Equal(evidence.Root.Name + "; " + evidence.MountPoint.Name, Field<TextBox>(page, typeof(SourcePage), "textBoxSource").Text);
                    // The stand-in engine offers its export to .eml files as a format.
                    Assert.False(page.PluginListEmpty);
                    Assert.False(Field<Button>(wizard, typeof(BaseWizard), "buttonNext").Enabled);

                    CheckBox useFilters = Field<CheckBox>(page, typeof(SourcePage), "checkBoxUseFilters");
                    useFilters.Checked = true;
                    Assert.True(Field<Button>(page, typeof(SourcePage), "buttonFilters").Enabled);
                    Assert.Null(wizard.SearchInfo);

                    // Saved filters that the user edits, is refused on OK, and cancels stay as saved.
                    SearchInfo saved = new SearchInfo();
                    saved.SearchData = Encoding.Unicode.GetBytes("invoice");
                    typeof(SourcePage).GetField("searchInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, saved);
                    using (Timer timer = new Timer())
                    {
                        timer.Interval = 50;
                        timer.Tick += delegate
                        {
                            ExportFiltersForm filters = Application.OpenForms.OfType<ExportFiltersForm>().FirstOrDefault();
                            if (filters == null || !filters.Visible)
                                return;
                            timer.Stop();
                            Field<BooleanSearchTextBox>(filters, typeof(ExportFiltersForm), "booleanSearchTextBox").Text = "other";
                            foreach (CheckBox scope in Field<CheckBox[]>(filters, typeof(ExportFiltersForm), "sourceCheckArray"))
                                scope.Checked = false;
                            Assert.Equal(1, AnsweringMessages(Field<Button>(filters, typeof(ExportFiltersForm), "buttonOK").PerformClick));
                            filters.DialogResult = DialogResult.Cancel;
                        };
                        timer.Start();
                        typeof(SourcePage).GetMethod("buttonFilters_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, null });
                    }
                    Assert.Equal("invoice", Encoding.Unicode.GetString(saved.SearchData));
                    Assert.Null(wizard.SearchInfo);

                    typeof(BaseWizard).GetMethod("buttonFinish_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new object[] { null, null });
                    Assert.Equal(DialogResult.OK, wizard.DialogResult);
                    // A folder evidence holds no mail storage to export.
                    Assert.Empty(wizard.SelectedNodes);
                    Assert.True(wizard.ExportSubFolder);
                }
            }
        }
    }
}
