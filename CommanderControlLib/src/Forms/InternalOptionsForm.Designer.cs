namespace CommanderControlLib.Forms
{
    partial class InternalOptionsForm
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
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SelectAll = new System.Windows.Forms.Button();
            this.UnselectAll = new System.Windows.Forms.Button();
            this.OtherGroup = new System.Windows.Forms.GroupBox();
            this.registry_plugin = new System.Windows.Forms.CheckBox();
            this.storage_plugin = new System.Windows.Forms.CheckBox();
            this.ie_cache_plugin = new System.Windows.Forms.CheckBox();
            this.archive_plugin = new System.Windows.Forms.CheckBox();
            this.miranda_import = new System.Windows.Forms.CheckBox();
            this.EmailGroup = new System.Windows.Forms.GroupBox();
            this.dbx_import = new System.Windows.Forms.CheckBox();
            this.emx_plugin = new System.Windows.Forms.CheckBox();
            this.eml_plugin = new System.Windows.Forms.CheckBox();
            this.eudora_plugin = new System.Windows.Forms.CheckBox();
            this.bat_plugin = new System.Windows.Forms.CheckBox();
            this.aol_import = new System.Windows.Forms.CheckBox();
            this.nsf_import_new = new System.Windows.Forms.CheckBox();
            this.pst_import = new System.Windows.Forms.CheckBox();
            this.edb_import = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.OtherGroup.SuspendLayout();
            this.EmailGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(346, 221);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(427, 221);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.SelectAll);
            this.panel1.Controls.Add(this.UnselectAll);
            this.panel1.Controls.Add(this.OtherGroup);
            this.panel1.Controls.Add(this.EmailGroup);
            this.panel1.Location = new System.Drawing.Point(-2, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(516, 207);
            this.panel1.TabIndex = 2;
            // 
            // SelectAll
            // 
            this.SelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectAll.Location = new System.Drawing.Point(348, 171);
            this.SelectAll.Name = "SelectAll";
            this.SelectAll.Size = new System.Drawing.Size(75, 23);
            this.SelectAll.TabIndex = 3;
            this.SelectAll.Text = "SelectAll";
            this.SelectAll.UseVisualStyleBackColor = true;
            this.SelectAll.Click += new System.EventHandler(this.SelectAll_Click);
            // 
            // UnselectAll
            // 
            this.UnselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UnselectAll.Location = new System.Drawing.Point(429, 171);
            this.UnselectAll.Name = "UnselectAll";
            this.UnselectAll.Size = new System.Drawing.Size(75, 23);
            this.UnselectAll.TabIndex = 2;
            this.UnselectAll.Text = "UnselectAll";
            this.UnselectAll.UseVisualStyleBackColor = true;
            this.UnselectAll.Click += new System.EventHandler(this.UnselectAll_Click);
            // 
            // OtherGroup
            // 
            this.OtherGroup.Controls.Add(this.registry_plugin);
            this.OtherGroup.Controls.Add(this.storage_plugin);
            this.OtherGroup.Controls.Add(this.ie_cache_plugin);
            this.OtherGroup.Controls.Add(this.archive_plugin);
            this.OtherGroup.Controls.Add(this.miranda_import);
            this.OtherGroup.Location = new System.Drawing.Point(241, 14);
            this.OtherGroup.Name = "OtherGroup";
            this.OtherGroup.Size = new System.Drawing.Size(262, 141);
            this.OtherGroup.TabIndex = 1;
            this.OtherGroup.TabStop = false;
            this.OtherGroup.Text = "OtherGroup";
            // 
            // registry_plugin
            // 
            this.registry_plugin.AutoSize = true;
            this.registry_plugin.Location = new System.Drawing.Point(6, 111);
            this.registry_plugin.Name = "registry_plugin";
            this.registry_plugin.Size = new System.Drawing.Size(112, 17);
            this.registry_plugin.TabIndex = 4;
            this.registry_plugin.Text = "checkBoxRegistry";
            this.registry_plugin.UseVisualStyleBackColor = true;
            // 
            // storage_plugin
            // 
            this.storage_plugin.AutoSize = true;
            this.storage_plugin.Location = new System.Drawing.Point(6, 88);
            this.storage_plugin.Name = "storage_plugin";
            this.storage_plugin.Size = new System.Drawing.Size(90, 17);
            this.storage_plugin.TabIndex = 3;
            this.storage_plugin.Text = "checkBoxOle";
            this.storage_plugin.UseVisualStyleBackColor = true;
            // 
            // ie_cache_plugin
            // 
            this.ie_cache_plugin.AutoSize = true;
            this.ie_cache_plugin.Location = new System.Drawing.Point(6, 65);
            this.ie_cache_plugin.Name = "ie_cache_plugin";
            this.ie_cache_plugin.Size = new System.Drawing.Size(115, 17);
            this.ie_cache_plugin.TabIndex = 2;
            this.ie_cache_plugin.Text = "checkBoxIECache";
            this.ie_cache_plugin.UseVisualStyleBackColor = true;
            // 
            // archive_plugin
            // 
            this.archive_plugin.AutoSize = true;
            this.archive_plugin.Location = new System.Drawing.Point(6, 42);
            this.archive_plugin.Name = "archive_plugin";
            this.archive_plugin.Size = new System.Drawing.Size(110, 17);
            this.archive_plugin.TabIndex = 1;
            this.archive_plugin.Text = "checkBoxArchive";
            this.archive_plugin.UseVisualStyleBackColor = true;
            // 
            // miranda_import
            // 
            this.miranda_import.AutoSize = true;
            this.miranda_import.Location = new System.Drawing.Point(6, 19);
            this.miranda_import.Name = "miranda_import";
            this.miranda_import.Size = new System.Drawing.Size(112, 17);
            this.miranda_import.TabIndex = 0;
            this.miranda_import.Text = "checkBoxMiranda";
            this.miranda_import.UseVisualStyleBackColor = true;
            // 
            // EmailGroup
            // 
            this.EmailGroup.Controls.Add(this.dbx_import);
            this.EmailGroup.Controls.Add(this.emx_plugin);
            this.EmailGroup.Controls.Add(this.eml_plugin);
            this.EmailGroup.Controls.Add(this.eudora_plugin);
            this.EmailGroup.Controls.Add(this.bat_plugin);
            this.EmailGroup.Controls.Add(this.aol_import);
            this.EmailGroup.Controls.Add(this.nsf_import_new);
            this.EmailGroup.Controls.Add(this.pst_import);
            this.EmailGroup.Controls.Add(this.edb_import);
            this.EmailGroup.Location = new System.Drawing.Point(14, 14);
            this.EmailGroup.Name = "EmailGroup";
            this.EmailGroup.Size = new System.Drawing.Size(210, 141);
            this.EmailGroup.TabIndex = 0;
            this.EmailGroup.TabStop = false;
            this.EmailGroup.Text = "EmailGroup";
            // 
            // dbx_import
            // 
            this.dbx_import.AutoSize = true;
            this.dbx_import.Location = new System.Drawing.Point(105, 88);
            this.dbx_import.Name = "dbx_import";
            this.dbx_import.Size = new System.Drawing.Size(111, 17);
            this.dbx_import.TabIndex = 9;
            this.dbx_import.Text = "checkBoxOutlook";
            this.dbx_import.UseVisualStyleBackColor = true;
            // 
            // emx_plugin
            // 
            this.emx_plugin.AutoSize = true;
            this.emx_plugin.Location = new System.Drawing.Point(105, 65);
            this.emx_plugin.Name = "emx_plugin";
            this.emx_plugin.Size = new System.Drawing.Size(94, 17);
            this.emx_plugin.TabIndex = 7;
            this.emx_plugin.Text = "checkBoxEmx";
            this.emx_plugin.UseVisualStyleBackColor = true;
            // 
            // eml_plugin
            // 
            this.eml_plugin.AutoSize = true;
            this.eml_plugin.Location = new System.Drawing.Point(105, 42);
            this.eml_plugin.Name = "eml_plugin";
            this.eml_plugin.Size = new System.Drawing.Size(91, 17);
            this.eml_plugin.TabIndex = 6;
            this.eml_plugin.Text = "checkBoxEml";
            this.eml_plugin.UseVisualStyleBackColor = true;
            // 
            // eudora_plugin
            // 
            this.eudora_plugin.AutoSize = true;
            this.eudora_plugin.Location = new System.Drawing.Point(105, 19);
            this.eudora_plugin.Name = "eudora_plugin";
            this.eudora_plugin.Size = new System.Drawing.Size(108, 17);
            this.eudora_plugin.TabIndex = 5;
            this.eudora_plugin.Text = "checkBoxEudora";
            this.eudora_plugin.UseVisualStyleBackColor = true;
            // 
            // bat_plugin
            // 
            this.bat_plugin.AutoSize = true;
            this.bat_plugin.Location = new System.Drawing.Point(6, 111);
            this.bat_plugin.Name = "bat_plugin";
            this.bat_plugin.Size = new System.Drawing.Size(90, 17);
            this.bat_plugin.TabIndex = 4;
            this.bat_plugin.Text = "checkBoxBat";
            this.bat_plugin.UseVisualStyleBackColor = true;
            // 
            // aol_import
            // 
            this.aol_import.AutoSize = true;
            this.aol_import.Location = new System.Drawing.Point(6, 88);
            this.aol_import.Name = "aol_import";
            this.aol_import.Size = new System.Drawing.Size(89, 17);
            this.aol_import.TabIndex = 3;
            this.aol_import.Text = "checkBoxAol";
            this.aol_import.UseVisualStyleBackColor = true;
            // 
            // nsf_import_new
            // 
            this.nsf_import_new.AutoSize = true;
            this.nsf_import_new.Location = new System.Drawing.Point(6, 65);
            this.nsf_import_new.Name = "nsf_import_new";
            this.nsf_import_new.Size = new System.Drawing.Size(90, 17);
            this.nsf_import_new.TabIndex = 2;
            this.nsf_import_new.Text = "checkBoxNsf";
            this.nsf_import_new.UseVisualStyleBackColor = true;
            // 
            // pst_import
            // 
            this.pst_import.AutoSize = true;
            this.pst_import.Location = new System.Drawing.Point(6, 42);
            this.pst_import.Name = "pst_import";
            this.pst_import.Size = new System.Drawing.Size(89, 17);
            this.pst_import.TabIndex = 1;
            this.pst_import.Text = "checkBoxPst";
            this.pst_import.UseVisualStyleBackColor = true;
            // 
            // edb_import
            // 
            this.edb_import.AutoSize = true;
            this.edb_import.Location = new System.Drawing.Point(6, 19);
            this.edb_import.Name = "edb_import";
            this.edb_import.Size = new System.Drawing.Size(93, 17);
            this.edb_import.TabIndex = 0;
            this.edb_import.Text = "checkBoxEdb";
            this.edb_import.UseVisualStyleBackColor = true;
            // 
            // InternalOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(514, 261);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InternalOptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "InternalOptionsForm";
            this.panel1.ResumeLayout(false);
            this.OtherGroup.ResumeLayout(false);
            this.OtherGroup.PerformLayout();
            this.EmailGroup.ResumeLayout(false);
            this.EmailGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox OtherGroup;
        private System.Windows.Forms.GroupBox EmailGroup;
        private System.Windows.Forms.CheckBox eudora_plugin;
        private System.Windows.Forms.CheckBox bat_plugin;
        private System.Windows.Forms.CheckBox aol_import;
        private System.Windows.Forms.CheckBox nsf_import_new;
        private System.Windows.Forms.CheckBox pst_import;
        private System.Windows.Forms.CheckBox edb_import;
        private System.Windows.Forms.Button SelectAll;
        private System.Windows.Forms.Button UnselectAll;
        private System.Windows.Forms.CheckBox registry_plugin;
        private System.Windows.Forms.CheckBox storage_plugin;
        private System.Windows.Forms.CheckBox ie_cache_plugin;
        private System.Windows.Forms.CheckBox archive_plugin;
        private System.Windows.Forms.CheckBox miranda_import;
        private System.Windows.Forms.CheckBox dbx_import;
        private System.Windows.Forms.CheckBox emx_plugin;
        private System.Windows.Forms.CheckBox eml_plugin;
    }
}
