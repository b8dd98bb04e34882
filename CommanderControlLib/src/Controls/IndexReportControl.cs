using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;
using P2CTypes;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Document that searches the indexed files of the case by type group, name and MD5, below
    /// an evidence folder if one is given, and shows the results in pages.
    /// </summary>
    public class IndexReportControl : DockContent, IIndexReportView, IDockView
    {
        protected TabControl tabControl = new TabControl();
        protected Panel panelTop = new Panel();
        protected Panel panelSizeBtn = new Panel();
        protected Button buttonSize = new Button();
        protected Button buttonBrowseTypes = new Button();
        protected HintTextBox textBoxFilename = new HintTextBox();
        protected HintTextBox textBoxMD5 = new HintTextBox();
        protected Panel panelQueryControl = new Panel();
        protected IndexQueryControl indexQueryControl;

        private TextBox textBoxTypes = new TextBox();
        private CheckBox checkBoxAllTypes = new CheckBox();
        private List<int> typeIDs = new List<int>();
        private StorageNode storageNodeToFilter;

        public IndexReportControl()
            : this(null)
        {
        }

        /// <summary>
        /// A storage node limits the search to the files below it.
        /// </summary>
        public IndexReportControl(StorageNode storageNodeToFilter)
        {
            this.storageNodeToFilter = storageNodeToFilter;
            Text = TabText = Common.ResourceManager.GetHeader("IndexReportControl.Title");
            DockAreas = DockAreas.Document;

            TabPage tabFilter = new TabPage(Common.ResourceManager.GetHeader("IndexReportControl.tabFilter"));
            AddRow(tabFilter, 0, "IndexReportControl.labelFilename", textBoxFilename, null);
            AddRow(tabFilter, 1, "IndexReportControl.labelMD5", textBoxMD5, null);
            textBoxTypes.ReadOnly = true;
            buttonBrowseTypes.Text = "...";
            buttonBrowseTypes.Click += new EventHandler(buttonBrowseTypes_Click);
            AddRow(tabFilter, 2, "IndexReportControl.labelTypes", textBoxTypes, buttonBrowseTypes);
            checkBoxAllTypes.Text = Common.ResourceManager.GetHeader("IndexReportControl.checkBoxAllTypes");
            checkBoxAllTypes.SetBounds(110, 84, 300, 20);
            tabFilter.Controls.Add(checkBoxAllTypes);
            tabControl.TabPages.Add(tabFilter);
            tabControl.SetBounds(0, 0, 600, 140);
            tabControl.Dock = DockStyle.Fill;

            buttonSize.SetBounds(0, 0, 24, 24);
            panelSizeBtn.SetBounds(0, 0, 24, 24);
            panelSizeBtn.Visible = false;
            panelSizeBtn.Controls.Add(buttonSize);
            panelTop.Height = 140;
            panelTop.Dock = DockStyle.Top;
            panelTop.Controls.Add(tabControl);

            IDataProvider provider = Common.Model.ActiveCase != null ? Common.Model.ActiveCase.Provider : null;
            indexQueryControl = new IndexQueryControl(provider, new CommonQueryControl.GetQueryDelegate(GetQuery));
            indexQueryControl.Dock = DockStyle.Fill;
            panelQueryControl.Dock = DockStyle.Fill;
            panelQueryControl.Controls.Add(indexQueryControl);
            panelQueryControl.Controls.Add(panelSizeBtn);
            panelSizeBtn.BringToFront();

            Controls.Add(panelQueryControl);
            Controls.Add(panelTop);
            FormClosing += delegate { FormClosingActions(); };
            // The report reads its case's database, so it closes with the case.
            Common.Model.ActiveCaseClosing += new LanneTra.Model.CaseDelegate(Model_ActiveCaseClosing);
            Common.SetCommonFormOptions(this);
        }

        private static void AddRow(TabPage page, int row, string header, TextBox textBox, Button button)
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader(header);
            label.SetBounds(8, 10 + row * 26, 100, 20);
            textBox.SetBounds(110, 8 + row * 26, 300, 20);
            page.Controls.Add(label);
            page.Controls.Add(textBox);
            if (button != null)
            {
                button.SetBounds(414, 7 + row * 26, 30, 22);
                page.Controls.Add(button);
            }
        }

        public string ImageName
        {
            get { return "indexreport"; }
        }

        /// <summary>
        /// The type groups searched, with the names shown for them.
        /// </summary>
        public void SetTypesGroups(string names, List<int> ids)
        {
            textBoxTypes.Text = names;
            typeIDs = new List<int>(ids);
        }

        /// <summary>
        /// Searches all the files, whatever their type.
        /// </summary>
        public void SetCheckedAll(bool checkedAll)
        {
            checkBoxAllTypes.Checked = checkedAll;
        }

        public void FormClosingActions()
        {
            Common.Model.ActiveCaseClosing -= new LanneTra.Model.CaseDelegate(Model_ActiveCaseClosing);
            indexQueryControl.OnClose();
        }

        /// <summary>
        /// A report docked as a document closes once it is enabled (one inside a view closes with the view): under
        /// Mono a disabled form does not close, and the report is disabled while a modal form is up, such as the
        /// waiting form of the closing case.
        /// </summary>
        private void Model_ActiveCaseClosing(LanneTra.Model.Case _case)
        {
            if (DockPanel != null)
                BeginInvoke(new EventHandler(IndexReportControl_EnabledChanged), this, EventArgs.Empty);
        }

        private void IndexReportControl_EnabledChanged(object sender, EventArgs e)
        {
            EnabledChanged -= new EventHandler(IndexReportControl_EnabledChanged);
            if (Enabled)
                Close();
            else
                EnabledChanged += new EventHandler(IndexReportControl_EnabledChanged);
        }

        private void buttonBrowseTypes_Click(object sender, EventArgs e)
        {
            checkBoxAllTypes.Checked = !checkBoxAllTypes.Checked;
        }

        private void GetQuery(ref object queryParam, ref CommonQueryControl.QueryRunDelegate queryRun)
        {
            if (indexQueryControl.Provider == null)
                return;
            IndexReportParams param = new IndexReportParams();
            param.Filename = textBoxFilename.Text.Trim();
            param.MD5 = textBoxMD5.Text.Trim();
            // With no type group chosen, all types are searched.
            param.Groups = checkBoxAllTypes.Checked || typeIDs.Count == 0 ? null : new List<int>(typeIDs);
            queryParam = param;
            queryRun = new CommonQueryControl.QueryRunDelegate(QueryRun);
        }

        /// <summary>
        /// Reads the files of each type group, or of the storage node's folder when all types are
        /// searched (of every group when there is no node), and passes each once if it matches the
        /// name and the MD5. A name with * or ? is a mask of the whole name ("*.txt"); other text
        /// is looked for in the name.
        /// </summary>
        private void QueryRun(object param, ResultDataDelegate resultsCallback)
        {
            IndexReportParams p = (IndexReportParams)param;
            IDataProvider provider = indexQueryControl.Provider;
            List<IndexResultData> results = new List<IndexResultData>();
            List<int> groups = new List<int>();
            foreach (DetectCategoryType category in MagicCategories.Categories)
                groups.AddRange(new int[] { (int)category, (int)category + 100 });
            if (p.Groups == null && storageNodeToFilter != null)
                results.AddRange(provider.SelectByFolder(storageNodeToFilter.URL));
            else
                foreach (int group in p.Groups ?? groups)
                    results.AddRange(provider.SelectByGroup(group));
            bool mask = p.Filename.IndexOfAny(new char[] { '*', '?' }) >= 0;
            Regex maskRegex = new Regex("^" + Regex.Escape(p.Filename).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            List<int> passed = new List<int>();
            foreach (IndexResultData result in results)
            {
                if (passed.Contains(result.Id))
                    continue;
                if (p.Filename.Length > 0 && (mask ? !maskRegex.IsMatch(result.Name) : result.Name.IndexOf(p.Filename, StringComparison.CurrentCultureIgnoreCase) < 0))
                    continue;
                if (p.MD5.Length > 0 && !string.Equals(result.MD5, p.MD5, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (storageNodeToFilter != null && result.URL != null && !result.URL.StartsWith(storageNodeToFilter.URL))
                    continue;
                passed.Add(result.Id);
                resultsCallback(result);
            }
        }
    }
}
