/*
 * Shows email export options: saving attachments, MD5 file names, folder hierarchy, separate
 * files, a file size limit and common X-tags. The constructor subscribes to the wizard's
 * OutputFormatChanged event. On each change, SetFormat enables, disables or forces the checkboxes
 * for the new format and reapplies SetSeparateFiles to the source page's current selection.
 * Checking the separate-files box rebuilds the default per-node names in the wizard's FileNames,
 * and the assign button can replace them. FillData copies the rest into the wizard, except
 * LimitFileSize, which is written on every toggle. Event handlers pass their exceptions to
 * Common.ExplorerManager.OnProcessException.
 */
namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    // using Misc; -- no such namespace; AssignNamesForm is in Wizards.NewWizard.Elements below
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CommanderControlLib.Wizards.NewWizard.Elements;
    using LanneTra.NodesLogic;
    using LanneTra.Nodes.Storage;
    using LanneTra.Tasks.Helpers;
    using LanneTra.Nodes.Storage.NEMX;

    /// <summary>
    /// Wizard page for email export options; it re-syncs its checkboxes whenever the wizard's
    /// output format changes.
    /// </summary>
    public class SettingsPage : BasePage
    {
        /// <summary>
        /// Holds the last AssignNamesForm shown; a new one is built on every click.
        /// </summary>
        private AssignNamesForm namesForm;
        /// <summary>
        /// The same wizard the base class receives, kept with its ExportWizard type for its export
        /// members.
        /// </summary>
        private ExportWizard expWizard;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelCustomXTagsPrefics;
        private System.Windows.Forms.CheckBox cbPutXTags;
        private System.Windows.Forms.TextBox textBoxCommonXTags;
        private System.Windows.Forms.TextBox textBoxCustomXTagsPrefics;
        private System.Windows.Forms.GroupBox groupBoxCommonXTags;
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.CheckBox cbSaveAttachments;
        private System.Windows.Forms.CheckBox cbMD5Filenames;
        private System.Windows.Forms.CheckBox cbSaveFoldersHier;
        private System.Windows.Forms.Button btAssignFileNames;
        private System.Windows.Forms.CheckBox cbToSepFiles;
        private CheckBox cbLimitFileSize;

        public SettingsPage(ExportWizard exportWizard) : base(exportWizard)
        {
            // Must run first, because the event handler and the resource lookup below both use the
            // controls it creates.
            this.InitializeComponent();

            this.expWizard = exportWizard;
            this.expWizard.OutputFormatChanged += new OutputFormatChangedDelegate(this.expWizard_OutputFormatChanged);

            HeaderTitle = Common.ResourceManager.GetHeader("EmailExportWizard.Settings.HeaderTitle");
            ListViewItemText = Common.ResourceManager.GetHeader("EmailExportWizard.Settings.HeaderTitle");

            // cbPutXTags is not in this list; SetFormat sets its text, because it includes the
            // format name.
            Common.GetHeaderFromResources("EmailExportWizard.Settings.", new Control[] {this.labelCustomXTagsPrefics,
                                                                                        this.groupBoxCommonXTags, 
                                                                                        this.groupBoxOptions,
                                                                                        this.cbMD5Filenames,
                                                                                        this.cbSaveAttachments,
                                                                                        this.cbSaveFoldersHier,
                                                                                        this.cbToSepFiles,
                                                                                        this.btAssignFileNames,
                                                                                        this.cbLimitFileSize
                                                                                        });
        }

        /// <summary>
        /// Builds the default name for each separately exported file: Pst appends ".pst", Emx
        /// appends ".pmx", other formats keep the bare node name.
        /// </summary>
        private Dictionary<INode, string> GetDefaultSeparateFiles(List<INode> selectedNodes)
        {
            Dictionary<INode, string> fileNames = new Dictionary<INode, string>();

            INode selectedNode = null;
            // An empty list yields an empty dictionary.
            if (selectedNodes.Count > 0)
            {
                selectedNode = selectedNodes[0];
            }

            // A single selected database is expanded to one file per child node, reading its
            // children first if they are not loaded yet.
            if (selectedNodes.Count == 1 && selectedNode != null && selectedNode is NEMX_DatabaseNode)
            {
                if (!selectedNode.NodesReaded)
                {
                    selectedNode.Read();
                }
                for (int i = 0; i < selectedNode.Nodes.Count; i++)
                {
                    string n = selectedNode.Nodes[i].Name;
                    // E.g. a child named "Inbox" becomes "Inbox.pst" for Pst, "Inbox.pmx" for Emx
                    // and "Inbox" for other formats.
                    if (this.expWizard.OutputFormat == ExportOutputFormat.PST)
                    {
                        n += ".pst";
                    }
                    else if (this.expWizard.OutputFormat == ExportOutputFormat.EMX)
                    {
                        n += ".pmx";
                    }
                    // Dictionary.Add throws on a duplicate node key.
                    fileNames.Add(selectedNode.Nodes[i], n);
                }
            }
            else
            {
                // Any other selection, such as several databases or one mailbox, gets one entry
                // per selected node.
                foreach (INode node in selectedNodes)
                {
                    string n = node.Name;
                    if (this.expWizard.OutputFormat == ExportOutputFormat.PST)
                    {
                        n += ".pst";
                    }
                    else if (this.expWizard.OutputFormat == ExportOutputFormat.EMX)
                    {
                        n += ".pmx";
                    }
                    // Keys must differ but names may repeat; two mailboxes both named "Box" both
                    // map to "Box.pst".
                    fileNames.Add(node, n);
                }
            }
            
            return fileNames;
        }

        /// <summary>
        /// Separate-file export is offered only for Pst or Emx, and only when the wizard allows it;
        /// otherwise the box is forced off.
        /// </summary>
        public void SetSeparateFiles(List<INode> selectedNodes)
        {
            if (!this.expWizard.SeparateFilesOptionEnabled || (this.expWizard.OutputFormat != ExportOutputFormat.PST
                && this.expWizard.OutputFormat != ExportOutputFormat.EMX))
            {
                cbToSepFiles.Enabled = false;
                cbToSepFiles.Checked = false;
                return;
            }
            // With a null selection the box stays enabled. Disabling it below leaves its checked
            // state alone, which ToSeparateFiles then ignores.
            cbToSepFiles.Enabled = true;
            int boxesCount = 0;
            int mailboxesCount = 0;
            int childsCount = 0;
            if (selectedNodes != null)
            {
                // Every selected node is cast to StorageNode; a node of an unlisted type throws.
                foreach (StorageNode node in selectedNodes)
                {
                    if (node is NEMX_FolderNode || node is NEMX_MessageNode)
                    {
                        childsCount++;
                    }
                    else if (node is NEMX_MailboxNode)
                    {
                        mailboxesCount++;
                    }
                    else if (node is NEMX_DatabaseNode)
                    {
                        boxesCount++;
                    }
                    else
                    {
                        throw new Exception("Invalid storage to export");
                    }
                }
                // Allowed for exactly one database or more than one mailbox, with no folders or
                // messages selected; e.g. one database and one mailbox gives false.
                cbToSepFiles.Enabled = childsCount == 0 && (boxesCount == 1 || mailboxesCount > 1);
            }
        }

        /// <summary>
        /// The X-tag text can be edited only while the box is checked; the designer starts the text
        /// box disabled.
        /// </summary>
        private void cbPutXTags_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.textBoxCommonXTags.Enabled = this.cbPutXTags.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Copies page options into the wizard.
        /// </summary>
        public override void FillData()
        {
            ExportWizard wizard = (ExportWizard)this.wizard;
            // These read the checked state even of disabled boxes, whose values SetFormat forces;
            // e.g. Emx leaves SaveFoldersHier false.
            wizard.SaveFoldersHier = this.cbSaveFoldersHier.Checked;
            wizard.SaveAttachments = this.cbSaveAttachments.Checked;
            wizard.MD5Filenames = this.cbMD5Filenames.Checked;
            // When exporting to separate files, a path ending in a file name is trimmed to its
            // folder, keeping the trailing backslash; e.g. "D:\\out\\box.pst" becomes "D:\\out\\".
            if (wizard.ToSeparateFiles && wizard.Path.Length != 0)
            {
                // EndsWith here is case-sensitive, so a path ending in ".PST" is not trimmed.
                if (wizard.Path.EndsWith(".pst") || wizard.Path.EndsWith(".pmx"))
                {
                    // With no backslash, LastIndexOf returns -1 and the path becomes empty.
                    int iSlash = wizard.Path.LastIndexOf('\\');
                    wizard.Path = wizard.Path.Substring(0, iSlash + 1);
                }
            }

            // The prefix is copied as typed, even when the X-tags group is hidden.
            wizard.XTagsPrefics = this.textBoxCustomXTagsPrefics.Text;
            if (this.cbPutXTags.Checked)
            {
                wizard.EMLXTags = this.textBoxCommonXTags.Text;
            }
            else
            {
                // With the checkbox off, no common X-tags are written, even if the text box holds
                // text.
                wizard.EMLXTags = "";
            }
        }

        /// <summary>
        /// Sets which options each format allows and forces some checkbox values.
        /// </summary>
        private void SetFormat(ExportOutputFormat format)
        {
            if (format == ExportOutputFormat.EML)
            {
                // Eml shows "Attachments Only" in the header in place of its format name.
                this.HeaderText = string.Format(Common.ResourceManager.GetHeader("EmailExportWizard.Settings.HeaderText"), "Attachments Only");
            }
            else
            {
                this.HeaderText = string.Format(Common.ResourceManager.GetHeader("EmailExportWizard.Settings.HeaderText"), format.ToString());
            }
            this.cbPutXTags.Text = string.Format(Common.ResourceManager.GetHeader("EmailExportWizard.Settings.cbPutXTags"), format.ToString());
            // Every option starts allowed; each case below clears the ones its format disallows,
            // and the flags are applied after the switch.
            bool saveAttachmentsOptionEnabled = true;
            bool md5FileNamesOptionEnabled = true;
            bool saveFoldersHierOptionEnabled = true;
            bool xTagsOptionEnabled = true;
            // Only Pst enables this again below. Disabling it does not clear its check, so the
            // wizard's LimitFileSize keeps the value last set by its handler.
            cbLimitFileSize.Enabled = false;
            // Formats without a case, such as Txt, keep every option enabled except the size
            // limit.
            switch (format)
            {
                // The attachments box is disabled but keeps its checked state; folder hierarchy is
                // forced on and stays editable.
                case ExportOutputFormat.EML:
                    saveAttachmentsOptionEnabled = false;
                    xTagsOptionEnabled = false;
                    this.cbSaveFoldersHier.Checked = true;
                    break;

                // Pff forces both boxes on but leaves them editable.
                case ExportOutputFormat.Pff:
                    this.cbSaveAttachments.Checked = true;
                    this.cbSaveFoldersHier.Checked = true;
                    break;

                // Md5 names and folder hierarchy are disabled here and unchecked after the switch.
                case ExportOutputFormat.EMX:
                    md5FileNamesOptionEnabled = false;
                    saveFoldersHierOptionEnabled = false;
                    this.cbSaveAttachments.Checked = true;
                    break;

                // Xml only hides the X-tags; both forced boxes stay editable.
                case ExportOutputFormat.Xml:
                    xTagsOptionEnabled = false;
                    this.cbSaveAttachments.Checked = true;
                    this.cbSaveFoldersHier.Checked = true;
                    break;

                case ExportOutputFormat.PST:
                    md5FileNamesOptionEnabled = false;
                    saveFoldersHierOptionEnabled = true;
                    xTagsOptionEnabled = false;
                    this.cbSaveAttachments.Checked = true;
                    cbLimitFileSize.Enabled = true;
                    break;
            }
            this.cbSaveAttachments.Enabled = saveAttachmentsOptionEnabled;
            this.cbMD5Filenames.Enabled = md5FileNamesOptionEnabled;
            // A disabled box is also unchecked, so FillData sends false for it.
            if (!md5FileNamesOptionEnabled)
            {
                this.cbMD5Filenames.Checked = false;
            }
            this.cbSaveFoldersHier.Enabled = saveFoldersHierOptionEnabled;
            if (!saveFoldersHierOptionEnabled)
            {
                this.cbSaveFoldersHier.Checked = false;
            }
            // Pst keeps folder hierarchy selectable above, then disables the box so its current
            // value stays as it is.
            if (format == ExportOutputFormat.PST)
            {
                this.cbSaveFoldersHier.Enabled = false;
            }
            // The separate-files rules also depend on the format, so they are reapplied here when
            // a selection exists.
            if (this.expWizard.SourcePage.browseForm != null && expWizard.SourcePage.browseForm.SelectedNodes != null)
            {
                // If this unchecks cbToSepFiles, its CheckedChanged handler runs and rechecks the
                // destination path.
                this.SetSeparateFiles(this.expWizard.SourcePage.browseForm.SelectedNodes);
            }
            // Hidden for Eml, Xml and Pst. Hiding does not change cbPutXTags' check, and FillData
            // still reads that check.
            this.groupBoxCommonXTags.Visible = xTagsOptionEnabled;
        }

        private void cbToSepFiles_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Assigning names is offered only while separate files are checked.
                this.btAssignFileNames.Enabled = this.cbToSepFiles.Checked;
                if (this.cbToSepFiles.Checked)
                {
                    // Checking the box discards earlier custom names and rebuilds the defaults.
                    this.expWizard.FileNames.Clear();
                    // If the source page has no selection yet, the resulting exception skips the
                    // path check below and goes to OnProcessException.
                    this.expWizard.FileNames = GetDefaultSeparateFiles(expWizard.SourcePage.browseForm.SelectedNodes);
                }
                // The destination path is rechecked on every toggle, since separate files change
                // what a valid path is.
                expWizard.SourcePage.CheckDestinationPath(true);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            return;
		}

		private void btAssignFileNames_Click(object sender, EventArgs e)
		{
            try
            {
                // The form is built from the base wizard and the source page's current selection.
                this.namesForm = new AssignNamesForm(wizard, this.expWizard.SourcePage.browseForm.SelectedNodes);
                if (this.namesForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Names are replaced only when the dialog returns OK.
                    this.expWizard.FileNames = this.namesForm.names;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

		private void expWizard_OutputFormatChanged(LanneTra.Tasks.Helpers.ExportOutputFormat newFormat)
		{
            try
            {
                // An exception from SetFormat goes to OnProcessException instead of propagating
                // from the event.
                this.SetFormat(newFormat);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void cbLimitFileSize_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Written on every toggle, so the wizard always holds the box's current value, and
                // SetFormat's disabling leaves that value unchanged.
                this.expWizard.LimitFileSize = this.cbLimitFileSize.Checked;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// True only when the option is both enabled and checked, so a checked but disabled box
        /// counts as off.
        /// </summary>
        public bool ToSeparateFiles
        {
            get
            {
                return this.cbToSepFiles.Enabled && this.cbToSepFiles.Checked;
            }
        }

        protected override void Dispose( bool disposing )
        {
            // Components are disposed only on an explicit dispose, not from a finalizer; the base
            // class is disposed either way.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbPutXTags = new System.Windows.Forms.CheckBox();
            this.textBoxCommonXTags = new System.Windows.Forms.TextBox();
            this.textBoxCustomXTagsPrefics = new System.Windows.Forms.TextBox();
            this.labelCustomXTagsPrefics = new System.Windows.Forms.Label();
            this.groupBoxCommonXTags = new System.Windows.Forms.GroupBox();
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.btAssignFileNames = new System.Windows.Forms.Button();
            this.cbToSepFiles = new System.Windows.Forms.CheckBox();
            this.cbSaveFoldersHier = new System.Windows.Forms.CheckBox();
            this.cbMD5Filenames = new System.Windows.Forms.CheckBox();
            this.cbSaveAttachments = new System.Windows.Forms.CheckBox();
            this.cbLimitFileSize = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxCommonXTags.SuspendLayout();
            this.groupBoxOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.Controls.Add(this.cbPutXTags, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxCommonXTags, 1, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 30);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(368, 125);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // cbPutXTags
            // 
            this.cbPutXTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbPutXTags.AutoSize = true;
            this.cbPutXTags.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbPutXTags.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbPutXTags.Location = new System.Drawing.Point(11, 6);
            this.cbPutXTags.Name = "cbPutXTags";
            this.cbPutXTags.Size = new System.Drawing.Size(346, 18);
            this.cbPutXTags.TabIndex = 5;
            this.cbPutXTags.Text = "cbPutXTags";
            this.cbPutXTags.UseVisualStyleBackColor = true;
            this.cbPutXTags.CheckedChanged += new System.EventHandler(this.cbPutXTags_CheckedChanged);
            // 
            // textBoxCommonXTags
            // 
            this.textBoxCommonXTags.AcceptsReturn = true;
            this.textBoxCommonXTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCommonXTags.Enabled = false;
            this.textBoxCommonXTags.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxCommonXTags.Location = new System.Drawing.Point(11, 30);
            this.textBoxCommonXTags.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.textBoxCommonXTags.Multiline = true;
            this.textBoxCommonXTags.Name = "textBoxCommonXTags";
            this.textBoxCommonXTags.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxCommonXTags.Size = new System.Drawing.Size(346, 87);
            this.textBoxCommonXTags.TabIndex = 2;
            this.textBoxCommonXTags.Text = "X-IM-EXCHANGE_SERVER: mailhost01.example\r\nX-IM-BACK_UP_DATE: October 28 2002\r\nX-IM-TAPEID: 1118";
            // 
            // textBoxCustomXTagsPrefics
            // 
            this.textBoxCustomXTagsPrefics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCustomXTagsPrefics.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxCustomXTagsPrefics.Location = new System.Drawing.Point(137, 15);
            this.textBoxCustomXTagsPrefics.Name = "textBoxCustomXTagsPrefics";
            this.textBoxCustomXTagsPrefics.Size = new System.Drawing.Size(223, 20);
            this.textBoxCustomXTagsPrefics.TabIndex = 8;
            this.textBoxCustomXTagsPrefics.Text = "X-";
            // 
            // labelCustomXTagsPrefics
            // 
            this.labelCustomXTagsPrefics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCustomXTagsPrefics.AutoSize = true;
            this.labelCustomXTagsPrefics.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelCustomXTagsPrefics.Location = new System.Drawing.Point(11, 18);
            this.labelCustomXTagsPrefics.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.labelCustomXTagsPrefics.Name = "labelCustomXTagsPrefics";
            this.labelCustomXTagsPrefics.Size = new System.Drawing.Size(127, 13);
            this.labelCustomXTagsPrefics.TabIndex = 7;
            this.labelCustomXTagsPrefics.Text = "labelCustomXTagsPrefics";
            // 
            // groupBoxCommonXTags
            // 
            this.groupBoxCommonXTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxCommonXTags.Controls.Add(this.labelCustomXTagsPrefics);
            this.groupBoxCommonXTags.Controls.Add(this.textBoxCustomXTagsPrefics);
            this.groupBoxCommonXTags.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxCommonXTags.Location = new System.Drawing.Point(10, 126);
            this.groupBoxCommonXTags.Margin = new System.Windows.Forms.Padding(10);
            this.groupBoxCommonXTags.Name = "groupBoxCommonXTags";
            this.groupBoxCommonXTags.Size = new System.Drawing.Size(374, 158);
            this.groupBoxCommonXTags.TabIndex = 9;
            this.groupBoxCommonXTags.TabStop = false;
            this.groupBoxCommonXTags.Text = "groupBoxCommonXTags";
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxOptions.Controls.Add(this.cbLimitFileSize);
            this.groupBoxOptions.Controls.Add(this.btAssignFileNames);
            this.groupBoxOptions.Controls.Add(this.cbToSepFiles);
            this.groupBoxOptions.Controls.Add(this.cbSaveFoldersHier);
            this.groupBoxOptions.Controls.Add(this.cbMD5Filenames);
            this.groupBoxOptions.Controls.Add(this.cbSaveAttachments);
            this.groupBoxOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBoxOptions.Location = new System.Drawing.Point(10, 10);
            this.groupBoxOptions.Margin = new System.Windows.Forms.Padding(10);
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.Size = new System.Drawing.Size(374, 106);
            this.groupBoxOptions.TabIndex = 10;
            this.groupBoxOptions.TabStop = false;
            this.groupBoxOptions.Text = "groupBoxOptions";
            // 
            // btAssignFileNames
            // 
            this.btAssignFileNames.Enabled = false;
            this.btAssignFileNames.Location = new System.Drawing.Point(207, 66);
            this.btAssignFileNames.Name = "btAssignFileNames";
            this.btAssignFileNames.Size = new System.Drawing.Size(126, 23);
            this.btAssignFileNames.TabIndex = 10;
            this.btAssignFileNames.Text = "btAssignFileNames";
            this.btAssignFileNames.UseVisualStyleBackColor = true;
            this.btAssignFileNames.Click += new System.EventHandler(this.btAssignFileNames_Click);
            // 
            // cbToSepFiles
            // 
            this.cbToSepFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbToSepFiles.AutoSize = true;
            this.cbToSepFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbToSepFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbToSepFiles.Location = new System.Drawing.Point(207, 42);
            this.cbToSepFiles.Name = "cbToSepFiles";
            this.cbToSepFiles.Size = new System.Drawing.Size(97, 18);
            this.cbToSepFiles.TabIndex = 9;
            this.cbToSepFiles.Text = "cbToSepFiles";
            this.cbToSepFiles.UseVisualStyleBackColor = true;
            this.cbToSepFiles.CheckedChanged += new System.EventHandler(this.cbToSepFiles_CheckedChanged);
            // 
            // cbSaveFoldersHier
            // 
            this.cbSaveFoldersHier.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSaveFoldersHier.AutoSize = true;
            this.cbSaveFoldersHier.Location = new System.Drawing.Point(14, 67);
            this.cbSaveFoldersHier.Name = "cbSaveFoldersHier";
            this.cbSaveFoldersHier.Size = new System.Drawing.Size(113, 17);
            this.cbSaveFoldersHier.TabIndex = 8;
            this.cbSaveFoldersHier.Text = "cbSaveFoldesHier";
            this.cbSaveFoldersHier.UseVisualStyleBackColor = true;
            // 
            // cbMD5Filenames
            // 
            this.cbMD5Filenames.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.cbMD5Filenames.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbMD5Filenames.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbMD5Filenames.Location = new System.Drawing.Point(14, 43);
            this.cbMD5Filenames.Name = "cbMD5Filenames";
            this.cbMD5Filenames.Size = new System.Drawing.Size(214, 18);
            this.cbMD5Filenames.TabIndex = 6;
            this.cbMD5Filenames.Text = "cbMD5Filenames";
            this.cbMD5Filenames.UseVisualStyleBackColor = true;
            // 
            // cbSaveAttachments
            // 
            this.cbSaveAttachments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSaveAttachments.AutoSize = true;
            this.cbSaveAttachments.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbSaveAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbSaveAttachments.Location = new System.Drawing.Point(14, 19);
            this.cbSaveAttachments.Name = "cbSaveAttachments";
            this.cbSaveAttachments.Size = new System.Drawing.Size(128, 18);
            this.cbSaveAttachments.TabIndex = 5;
            this.cbSaveAttachments.Text = "cbSaveAttachments";
            this.cbSaveAttachments.UseVisualStyleBackColor = true;
            // 
            // cbLimitFileSize
            // 
            this.cbLimitFileSize.AutoSize = true;
            this.cbLimitFileSize.Location = new System.Drawing.Point(207, 19);
            this.cbLimitFileSize.Name = "cbLimitFileSize";
            this.cbLimitFileSize.Size = new System.Drawing.Size(95, 17);
            this.cbLimitFileSize.TabIndex = 11;
            this.cbLimitFileSize.Text = "cbLimitFileSize";
            this.cbLimitFileSize.UseVisualStyleBackColor = true;
            this.cbLimitFileSize.CheckedChanged += new System.EventHandler(this.cbLimitFileSize_CheckedChanged);
            // 
            // SettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.groupBoxOptions);
            this.Controls.Add(this.groupBoxCommonXTags);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SettingsPage";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxCommonXTags.ResumeLayout(false);
            this.groupBoxCommonXTags.PerformLayout();
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
