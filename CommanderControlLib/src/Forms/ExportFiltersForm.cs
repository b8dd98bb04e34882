/*
 * A modal dialog that edits a SearchInfo object in place to set up export filtering: search text
 * or hex bytes, match options, code page and locale, the message fields to search, sender and
 * recipient expressions, and date ranges. The constructor docks four boolean search boxes into
 * placeholder panels, localizes captions and brings dependent controls into line by calling the
 * CheckedChanged handlers directly. The Load event copies searchInfo into the controls through
 * FromSearchInfoToControl. The handlers enable or disable dependent controls, and buttonOK_Click
 * later reads those Enabled states back to decide which filters are in use. On OK the dialog
 * checks dates and the sender and recipient expressions, writes the controls back with
 * FromControlToSearchInfo, checks that there is something to filter on and a search scope, and
 * only then closes with DialogResult.OK.
 */
namespace CommanderControlLib.Forms
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using CommanderControlLib.Controls;

    using LanneTra.Tasks.Helpers;

    public partial class ExportFiltersForm : Form
    {
        /// <summary>
        /// Массив флажков для поиска источников 
        /// </summary>
        private CheckBox[] sourceCheckArray;
        /// <summary>
        /// Holds the eight date pickers for DatesCheck; only whether any one is checked matters
        /// there, so their order does not.
        /// </summary>
        private DateTimePicker[] dateTimesArray;

        /// <summary>
        /// The caller's object, edited in place: it is read into the controls on Load and
        /// overwritten from them when OK is pressed, so the caller sees the results through its own
        /// reference.
        /// </summary>
        private SearchInfo searchInfo;

        /// <summary>
        /// The four boolean search boxes already exist before this body runs, because their fields
        /// have initializers. InitializeComponent must still run before any control below is
        /// touched.
        /// </summary>
        public ExportFiltersForm(SearchInfo searchInfo)
        {
            this.searchInfo = searchInfo;
            this.InitializeComponent();

            this.Icon = Common.ImageKeeper.GetIcon("export");

            // ReSharper disable LocalizableElement
            this.Text = Common.ResourceManager.GetHeader("ExportFiltersForm.Title");
            
            this.buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");

            // The boolean search boxes are not part of the designer layout; each one is docked to
            // fill an empty placeholder panel, and SuspendLayout/ResumeLayout bracket the add.
            this.booleanSearchTextBox.Dock = DockStyle.Fill;
            this.panelForSearchText.SuspendLayout();
            this.panelForSearchText.Controls.Add(this.booleanSearchTextBox);
            this.panelForSearchText.ResumeLayout();

            this.booleanSearchHexBox.Dock = DockStyle.Fill;
            // Starts disabled to match checkBoxSearchHex, which starts unchecked;
            // checkBoxSearchHex_CheckedChanged flips it from then on.
            this.booleanSearchHexBox.Enabled = false;
            this.panelForSearchHex.SuspendLayout();
            this.panelForSearchHex.Controls.Add(this.booleanSearchHexBox);
            this.panelForSearchHex.ResumeLayout();

            this.booleanSearchTextBoxSender.Dock = DockStyle.Fill;
            this.panelNEMX_Sender.SuspendLayout();
            this.panelNEMX_Sender.Controls.Add(this.booleanSearchTextBoxSender);
            this.panelNEMX_Sender.ResumeLayout();

            this.booleanSearchTextBoxRec.Dock = DockStyle.Fill;
            this.panelNEMX_Rec.SuspendLayout();
            this.panelNEMX_Rec.Controls.Add(this.booleanSearchTextBoxRec);
            this.panelNEMX_Rec.ResumeLayout();

            // ReSharper restore LocalizableElement

            this.RefillCodePages();
            // Both combo boxes are filled from Common.Config here, so FromSearchInfoToControl on
            // Load can look for the stored code page and locale among their items.
            this.RefillLocales();

            // === Устанавливаем длину строки для поиска ===
            int searchLength = Common.Config.SearchFieldMaxLength;
            // Every search box, hex box included, gets the same length limit from
            // Common.Config.SearchFieldMaxLength.
            this.booleanSearchTextBox.MaxLength = searchLength;
            this.booleanSearchHexBox.MaxLength = searchLength;
            this.booleanSearchTextBoxSender.MaxLength = searchLength;
            this.booleanSearchTextBoxRec.MaxLength = searchLength;
            this.booleanSearchHexBox.MaxLength = searchLength;

            {
                // получить наименования для контролов
                this.GetHeaderFromResources(
                    new Control[]
                        {
                            this.tabPageCommon,
                            this.labelSearchText,
                            this.labelLocale,
                            this.labelCodePage,
                            this.checkBoxSearchHex,
                            this.cbWholeWord,
                            this.cbMatchCase,
                            this.groupBoxEncodings,
                            this.buttonLoadWords,
                            this.tabPageNEMX,
                            this.tabPageNEMX_SearchScope,
                            this.tabPageNEMX_FilterByDates,
                            this.checkBoxNEMX_Anywhere,
                            this.groupBoxNEMX_FilterTextScope,
                            this.groupBoxNEMX_SenderAndRec,
                            this.cbNEMX_AttFileName,
                            this.cbNEMX_Body,
                            this.cbNEMX_Headers,
                            this.cbNEMX_RawHTML,
                            this.cbNEMX_Subject,
                            this.cbNEMX_SenderFrom,
                            this.cbNEMX_To,
                            this.cbNEMX_Cc,
                            this.cbNEMX_Bcc,
                            this.cbNEMX_SenderFromFilter,
                            this.cbNEMX_ToFilter,
                            this.cbNEMX_CcFilter,
                            this.cbNEMX_BccFilter,
                            this.labelNEMX_CreatedBetween,
                            this.labelNEMX_SendBetween,
                            this.labelNEMX_ReceivedBetween,
                            this.labelNEMX_DeletedBetween,
                        });

                // AnyWhereCheck accepts the scope only if one of these nine checkboxes is checked,
                // so a new scope checkbox must be added here as well.
                this.sourceCheckArray = new[]
                                   {
                                       this.cbNEMX_AttFileName,
                                       this.cbNEMX_Body,
                                       this.cbNEMX_Headers,
                                       this.cbNEMX_RawHTML,
                                       this.cbNEMX_Subject,
                                       this.cbNEMX_SenderFrom,
                                       this.cbNEMX_To,
                                       this.cbNEMX_Cc,
                                       this.cbNEMX_Bcc
                                   };

                this.dateTimesArray = new[]
                                          {
                                              this.dtpNEMX_CreatedFrom,
                                              this.dtpNEMX_CreatedTo,
                                              this.dtpNEMX_DeletedFrom,
                                              this.dtpNEMX_DeletedTo,
                                              this.dtpNEMX_ReceivedFrom,
                                              this.dtpNEMX_ReceivedTo,
                                              this.dtpNEMX_SendFrom,
                                              this.dtpNEMX_SendTo     
                                          };


                // The handlers are called directly with a null EventArgs to match the designer
                // defaults. Anywhere starts checked, so the scope group is disabled; the sender
                // and recipient filter checkboxes start unchecked, so both expression boxes are
                // disabled. None of these handlers uses its arguments.
                this.checkBoxNEMX_Anywhere_CheckedChanged(this, null);
                this.cbNEMX_SenderFrom_CheckedChanged(this, null);
                this.cbNEMX_Rec_CheckedChanged(this, null);

                // The code-page and locale group is disabled, but FromControlToSearchInfo still
                // copies both combo box texts into searchInfo in text mode.
                this.groupBoxEncodings.Enabled = false;
            }
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Вызывается при первом открытии формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportFiltersForm_Load(object sender, EventArgs e)
        {
            // Each event handler in this form has this shape: any exception goes to
            // Common.ExplorerManager.OnProcessException instead of leaving the event.
            try
            {
                // Runs on Load rather than in the constructor, so the handlers fired by setting
                // Checked values here act on controls that are fully built.
                this.FromSearchInfoToControl();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// The designer sets no DialogResult on buttonOK and makes it the AcceptButton, so Enter or
        /// a click lands here. The dialog closes only through the explicit assignment at the end;
        /// each failed check returns with the form still open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                // === Проверка входных параметров ===
                bool datesPresent = this.DatesCheck();

                // The order check runs only when some date is set. For example, Created from 10.05
                // and Created to 01.05, both checked, show WrongDatePeriod and keep the form open.
                if (datesPresent && this.wrongDateCheck())
                {
                    MessageBox.Show(
                        this,
                        Common.ResourceManager.GetMessage("SearchControl.WrongDatePeriod"),
                        Common.ResourceManager.GetHeader("Warning"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // These Enabled states come from the filter checkboxes via their handlers: the
                // sender box is enabled only while cbNEMX_SenderFromFilter is checked, and the
                // recipient box only while To, Cc or Bcc filter is checked.
                var senderState = this.booleanSearchTextBoxSender.Enabled;
                var recState = this.booleanSearchTextBoxRec.Enabled;

                if (senderState)
                {
                    // An enabled but empty expression is refused. Both tab controls are switched
                    // to the search scope page first, so the box that gets focus is visible.
                    if (this.booleanSearchTextBoxSender.Text == string.Empty)
                    {
                        this.tabControl.SelectedTab = this.tabPageNEMX;
                        this.tabControlNEMX.SelectedTab = this.tabPageNEMX_SearchScope;
                        MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.SenderFieldBlank"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        booleanSearchTextBoxSender.Focus();
                        return;
                    }
                    else if (!booleanSearchTextBoxSender.Valid)
                    {
                            this.tabControl.SelectedTab = this.tabPageNEMX;
                            this.tabControlNEMX.SelectedTab = this.tabPageNEMX_SearchScope;
                            MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                            booleanSearchTextBoxSender.Focus();
                            booleanSearchTextBoxSender.ShowToolTip();
                            return;
                    }
                }

                if (recState)
                {
                    // Same two checks as for the sender box, with RecFieldBlank as the empty-field
                    // message.
                    if (this.booleanSearchTextBoxRec.Text == string.Empty)
                    {
                        this.tabControl.SelectedTab = this.tabPageNEMX;
                        this.tabControlNEMX.SelectedTab = this.tabPageNEMX_SearchScope;
                        MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.RecFieldBlank"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        booleanSearchTextBoxRec.Focus();
                        return;
                    }
                    else if (!booleanSearchTextBoxRec.Valid)
                    {
                            this.tabControl.SelectedTab = this.tabPageNEMX;
                            this.tabControlNEMX.SelectedTab = this.tabPageNEMX_SearchScope;
                            MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                            booleanSearchTextBoxRec.Focus();
                            booleanSearchTextBoxRec.ShowToolTip();
                            return;
                    }
                }

                // From here on searchInfo already holds the form's values, even when one of the
                // later checks returns without closing the dialog.
                this.FromControlToSearchInfo();

                // The text is stored as UTF-16 bytes, so empty text gives a zero-length array and
                // counts as absent; a null HexData also counts as absent.
                bool textBoxPresent = (this.searchInfo.SearchData != null && this.searchInfo.SearchData.Length > 0);

                // For example: hex mode off, empty text, no date set and no sender or recipient
                // filter shows NoDataForFiltering.
                if (!textBoxPresent && !datesPresent && !senderState && !recState)
                {
                    MessageBox.Show(
                        this,
                        Common.ResourceManager.GetMessage("SearchControl.NoDataForFiltering"),
                        Common.ResourceManager.GetHeader("Warning"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // Hex searches skip the scope and expression checks; only text searches need at
                // least one message field to search in.
                if (textBoxPresent && ((SearchTypesNativeEnum)this.searchInfo.SearchTypeNative != SearchTypesNativeEnum.HexSearch))
                {
                    if (!this.AnyWhereCheck())
                    {
                        this.tabControl.SelectedTab = this.tabPageNEMX;
                        this.tabControlNEMX.SelectedTab = this.tabPageNEMX_SearchScope;
                        MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.NoSearchScopeSelected"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    } 
                    
                    // The main expression is tested with Valid only when it has text; the warning
                    // switches to the common tab where that box lives.
                    if (this.booleanSearchTextBox.Text != string.Empty && !this.booleanSearchTextBox.Valid)
                    {
                        this.tabControl.SelectedTab = this.tabPageCommon;
                        MessageBox.Show(
                            this,
                            Common.ResourceManager.GetMessage("SearchControl.ExpressionNotValid"),
                            Common.ResourceManager.GetHeader("Warning"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                        booleanSearchTextBox.Focus();
                        booleanSearchTextBox.ShowToolTip();
                        return;
                    }
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Hex mode and text mode are exclusive: the hex box is enabled and the text box, word-list
        /// button, Match case and Whole word are disabled, or the other way round.
        /// </summary>
        private void checkBoxSearchHex_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                bool state = this.checkBoxSearchHex.Checked;
                this.booleanSearchHexBox.Enabled = state;
                this.booleanSearchTextBox.Enabled = !state;
                this.buttonLoadWords.Enabled = !state;
                this.cbMatchCase.Enabled = !state;
                this.cbWholeWord.Enabled = !state;
                if (state)
                {
                    // Scope choices apply to text searches only, so both the Anywhere checkbox and
                    // the field group are disabled in hex mode.
                    this.checkBoxNEMX_Anywhere.Enabled = false;
                    this.groupBoxNEMX_FilterTextScope.Enabled = false;
                }
                else
                {
                    this.checkBoxNEMX_Anywhere.Enabled = true;
                    // When leaving hex mode the scope group is not simply re-enabled; the Anywhere
                    // handler re-derives its state, so it stays disabled while Anywhere is
                    // checked.
                    this.checkBoxNEMX_Anywhere_CheckedChanged(this, null);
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
                // Opens OptionsForm limited to the code-page option; only an OK result rebuilds
                // the list from Common.Config.
                OptionsForm form = new OptionsForm(new[] { Options.CodePage });
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // RefillCodePages selects the first entry, so the previous code-page choice is
                    // not kept.
                    this.RefillCodePages();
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
                // Same flow as the code-page button, limited to the locale option and rebuilding
                // the locale list on OK.
                OptionsForm form = new OptionsForm(new[] { Options.Locale });
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.RefillLocales();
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
                // The main text box is passed as the target, so this button is disabled together
                // with it in hex mode.
                SearchControl.LoadWords(this, this.booleanSearchTextBox);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void checkBoxNEMX_Anywhere_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Disabling the group leaves its checkboxes' states as they were;
                // FromControlToSearchInfo ignores them while Anywhere is checked.
                this.groupBoxNEMX_FilterTextScope.Enabled = !this.checkBoxNEMX_Anywhere.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cbNEMX_SenderFrom_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.booleanSearchTextBoxSender.Enabled = this.cbNEMX_SenderFromFilter.Checked;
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
                // One recipient expression serves all three header checkboxes; it is enabled while
                // at least one of them is checked.
                this.booleanSearchTextBoxRec.Enabled = cbNEMX_ToFilter.Checked || cbNEMX_CcFilter.Checked || cbNEMX_BccFilter.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Сохраняет содержимое формы в параметрах для поиска
        /// </summary>
        private void FromControlToSearchInfo()
        {
            // The mode decides which branch below runs. In hex mode only SearchData changes, and
            // the text options and field scope keep whatever searchInfo already held.
            if (this.checkBoxSearchHex.Checked)
            {
                this.searchInfo.SearchTypeNative = SearchTypesNativeEnum.HexSearch;
            }
            else
            {
                this.searchInfo.SearchTypeNative = SearchTypesNativeEnum.BooleanSearch;
            }

            if (this.checkBoxSearchHex.Checked)
            {
                this.searchInfo.SearchData = this.booleanSearchHexBox.HexData;
            }
            else
            {
                // Encoding.Unicode is UTF-16 little-endian with no byte-order mark, so "abc"
                // becomes six bytes; FromSearchInfoToControl decodes them with the same encoding.
                this.searchInfo.SearchData = System.Text.Encoding.Unicode.GetBytes(this.booleanSearchTextBox.Text);
                this.searchInfo.WholeWord = this.cbWholeWord.Checked;
                this.searchInfo.MatchCase = this.cbMatchCase.Checked;
                this.searchInfo.CodePage = this.comboBoxCodePage.Text;
                this.searchInfo.Locale = this.comboBoxLocale.Text;
                this.searchInfo.NEMXParams.NEMX_Anywhere = this.checkBoxNEMX_Anywhere.Checked;
                // With Anywhere checked the nine per-field flags are not written; on the next
                // Load, FromSearchInfoToControl masks the first five of them with !Anywhere.
                if (!this.checkBoxNEMX_Anywhere.Checked)
                {
                    this.searchInfo.NEMXParams.NEMX_Subject = this.cbNEMX_Subject.Checked;
                    this.searchInfo.NEMXParams.NEMX_Body = this.cbNEMX_Body.Checked;
                    this.searchInfo.NEMXParams.NEMX_Headers = this.cbNEMX_Headers.Checked;
                    this.searchInfo.NEMXParams.NEMX_RawHTML = this.cbNEMX_RawHTML.Checked;
                    this.searchInfo.NEMXParams.NEMX_AttachmentsFileName = this.cbNEMX_AttFileName.Checked;
                    this.searchInfo.NEMXParams.NEMX_Sender = this.cbNEMX_SenderFrom.Checked;
                    this.searchInfo.NEMXParams.NEMX_RecTo = this.cbNEMX_To.Checked;
                    this.searchInfo.NEMXParams.NEMX_RecCc = this.cbNEMX_Cc.Checked;
                    this.searchInfo.NEMXParams.NEMX_RecBcc = this.cbNEMX_Bcc.Checked;
                }
            }

            // The header filter flags are written in both modes, because the sender and recipient
            // filters do not depend on hex or text search.
            this.searchInfo.NEMXParams.NEMX_RecToFilter = this.cbNEMX_ToFilter.Checked;
            this.searchInfo.NEMXParams.NEMX_RecCcFilter = this.cbNEMX_CcFilter.Checked;
            this.searchInfo.NEMXParams.NEMX_RecBccFilter = this.cbNEMX_BccFilter.Checked;
            this.searchInfo.NEMXParams.NEMX_SenderFilter = this.cbNEMX_SenderFromFilter.Checked;

            // Filter text is copied only from an enabled box; a disabled box leaves the previous
            // NEMX_SenderFilterData in place.
            if (this.booleanSearchTextBoxSender.Enabled)
            {
                this.searchInfo.NEMXParams.NEMX_SenderFilterData = this.booleanSearchTextBoxSender.Text;
            }

            if (this.booleanSearchTextBoxRec.Enabled)
            {
                this.searchInfo.NEMXParams.NEMX_RecFilterData = this.booleanSearchTextBoxRec.Text;
            }

            // The date filter rows replace the previous list whatever the mode.
            this.searchInfo.NEMXParams.NEMX_dateTimeFilters = this.dateFilter.SearchFilters;
        }

        /// <summary>
        /// Сохраняет параметры со SearchInfo в форму
        /// </summary>
        private void FromSearchInfoToControl()
        {
            // Both boxes are cleared first, so with null SearchData the form opens with empty
            // search fields.
            this.booleanSearchTextBox.Text = string.Empty;
            this.booleanSearchHexBox.Text = string.Empty;
            if (this.searchInfo.SearchData != null)
            {
                // The hex branch clears Match case and Whole word, because neither option applies
                // to byte search.
                if ((SearchTypesNativeEnum)this.searchInfo.SearchTypeNative == SearchTypesNativeEnum.HexSearch)
                {
                    // === Устанавливаем данные ===
                    this.booleanSearchHexBox.HexData = this.searchInfo.SearchData;
                    this.booleanSearchHexBox.HideToolTip();
                    this.booleanSearchHexBox.Focus();
                    this.cbMatchCase.Checked = false;
                    this.cbWholeWord.Checked = false;
                }
                else
                {
                    // === Устанавливаем данные ===
                    if (this.searchInfo.CodePage != string.Empty && Common.Config.AddCodePageToSelected(this.searchInfo.CodePage, false))
                    {
                        this.RefillCodePages();
                    }

                    if (this.searchInfo.Locale != string.Empty && Common.Config.AddLocaleToSelected(this.searchInfo.Locale, false))
                    {
                        this.RefillLocales();
                    }

                    this.booleanSearchTextBox.Text = System.Text.Encoding.Unicode.GetString(this.searchInfo.SearchData);
                    this.booleanSearchTextBox.HideToolTip();
                    this.booleanSearchTextBox.Focus();
                    this.cbMatchCase.Checked = this.searchInfo.MatchCase;
                    this.cbWholeWord.Checked = this.searchInfo.WholeWord;
                }
            }
            // Only an exact string match changes the selection; otherwise the list keeps the first
            // entry chosen by RefillCodePages, or no selection if the list is empty.
            foreach (string codePage in this.comboBoxCodePage.Items)
            {
                if (codePage == this.searchInfo.CodePage)
                {
                    this.comboBoxCodePage.SelectedItem = codePage;
                    break;
                }
            }
            foreach (string locale in this.comboBoxLocale.Items)
            {
                if (locale == this.searchInfo.Locale)
                {
                    this.comboBoxLocale.SelectedItem = locale;
                    break;
                }
            }
            // Select(0, 0) collapses any highlighted text in the combo boxes.
            this.comboBoxCodePage.Select(0, 0);
            this.comboBoxLocale.Select(0, 0);
            
            // === Устанавливаем признак поиска ===
            this.checkBoxSearchHex.Checked = (SearchTypesNativeEnum)this.searchInfo.SearchTypeNative == SearchTypesNativeEnum.HexSearch;
            // checkBoxSearchHex was set just above, which fires its handler if the value changed.
            // Setting Anywhere here fires its own handler, which updates the scope group.
            this.checkBoxNEMX_Anywhere.Checked = this.searchInfo.NEMXParams.NEMX_Anywhere;
            // A stored Anywhere flag clears these five scope boxes even when their own stored
            // flags are true.
            this.cbNEMX_Subject.Checked = this.searchInfo.NEMXParams.NEMX_Subject && !this.searchInfo.NEMXParams.NEMX_Anywhere;
            this.cbNEMX_Body.Checked = this.searchInfo.NEMXParams.NEMX_Body && !this.searchInfo.NEMXParams.NEMX_Anywhere;
            this.cbNEMX_Headers.Checked = this.searchInfo.NEMXParams.NEMX_Headers && !this.searchInfo.NEMXParams.NEMX_Anywhere;
            this.cbNEMX_RawHTML.Checked = this.searchInfo.NEMXParams.NEMX_RawHTML && !this.searchInfo.NEMXParams.NEMX_Anywhere;
            this.cbNEMX_AttFileName.Checked = this.searchInfo.NEMXParams.NEMX_AttachmentsFileName && !this.searchInfo.NEMXParams.NEMX_Anywhere;
            this.cbNEMX_SenderFrom.Checked = this.searchInfo.NEMXParams.NEMX_Sender;
            this.cbNEMX_To.Checked = this.searchInfo.NEMXParams.NEMX_RecTo;
            this.cbNEMX_Cc.Checked = this.searchInfo.NEMXParams.NEMX_RecCc;
            this.cbNEMX_Bcc.Checked = this.searchInfo.NEMXParams.NEMX_RecBcc;

            // Setting the filter checkboxes fires their handlers, so the sender and recipient
            // boxes are enabled to match before the form is shown; their text is loaded even while
            // they stay disabled.
            this.cbNEMX_SenderFromFilter.Checked = this.searchInfo.NEMXParams.NEMX_SenderFilter;
            this.booleanSearchTextBoxSender.Text = this.searchInfo.NEMXParams.NEMX_SenderFilterData;
            this.booleanSearchTextBoxSender.HideToolTip();

            this.cbNEMX_ToFilter.Checked = this.searchInfo.NEMXParams.NEMX_RecToFilter;
            this.cbNEMX_CcFilter.Checked = this.searchInfo.NEMXParams.NEMX_RecCcFilter;
            this.cbNEMX_BccFilter.Checked = this.searchInfo.NEMXParams.NEMX_RecBccFilter;

            this.booleanSearchTextBoxRec.Text = this.searchInfo.NEMXParams.NEMX_RecFilterData;
            this.booleanSearchTextBoxRec.HideToolTip();

            // The date filter control takes the stored row list as is; DatesCheck and
            // wrongDateCheck later read it back through SearchFilters and WrongFilter.
            this.dateFilter.SearchFilters = this.searchInfo.NEMXParams.NEMX_dateTimeFilters;
        }

        /// <summary>
        /// Loads a picker from a Windows file-time value, in UTC, as read by
        /// DateTime.FromFileTimeUtc. Zero or a negative value means no bound: the picker shows the
        /// current time and is left unchecked.
        /// </summary>
        private void SyncDate(long time, DateTimePicker dateTimePicker)
        {
            if (time > 0)
            {
                dateTimePicker.Value = DateTime.FromFileTimeUtc(time);
                dateTimePicker.Checked = true;
            }
            else
            {
                dateTimePicker.Value = DateTime.Now;
                dateTimePicker.Checked = false;
            }
        }

        /// <summary>
        /// Captions come from resource keys built from the control name. For example, cbWholeWord
        /// reads "SearchControl.cbWholeWord", and tabPageNEMX_FilterByDates, whose designer Name is
        /// "tabPage1", reads "SearchControl.tabPage1".
        /// </summary>
        private void GetHeaderFromResources(Control[] controls)
        {
            foreach (Control control in controls)
            {
                control.Text = Common.Model.ResourceManager.GetHeader("SearchControl." + control.Name);
            }
        }

        /// <summary>
        /// Rebuilds the list from Common.Config.SelectedCodePages and selects the first entry. With
        /// an empty configuration the list stays empty with no selection.
        /// </summary>
        private void RefillCodePages()
        {
            this.comboBoxCodePage.Items.Clear();
            foreach (string codePage in Common.Config.SelectedCodePages)
            {
                this.comboBoxCodePage.Items.Add(codePage);
            }

            if (this.comboBoxCodePage.Items.Count > 0)
            {
                this.comboBoxCodePage.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Same rebuild as RefillCodePages, taken from Common.Config.SelectedLocales.
        /// </summary>
        private void RefillLocales()
        {
            this.comboBoxLocale.Items.Clear();
            foreach (string locale in Common.Config.SelectedLocales)
            {
                this.comboBoxLocale.Items.Add(locale);
            }

            if (this.comboBoxLocale.Items.Count > 0)
            {
                this.comboBoxLocale.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The inverse of SyncDate: an unchecked picker gives 0, so zero always means the bound is
        /// not set.
        /// </summary>
        private long ReadDate(DateTimePicker dateTimePicker)
        {
            if (dateTimePicker.Checked)
            {
                return dateTimePicker.Value.ToFileTimeUtc();
            }

            return 0L;
        }

        /// <summary>
        /// With Anywhere checked the scope is accepted at once. Otherwise at least one of the nine
        /// checkboxes in sourceCheckArray must be checked; all nine unchecked returns false.
        /// </summary>
        private bool AnyWhereCheck()
        {
            if (!this.checkBoxNEMX_Anywhere.Checked)
            {
                foreach (CheckBox control in this.sourceCheckArray)
                {
                    if (control.Checked)
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// True as soon as any of the eight pickers is checked or the date filter holds a row.
        /// </summary>
        private bool DatesCheck()
        {
            // The loop stops at the first checked picker; the date filter rows are consulted only
            // when none is checked.
            foreach (DateTimePicker dateTimePicker in this.dateTimesArray)
            {
                if (dateTimePicker.Checked)
                {
                    return true;
                }
            }

            return this.dateFilter.SearchFilters.Count > 0;
        }

        /// <summary>
        /// Returns true for the first pair whose start is later than its end, or for a date filter
        /// row whose start is later than its end. Pairs with an unchecked end are skipped.
        /// </summary>
        private bool wrongDateCheck()
        {

            // The test is strictly greater, so equal start and end values pass as a valid period.
            if (this.dtpNEMX_CreatedFrom.Checked && this.dtpNEMX_CreatedTo.Checked && this.dtpNEMX_CreatedFrom.Value > this.dtpNEMX_CreatedTo.Value)
            {
                return true;
            }

            if (this.dtpNEMX_DeletedFrom.Checked && this.dtpNEMX_DeletedTo.Checked && this.dtpNEMX_DeletedFrom.Value > this.dtpNEMX_DeletedTo.Value)
            {
                return true;
            }

            if (this.dtpNEMX_ReceivedFrom.Checked && this.dtpNEMX_ReceivedTo.Checked && this.dtpNEMX_ReceivedFrom.Value > this.dtpNEMX_ReceivedTo.Value)
            {
                return true;
            }

            if (this.dtpNEMX_SendFrom.Checked && this.dtpNEMX_SendTo.Checked && this.dtpNEMX_SendFrom.Value > this.dtpNEMX_SendTo.Value)
            {
                return true;
            }


            // The date filter control decides for its own rows, and is asked only after all four
            // picker pairs have passed.
            return this.dateFilter.WrongFilter;
        }

    }
}
