/*
 * Shows a modal dialog that collects print options for a set of messages and starts a preview,
 * print or printer setup through PrintPreviewForm. The constructor sets the captions and disables
 * the option groups, then LoadSettings copies the stored PrintSettings, or fresh defaults, onto
 * the controls. Each of the three action buttons calls GetSettings to copy the control states back
 * into the settings field before opening PrintPreviewForm with that field and the messages. Every
 * close runs GetSettings again and stores the field in Common.Config.PrintingSettings, which is
 * where the next LoadSettings reads it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using CommanderControlLib.Printing;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Forms
{
	/// <summary>
	/// Summary description for PrintOptionsForm.
	/// </summary>
    public class PrintOptionsForm : Form
    {
        private IContainer components;
        private Panel panel1;
        private Button buttonCancel;
        private Button buttonPreview;
        private GroupBox groupBoxMode;
        private RadioButton radioButtonCustom;
        private RadioButton radioButtonSimple;
        private GroupBox groupBoxBody;
        private RadioButton html;
        private RadioButton rtf;
        private RadioButton plainText;
        private RadioButton anyAvailable;
        private RadioButton allAvailable;
        private GroupBox groupBoxRecipients;
        private GroupBox groupBoxHeader;
        /// <summary>
        /// The designer hides this box, but LoadSettings and GetSettings still load and save its
        /// value.
        /// </summary>
        private CheckBox checkBoxOnNewPage;
        private CheckBox checkBoxPrintAtt;
        private CheckBox cbBCC;
        private CheckBox cbCC;
        private CheckBox cbTO;
        private CheckBox rfcHeader;
        private CheckBox detailedHeader;
        private CheckBox attachmentList;
        /// <summary>
        /// The Print and Setup buttons are wired to buttonPreview_Click, and that handler tells the
        /// three buttons apart by sender.
        /// </summary>
        private Button buttonPrint;
        private Button buttonSetup;
        /// <summary>
        /// This label sits at y 0 inside groupBoxMode, on the group's border line. It acts as the
        /// caption of groupBoxMode, which has no Text of its own.
        /// </summary>
        private Label modeLabel;

        /// <summary>
        /// Comes from the constructor and is passed unchanged to each PrintPreviewForm. This form
        /// never reads the items itself.
        /// </summary>
        private INodeCollection messages;
        /// <summary>
        /// LoadSettings sets this field once. GetSettings updates it from the controls before each
        /// preview and on close.
        /// </summary>
        private PrintSettings settings;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBoxMode = new System.Windows.Forms.GroupBox();
            this.modeLabel = new System.Windows.Forms.Label();
            this.checkBoxOnNewPage = new System.Windows.Forms.CheckBox();
            this.checkBoxPrintAtt = new System.Windows.Forms.CheckBox();
            this.groupBoxRecipients = new System.Windows.Forms.GroupBox();
            this.cbBCC = new System.Windows.Forms.CheckBox();
            this.cbCC = new System.Windows.Forms.CheckBox();
            this.cbTO = new System.Windows.Forms.CheckBox();
            this.groupBoxHeader = new System.Windows.Forms.GroupBox();
            this.rfcHeader = new System.Windows.Forms.CheckBox();
            this.detailedHeader = new System.Windows.Forms.CheckBox();
            this.attachmentList = new System.Windows.Forms.CheckBox();
            this.groupBoxBody = new System.Windows.Forms.GroupBox();
            this.html = new System.Windows.Forms.RadioButton();
            this.rtf = new System.Windows.Forms.RadioButton();
            this.plainText = new System.Windows.Forms.RadioButton();
            this.anyAvailable = new System.Windows.Forms.RadioButton();
            this.allAvailable = new System.Windows.Forms.RadioButton();
            this.radioButtonCustom = new System.Windows.Forms.RadioButton();
            this.radioButtonSimple = new System.Windows.Forms.RadioButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonPreview = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonSetup = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.groupBoxMode.SuspendLayout();
            this.groupBoxRecipients.SuspendLayout();
            this.groupBoxHeader.SuspendLayout();
            this.groupBoxBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.groupBoxMode);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(470, 209);
            this.panel1.TabIndex = 0;
            // 
            // groupBoxMode
            // 
            this.groupBoxMode.Controls.Add(this.modeLabel);
            this.groupBoxMode.Controls.Add(this.checkBoxOnNewPage);
            this.groupBoxMode.Controls.Add(this.checkBoxPrintAtt);
            this.groupBoxMode.Controls.Add(this.groupBoxRecipients);
            this.groupBoxMode.Controls.Add(this.groupBoxHeader);
            this.groupBoxMode.Controls.Add(this.groupBoxBody);
            this.groupBoxMode.Controls.Add(this.radioButtonCustom);
            this.groupBoxMode.Controls.Add(this.radioButtonSimple);
            this.groupBoxMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxMode.Location = new System.Drawing.Point(11, 11);
            this.groupBoxMode.Name = "groupBoxMode";
            this.groupBoxMode.Size = new System.Drawing.Size(446, 186);
            this.groupBoxMode.TabIndex = 0;
            this.groupBoxMode.TabStop = false;
            // 
            // modeLabel
            // 
            this.modeLabel.AutoSize = true;
            this.modeLabel.Location = new System.Drawing.Point(9, 0);
            this.modeLabel.Name = "modeLabel";
            this.modeLabel.Size = new System.Drawing.Size(59, 13);
            this.modeLabel.TabIndex = 5;
            this.modeLabel.Text = "modeLabel";
            this.modeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxOnNewPage
            // 
            this.checkBoxOnNewPage.AutoSize = true;
            this.checkBoxOnNewPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxOnNewPage.Location = new System.Drawing.Point(128, 161);
            this.checkBoxOnNewPage.Name = "checkBoxOnNewPage";
            this.checkBoxOnNewPage.Size = new System.Drawing.Size(141, 18);
            this.checkBoxOnNewPage.TabIndex = 2;
            this.checkBoxOnNewPage.Text = "checkBoxOnNewPage";
            this.checkBoxOnNewPage.UseVisualStyleBackColor = true;
            this.checkBoxOnNewPage.Visible = false;
            // 
            // checkBoxPrintAtt
            // 
            this.checkBoxPrintAtt.AutoSize = true;
            this.checkBoxPrintAtt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxPrintAtt.Location = new System.Drawing.Point(12, 162);
            this.checkBoxPrintAtt.Name = "checkBoxPrintAtt";
            this.checkBoxPrintAtt.Size = new System.Drawing.Size(114, 18);
            this.checkBoxPrintAtt.TabIndex = 1;
            this.checkBoxPrintAtt.Text = "checkBoxPrintAtt";
            this.checkBoxPrintAtt.UseVisualStyleBackColor = true;
            // 
            // groupBoxRecipients
            // 
            this.groupBoxRecipients.Controls.Add(this.cbBCC);
            this.groupBoxRecipients.Controls.Add(this.cbCC);
            this.groupBoxRecipients.Controls.Add(this.cbTO);
            this.groupBoxRecipients.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxRecipients.Location = new System.Drawing.Point(290, 89);
            this.groupBoxRecipients.Name = "groupBoxRecipients";
            this.groupBoxRecipients.Size = new System.Drawing.Size(150, 66);
            this.groupBoxRecipients.TabIndex = 4;
            this.groupBoxRecipients.TabStop = false;
            this.groupBoxRecipients.Text = "groupBoxRecipients";
            // 
            // cbBCC
            // 
            this.cbBCC.AutoSize = true;
            this.cbBCC.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbBCC.Location = new System.Drawing.Point(82, 19);
            this.cbBCC.Name = "cbBCC";
            this.cbBCC.Size = new System.Drawing.Size(65, 18);
            this.cbBCC.TabIndex = 2;
            this.cbBCC.Text = "cbBCC";
            this.cbBCC.UseVisualStyleBackColor = true;
            // 
            // cbCC
            // 
            this.cbCC.AutoSize = true;
            this.cbCC.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbCC.Location = new System.Drawing.Point(9, 42);
            this.cbCC.Name = "cbCC";
            this.cbCC.Size = new System.Drawing.Size(58, 18);
            this.cbCC.TabIndex = 1;
            this.cbCC.Text = "cbCC";
            this.cbCC.UseVisualStyleBackColor = true;
            // 
            // cbTO
            // 
            this.cbTO.AutoSize = true;
            this.cbTO.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbTO.Location = new System.Drawing.Point(9, 19);
            this.cbTO.Name = "cbTO";
            this.cbTO.Size = new System.Drawing.Size(59, 18);
            this.cbTO.TabIndex = 0;
            this.cbTO.Text = "cbTO";
            this.cbTO.UseVisualStyleBackColor = true;
            // 
            // groupBoxHeader
            // 
            this.groupBoxHeader.Controls.Add(this.rfcHeader);
            this.groupBoxHeader.Controls.Add(this.detailedHeader);
            this.groupBoxHeader.Controls.Add(this.attachmentList);
            this.groupBoxHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxHeader.Location = new System.Drawing.Point(6, 89);
            this.groupBoxHeader.Name = "groupBoxHeader";
            this.groupBoxHeader.Size = new System.Drawing.Size(278, 66);
            this.groupBoxHeader.TabIndex = 3;
            this.groupBoxHeader.TabStop = false;
            this.groupBoxHeader.Text = "groupBoxHeader";
            // 
            // rfcHeader
            // 
            this.rfcHeader.AutoSize = true;
            this.rfcHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rfcHeader.Location = new System.Drawing.Point(6, 42);
            this.rfcHeader.Name = "rfcHeader";
            this.rfcHeader.Size = new System.Drawing.Size(84, 18);
            this.rfcHeader.TabIndex = 3;
            this.rfcHeader.Text = "RfcHeader";
            this.rfcHeader.UseVisualStyleBackColor = true;
            // 
            // detailedHeader
            // 
            this.detailedHeader.AutoSize = true;
            this.detailedHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.detailedHeader.Location = new System.Drawing.Point(6, 18);
            this.detailedHeader.Name = "detailedHeader";
            this.detailedHeader.Size = new System.Drawing.Size(106, 18);
            this.detailedHeader.TabIndex = 2;
            this.detailedHeader.Text = "DetailedHeader";
            this.detailedHeader.UseVisualStyleBackColor = true;
            // 
            // attachmentList
            // 
            this.attachmentList.AutoSize = true;
            this.attachmentList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.attachmentList.Location = new System.Drawing.Point(122, 18);
            this.attachmentList.Name = "attachmentList";
            this.attachmentList.Size = new System.Drawing.Size(102, 18);
            this.attachmentList.TabIndex = 1;
            this.attachmentList.Text = "AttachmentList";
            this.attachmentList.UseVisualStyleBackColor = true;
            // 
            // groupBoxBody
            // 
            this.groupBoxBody.Controls.Add(this.html);
            this.groupBoxBody.Controls.Add(this.rtf);
            this.groupBoxBody.Controls.Add(this.plainText);
            this.groupBoxBody.Controls.Add(this.anyAvailable);
            this.groupBoxBody.Controls.Add(this.allAvailable);
            this.groupBoxBody.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxBody.Location = new System.Drawing.Point(6, 43);
            this.groupBoxBody.Name = "groupBoxBody";
            this.groupBoxBody.Size = new System.Drawing.Size(434, 40);
            this.groupBoxBody.TabIndex = 2;
            this.groupBoxBody.TabStop = false;
            this.groupBoxBody.Text = "groupBoxBody";
            // 
            // html
            // 
            this.html.AutoSize = true;
            this.html.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.html.Location = new System.Drawing.Point(365, 17);
            this.html.Name = "html";
            this.html.Size = new System.Drawing.Size(52, 18);
            this.html.TabIndex = 4;
            this.html.TabStop = true;
            this.html.Text = "Html";
            this.html.UseVisualStyleBackColor = true;
            // 
            // rtf
            // 
            this.rtf.AutoSize = true;
            this.rtf.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rtf.Location = new System.Drawing.Point(293, 16);
            this.rtf.Name = "rtf";
            this.rtf.Size = new System.Drawing.Size(52, 18);
            this.rtf.TabIndex = 3;
            this.rtf.TabStop = true;
            this.rtf.Text = "RTF";
            this.rtf.UseVisualStyleBackColor = true;
            // 
            // plainText
            // 
            this.plainText.AutoSize = true;
            this.plainText.Checked = true;
            this.plainText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.plainText.Location = new System.Drawing.Point(212, 16);
            this.plainText.Name = "plainText";
            this.plainText.Size = new System.Drawing.Size(75, 18);
            this.plainText.TabIndex = 2;
            this.plainText.TabStop = true;
            this.plainText.Text = "PlainText";
            this.plainText.UseVisualStyleBackColor = true;
            // 
            // anyAvailable
            // 
            this.anyAvailable.AutoSize = true;
            this.anyAvailable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.anyAvailable.Location = new System.Drawing.Point(122, 16);
            this.anyAvailable.Name = "anyAvailable";
            this.anyAvailable.Size = new System.Drawing.Size(92, 18);
            this.anyAvailable.TabIndex = 1;
            this.anyAvailable.TabStop = true;
            this.anyAvailable.Text = "AnyAvailable";
            this.anyAvailable.UseVisualStyleBackColor = true;
            // 
            // allAvailable
            // 
            this.allAvailable.AutoSize = true;
            this.allAvailable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.allAvailable.Location = new System.Drawing.Point(6, 16);
            this.allAvailable.Name = "allAvailable";
            this.allAvailable.Size = new System.Drawing.Size(85, 18);
            this.allAvailable.TabIndex = 0;
            this.allAvailable.TabStop = true;
            this.allAvailable.Text = "AllAvailable";
            this.allAvailable.UseVisualStyleBackColor = true;
            // 
            // radioButtonCustom
            // 
            this.radioButtonCustom.AutoSize = true;
            this.radioButtonCustom.Location = new System.Drawing.Point(128, 19);
            this.radioButtonCustom.Name = "radioButtonCustom";
            this.radioButtonCustom.Size = new System.Drawing.Size(114, 17);
            this.radioButtonCustom.TabIndex = 1;
            this.radioButtonCustom.TabStop = true;
            this.radioButtonCustom.Text = "radioButtonCustom";
            this.radioButtonCustom.UseVisualStyleBackColor = true;
            // 
            // radioButtonSimple
            // 
            this.radioButtonSimple.AutoSize = true;
            this.radioButtonSimple.Checked = true;
            this.radioButtonSimple.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonSimple.Location = new System.Drawing.Point(12, 19);
            this.radioButtonSimple.Name = "radioButtonSimple";
            this.radioButtonSimple.Size = new System.Drawing.Size(116, 18);
            this.radioButtonSimple.TabIndex = 0;
            this.radioButtonSimple.TabStop = true;
            this.radioButtonSimple.Text = "radioButtonSimple";
            this.radioButtonSimple.UseVisualStyleBackColor = true;
            this.radioButtonSimple.CheckedChanged += new System.EventHandler(this.radioButtonSimple_CheckedChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(383, 215);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonPreview
            // 
            this.buttonPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonPreview.Location = new System.Drawing.Point(302, 215);
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.Size = new System.Drawing.Size(75, 25);
            this.buttonPreview.TabIndex = 2;
            this.buttonPreview.Text = "buttonPreview";
            this.buttonPreview.UseVisualStyleBackColor = true;
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // buttonPrint
            // 
            this.buttonPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonPrint.Location = new System.Drawing.Point(221, 215);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(75, 25);
            this.buttonPrint.TabIndex = 3;
            this.buttonPrint.Text = "buttonPrint";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // buttonSetup
            // 
            this.buttonSetup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSetup.Location = new System.Drawing.Point(140, 215);
            this.buttonSetup.Name = "buttonSetup";
            this.buttonSetup.Size = new System.Drawing.Size(75, 25);
            this.buttonSetup.TabIndex = 4;
            this.buttonSetup.Text = "buttonSetup";
            this.buttonSetup.UseVisualStyleBackColor = true;
            this.buttonSetup.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // PrintOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(470, 248);
            this.Controls.Add(this.buttonSetup);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.buttonPreview);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintOptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PrintOptionsForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrintOptionsForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            this.groupBoxRecipients.ResumeLayout(false);
            this.groupBoxRecipients.PerformLayout();
            this.groupBoxHeader.ResumeLayout(false);
            this.groupBoxHeader.PerformLayout();
            this.groupBoxBody.ResumeLayout(false);
            this.groupBoxBody.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Starts with the body, header and recipient groups disabled to match the default simple
        /// mode. LoadSettings runs after the controls exist, because it sets their checked states.
        /// </summary>
        public PrintOptionsForm(INodeCollection _messages)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.Icon = Common.ImageKeeper.GetIcon("print");
            this.Text = Common.ResourceManager.GetHeader("PrintOptionsForm.Title");
            // Sends each listed control to Common.GetHeaderFromResources with the
            // "PrintOptionsForm." prefix. A control that is left off this list is not passed on.
            Common.GetHeaderFromResources("PrintOptionsForm.", buttonCancel, buttonPreview, buttonPrint, buttonSetup,
                groupBoxRecipients, modeLabel, groupBoxHeader, groupBoxBody, radioButtonSimple, radioButtonCustom, 
                cbBCC, cbCC, cbTO, checkBoxOnNewPage, checkBoxPrintAtt, anyAvailable, allAvailable, html, plainText, 
                rtf, detailedHeader, rfcHeader, attachmentList);
            // Only the radioButtonSimple handler re-enables these groups, so they stay disabled
            // unless the saved settings select custom mode.
            groupBoxBody.Enabled = groupBoxHeader.Enabled = groupBoxRecipients.Enabled = false;

			messages = _messages;
            // This call must come after the groups are disabled. If it ran first, checking Custom
            // would enable the groups and the line above would then disable them again.
            LoadSettings();
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Copies each stored field onto one control. GetSettings does the reverse, so a new option
        /// needs a line in both methods.
        /// </summary>
        private void LoadSettings()
        {
            // With nothing stored yet, the dialog opens on PrintSettings defaults.
            if (Common.Config.PrintingSettings == null)
                settings = new PrintSettings();
            else
                settings = (PrintSettings)Common.Config.PrintingSettings;

            // Any other value leaves the designer default, plainText, checked.
            switch (settings.bodiesToInclude)
            {
                // For example, a stored Html checks the html button. Because the body buttons
                // share groupBoxBody, that also unchecks the designer default, plainText.
                case BodiesToInclude.All:
                    allAvailable.Checked = true;
                    break;

                case BodiesToInclude.Any:
                    anyAvailable.Checked = true;
                    break;

                case BodiesToInclude.Html:
                    html.Checked = true;
                    break;

                case BodiesToInclude.Rtf:
                    rtf.Checked = true;
                    break;

                case BodiesToInclude.Text:
                    plainText.Checked = true;
                    break;
            }

            // Custom and Simple share groupBoxMode. Checking Custom here unchecks Simple, which
            // raises its CheckedChanged and enables the option groups.
            radioButtonCustom.Checked = settings.Custom;
            // The recipient and header boxes are filled even in simple mode, while their groups
            // are disabled. Their values are therefore shown again when the user switches to
            // custom.
            cbTO.Checked = settings.To;
            cbCC.Checked = settings.Cc;
            cbBCC.Checked = settings.Bcc;
            attachmentList.Checked = settings.AttachmentList;
            detailedHeader.Checked = settings.DetailedHeader;
            rfcHeader.Checked = settings.RfcHeader;
            checkBoxOnNewPage.Checked = settings.OnNewPage;
            checkBoxPrintAtt.Checked = settings.PrintAttachments;
        }

        /// <summary>
        /// Reads every control into the settings field. The body choice comes first, then the mode
        /// and the check boxes.
        /// </summary>
        private void GetSettings()
        {
            // The first checked button wins. If none is checked, the body choice falls back to
            // All.
            if (plainText.Checked == true)
                settings.bodiesToInclude = BodiesToInclude.Text;
            else if (rtf.Checked == true)
                settings.bodiesToInclude = BodiesToInclude.Rtf;
            else if (html.Checked == true)
                settings.bodiesToInclude = BodiesToInclude.Html;
            else if (anyAvailable.Checked == true)
                settings.bodiesToInclude = BodiesToInclude.Any;
            else
                settings.bodiesToInclude = BodiesToInclude.All;

            // The check boxes are saved even when simple mode has disabled their groups. In that
            // case they keep their last values.
            settings.Custom = radioButtonCustom.Checked;
            settings.To = cbTO.Checked;
            settings.Cc = cbCC.Checked;
            settings.Bcc = cbBCC.Checked;
            settings.AttachmentList = attachmentList.Checked;
            settings.DetailedHeader = detailedHeader.Checked;
            settings.RfcHeader = rfcHeader.Checked;
            settings.OnNewPage = checkBoxOnNewPage.Checked;
            settings.PrintAttachments = checkBoxPrintAtt.Checked;
        }

        /// <summary>
        /// Handles preview, print and setup. Each one needs at least one installed printer and uses
        /// the latest control states.
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            try
            {
                // With no printer installed, preview, print and setup all stop here and nothing
                // opens.
                if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count < 1)
                {
                    MessageBox.Show(this, Common.ResourceManager.GetMessage("NoPrintersInstaleld"), Common.ResourceManager.GetHeader("Error"), 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Runs before PrintPreviewForm is built, so the preview gets what the dialog shows
                // now and not what was loaded at startup.
                GetSettings();

                // One handler serves all three buttons. The sender picks print, setup, or preview
                // when both flags are false.
                PrintPreviewForm printPreview = new PrintPreviewForm(messages, settings, (sender == buttonPrint), (sender == buttonSetup));
                // An OK from the preview dialog also closes this form, and FormClosing then stores
                // the choices.
                if (printPreview.ShowDialog(this) == DialogResult.OK)
                    Close();
            }
            catch (Exception ex)
            {
                // A failure while checking printers, building the preview or showing it is passed
                // to OnProcessException, and this form stays open.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Enables the three option groups only while Custom is checked. Selecting Simple again
        /// disables them but keeps their values.
        /// </summary>
        private void radioButtonSimple_CheckedChanged(object sender, EventArgs e)
        {
            // Registered only on radioButtonSimple. It still fires when Custom is picked, because
            // Simple is unchecked at the same moment.
            groupBoxBody.Enabled = groupBoxHeader.Enabled = groupBoxRecipients.Enabled = radioButtonCustom.Checked;
        }

        private void PrintOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Runs on every close, including Cancel, so the last choices are kept even when
                // nothing was printed.
                GetSettings();

                // The next LoadSettings reads this stored object, so the next dialog opens with
                // these choices.
                Common.Config.PrintingSettings = settings;
            }
            catch (Exception ex)
            {
                // A failure here is reported, and the close still goes ahead because e.Cancel is
                // never set.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
