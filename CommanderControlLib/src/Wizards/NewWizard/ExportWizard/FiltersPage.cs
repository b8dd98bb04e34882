/*
 * Wizard page that collects export or search filters: a boolean text or hex search term with code
 * page and locale, the message parts the text is sought in, sender and recipient expressions, date
 * filters and attachment types. The constructor places the editor boxes into the designer panels
 * and fills the combos from configuration. It then runs the change handlers once, so enabled
 * states match the initial check boxes. The handlers keep those states in step as the user clicks,
 * and cbUseFilters gates everything. ValidatePage checks the expressions and copies control values
 * into the shared searchInfo through FromControlToSearchInfo, and FillData later hands that same
 * object to the owning wizard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using LanneTra.Model;
using LanneTra.Tasks.Helpers;
using P2CTypes;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    public partial class FiltersPage : BasePage
    {
        #region vars
        // Text
        private BooleanSearchTextBox booleanSearchTextBox = new BooleanSearchTextBox();
        // Hex
        private BooleanSearchHexBox booleanSearchHexBox = new BooleanSearchHexBox();
        // NEMX
  				private BooleanSearchTextBox booleanSearchTextBoxSender = new BooleanSearchTextBox();
				/// <summary>
				/// Recipient expression editor, hosted in panelNEMX_Rec. It is enabled while any of
				/// the To, Cc or Bcc filter boxes is checked, and its text is stored into
				/// searchInfo only while it is enabled.
				/// </summary>
				private BooleanSearchTextBox booleanSearchTextBoxRec = new BooleanSearchTextBox();
        /// <summary>
        /// The ten text-scope check boxes, assigned once in the constructor; Contacts and Calendar
        /// are not among them.
        /// </summary>
        private CheckBox[] sourceCheckArray;
        /// <summary>
        /// Null until cbUseFilters is first checked. It is then created once and kept, even if
        /// filters are switched off again, and its fields are written only by
        /// FromControlToSearchInfo.
        /// </summary>
        private SearchInfo searchInfo;

        // current attachmentTypes
        private Dictionary<DetectCategoryType, List<int>> NEMX_includedAttachmentTypesMap = new Dictionary<DetectCategoryType, List<int>>();
        #endregion // vars

        /// <summary>
        /// The steps run in order: texts are set after InitializeComponent creates the controls,
        /// and the handler calls near the end come after the editors are placed, because those
        /// handlers set the editors' Enabled states.
        /// </summary>
        public FiltersPage()
        {
            InitializeComponent();

            // 1. Fill all controls with description text
            HeaderTitle = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.HeaderTitle");
            HeaderText = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.HeaderText");
            ListViewItemText = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.HeaderTitle");
            tabPageCommon.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.TabCommon");
            tabPageTextScope.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.TabTextScope");
            tabPageDatesFilters.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.TabDatesFilters");
            cbUseFilters.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.cbUseFilters");
            checkBoxSearchHex.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.checkBoxSearchHex");
            labelNOTE.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.labelNOTE");
            gbTextSearch.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.gbTextSearch");
            gbHexSearch.Text = Common.ResourceManager.GetHeader("EmailExportWizard.Filters.gbHexSearch");
            // The listed controls take their texts from resources under the shared SearchControl.
            // prefix, instead of the page's own EmailExportWizard.Filters keys used above.
            Common.GetHeaderFromResources("SearchControl.", new Control[]
                                                             {
                                                                 cbMatchCase, cbNEMX_AttFileName, cbNEMX_Attachments,
                                                                 cbNEMX_Bcc, cbNEMX_BccFilter, cbNEMX_Body, cbNEMX_Cc,
                                                                 cbNEMX_CcFilter, cbNEMX_Headers, cbNEMX_RawHTML,
                                                                 cbNEMX_SenderFrom, cbNEMX_SenderFromFilter,
                                                                 cbNEMX_Subject, cbNEMX_To, cbNEMX_ToFilter,
                                                                 cbWholeWord, checkBoxNEMX_Anywhere,
                                                                 groupBoxNEMX_FilterTextScope,
                                                                 groupBoxNEMX_SenderAndRec, labelCodePage,
                                                                 labelLocale, labelSearchText, labelHex
                                                             });

            // 1.Advanced controls
            #region Advanced controls
            booleanSearchTextBox.Dock = DockStyle.Fill;
            // Layout is suspended around each Add so the panel lays out once, with the docked
            // editor filling it.
            this.panelForSearchText.SuspendLayout();
            this.panelForSearchText.Controls.Add(booleanSearchTextBox);
            this.panelForSearchText.ResumeLayout();

            booleanSearchHexBox.Dock = DockStyle.Fill;
            // The hex editor starts disabled to match checkBoxSearchHex starting unchecked,
            // because the constructor does not call that box's handler.
            booleanSearchHexBox.Enabled = false;
            this.panelForSearchHex.SuspendLayout();
            this.panelForSearchHex.Controls.Add(booleanSearchHexBox);
            this.panelForSearchHex.ResumeLayout();

            booleanSearchTextBoxSender.Dock = DockStyle.Fill;
            this.panelNEMX_Sender.SuspendLayout();
            this.panelNEMX_Sender.Controls.Add(booleanSearchTextBoxSender);
            this.panelNEMX_Sender.ResumeLayout();

            booleanSearchTextBoxRec.Dock = DockStyle.Fill;
            this.panelNEMX_Rec.SuspendLayout();
            this.panelNEMX_Rec.Controls.Add(booleanSearchTextBoxRec);
            this.panelNEMX_Rec.ResumeLayout();
            #endregion // Advanced controls

            // 3. Refill codepages
            RefillCodePages();
            RefillLocales();

            // 4. Set constraints for search text
            int maxLength = Common.Config.SearchFieldMaxLength;
            // One configured limit is applied to every editor.
            booleanSearchTextBox.MaxLength = maxLength;
            booleanSearchHexBox.MaxLength = maxLength;
            booleanSearchTextBoxSender.MaxLength = maxLength;
            booleanSearchTextBoxRec.MaxLength = maxLength;
            booleanSearchHexBox.MaxLength = maxLength;

            // 5. Filters control
            cbUseFilters.Checked = false;
            // Setting Checked to a value it already holds raises no CheckedChanged, so the handler
            // is called directly to disable the filter controls. As a result, searchInfo stays
            // null after construction.
            cbUseFilters_CheckedChanged(this,null);

            // NEMX
            sourceCheckArray = new CheckBox[]
                          {
                           cbNEMX_AttFileName, 
                           cbNEMX_Body,
                           cbNEMX_Headers,
                           cbNEMX_RawHTML,
                           cbNEMX_Subject,
                           cbNEMX_SenderFrom,
                           cbNEMX_To, 
                           cbNEMX_Cc, 
                           cbNEMX_Bcc, 
                           cbNEMX_Attachments 
                          };

            // Attachments uses Click rather than CheckedChanged, so the attachment-types button
            // follows user clicks and explicit calls to this handler, not programmatic changes to
            // Checked.
            cbNEMX_Attachments.Click += new EventHandler(cbNEMX_Attachments_Click);

            // Each handler runs once so the scope group and the sender and recipient editors
            // reflect the designer's initial check states. For example, Anywhere starts checked,
            // so the scope group starts disabled.
            checkBoxNEMX_Anywhere_CheckedChanged(this, null);
            cbNEMX_SenderFromFilter_CheckedChanged(this, null);
            cbNEMX_Rec_CheckedChanged(this, null);

            // NEMX attachments
            buttonNEMX_AttachmentTypes.Click += new EventHandler(buttonNEMX_AttachmentTypes_Click);
            buttonNEMX_AttachmentTypes.Text = Common.ResourceManager.GetHeader("SearchControl.buttonNEMX_AttachmentTypes");
            // Starts with one empty type list per attachment category; this map is what the
            // attachment types dialog first receives.
            SetDefaultAttachmentTypes();

            // final settings tweak
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Validates expressions entered by user.
        /// </summary>
        /// <returns>True if validate, false otherwise.</returns>
        public override bool ValidatePage()
        {
            // Any exception here is passed to OnProcessException, and the method then goes on to
            // the final return true.
            try
            {
            // Only user filter needed 
            if (cbUseFilters.Checked)
            {
                    // In WinForms, Enabled reads false whenever a parent container is disabled.
                    // With filters on, these values follow cbNEMX_SenderFromFilter and the
                    // To/Cc/Bcc filter boxes.
                    bool sender = booleanSearchTextBoxSender.Enabled;
                    bool receiver = booleanSearchTextBoxRec.Enabled;

                    if (sender)
                    {
                        // An enabled but blank expression is rejected before validity is checked.
                        // The text scope tab is selected first so the focused editor is visible
                        // behind the message.
                        if (booleanSearchTextBoxSender.Text == "")
                        {
                            FiltersTabControl.SelectedTab = tabPageTextScope;
                            MessageBox.Show(this,
                                            Common.ResourceManager.GetMessage("SearchControl.SenderFieldBlank"),
                                            Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            booleanSearchTextBoxSender.Focus();
                            return false;
                        }
                        // For an invalid expression, the tab is switched, the message shown, the
                        // editor focused and its ShowToolTip called, in that order.
                        if (!booleanSearchTextBoxSender.Valid)
                        {
                            FiltersTabControl.SelectedTab = tabPageTextScope;
                            MessageBox.Show(this,
                                            Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid"),
                                            Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            booleanSearchTextBoxSender.Focus();
                            booleanSearchTextBoxSender.ShowToolTip();
                            return false;
                        }
                    }

                    if (receiver)
                    {
                        // The recipient editor gets the same two checks as the sender, with its
                        // own blank-field message.
                        if (booleanSearchTextBoxRec.Text == "")
                        {
                            FiltersTabControl.SelectedTab = tabPageTextScope;
                            MessageBox.Show(this,
                                            Common.ResourceManager.GetMessage("SearchControl.RecFieldBlank"),
                                            Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            booleanSearchTextBoxRec.Focus();
                            return false;
                        }
                        if (!booleanSearchTextBoxRec.Valid)
                        {
                            FiltersTabControl.SelectedTab = tabPageTextScope;
                            MessageBox.Show(this,
                                            Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid"),
                                            Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            booleanSearchTextBoxRec.Focus();
                            booleanSearchTextBoxRec.ShowToolTip();
                            return false;
                        }
                    }
                    // Control values are copied into searchInfo before the main text is checked,
                    // so the copy happens even when the text then fails. A later successful pass
                    // overwrites it.
                    FromControlToSearchInfo();
                    // In text mode the data is the UTF-16 bytes of the text, so empty text gives
                    // length zero and skips the check. For example, "ab" gives 4 bytes and is
                    // checked.
                    bool isSearchValueDefined = searchInfo.SearchData != null && searchInfo.SearchData.Length > 0;
                    if (isSearchValueDefined)
                    {
                        // Only the boolean text expression has a validity test here; hex data is
                        // accepted as entered.
                        if (searchInfo.SearchTypeNative != SearchTypesNativeEnum.HexSearch)
                        {
                            if (booleanSearchTextBox.Text != "")
                            {
                                if (!booleanSearchTextBox.Valid)
                                {
                                    FiltersTabControl.SelectedTab = tabPageCommon;
                                    MessageBox.Show(this,
                                                    Common.ResourceManager.GetMessage(
                                                        "SearchControl.ExpressionNotValid"),
                                                    Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                                                    MessageBoxIcon.Warning);
                                    booleanSearchTextBox.Focus();
                                    booleanSearchTextBox.ShowToolTip();
                                    return false;
                                }

                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            return true;
        }

        /// <summary>
        /// Notifies page to fill its data.
        /// </summary>
        public override void FillData()
        {
            // The same searchInfo reference goes to whichever of the two wizard types owns the
            // page. If filters were never switched on it is null. Any other wizard type receives
            // nothing.
            try
             {
            // Preparing to fill all filters
            if (wizard is ExportWizard)
            {
                (wizard as ExportWizard).SearchInfo = searchInfo;
            }
            else if (wizard is Wizards.SearchWizard.SearchWizard)
            {
                (wizard as Wizards.SearchWizard.SearchWizard).SearchInfo = searchInfo;
            }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #region Private methods
        /// <summary>
        /// Fills the filter objects with data from controls.
        /// </summary>
        private void FromControlToSearchInfo()
        {
            #region all filters are available
            // NEMX data
            #region NEMX_Filters

            // 1. data
            if (checkBoxSearchHex.Checked)
            {
                // Hex mode applies whenever its box is checked.
                searchInfo.SearchTypeNative = SearchTypesNativeEnum.HexSearch;
            }
            else
            {
                searchInfo.SearchTypeNative = SearchTypesNativeEnum.BooleanSearch;
            }

            if (checkBoxSearchHex.Checked)
            {
                // In hex mode the text-only fields below (WholeWord, MatchCase, CodePage, Locale)
                // are not written and keep any earlier values.
                searchInfo.SearchData = booleanSearchHexBox.HexData;
            }
            else
            {
                // Encoding.Unicode is UTF-16 little-endian, two bytes per character. CodePage and
                // Locale are stored as the combos' displayed text, not as indexes.
                searchInfo.SearchData = System.Text.Encoding.Unicode.GetBytes(booleanSearchTextBox.Text);
                searchInfo.WholeWord = cbWholeWord.Checked;
                searchInfo.MatchCase = cbMatchCase.Checked;
                searchInfo.CodePage = comboBoxCodePage.Text;
                searchInfo.Locale = comboBoxLocale.Text;
            }

            // Anywhere counts only while its box is enabled. Hex mode disables it, so in hex mode
            // NEMX_Anywhere is false and the subset below is read.
            searchInfo.NEMXParams.NEMX_Anywhere = checkBoxNEMX_Anywhere.Enabled ? checkBoxNEMX_Anywhere.Checked : false;
            // When Anywhere is true the subset fields are not written and keep their earlier
            // values.
            if (!searchInfo.NEMXParams.NEMX_Anywhere)
            {
                // Each subset flag is read through Enabled, which is false for every box while
                // groupBoxNEMX_FilterTextScope is disabled. So in hex mode all these flags come
                // out false even if ticked.
                searchInfo.NEMXParams.NEMX_Subject = cbNEMX_Subject.Enabled ? cbNEMX_Subject.Checked : false;
                searchInfo.NEMXParams.NEMX_Body = cbNEMX_Body.Enabled ? cbNEMX_Body.Checked : false;
                searchInfo.NEMXParams.NEMX_Headers = cbNEMX_Headers.Enabled ? cbNEMX_Headers.Checked : false;
                searchInfo.NEMXParams.NEMX_RawHTML = cbNEMX_RawHTML.Enabled ? cbNEMX_RawHTML.Checked : false;
                searchInfo.NEMXParams.NEMX_AttachmentsFileName = cbNEMX_AttFileName.Enabled ? cbNEMX_AttFileName.Checked : false;
                searchInfo.NEMXParams.NEMX_Attachments = cbNEMX_Attachments.Enabled ? cbNEMX_Attachments.Checked : false;

                // Senders
                searchInfo.NEMXParams.NEMX_Sender = cbNEMX_SenderFrom.Enabled ? cbNEMX_SenderFrom.Checked : false;

                // Recepients
                searchInfo.NEMXParams.NEMX_RecTo = cbNEMX_To.Enabled ? cbNEMX_To.Checked : false;
                searchInfo.NEMXParams.NEMX_RecCc = cbNEMX_Cc.Enabled ? cbNEMX_Cc.Checked : false;
                searchInfo.NEMXParams.NEMX_RecBcc = cbNEMX_Bcc.Enabled ? cbNEMX_Bcc.Checked : false;

                searchInfo.NEMXParams.NEMX_Calendars = cbNEMX_Calendar.Enabled ? cbNEMX_Calendar.Checked : false;
                searchInfo.NEMXParams.NEMX_Contacts = cbNEMX_Contacts.Enabled ? cbNEMX_Contacts.Checked : false;
            }
            // overriden if Sender defined
            searchInfo.NEMXParams.NEMX_RecToFilter = cbNEMX_ToFilter.Checked;
            // The recipient and sender filter flags are copied whatever the Anywhere and hex
            // settings are.
            searchInfo.NEMXParams.NEMX_RecCcFilter = cbNEMX_CcFilter.Checked;
            searchInfo.NEMXParams.NEMX_RecBccFilter = cbNEMX_BccFilter.Checked;

            // overrides any subset choice
            searchInfo.NEMXParams.NEMX_SenderFilter = cbNEMX_SenderFromFilter.Checked;

            // Filter expressions are stored only while their editor is enabled; otherwise
            // searchInfo keeps the previous text.
            if (booleanSearchTextBoxSender.Enabled)
            {
                searchInfo.NEMXParams.NEMX_SenderFilterData = booleanSearchTextBoxSender.Text;
            }
            if (booleanSearchTextBoxRec.Enabled)
            {
                searchInfo.NEMXParams.NEMX_RecFilterData = booleanSearchTextBoxRec.Text;
            }

            // Dates
            searchInfo.NEMXParams.NEMX_dateTimeFilters = searchFilter.SearchFilters;

            //attachment types
            searchInfo.NEMXParams.NEMX_includedAttachmentTypesMap.FillFromDictionary(NEMX_includedAttachmentTypesMap);
            #endregion // NEMX_Filters
            #endregion
        }

        /// <summary>
        /// Set default attachment types.
        /// </summary>
        private void SetDefaultAttachmentTypes()
        {
            // Clearing first makes this a reset of any earlier choice. Keys run from 0 to
            // MaxNativeCategories minus one, cast to DetectCategoryType; for example, a count of 3
            // gives keys 0, 1 and 2, each with an empty list.
            NEMX_includedAttachmentTypesMap.Clear();
            for (int i = 0; i < MagicCategories.MaxNativeCategories; i++)
            {
                NEMX_includedAttachmentTypesMap.Add((DetectCategoryType)i, new System.Collections.Generic.List<int>());
            }
        }

        /// <summary>
        /// Fills Code Pages combo.
        /// </summary>
        private void RefillCodePages()
        {
            // The list is rebuilt from configuration on each call, so it reflects edits made in
            // the options dialog. The first entry is selected, and with no entries nothing is
            // selected.
            comboBoxCodePage.Items.Clear();
            foreach (string codePage in Common.Config.SelectedCodePages)
            {
                comboBoxCodePage.Items.Add(codePage);
            }
            if (comboBoxCodePage.Items.Count > 0)
            {
                comboBoxCodePage.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Fills Locales combo.
        /// </summary>
        private void RefillLocales()
        {
            // Built the same way as the code page list, from the configured locales.
            comboBoxLocale.Items.Clear();
            foreach (string locale in Common.Config.SelectedLocales)
            {
                comboBoxLocale.Items.Add(locale);
            }
            if (comboBoxLocale.Items.Count > 0)
            {
                comboBoxLocale.SelectedIndex = 0;
            }
        }



        /// <summary>
        /// Reads datetimepickers with dates into filter.
        /// </summary>
        /// <param name="dateTimePicker">Control to read data from.</param>
        /// <returns></returns>
        private long ReadDate(DateTimePicker dateTimePicker)
        {
            // An unchecked picker yields 0. A checked picker's value goes through the model's
            // TimeConvertor and becomes a UTC FILETIME, a count of 100-nanosecond ticks since
            // 1601.
            if (dateTimePicker.Checked)
            {
                return LanneTra.Model.Model.MainModel.TimeConvertor.Convert(dateTimePicker.Value).ToFileTimeUtc();
            }
            return 0;
        }

        #endregion // private methods

        #region Public methods
        /// <summary>
        /// True if user want to apply filters.
        /// </summary>
        public bool UseFilters
        {
            // Read live from the check box, so it reflects the state at the moment of the call.
            get { return cbUseFilters.Checked; }
        }
        #endregion // public methods
            #region Event handlers
        private void checkBoxNEMX_Anywhere_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The scope group is usable only when filters are on and Anywhere is off. Other
                // handlers call this method to recompute the group after changing either box.
                groupBoxNEMX_FilterTextScope.Enabled = !checkBoxNEMX_Anywhere.Checked && cbUseFilters.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cbNEMX_Attachments_Click(object sender, EventArgs e)
        {
            try
            {
               // Also called with null arguments from the constructor path and the cbUseFilters
               // handler, so the button state is recomputed from both boxes rather than toggled.
               buttonNEMX_AttachmentTypes.Enabled = cbNEMX_Attachments.Checked && cbUseFilters.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cbNEMX_SenderFromFilter_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Only the filter box's state is set here. When filters are off, the editor still
                // reads as disabled through its disabled parent group.
                booleanSearchTextBoxSender.Enabled = cbNEMX_SenderFromFilter.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cbNEMX_Rec_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // One handler serves all three boxes. For example, unchecking To while Cc stays
                // checked keeps the editor enabled.
                booleanSearchTextBoxRec.Enabled = cbNEMX_ToFilter.Checked || cbNEMX_CcFilter.Checked || cbNEMX_BccFilter.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void checkBoxSearchHex_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // switch to hex
                bool searchHex = checkBoxSearchHex.Checked;

                // The hex and text editors are set to opposite states. Disabling gbTextSearch also
                // disables every control inside it.
                booleanSearchHexBox.Enabled = searchHex;
                booleanSearchTextBox.Enabled = !searchHex;
                buttonLoadWords.Enabled = !searchHex;
                gbTextSearch.Enabled = !searchHex;
                cbMatchCase.Enabled = !searchHex;
                cbWholeWord.Enabled = !searchHex;

                if (searchHex)
                {
                    // Hex search turns off the whole scope choice, which makes
                    // FromControlToSearchInfo write false for every scope flag.
                    checkBoxNEMX_Anywhere.Enabled = false;
                    groupBoxNEMX_FilterTextScope.Enabled = false;
                }
                else
                {
                    // Leaving hex mode re-enables Anywhere. The scope group is then recomputed
                    // from Anywhere and cbUseFilters rather than simply enabled.
                    checkBoxNEMX_Anywhere.Enabled = true;

                    // previous filter scope were messed
                    checkBoxNEMX_Anywhere_CheckedChanged(this, null);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonLoadWords_Click(object sender, EventArgs e)
        {
            try
            {
            // Loading is handed to SearchControl.LoadWords, with the main text editor as the
            // target.
            SearchControl.LoadWords(this, booleanSearchTextBox);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        private void cbUseFilters_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // On the common tab only the inner table layouts are toggled, which keeps
                // cbUseFilters itself clickable. On the other two tabs each direct child is
                // toggled.
                tlpTextSearch.Enabled = cbUseFilters.Checked;
                tlplHexSearch.Enabled = cbUseFilters.Checked;
                foreach (Control c in tabPageDatesFilters.Controls)
                {
                    c.Enabled = cbUseFilters.Checked;
                }
                foreach (Control c in tabPageTextScope.Controls)
                {
                    c.Enabled = cbUseFilters.Checked;
                }
                
                // These two recompute states that also depend on other boxes. Turning filters on
                // therefore leaves the scope group disabled while Anywhere is checked, and the
                // types button disabled while Attachments is unchecked.
                checkBoxNEMX_Anywhere_CheckedChanged(this, null);
                cbNEMX_Attachments_Click(this, null);

            if (cbUseFilters.Checked)
            {
                // create search filter on first use
                if (searchInfo == null)
                {
                    // Created lazily and never reset, so values from a previous validation survive
                    // when filters are toggled off and on.
                    searchInfo = new SearchInfo();
                }
            }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonBrowseCodePage_Click(object sender, EventArgs e)
        {
            try
            {
            Forms.OptionsForm options = new Forms.OptionsForm(new Forms.Options[1] { Forms.Options.CodePage });
            // The combo is rebuilt only when the options dialog is confirmed. The selection then
            // moves to the first configured entry.
            if (options.ShowDialog() == DialogResult.OK)
            {
                // refill cp
                RefillCodePages();
            }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonBrowseLocale_Click(object sender, EventArgs e)
        {
            try
            {
            Forms.OptionsForm options = new Forms.OptionsForm(new Forms.Options[1] { Forms.Options.Locale });
            // The combo is rebuilt only on OK, in the same way as for code pages.
            if (options.ShowDialog() == DialogResult.OK)
            {
                // refill locales
                RefillLocales();
            }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonNEMX_AttachmentTypes_Click(object sender, EventArgs e)
        {
            try
            {
            // The dialog receives the current map. On OK its IncludedAttachmentTypesMap replaces
            // the field; on cancel the old map is kept.
            Forms.AttachmentTypesForm attTypesForm = new Forms.AttachmentTypesForm(NEMX_includedAttachmentTypesMap);
            if (attTypesForm.ShowDialog() == DialogResult.OK)
            {
                NEMX_includedAttachmentTypesMap = attTypesForm.IncludedAttachmentTypesMap;
            }
            }
            catch (Exception ex) { Common.ExplorerManager.OnProcessException(ex); }
        }
        #endregion // Event handlers
    }
}
