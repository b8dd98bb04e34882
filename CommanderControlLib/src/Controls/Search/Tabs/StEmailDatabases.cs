/*
 * A search tab that maps a checkbox and a checked list onto the scope flags of NEMXSearchParams.
 * SetData copies the flags into the controls, GetData copies them back into the SearchInfo, and
 * HasChanges compares them with the configured search parameters. Each list item is tied to its
 * field only by its position in scopeFields, and the fields are read and written by reflection.
 * Checking an item or the checkbox raises ParamChanged, and pressing Enter in either control
 * raises EnterPressed.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// E-mail databases tab: where in the messages the text is looked for, anywhere or in the
    /// chosen parts (NEMXSearchParams' scope flags).
    /// </summary>
    public partial class StEmailDatabases : UserControl, ISearchTab
    {
        /// <summary>
        /// NEMXSearchParams' scope flags, in the order of the list
        /// </summary>
        private static readonly string[] scopeFields =
        {
            "NEMX_Subject", "NEMX_Body", "NEMX_Headers", "NEMX_RawHTML", "NEMX_AttachmentsFileName", "NEMX_Sender",
            "NEMX_RecTo", "NEMX_RecCc", "NEMX_RecBcc", "NEMX_Attachments", "NEMX_Calendars", "NEMX_Contacts"
        };

        /// <summary>
        /// Backing delegates for the ParamChanged and EnterPressed accessors; the handlers below
        /// invoke them directly.
        /// </summary>
        private ParamChangedDelegate paramChanged;
        private EnterPressedDelegate enterPressed;

        protected string tabName;

        public StEmailDatabases()
        {
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            // Every caption key starts with headerResourcesPrefix. Because that field is static,
            // it is set before this constructor runs, even though it is declared at the end of the
            // class.
            tabName = Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + "tabName");
            Common.GetHeaderFromResources(headerResourcesPrefix, chkAnywhere, gbScope);

            // Adds one caption per scope field in array order, so list index i stands for
            // scopeFields[i].
            foreach (string field in scopeFields)
                clbScope.Items.Add(Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + field));

            chkAnywhere.CheckedChanged += new EventHandler(chkAnywhere_CheckedChanged);
            clbScope.ItemCheck += new ItemCheckEventHandler(clbScope_ItemCheck);
            chkAnywhere.KeyUp += Controls_KeyUp;
            clbScope.KeyUp += Controls_KeyUp;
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
            get { return SearchTabType.EmailDatabases; }
        }

        public string TabName
        {
            get { return tabName; }
        }

        public Type SearchParamType
        {
            get { return typeof(NEMXSearchParams); }
        }

        public bool IsDataValid(bool supressWarnings)
        {
            // No combination of flags is rejected, so there is nothing to warn about.
            return true;
        }

        /// <summary>
        /// Does nothing; the controls are filled only by SetData.
        /// </summary>
        public void Setup(SearchInfo si)
        {
        }

        public void GetData(ref SearchInfo si)
        {
            // Writes into the NEMXParams object that si refers to; si itself is not replaced.
            NEMXSearchParams nemx = si.NEMXParams;

            nemx.NEMX_Anywhere = chkAnywhere.Checked;
            // SetValue takes the boxed bool from the list. A name in scopeFields with no public
            // field of that name gives a null FieldInfo, and the call throws.
            for (int i = 0; i < scopeFields.Length; i++)
                ScopeField(i).SetValue(nemx, clbScope.GetItemChecked(i));
        }

        public void SetData(SearchInfo si)
        {
            NEMXSearchParams nemx = si.NEMXParams;

            chkAnywhere.Checked = nemx.NEMX_Anywhere;
            // SetItemChecked can raise ItemCheck, so loading data may queue ParamChanged reports.
            for (int i = 0; i < scopeFields.Length; i++)
                clbScope.SetItemChecked(i, (bool)ScopeField(i).GetValue(nemx));
            // Set directly because assigning Checked raises CheckedChanged only when the value
            // changes; without this line the list would keep its previous enabled state.
            clbScope.Enabled = !chkAnywhere.Checked;
        }

        public bool HasChanges()
        {
            // A fresh SearchInfo receives the tab's values, so the caller does not need to supply
            // one.
            SearchInfo si = new SearchInfo();
            return HasChanges(ref si);
        }

        /// <summary>
        /// Compares the tab's values, written into si through GetData, with the default search
        /// parameters of the configuration.
        /// </summary>
        public bool HasChanges(ref SearchInfo si)
        {
            // Reading SearchParameters creates the configuration's SearchInfo on first use.
            NEMXSearchParams cur = Common.Config.SearchParameters.NEMXParams;
            GetData(ref si);
            NEMXSearchParams newParams = si.NEMXParams;

            if (cur.NEMX_Anywhere != newParams.NEMX_Anywhere)
                return true;
            // GetValue returns boxed bools, so Equals compares the values; != on two objects would
            // compare references and report a change every time.
            for (int i = 0; i < scopeFields.Length; i++)
                if (!ScopeField(i).GetValue(cur).Equals(ScopeField(i).GetValue(newParams)))
                    return true;
            return false;
        }

        #endregion ISearchTab

        private static FieldInfo ScopeField(int index)
        {
            // Looks the field up by name on each call; GetField finds only public fields.
            return typeof(NEMXSearchParams).GetField(scopeFields[index]);
        }

        private void chkAnywhere_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The parts matter only when the text is not looked for anywhere.
                clbScope.Enabled = !chkAnywhere.Checked;
                OnParamChanged(sender, chkAnywhere.Checked);
            }
            catch (Exception exc)
            {
                // Errors from this handler go to ExplorerManager instead of escaping the event.
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void clbScope_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // BeginInvoke needs a window handle, so checks made before the control has one are not
            // reported.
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
            // Sends this tab as the sender, with the control that changed and its new value
            // wrapped in the event arguments.
            if (paramChanged != null)
                paramChanged(this, new OnParamChangedEventArgs(caller, newData));
        }

        void Controls_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Only a plain Enter counts: KeyData includes modifier keys, so Shift+Enter or
                // Ctrl+Enter does not match.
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
        private static string headerResourcesPrefix = "SrhCtl.StEmailDatabases.";
    }
}
