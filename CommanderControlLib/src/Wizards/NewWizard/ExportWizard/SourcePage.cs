using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    /// <summary>
    /// The first page of the export wizard: what is exported, in which format and where to. The
    /// user may leave it only with a source, a format and a destination that suits the format.
    /// </summary>
    public class SourcePage : BasePage
    {
        /// <summary>
        /// ToString supplies the text the ListBox shows for each item.
        /// </summary>
        private class OutputFormatItem
        {
            public string text;
            public ExportOutputFormat format;

            public OutputFormatItem(string text, ExportOutputFormat format)
            {
                this.text = text;
                this.format = format;
            }

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// The export plugins of the engine and the format each writes.
        /// </summary>
        private static readonly string[] pluginNames = { "eml_export", "emx_export", "pst_export", "mht_export", "msg_export", "att_export" };
        private static readonly ExportOutputFormat[] pluginFormats = { ExportOutputFormat.EML, ExportOutputFormat.EMX, ExportOutputFormat.PST,
            ExportOutputFormat.MHT, ExportOutputFormat.MSG, ExportOutputFormat.AttachOnly };

        private ExportWizard expWizard;
        /// <summary>
        /// Lets the user choose the storages to export; null when the items are fixed.
        /// </summary>
        public SearchBrowseForm browseForm = null;
        private GroupBox groupBoxSource = new GroupBox();
        private TextBox textBoxSource = new TextBox();
        private Button buttonBrowse = new Button();
        private GroupBox groupBoxOutputFormat = new GroupBox();
        private ListBox listBoxOutputFormat = new ListBox();
        private GroupBox groupBoxDestination = new GroupBox();
        private TextBox textBoxPath = new TextBox();
        private Button buttonPath = new Button();
        private Label labelError = new Label();

        /// <summary>
        /// Shows the sources by name; with browsable set, the mail storages found under them can
        /// be chosen in the browse form, else the items of urls are exported as they are.
        /// </summary>
        public SourcePage(ExportWizard exportWizard, List<INode> sources, List<string> urls, bool browsable)
            : base(exportWizard)
        {
            expWizard = exportWizard;
            HeaderTitle = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.Title");
            HeaderText = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.Subtitle");
            ListViewItemText = HeaderTitle;

            groupBoxSource.SetBounds(8, 4, 492, 56);
            textBoxSource.SetBounds(10, 20, 390, 20);
            textBoxSource.ReadOnly = true;
            buttonBrowse.SetBounds(406, 18, 75, 23);
            buttonBrowse.Text = Common.ResourceManager.GetHeader("Browse");
            buttonBrowse.Enabled = browsable;
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            groupBoxSource.Controls.AddRange(new Control[] { textBoxSource, buttonBrowse });

            groupBoxOutputFormat.SetBounds(8, 64, 492, 130);
            listBoxOutputFormat.SetBounds(10, 20, 471, 100);
            listBoxOutputFormat.SelectedIndexChanged += new EventHandler(listBoxOutputFormat_SelectedIndexChanged);
            groupBoxOutputFormat.Controls.Add(listBoxOutputFormat);

            groupBoxDestination.SetBounds(8, 198, 492, 56);
            textBoxPath.SetBounds(10, 20, 390, 20);
            textBoxPath.Text = Common.Config.EMAIL_ExportFolderLocation;
            buttonPath.SetBounds(406, 18, 75, 23);
            buttonPath.Text = Common.ResourceManager.GetHeader("Browse");
            buttonPath.Click += new EventHandler(buttonPath_Click);
            groupBoxDestination.Controls.AddRange(new Control[] { textBoxPath, buttonPath });

            labelError.SetBounds(8, 260, 492, 40);
            labelError.ForeColor = System.Drawing.Color.Red;

            groupBoxSource.Name = "groupBoxSource";
            groupBoxOutputFormat.Name = "groupBoxOutputFormat";
            groupBoxDestination.Name = "groupBoxDestination";
            Common.GetHeaderFromResources("EmailExportWizard.SourcePage.", new Control[] { groupBoxSource, groupBoxOutputFormat, groupBoxDestination });
            Controls.AddRange(new Control[] { groupBoxSource, groupBoxOutputFormat, groupBoxDestination, labelError });

            FillFormats();

            StringBuilder sb = new StringBuilder();
            if (browsable)
            {
                List<INode> storages = new List<INode>();
                foreach (INode n in sources)
                {
                    // Only the mail storages under each source go to the browse form, while the
                    // text box lists every source name as given.
                    FindNEMXStorages(n, storages);
                    sb.Append(n.Name);
                    sb.Append("; ");
                }
                browseForm = new SearchBrowseForm(storages, true);
                browseForm.Icon = Common.ImageKeeper.GetIcon("export");
                browseForm.Text = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.BrowseExportForm.Title");
            }
            else if (urls != null)
            {
                foreach (string url in urls)
                {
                    sb.Append(url);
                    sb.Append("; ");
                }
            }
            // Each name is followed by "; ", which is stripped after the last one.
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 2, 2);
            }
            textBoxSource.Text = sb.ToString();
        }

        /// <summary>
        /// Lists the formats of the export plugins the engine has; the first becomes the wizard's
        /// format.
        /// </summary>
        private void FillFormats()
        {
            List<PluginInfo> plugins = null;
            try
            {
                plugins = LanneTra.Model.Model.MainModel.ConnectionManager.LocalConnection.AgentInfoProcessor.GetPluginsInfo();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            if (plugins != null)
            {
                foreach (PluginInfo pi in plugins)
                {
                    int i = Array.IndexOf(pluginNames, pi.Name);
                    if (i >= 0)
                    {
                        listBoxOutputFormat.Items.Add(new OutputFormatItem(
                            Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat." + pluginFormats[i]), pluginFormats[i]));
                    }
                }
            }
            if (listBoxOutputFormat.Items.Count > 0)
            {
                listBoxOutputFormat.SelectedIndex = 0;
            }
        }

        private static void FindNEMXStorages(INode source, List<INode> dest)
        {
            // Recursion stops at the first matching storage, so storages nested below a matching
            // one are never added.
            if (source is StorageNode && NodeTypeAttribute.GetNodeTypes(source).Contains("NEMX"))
            {
                dest.Add(source);
                return;
            }
            foreach (INode n in source.Nodes)
            {
                FindNEMXStorages(n, dest);
            }
        }

        /// <summary>
        /// The destination typed or chosen.
        /// </summary>
        public string DestinationPath
        {
            get { return textBoxPath.Text.Trim(); }
            set { textBoxPath.Text = value; }
        }

        /// <summary>
        /// Checks the destination against the chosen format, as a single file or one file per
        /// storage; when showError is set, the reason is shown under the page.
        /// </summary>
        public bool CheckDestinationPath(bool showError)
        {
            string message = null;
            if (!expWizard.OutputFormatChosen)
                message = "EmailExportWizard.SourcePage.NoOutputFormat";
            else if (DestinationPath.Length == 0)
                message = "EmailExportWizard.SourcePage.NoDestination";
            else if (!PathCheckerFactory.Get(expWizard.OutputFormat).PathCorrect(DestinationPath, expWizard.ToSeparateFiles))
                message = "EmailExportWizard.SourcePage.WrongDestination";
            if (showError)
                labelError.Text = message == null ? "" : Common.ResourceManager.GetMessage(message);
            return message == null;
        }

        /// <summary>
        /// A browsable source needs at least one storage chosen.
        /// </summary>
        public override bool ValidatePage()
        {
            if (browseForm != null && browseForm.SelectedNodes.Count == 0)
            {
                labelError.Text = Common.ResourceManager.GetMessage("EmailExportWizard.SourcePage.NoSource");
                return false;
            }
            return CheckDestinationPath(true);
        }

        public override void FillData()
        {
            expWizard.Path = DestinationPath;
            // The wizard's selection is replaced each time, not added to, so going back and forth
            // cannot build up duplicates. A wizard given a root folder exports root by root.
            expWizard.SelectedNodes.Clear();
            if (browseForm != null)
            {
                if (!expWizard.ExportsByRoots)
                {
                    foreach (INode node in browseForm.SelectedNodes)
                    {
                        StorageNode sn = node as StorageNode;
                        if (sn != null)
                            expWizard.SelectedNodes.Add(sn);
                    }
                }
                expWizard.ExportSubFolder = browseForm.Recursive;
                expWizard.Recursive = browseForm.Recursive;
            }
        }

        public void CloseForms()
        {
            if (browseForm != null)
                browseForm.Close();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // The view lock is released in finally, so a failing dialog cannot leave it
                    // held.
                    Common.ExplorerManager.OnOpenViewLock(true);
                    browseForm.ShowDialog(wizard);
                }
                finally
                {
                    Common.ExplorerManager.OnOpenViewLock(false);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonPath_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.SelectedPath = DestinationPath;
                    dlg.Description = Common.ResourceManager.GetMessage("SelectFolderForExport");
                    if (dlg.ShowDialog(wizard) == DialogResult.OK)
                    {
                        DestinationPath = dlg.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void listBoxOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // An index of -1 means no selection, as while the list is being changed.
                if (listBoxOutputFormat.SelectedIndex != -1)
                {
                    expWizard.OutputFormat = ((OutputFormatItem)listBoxOutputFormat.SelectedItem).format;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
