/*
 * A search tab control that collects what to search for and turns it into a SearchInfo, or fills
 * itself back from one. The user picks text or hex search and, for text, a mode (boolean, regex or
 * simple), plus case and whole-word options and a locale and code page taken from Common.Config.
 * The constructor builds a text box and a hex box, wires every input control, and fills the combo
 * lists. After that, each tracked change raises ParamChanged, and a plain Enter key raises
 * EnterPressed. GetData encodes the query as UTF-16 bytes, SetData reverses this, and HasChanges
 * compares the result with Common.Config.SearchParameters.
 */
using System;
using System.Text;
using System.Windows.Forms;
using LanneTra.Tasks.Helpers;
using CommanderControlLib.Forms;

namespace CommanderControlLib.Controls.Search.Tabs
{
    public partial class StCommon : UserControl, ISearchTab
    {
        /// <summary>
        /// Only one of these two boxes is shown at a time. cmbSearchType_SelectedIndexChanged sets
        /// their Visible flags from the chosen search type.
        /// </summary>
        private BooleanSearchTextBox txtSearchWhat;
        private BooleanSearchHexBox txtSearchWhatHex;

        /// <summary>
        /// These are the backing fields for the explicit ParamChanged and EnterPressed events. Each
        /// stays null until something subscribes, so every raise checks for null first.
        /// </summary>
        private ParamChangedDelegate paramChanged;
        private EnterPressedDelegate enterPressed;

        protected string tabName;

        public StCommon()
        {
            InitializeComponent();
            // InitControls must run after InitializeComponent, because it reads and rewires the
            // designer's controls.
            InitControls();
        }

        private void InitControls()
        {
            // The key is built from the static prefix, for example "SrhCtl.StCommon.tabName". The
            // static initializer has already run before this constructor, so the prefix is set.
            tabName = Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + "tabName");
            this.txtSearchWhat = new BooleanSearchTextBox();
            this.txtSearchWhatHex = new BooleanSearchHexBox();

            // The designer's placeholder only reserves the layout slot. From here on, the code
            // reads and writes only txtSearchWhat and txtSearchWhatHex.
            Generic.ReplaceControl(txtSearchPlaceHolder, txtSearchWhatHex, txtSearchWhat);

            Common.InitializeCtrlA(new Control[] { txtSearchWhat, txtSearchWhatHex });

            txtSearchWhat.MaxLength = txtSearchWhatHex.MaxLength = Common.Config.SearchFieldMaxLength;

            // Handlers are attached before the lists are filled and index 0 is chosen below. That
            // lets the selection changes run the visibility and mode handlers. No outside
            // subscriber exists yet, so the ParamChanged raises they cause reach no one.
            Hook();
            FillLists();

            // This sets btnLoadWords's resource text first. Selecting cmbUse's first item below
            // then runs cmbUse_SelectedIndexChanged, which replaces that text in boolean or regex
            // mode.
            Common.GetHeaderFromResources(headerResourcesPrefix,
                                        gbSearchFor, gbBinaryData, labSearchType,
                                        labSearchWhat, labUse, labLocale,
                                        labCodePage, chkMatchCase, chkWholeWord,
                                        btnLoadWords, labCaption1, btnLocaleBrowse,
                                        btnCodePageBrowse);

            if (cmbSearchType.Items.Count > 0)
                cmbSearchType.SelectedIndex = 0;
            if (cmbUse.Items.Count > 0)
                cmbUse.SelectedIndex = 0;

            // This covers the case where cmbUse has no items and its handler never ran. The getter
            // then falls back to BooleanSearch.
            txtSearchWhat.SearchMode = this.SelectedSearchMode;
        }

        private void FillLists()
        {
            RefillSearchType();
            RefillSearchUse();
            RefillLocales();
            RefillCodePages();
        }

