namespace CommanderControlLib.Views
{
    partial class DocumentContainer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.toolStripBottom = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelProgress = new System.Windows.Forms.ToolStripLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.comboBoxURL = new System.Windows.Forms.ComboBox();
            this.panelView = new System.Windows.Forms.Panel();
            this.panelError = new System.Windows.Forms.Panel();
            this.tableLayoutPanelErros = new System.Windows.Forms.TableLayoutPanel();
            this.labelError = new System.Windows.Forms.Label();
            this.labelLastFoundURL = new System.Windows.Forms.Label();
            this.linkLabelLastFoundURL = new System.Windows.Forms.LinkLabel();
            this.buttonAction = new System.Windows.Forms.Button();
            this.urlPanel = new CommanderControlLib.Controls.Custom.GradientPanel();
            this.toolStripBottom.SuspendLayout();
            this.panelView.SuspendLayout();
            this.panelError.SuspendLayout();
            this.tableLayoutPanelErros.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripBottom
            // 
            this.toolStripBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelProgress,
            this.toolStripProgressBar});
            this.toolStripBottom.Location = new System.Drawing.Point(0, 449);
            this.toolStripBottom.Name = "toolStripBottom";
            this.toolStripBottom.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripBottom.Size = new System.Drawing.Size(774, 25);
            this.toolStripBottom.TabIndex = 1;
            this.toolStripBottom.Text = "toolStripProgress";
            // 
            // toolStripLabelProgress
            // 
            this.toolStripLabelProgress.Name = "toolStripLabelProgress";
            this.toolStripLabelProgress.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripLabelProgress.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar.AutoSize = false;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripProgressBar.Size = new System.Drawing.Size(150, 16);
            this.toolStripProgressBar.Visible = false;
            // 
            // comboBoxURL
            // 
            this.comboBoxURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.comboBoxURL.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.comboBoxURL.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxURL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxURL.Location = new System.Drawing.Point(42, 4);
            this.comboBoxURL.Name = "comboBoxURL";
            this.comboBoxURL.Size = new System.Drawing.Size(649, 21);
            this.comboBoxURL.TabIndex = 5;
            this.comboBoxURL.SelectedIndexChanged += new System.EventHandler(this.comboBoxURL_SelectedIndexChanged);
            this.comboBoxURL.KeyUp += new System.Windows.Forms.KeyEventHandler(this.comboBoxURL_KeyUp);
            // 
            // panelView
            // 
            this.panelView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelView.Controls.Add(this.panelError);
            this.panelView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panelView.Location = new System.Drawing.Point(0, 29);
            this.panelView.Name = "panelView";
            this.panelView.Size = new System.Drawing.Size(774, 420);
            this.panelView.TabIndex = 6;
            // 
            // panelError
            // 
            this.panelError.BackColor = System.Drawing.SystemColors.Window;
            this.panelError.Controls.Add(this.tableLayoutPanelErros);
            this.panelError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelError.Location = new System.Drawing.Point(0, 0);
            this.panelError.Name = "panelError";
            this.panelError.Size = new System.Drawing.Size(770, 416);
            this.panelError.TabIndex = 0;
            // 
            // tableLayoutPanelErros
            // 
            this.tableLayoutPanelErros.ColumnCount = 1;
            this.tableLayoutPanelErros.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelErros.Controls.Add(this.labelError, 0, 0);
            this.tableLayoutPanelErros.Controls.Add(this.labelLastFoundURL, 0, 2);
            this.tableLayoutPanelErros.Controls.Add(this.linkLabelLastFoundURL, 0, 3);
            this.tableLayoutPanelErros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelErros.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelErros.Name = "tableLayoutPanelErros";
            this.tableLayoutPanelErros.RowCount = 4;
            this.tableLayoutPanelErros.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelErros.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelErros.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelErros.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelErros.Size = new System.Drawing.Size(770, 416);
            this.tableLayoutPanelErros.TabIndex = 1;
            // 
            // labelError
            // 
            this.labelError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelError.AutoSize = true;
            this.labelError.Font = new System.Drawing.Font("Times New Roman", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelError.Location = new System.Drawing.Point(3, 0);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(764, 42);
            this.labelError.TabIndex = 0;
            this.labelError.Text = "Error";
            // 
            // labelLastFoundURL
            // 
            this.labelLastFoundURL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLastFoundURL.AutoSize = true;
            this.labelLastFoundURL.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelLastFoundURL.Location = new System.Drawing.Point(9, 62);
            this.labelLastFoundURL.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.labelLastFoundURL.Name = "labelLastFoundURL";
            this.labelLastFoundURL.Size = new System.Drawing.Size(758, 19);
            this.labelLastFoundURL.TabIndex = 0;
            this.labelLastFoundURL.Text = "labelLastFoundURL";
            // 
            // linkLabelLastFoundURL
            // 
            this.linkLabelLastFoundURL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelLastFoundURL.AutoSize = true;
            this.linkLabelLastFoundURL.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkLabelLastFoundURL.Location = new System.Drawing.Point(9, 81);
            this.linkLabelLastFoundURL.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.linkLabelLastFoundURL.Name = "linkLabelLastFoundURL";
            this.linkLabelLastFoundURL.Size = new System.Drawing.Size(758, 335);
            this.linkLabelLastFoundURL.TabIndex = 1;
            this.linkLabelLastFoundURL.TabStop = true;
            this.linkLabelLastFoundURL.Text = "linkLabelLastFoundURL";
            this.linkLabelLastFoundURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLastFoundURL_LinkClicked);
            // 
            // buttonAction
            // 
            this.buttonAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAction.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAction.Location = new System.Drawing.Point(697, 4);
            this.buttonAction.Name = "buttonAction";
            this.buttonAction.Size = new System.Drawing.Size(75, 21);
            this.buttonAction.TabIndex = 7;
            this.buttonAction.Text = "Action";
            this.buttonAction.UseVisualStyleBackColor = true;
            this.buttonAction.Click += new System.EventHandler(this.buttonAction_Click);
            // 
            // urlPanel
            // 
            this.urlPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.urlPanel.Location = new System.Drawing.Point(0, 0);
            this.urlPanel.Name = "urlPanel";
            this.urlPanel.Size = new System.Drawing.Size(774, 29);
            this.urlPanel.TabIndex = 3;
            // 
            // DocumentContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 474);
            this.Controls.Add(this.buttonAction);
            this.Controls.Add(this.panelView);
            this.Controls.Add(this.comboBoxURL);
            this.Controls.Add(this.urlPanel);
            this.Controls.Add(this.toolStripBottom);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "DocumentContainer";
            this.Load += new System.EventHandler(this.DocumentContainer_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DocumentContainer_FormClosing);
            this.toolStripBottom.ResumeLayout(false);
            this.toolStripBottom.PerformLayout();
            this.panelView.ResumeLayout(false);
            this.panelError.ResumeLayout(false);
            this.tableLayoutPanelErros.ResumeLayout(false);
            this.tableLayoutPanelErros.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolStrip toolStripBottom;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripLabel toolStripLabelProgress;
        private CommanderControlLib.Controls.Custom.GradientPanel urlPanel;
        private System.Windows.Forms.ComboBox comboBoxURL;
        private System.Windows.Forms.Panel panelView;
        private System.Windows.Forms.Panel panelError;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonAction;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelErros;
        private System.Windows.Forms.Label labelLastFoundURL;
        private System.Windows.Forms.LinkLabel linkLabelLastFoundURL;
    }
}
