/*
 * Lets the user pick which plugins to skip, using fourteen checkboxes whose control names are the
 * plugin identifiers. The constructor checks each box unless its name is in the incoming list. OK
 * gathers the names of unchecked or hidden boxes into the list that SkipPluginsList returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tarpan.Common;

namespace CommanderControlLib.Forms
{
    public partial class InternalOptionsForm : Form
    {
        private List<CheckBox> allCheckboxes;
        public InternalOptionsForm(List<string> plugins)
        {
            InitializeComponent();
            // Every handler loops over this list, so a new checkbox must be added here as well as
            // in the designer.
            allCheckboxes = new List<CheckBox> { edb_import, pst_import, nsf_import_new, aol_import, bat_plugin, eudora_plugin, eml_plugin, emx_plugin, dbx_import, miranda_import, archive_plugin, ie_cache_plugin, storage_plugin, registry_plugin};

            Common.GetHeaderFromResources("IndexingOptionsForm.", this, EmailGroup, OtherGroup, buttonOk, buttonCancel, SelectAll, UnselectAll);
            Common.GetHeaderFromResources("IndexingOptionsForm.", allCheckboxes.ToArray());
            foreach (CheckBox checkBox in allCheckboxes)
            {
                // Names passed in mark plugins already skipped, so they start unchecked.
                if (plugins.Contains(checkBox.Name))
                    checkBox.Checked = false;
                else
                    checkBox.Checked = true;
            }
            Common.SetCommonFormOptions(this);   
        }

        /// <summary>
        /// Only OK fills this list; after Cancel it stays empty.
        /// </summary>
        List<String> skipPluginsList = new List<String>();

        private void SelectAll_Click(object sender, EventArgs e)
        {
            foreach (CheckBox checkBox in allCheckboxes)
                checkBox.Checked = true;
        }

        private void UnselectAll_Click(object sender, EventArgs e)
        {
            foreach (CheckBox checkBox in allCheckboxes)
                checkBox.Checked = false;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            foreach (CheckBox checkBox in allCheckboxes)
            {
                // A hidden box counts as skipped even when it is checked.
                if (!checkBox.Checked || !checkBox.Visible)
                    skipPluginsList.Add(checkBox.Name);
            }
            Close();
        }    

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public List<string> SkipPluginsList
        {
            get { return skipPluginsList; }
        }
    }
}