        /// <summary>
        /// Each key of SearchTypesModes.SearchTypes becomes a ComboItem whose display text is the
        /// dictionary value and whose Tag is the enum key.
        /// </summary>
        private void RefillSearchType()
        {
            object selected = cmbSearchType.SelectedItem;
            cmbSearchType.Items.Clear();
            foreach (SearchTypesEnum v in SearchTypesModes.SearchTypes.Keys)
                cmbSearchType.Items.Add(new ComboItem<SearchTypesEnum>(SearchTypesModes.SearchTypes[v], v));
            if (selected != null)
                cmbSearchType.SelectedItem = selected;
        }

        private void RefillSearchUse()
        {
            object selected = cmbUse.SelectedItem;
            cmbUse.Items.Clear();
            foreach (SearchModesEnum v in SearchTypesModes.SearchModes.Keys)
                cmbUse.Items.Add(new ComboItem<SearchModesEnum>(SearchTypesModes.SearchModes[v], v));
            if (selected != null)
                cmbUse.SelectedItem = selected;
        }

        /// <summary>
        /// The list is rebuilt from the configured locales and always selects the first entry.
        /// Callers that need a specific locale set SelectedItem afterwards, as SetData does.
        /// </summary>
        private void RefillLocales()
        {
            cmbLocale.Items.Clear();
            foreach (string loc in Common.Config.SelectedLocales)
                cmbLocale.Items.Add(loc);
            if (cmbLocale.Items.Count > 0)
                cmbLocale.SelectedIndex = 0;
        }

        private void RefillCodePages()
        {
            cmbCodePage.Items.Clear();
            foreach (string codePage in Common.Config.SelectedCodePages)
                cmbCodePage.Items.Add(codePage);
            if (cmbCodePage.Items.Count > 0)
                cmbCodePage.SelectedIndex = 0;
        }

        /// <summary>
        /// cmbSearchType gets its own handler before AllControls_StateChanged. Delegates run in
        /// subscription order, so the boxes' visibility is updated before ParamChanged is raised.
        /// </summary>
        private void Hook()
        {
            cmbSearchType.SelectedIndexChanged += new EventHandler(cmbSearchType_SelectedIndexChanged);
            cmbSearchType.SelectedIndexChanged += new EventHandler(AllControls_StateChanged);
            btnLocaleBrowse.Click += new EventHandler(btnLocaleBrowse_Click);
            btnCodePageBrowse.Click += new EventHandler(btnCodePageBrowse_Click);

            cmbUse.SelectedIndexChanged += new EventHandler(AllControls_StateChanged);
            txtSearchWhat.TextChanged += new EventHandler(AllControls_StateChanged);
            txtSearchWhatHex.TextChanged += new EventHandler(AllControls_StateChanged);
            chkMatchCase.CheckStateChanged += new EventHandler(AllControls_StateChanged);
            chkWholeWord.CheckStateChanged += new EventHandler(AllControls_StateChanged);
            cmbLocale.SelectedIndexChanged += new EventHandler(AllControls_StateChanged);
            cmbCodePage.SelectedIndexChanged += new EventHandler(AllControls_StateChanged);

            cmbSearchType.KeyUp += Controls_KeyUp;

            cmbUse.KeyUp += Controls_KeyUp;
            txtSearchWhat.KeyUp += Controls_KeyUp;
            txtSearchWhatHex.KeyUp += Controls_KeyUp;
            chkMatchCase.KeyUp += Controls_KeyUp;
            chkWholeWord.KeyUp += Controls_KeyUp;
            cmbLocale.KeyUp += Controls_KeyUp;
            cmbCodePage.KeyUp += Controls_KeyUp;
        }

        /// <summary>
        /// This event is exposed through explicit accessors over the private delegate, so
        /// OnParamChanged can test and invoke that delegate directly.
        /// </summary>
        public event ParamChangedDelegate ParamChanged
        {
            add { paramChanged += value; }
            remove { paramChanged -= value; }
        }

