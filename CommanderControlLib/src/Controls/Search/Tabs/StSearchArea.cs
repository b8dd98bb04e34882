using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Search area tab: whether the search goes on inside the containers it finds (archives, mail
    /// and chat databases, disk images...) and which groups of them it skips.
    /// </summary>
    public partial class StSearchArea : UserControl, ISearchTab
    {
        private ParamChangedDelegate paramChanged;
        private EnterPressedDelegate enterPressed;

        protected string tabName;

        public StSearchArea()
        {
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            tabName = Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + "tabName");
            Common.GetHeaderFromResources(headerResourcesPrefix, chkRecursiveSearch, gbSearchGroups);

            foreach (string group in RecursiveSearchGroups.SearchGroups.Keys)
                clbSearchGroups.Items.Add(group, true);

            chkRecursiveSearch.Checked = true;
            chkRecursiveSearch.CheckedChanged += new EventHandler(chkRecursiveSearch_CheckedChanged);
            clbSearchGroups.ItemCheck += new ItemCheckEventHandler(clbSearchGroups_ItemCheck);
            chkRecursiveSearch.KeyUp += Controls_KeyUp;
            clbSearchGroups.KeyUp += Controls_KeyUp;
        }

        #region ISearchTab

        public event ParamChangedDelegate ParamChanged
        {
            add { paramChanged += value; }
            remove { paramChanged -= value; }
        }

        public event EnterPressedDelegate EnterPressed
        {
            add { enterPressed += value; }
            remove { enterPressed -= value; }
        }

        public SearchTabType TabType
        {
            get { return SearchTabType.SearchArea; }
        }

        public string TabName
        {
            get { return tabName; }
        }

        public Type SearchParamType
        {
            get { return typeof(SearchAreaParams); }
        }

        public bool IsDataValid(bool supressWarnings)
        {
            return true;
        }

        public void Setup(SearchInfo si)
        {
        }

        public void GetData(ref SearchInfo si)
        {
            si.SearchAreaParams.DeepEnumerate = chkRecursiveSearch.Checked;
            si.SearchAreaParams.skipPluginsList = SkipPluginList();
        }

        /// <summary>
        /// A group is checked unless its plugins are skipped (see RecursiveSearchGroups.GetGroups).
        /// </summary>
        public void SetData(SearchInfo si)
        {
            chkRecursiveSearch.Checked = si.SearchAreaParams.DeepEnumerate;

            Dictionary<string, bool> groups = RecursiveSearchGroups.GetGroups(si.SearchAreaParams.skipPluginsList);
            for (int i = 0; i < clbSearchGroups.Items.Count; i++)
            {
                bool check;
                if (groups.TryGetValue((string)clbSearchGroups.Items[i], out check))
                    clbSearchGroups.SetItemChecked(i, check);
            }
        }

        public bool HasChanges()
        {
            SearchInfo si = new SearchInfo();
            return HasChanges(ref si);
        }

        /// <summary>
        /// Compares the tab's values, written into si through GetData, with the default search
        /// parameters of the configuration.
        /// </summary>
        public bool HasChanges(ref SearchInfo si)
        {
            SearchAreaParams cur = Common.Config.SearchParameters.SearchAreaParams;
            GetData(ref si);
            SearchAreaParams newParams = si.SearchAreaParams;

            if (cur.DeepEnumerate != newParams.DeepEnumerate)
                return true;
            if (cur.skipPluginsList.Count != newParams.skipPluginsList.Count)
                return true;
            foreach (string plugin in newParams.skipPluginsList)
                if (!cur.skipPluginsList.Contains(plugin))
                    return true;
            return false;
        }

        #endregion ISearchTab

        /// <summary>
        /// True when the search goes on inside the containers it finds
        /// </summary>
        public bool IsRecursiveSearchEnabled
        {
            get { return chkRecursiveSearch.Checked; }
        }

        /// <summary>
        /// True when the plugin belongs to a group the user unchecked
        /// </summary>
        public bool IsSkipPluginListContains(string plugin)
        {
            return SkipPluginList().Contains(plugin);
        }

        /// <summary>
        /// True when every plugin of the group is skipped
        /// </summary>
        public bool IsSkipPluginListContains(List<string> plugins)
        {
            List<string> skip = SkipPluginList();
            return plugins.TrueForAll(skip.Contains);
        }

        /// <summary>
        /// The plugins of the unchecked groups
        /// </summary>
        private List<string> SkipPluginList()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < clbSearchGroups.Items.Count; i++)
                if (!clbSearchGroups.GetItemChecked(i))
                    result.AddRange(RecursiveSearchGroups.SearchGroups[(string)clbSearchGroups.Items[i]]);
            return result;
        }

        private void chkRecursiveSearch_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The groups to skip matter only while the search goes inside containers.
                gbSearchGroups.Enabled = chkRecursiveSearch.Checked;
                OnParamChanged(sender, chkRecursiveSearch.Checked);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void clbSearchGroups_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                // ItemCheck comes before the item changes, so the change is reported once the
                // list holds the new value.
                if (IsHandleCreated)
                    BeginInvoke((MethodInvoker)delegate { OnParamChanged(sender, e.NewValue); });
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        protected void OnParamChanged(object caller, object newData)
        {
            if (paramChanged != null)
                paramChanged(this, new OnParamChangedEventArgs(caller, newData));
        }

        void Controls_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyData == Keys.Enter && enterPressed != null)
                    enterPressed();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Prefix for the resource keys of this tab's captions.
        /// </summary>
        private static string headerResourcesPrefix = "SrhCtl.StSearchArea.";
    }
}
