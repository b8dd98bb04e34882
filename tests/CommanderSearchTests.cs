using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib.Controls.Search.Tabs;
using dorlafen.Interfaces.CaseDB;
using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.Model;
using LanneTra.Parsers;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks.Storage;
using UtilsLib.Utills;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The search panel: its common tab turns what the user typed into the search parameters, a
    /// word list becomes an expression, and a search started from the panel finds a word in a
    /// folder evidence.
    /// </summary>
    public class CommanderSearchTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void CommonTabBuildsTheSearchParametersFromWhatTheUserTyped()
        {
            TestModel.Start();
            using (StCommon tab = new StCommon())
            {
                BooleanSearchTextBox text = Field<BooleanSearchTextBox>(tab, "txtSearchWhat");
                SearchInfo si = new SearchInfo();

                text.Text = "cat AND dog";
                Field<CheckBox>(tab, "chkMatchCase").Checked = true;
                tab.GetData(ref si);
                Assert.Equal("cat AND dog", Encoding.Unicode.GetString(si.SearchData));
                Assert.Equal(SearchTypesNativeEnum.BooleanSearch, si.SearchTypeNative);
                Assert.True(si.MatchCase);
                Assert.Equal("en(English)", si.Locale);
                Assert.True(tab.HasChanges());

                // Literal text goes quoted, its quotes and backslashes escaped, and comes back as typed.
                tab.SelectedSearchMode = SearchModesEnum.SimpleSearch;
                text.Text = "a\"b\\c";
                tab.GetData(ref si);
                Assert.Equal("\"a\\\"b\\\\c\"", Encoding.Unicode.GetString(si.SearchData));
                text.Text = "";
                tab.SetData(si);
                Assert.Equal("a\"b\\c", text.Text);

                // An unbalanced expression is refused before a search starts.
                tab.SelectedSearchMode = SearchModesEnum.BooleanSearch;
                text.Text = "(cat OR dog";
                Assert.False(tab.IsDataValid(true));

                tab.SelectedSearchType = SearchTypesEnum.HexSearch;
                Assert.Equal("", text.Text);
                tab.GetData(ref si);
                Assert.Equal(SearchTypesNativeEnum.HexSearch, si.SearchTypeNative);
            }
        }

        [Fact]
        public void LoadedWordListBecomesOneBooleanExpression()
        {
            Assert.Equal("alpha OR beta", new LoadWordsParser().Parse("alpha\r\n\r\nbeta\n"));
            Assert.Equal("alpha AND NOT beta AND (gamma OR \"two words\")",
                new LoadWordsParser().Parse("+alpha\n-beta\ngamma\ntwo words"));
        }

        [Fact]
        public void SearchStartedFromThePanelFindsTheWordInAFolderEvidence()
        {
            Model model = TestModel.Start();
            string folder = Path.Combine(Path.GetTempPath(), "p2c-search-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            CaseInfo info = new CaseInfo();
            info.CaseName = "Search";
            info.VfsDetected = new SerializableList();
            model.ActiveCase = Case.Create(Path.Combine(folder, "case.emx"), info);
            // As the task list loads the pool of a case the program opens: each task keeps its results apart.
            model.TaskPool.Load(model.ActiveCase, false);
            List<Exception> errors = new List<Exception>();
            LanneTra.Model.ProcessExceptionDelegate onError = errors.Add;
            CommanderControlLib.Common.ExplorerManager.ProcessException += onError;
            try
            {
                using (Evidence evidence = new Evidence())
                using (Form window = new Form())
                {
                    // Opened in a dock panel as OpenSearch opens it, and closed before the evidence goes.
                    DockPanel dockPanel = new DockPanel();
                    dockPanel.Theme = new VS2005Theme();
                    dockPanel.Dock = DockStyle.Fill;
                    window.Controls.Add(dockPanel);
                    window.Show();
                    SearchControl panel = new SearchControl();
                    panel.Show(dockPanel);
                    ISearchProcessor search = new SearchCreator().Create(evidence.Root);
                    panel.SetActiveSearch(search, true);
                    StCommon common = Find<StCommon>(panel);
                    BooleanSearchTextBox text = Field<BooleanSearchTextBox>(common, "txtSearchWhat");
                    // The text box, not the hidden hex box, stands where the user types.
                    Assert.True(text.Visible && text.Parent.ClientRectangle.Contains(text.Bounds));
                    common.SelectedSearchMode = SearchModesEnum.SimpleSearch;
                    text.Text = Evidence.Text;

                    // A second Enter while the search prepares does not start it again.
                    panel.StartSearch();
                    panel.StartSearch();
                    for (int i = 0; i < 600 && !search.IsFinished; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }

                    Assert.True(search.IsFinished);
                    Assert.Equal("\"" + Evidence.Text + "\"", Encoding.Unicode.GetString(search.SearchInfo.SearchData));
                    List<string> found = new List<string>();
                    search.GetResults(0, 10, delegate(object result) { found.Add(SearchResultData.Deserialize(((TaskData)result).Data).Name); });
                    Assert.Equal(new[] { "has.txt" }, found);
                    Assert.Equal(1UL, search.HitsCount);
                    // The panel hears of the end as the user would before pressing Start again.
                    for (int i = 0; i < 100 && !Field<bool>(panel, "createNewTask"); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Assert.Equal(new[] { "has.txt" }, Find<GlacialTreeList>(panel).Nodes.Cast<GTLTreeNode>().Select(n => n.Text));

                    // A hex search for the word's bytes runs as a new task and lists the same file.
                    common.SelectedSearchType = SearchTypesEnum.HexSearch;
                    Field<BooleanSearchHexBox>(common, "txtSearchWhatHex").HexData = Encoding.ASCII.GetBytes(Evidence.Text);
                    panel.StartSearch();
                    search = Field<ISearchProcessor>(panel, "activeSearchProcessor");
                    for (int i = 0; i < 600 && !search.IsFinished; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Application.DoEvents();
                    Assert.Equal(SearchTypesNativeEnum.HexSearch, search.SearchInfo.SearchTypeNative);
                    Assert.Equal(new[] { "has.txt" }, Find<GlacialTreeList>(panel).Nodes.Cast<GTLTreeNode>().Select(n => n.Text));
                    panel.Close();
                    Assert.Empty(errors);
                    Assert.Empty(TestModel.Errors);
                }
            }
            finally
            {
                CommanderControlLib.Common.ExplorerManager.ProcessException -= onError;
                model.ActiveCase = null;
                Directory.Delete(folder, true);
            }
        }
    }
}
