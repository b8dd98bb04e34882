/*
 * Sets up the first page of the email export wizard and passes the user's choices to the owning
 * EmailExportWizard. The constructor lists one output format for each known export plugin the
 * local connection reports. It also gathers the NEMX storages found under the source nodes into a
 * reusable browse dialog and shows the source names joined by "; ". The event handlers push the
 * selected format, the browse recursion flag and the filter settings into the wizard as they
 * change, and FillData copies the browse selection at the end. buttonFilters_Click and CloseForms
 * share exportFiltersForm under lock(this), so the filters dialog can be closed from outside while
 * it is open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using P2CTypes;
using LanneTra.NodesLogic;
using CommanderControlLib.Forms;
using LanneTra.Tasks.Helpers;
using LanneTra.NativeWrappers;

namespace CommanderControlLib.Wizards.EmailExportWizard
{
    public partial class SourcePage : BaseWizardPage
    {
        /// <summary>
        /// Holds a display string together with its format; the list box shows each item through
        /// ToString, and SelectedIndexChanged reads format back.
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
        /// Created once in the constructor and reused on every Browse click, so selections made
        /// earlier stay in place; FillData reads its SelectedNodes and Recursive.
        /// </summary>
        protected SearchBrowseForm browseForm = null;
        /// <summary>
        /// Filters last accepted with OK in the filters dialog; null until that happens.
        /// </summary>
        private SearchInfo searchInfo = null;
        /// <summary>
        /// Non-null only while the filters dialog is showing; always read and written under
        /// lock(this).
        /// </summary>
        private ExportFiltersForm exportFiltersForm;
        private List<PluginInfo> PluginList;
        /// <summary>
        /// True when no recognised plugin added a format, including when the plugin list is null or
        /// holds only unknown names.
        /// </summary>
        public bool PluginListEmpty = false;

        public SourcePage(INodeCollection sourceNodes)
        {
            // Checked before InitializeComponent, so an empty collection fails before any control
            // is built.
            if (sourceNodes.Count == 0)
            {
                throw new Exception("No sources found");
            }

            InitializeComponent();

            Title = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.Title");
            Subtitle = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.Subtitle");

            buttonBrowse.Text = Common.ResourceManager.GetHeader("Browse");

            GetHeaderFromResources(new Control[] {
                groupBoxSource,
                groupBoxOutputFormat,
                checkBoxUseFilters,
                buttonFilters,
            });

            PluginList = LanneTra.Model.Model.MainModel.ConnectionManager.LocalConnection.AgentInfoProcessor.GetPluginsInfo();

            if (PluginList != null)
            {
                foreach (PluginInfo pi in PluginList)
                {
                    // Names not matched here are ignored, and a name that appears twice adds its
                    // format twice.
                    switch (pi.Name)
                    {
                        case "eml_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.EML"), ExportOutputFormat.EML));
                            break;
                        case "emx_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.EMX"), ExportOutputFormat.EMX));
                            break;
                        case "pst_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.PST"), ExportOutputFormat.PST));
                            break;
                        case "mht_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.MHT"), ExportOutputFormat.MHT));
                            break;
                        case "msg_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.MSG"), ExportOutputFormat.MSG));
                            break;
                        case "att_export":
                            listBoxOutputFormat.Items.Add(new OutputFormatItem(Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.OutputFormat.AttachOnly"), ExportOutputFormat.AttachOnly));
                            break;
                        default:
                            break;
                    }
                }
            }

            if (listBoxOutputFormat.Items.Count == 0)
            {
                PluginListEmpty = true;
            }

            // Each name is followed by "; ", so for nodes A and B the builder holds "A; B; " and
            // the last two characters are cut to give "A; B".
            StringBuilder sb = new StringBuilder();
            List<INode> nodes = new List<INode>();
            foreach( INode n in sourceNodes )
            {
                FindNEMXStorages(n, nodes);
                sb.Append(n.Name);
                sb.Append("; ");
            }
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            browseForm = new SearchBrowseForm(nodes, true);
            browseForm.Icon = Common.ImageKeeper.GetIcon("export");
            browseForm.Text = Common.ResourceManager.GetHeader("EmailExportWizard.SourcePage.BrowseExportForm.Title");

            textBoxSource.Text = sb.ToString();
        }

        /// <summary>
        /// Searches depth-first and adds nodes in visit order; once a StorageNode of type NEMX
        /// matches, its children are not searched, and every other node is searched through its
        /// children.
        /// </summary>
        private void FindNEMXStorages( INode source, List<INode> dest )
        {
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
        /// Looks up each text by the key prefix plus the control's Name, for example
        /// "EmailExportWizard.SourcePage.groupBoxSource".
        /// </summary>
        private void GetHeaderFromResources(Control[] controls)
        {
            foreach (Control c in controls)
            {
                c.Text = Common.Model.ResourceManager.GetHeader("EmailExportWizard.SourcePage." + c.Name);
            }
        }

        /// <summary>
        /// Replaces the wizard's node list with the browse dialog's current selection. The foreach
        /// casts each item to StorageNode, so an item of another type throws InvalidCastException.
        /// </summary>
        public override void FillData(BaseWizard wizard)
        {
            EmailExportWizard w = (EmailExportWizard)wizard;
            w.SelectedNodes.Clear();
            foreach (StorageNode sn in browseForm.SelectedNodes)
            {
                w.SelectedNodes.Add(sn);
            }
            // Taken from the dialog as it stands, even if the user never pressed OK in it.
            w.ExportSubFolder = browseForm.Recursive;
        }

        /// <summary>
        /// Closes the browse dialog, then the filters dialog only if one is open; the lock keeps
        /// buttonFilters_Click from swapping the field during the check.
        /// </summary>
        public void CloseForms()
        {
            browseForm.Close();
            lock (this)
            {
                if (exportFiltersForm != null)
                {
                    exportFiltersForm.Close();
                }
            }
        }

        //------------------------------------ EVENT HANDLERS ------------------------------------

        private void SourcePage_Load(object sender, EventArgs e)
        {
            try
            {
                if (listBoxOutputFormat.Items.Count > 0)
                {
                    // Setting the index raises SelectedIndexChanged, so the wizard gets the first
                    // format as its default without user action.
                    listBoxOutputFormat.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #region BUTTONLICK

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult result = DialogResult.None;
                try
                {
                    // The view lock is taken before the modal dialog opens and released in
                    // finally, even if ShowDialog throws.
                    Common.ExplorerManager.OnOpenViewLock(true);
                    result = browseForm.ShowDialog(wizard);
                    if (result == DialogResult.OK)
                    {
                        ((EmailExportWizard)wizard).Recursive = browseForm.Recursive;
                    }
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

        private void listBoxOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, and that case is skipped before
                // SelectedItem is cast.
                if ( listBoxOutputFormat.SelectedIndex !=-1 )
                {
                    ((EmailExportWizard)wizard).SetOutputFormat(((OutputFormatItem)listBoxOutputFormat.SelectedItem).format);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonFilters_Click(object sender, EventArgs e)
        {
            try
            {
                SearchInfo sI = searchInfo;
                if (sI == null)
                {
                    sI = new SearchInfo();
                }
                else
                {
                    // Any earlier accepted filters are deep-copied, so the dialog starts from them
                    // without changing them.
                    sI = UtilsLib.Utills.DeepCopyUtil<SearchInfo>.DeepCopy(sI);
                }
                DialogResult res;
                lock (this)
                {
                    // Assigned under the lock so CloseForms can find and close the dialog while it
                    // is open.
                    exportFiltersForm = new ExportFiltersForm(sI);
                }
                // The dialog edits sI, a copy of the saved filters, so Cancel leaves searchInfo as
                // it was.
                res = exportFiltersForm.ShowDialog(wizard);
                lock (this)
                {
                    // Cleared once the dialog returns, so a later CloseForms does not close a form
                    // that has already finished.
                    exportFiltersForm = null;
                }
                if (res == DialogResult.OK)
                {
                    // The edited copy is kept only when the dialog returns OK.
                    searchInfo = sI;
                    ((EmailExportWizard)wizard).SearchInfo = searchInfo;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion
        #region CHECKED_UNCHECKED

        private void checkBoxUseFilters_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Unchecking clears the wizard's filters, and checking again restores the last
                // accepted searchInfo; if none was accepted yet, the wizard's SearchInfo stays
                // null.
                buttonFilters.Enabled = checkBoxUseFilters.Checked;
                if (checkBoxUseFilters.Checked )
                {
                    if (searchInfo != null)
                    {
                        ((EmailExportWizard)wizard).SearchInfo = searchInfo;
                    }
                }
                else
                {
                    ((EmailExportWizard)wizard).SearchInfo = null;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion


    }
}