        /// <summary>
        /// This is a shared handler for all tracked inputs. It reports the control's
        /// default-property value, and a null value raises nothing. Exceptions go to
        /// ExplorerManager instead of escaping the UI event.
        /// </summary>
        void AllControls_StateChanged(object sender, EventArgs e)
        {
            try
            {
                Control ctrl = sender as Control;
                if (ctrl != null)
                {
                    object newData = Generic.GetValOfDefaultProperty(ctrl);
                    if (newData != null)
                        OnParamChanged(sender, newData);
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// The event's sender is always this tab. The control that changed travels inside the event
        /// args as the caller.
        /// </summary>
        protected void OnParamChanged(object caller, object newData)
        {
            if (paramChanged != null)
                paramChanged(this, new OnParamChangedEventArgs(caller, newData));
        }

        public event EnterPressedDelegate EnterPressed
        {
            add { enterPressed += value; }
            remove { enterPressed -= value; }
        }

        /// <summary>
        /// KeyData includes modifier keys, so Shift+Enter or Ctrl+Enter do not match. Only a bare
        /// Enter fires EnterPressed.
        /// </summary>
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

        public SearchTabType TabType
        {
            get { return SearchTabType.Common; }
        }

        public string TabName
        {
            get { return tabName; }
        }

        /// <summary>
        /// Only a non-empty text-search expression is validated. Hex searches and empty text always
        /// pass. With supressWarnings set, a failure returns false without bringing the tab to the
        /// front.
        /// </summary>
        public bool IsDataValid(bool supressWarnings)
        {
            if (this.SelectedSearchType == SearchTypesEnum.TextSearch && txtSearchWhat.Text != String.Empty && !txtSearchWhat.Valid)
            {
                if (!supressWarnings)
                    Generic.BringTabToFrontAndWarning(this, "SearchControl.ExpressionNotValid", txtSearchWhat);
                return false;
            }
            return true;
        }

        public void Setup(SearchInfo si)
        {
            ActiveSearchArea a = si.SearchArea;

            // When no part of the area supports hex, the hex entry is removed and the first
            // remaining type is selected. The loop breaks right after Remove, because continuing
            // to enumerate Items after changing it is not allowed. If the area does support hex, a
            // count mismatch rebuilds the full list and brings hex back.
            if (a.hasAreaNotSupportHex && !a.hasAreaSupportHex)
            {
                foreach (ComboItem<SearchTypesEnum> ci in cmbSearchType.Items)
                    if (ci.Tag == SearchTypesEnum.HexSearch)
                    {
                        cmbSearchType.Items.Remove(ci);
                        if (cmbSearchType.Items.Count > 0)
                            cmbSearchType.SelectedIndex = 0;
                        break;
                    }
            }
            else if (SearchTypesModes.SearchTypes.Keys.Count != cmbSearchType.Items.Count)
                RefillSearchType();

            // The binary-data group (locale and code page) is enabled only for non-hex native
            // searches over file-system, email, archive or OLE areas.
            gbBinaryData.Enabled = (si.SearchTypeNative != SearchTypesNativeEnum.HexSearch) &&
                                   (a.hasFS || a.hasEmail || a.hasArchive || a.hasOle);
        }

        public void GetData(ref SearchInfo si)
        {
            si.SearchType = this.SelectedSearchType;
            si.SearchMode = this.SelectedSearchMode;

            // A hex search sends the raw bytes from the hex box, whatever mode is selected.
            if (this.SelectedSearchType == SearchTypesEnum.HexSearch)
            {
                si.SearchData = txtSearchWhatHex.HexData;
                si.SearchTypeNative = SearchTypesNativeEnum.HexSearch;
            }
            else
            {
                if (this.SelectedSearchMode == SearchModesEnum.BooleanSearch)
                {
                    si.SearchData = Encoding.Unicode.GetBytes(txtSearchWhat.Text);
                    si.SearchTypeNative = SearchTypesNativeEnum.BooleanSearch;
                }
                else if (this.SelectedSearchMode == SearchModesEnum.RegexSearch)
                {
                    si.SearchData = Encoding.Unicode.GetBytes(txtSearchWhat.Text);
                    si.SearchTypeNative = SearchTypesNativeEnum.RegexSearch;
                }
                else if (this.SelectedSearchMode == SearchModesEnum.SimpleSearch)
                {
                    // Backslashes are escaped before quotes, so the backslashes added for quotes
                    // are not doubled. For example, a"b\c becomes a\"b\\c and is sent as "a\"b\\c"
                    // through the boolean native type. Empty text stays empty rather than becoming
                    // "".
                    StringBuilder strBuilder = new StringBuilder(txtSearchWhat.Text);
                    strBuilder.Replace("\\", "\\\\");
                    strBuilder.Replace("\"", "\\\"");
                    si.SearchData = Encoding.Unicode.GetBytes(
                        strBuilder.Length > 0 ? String.Format("\"{0}\"", strBuilder) : String.Empty
                    );
                    si.SearchTypeNative = SearchTypesNativeEnum.BooleanSearch;
                }
            }
            si.MatchCase = chkMatchCase.Checked;
            si.WholeWord = chkWholeWord.Checked;

            // If no locale or code page is selected, an empty string is stored.
            si.Locale = cmbLocale.SelectedItem != null ? cmbLocale.SelectedItem.ToString() : String.Empty;
            si.CodePage = cmbCodePage.SelectedItem != null ? cmbCodePage.SelectedItem.ToString() : String.Empty;
        }

        public void SetData(SearchInfo si)
        {
            // The mode is set before the type, so both handlers run with the incoming combination
            // already in place.
            this.SelectedSearchMode = si.SearchMode;
            this.SelectedSearchType = si.SearchType;

            if (si.SearchTypeNative == SearchTypesNativeEnum.HexSearch)
            {
                txtSearchWhatHex.HexData = si.SearchData;
                txtSearchWhatHex.HideToolTip();
                txtSearchWhatHex.Focus();
            }
            else
            {
                txtSearchWhat.Text = si.SearchData == null ? String.Empty :
                                     Encoding.Unicode.GetString(si.SearchData);

                // Simple-mode data arrives wrapped and escaped by GetData. The outer quotes are
                // stripped first, then the escapes are undone. For example, "a\"b\\c" becomes
                // a\"b\\c, then a"b\\c, then a"b\c.
                if (SelectedSearchMode == SearchModesEnum.SimpleSearch && txtSearchWhat.Text != String.Empty)
                {
                    StringBuilder strBuilder = new StringBuilder(txtSearchWhat.Text.Substring(1, txtSearchWhat.Text.Length - 2));
                    strBuilder.Replace("\\\"", "\"");
                    strBuilder.Replace("\\\\", "\\");
                    txtSearchWhat.Text = strBuilder.ToString();
                }
                // The box gets the mode explicitly here, because selecting an already-selected
                // mode raises no change event.
                txtSearchWhat.SearchMode = this.SelectedSearchMode;
                txtSearchWhat.UpdateExplanation();
                txtSearchWhat.HideToolTip();
                txtSearchWhat.Focus();
            }

            chkMatchCase.Checked = si.MatchCase;
            chkWholeWord.Checked = si.WholeWord;

            // The code-page list is refilled and the value selected only when the config call
            // returns true. Otherwise the current list and selection stay as they are. Locales are
            // handled the same way below.
            if (si.CodePage != String.Empty && Common.Config.AddCodePageToSelected(si.CodePage, false))
            {
                RefillCodePages();
                cmbCodePage.SelectedItem = si.CodePage;
            }
            if (si.Locale != String.Empty && Common.Config.AddLocaleToSelected(si.Locale, false))
            {
                RefillLocales();
                cmbLocale.SelectedItem = si.Locale;
            }
        }

        public bool HasChanges()
        {
            // A fresh SearchInfo is filled by GetData and compared with the saved parameters.
            SearchInfo si = new SearchInfo();
            return HasChanges(ref si);
        }

        public bool HasChanges(ref SearchInfo si)
        {
            // Fields are compared in order, and the first difference returns true. The query bytes
            // are compared last, by length and then byte by byte.
            SearchInfo curSi = Common.Config.SearchParameters;
            SearchInfo newSi = si;
            GetData(ref newSi);

            if (curSi.SearchType != newSi.SearchType)
                return true;
            if (curSi.SearchMode != newSi.SearchMode)
                return true;
            if (curSi.MatchCase != newSi.MatchCase)
                return true;
            if (curSi.WholeWord != newSi.WholeWord)
                return true;
            if (curSi.Locale != newSi.Locale)
                return true;
            if (curSi.CodePage != newSi.CodePage)
                return true;

            // Stored null data counts as unchanged only when the new data is empty. Any new bytes
            // then count as a change.
            if (curSi.SearchData != null)
            {
                if (curSi.SearchData.Length != newSi.SearchData.Length)
                    return true;
                for (int i = 0; i < curSi.SearchData.Length; i++)
                {
                    if (curSi.SearchData[i] != newSi.SearchData[i])
                        return true;
                }
            }
            else if (newSi.SearchData.Length > 0)
                return true;

            return false;
        }

        public Type SearchParamType
        {
            get { return typeof(SearchInfo); }
        }

        /// <summary>
        /// The hex box is returned whenever the text box is hidden, which is the hex-search case.
        /// </summary>
        public TextBoxBase GetActiveTextBox()
        {
            if (txtSearchWhat.Visible)
                return txtSearchWhat;
            return txtSearchWhatHex;
        }

        /// <summary>
        /// ToString supplies the text the combo displays, and Tag carries the enum value. ComboItem
        /// does not override Equals, so the Selected* setters find items by comparing Tag.
        /// </summary>
        class ComboItem<TagType>
        {
            private TagType tag;
            private string itemName;
            public override string ToString()
            {
                return itemName;
            }
            public ComboItem(string itemName, TagType tag)
            {
                this.tag = tag;
                this.itemName = itemName;
            }
            public TagType Tag
            {
                get { return tag; }
            }
        }

        private void cmbUse_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The load button stays enabled in boolean and regex modes, where it offers word
                // loading or regex templates. Simple mode leaves the button's text unchanged.
                btnLoadWords.Enabled = SelectedSearchMode != SearchModesEnum.SimpleSearch;
                txtSearchWhat.SearchMode = SelectedSearchMode;
                if (SelectedSearchMode == SearchModesEnum.BooleanSearch)
                {
                    btnLoadWords.Text = Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + "btnLoadWords");
                    chkMatchCase.Enabled = true;
                    chkWholeWord.Enabled = true;
                }
                else if (SelectedSearchMode == SearchModesEnum.RegexSearch)
                {
                    btnLoadWords.Text = Common.Model.ResourceManager.GetHeader(headerResourcesPrefix + "btnLoadWordsRegEx");
                    // Regex mode disables the case and whole-word options, while boolean and
                    // simple modes enable them.
                    chkMatchCase.Enabled = false;
                    chkWholeWord.Enabled = false;
                }
                else if (SelectedSearchMode == SearchModesEnum.SimpleSearch)
                {
                    chkMatchCase.Enabled = true;
                    chkWholeWord.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cmbSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bool normalSearch = this.SelectedSearchType == SearchTypesEnum.TextSearch;

                // Text search shows the text box and enables the mode combo, the binary group and
                // the load button. Hex search shows the hex box and disables all of these.
                txtSearchWhat.Visible = cmbUse.Enabled = gbBinaryData.Enabled = btnLoadWords.Enabled = normalSearch;
                // Case and whole-word stay off for hex search and for regex mode.
                chkMatchCase.Enabled = chkWholeWord.Enabled = normalSearch && (SelectedSearchMode != SearchModesEnum.RegexSearch);

                txtSearchWhatHex.Visible = !normalSearch;
                // The shown box goes first among the placeholder's siblings, so it takes the shared cell.
                (normalSearch ? (Control)txtSearchWhat : txtSearchWhatHex).BringToFront();
                // The hidden box is cleared, so switching back to it starts from empty input.
                if (!txtSearchWhatHex.Visible)
                    txtSearchWhatHex.Text = String.Empty;
                if (!txtSearchWhat.Visible)
                    txtSearchWhat.Text = String.Empty;
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        public SearchTypesEnum SelectedSearchType
        {
            get
            {
                // If nothing is selected, text search is reported as the default type.
                ComboItem<SearchTypesEnum> ci = (ComboItem<SearchTypesEnum>)cmbSearchType.SelectedItem;
                return ci == null ? SearchTypesEnum.TextSearch : ci.Tag;
            }
            set
            {
                // A value with no matching item leaves the current selection unchanged.
                foreach (ComboItem<SearchTypesEnum> ci in cmbSearchType.Items)
                    if (ci.Tag == value)
                    {
                        cmbSearchType.SelectedItem = ci;
                        break;
                    }
            }
        }

        public SearchModesEnum SelectedSearchMode
        {
            get
            {
                ComboItem<SearchModesEnum> ci = (ComboItem<SearchModesEnum>)cmbUse.SelectedItem;
                // If nothing is selected, boolean search is reported as the default mode.
                return ci == null ? SearchModesEnum.BooleanSearch : ci.Tag;
            }
            set
            {
                foreach (ComboItem<SearchModesEnum> ci in cmbUse.Items)
                    if (ci.Tag == value)
                    {
                        cmbUse.SelectedItem = ci;
                        break;
                    }
            }
        }

        private void btnLocaleBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                // This opens the options dialog on the locale page only. If the user confirms with
                // OK, the list is rebuilt from config and its first entry selected.
                OptionsForm form = new OptionsForm(new Options[] { Options.Locale });

                if (form.ShowDialog() == DialogResult.OK)
                    RefillLocales();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void btnCodePageBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                // This works like the locale browse button, but opens the code-page page and
                // refills the code-page list.
                OptionsForm form = new OptionsForm(new Options[] { Options.CodePage });
                if (form.ShowDialog() == DialogResult.OK)
                    RefillCodePages();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void btnLoadWords_Click(object sender, EventArgs e)
        {
            try
            {
                // Regex mode replaces the query with the template chosen in the dialog. Boolean
                // mode hands loading to SearchControl.LoadWords. Simple mode does nothing here.
                if (SelectedSearchMode == SearchModesEnum.RegexSearch)
                {
                    RegExTemplatesControl form = new RegExTemplatesControl();
                    if (form.ShowDialog() == DialogResult.OK)
                        txtSearchWhat.Text = form.selectedRegExTemplate;
                }
                else if (SelectedSearchMode == SearchModesEnum.BooleanSearch)
                    SearchControl.LoadWords(this.Parent, txtSearchWhat);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        public void SetSearchWhatInFocus()
        {
            // This focuses whichever input box belongs to the current search type.
            if (SelectedSearchType == SearchTypesEnum.TextSearch)
                txtSearchWhat.Focus();
            else if (this.SelectedSearchType == SearchTypesEnum.HexSearch)
                txtSearchWhatHex.Focus();
        }

        /// <summary>
        /// This prefix is used for every resource key read by this tab: headers, tab name and
        /// button texts.
        /// </summary>
        private static string headerResourcesPrefix = "SrhCtl.StCommon.";
    }
}
