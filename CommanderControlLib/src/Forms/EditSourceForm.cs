/*
 * A small fixed dialog edits one source path in a text box, and Source gets or sets that text. Two
 * buttons fill it by browsing for a file or a folder, and the constructor flags decide which of
 * them is enabled. The file dialog puts a filter registered for the given plugin id on the local
 * connection ahead of an "Any files" entry. Both browse buttons start from the current path when
 * it exists, or else from Common.Config.LastEvidenceFolder, and they write the chosen location
 * back to that setting.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace CommanderControlLib.Forms
{
	/// <summary>
	/// Summary description for EditSourceForm.
	/// </summary>
	public class EditSourceForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Key into the local connection's FileFilters; null means only the "Any files" filter is
        /// offered.
        /// </summary>
        private string pluginId;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonBrowseFile;
        private System.Windows.Forms.Button buttonBrowseFolder;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.ToolTip toolTipBrowseFile;
        private System.Windows.Forms.ToolTip toolTipBrowseFolder;
        private System.Windows.Forms.Panel panel3;

        /// <summary>
        /// Read when the form is created; it is used only to look up plugin file filters.
        /// </summary>
        private LanneTra.NativeWrappers.Connection connection = Common.Model.ConnectionManager.LocalConnection;

        /// <summary>
        /// Enables both browse buttons and uses no plugin filter.
        /// </summary>
        public EditSourceForm() : this(true, true, null) { }

		public EditSourceForm(bool files, bool folders, string pluginId)
		{
			InitializeComponent();
			
			// Additional
			this.Text = Common.ResourceManager.GetHeader("EditSourceForm.Title");
			this.Icon = Common.ImageKeeper.GetIcon("edittext");

            this.buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");

            this.toolTipBrowseFile.SetToolTip(this.buttonBrowseFile, Common.ResourceManager.GetHeader("EditSourceForm.buttonBrowseFile"));
            this.buttonBrowseFile.Image = Common.ImageKeeper.GetImage("new");
            
            this.toolTipBrowseFolder.SetToolTip(this.buttonBrowseFolder, Common.ResourceManager.GetHeader("EditSourceForm.buttonBrowseFolder"));						
            this.buttonBrowseFolder.Image = Common.ImageKeeper.GetImage("open");            

            this.buttonBrowseFile.Enabled = files;
            this.buttonBrowseFolder.Enabled = folders;
            this.pluginId = pluginId;

            Common.SetCommonFormOptions(this);
		}

        public string Source
        {
            get { return textBoxPath.Text; }
            set { textBoxPath.Text = value; }
        }

        /// <summary>
        /// Focusing and selecting all the text lets typing replace the current path.
        /// </summary>
        private void EditSourceForm_Load(object sender, System.EventArgs e)
		{
			try
			{
                textBoxPath.Focus();
                textBoxPath.SelectAll();
			}
			catch(Exception ex) 
			{
                Common.ExplorerManager.OnProcessException(ex);
			}
		}

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // OK sets its result here; Cancel gets its result from the button's DialogResult
                // and the form's CancelButton set in InitializeComponent.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
             }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonBrowseFile_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                // An existing file is preselected; otherwise the dialog opens in the last evidence
                // folder.
                if (File.Exists(this.textBoxPath.Text))
                {
                    openFileDialog.FileName = this.textBoxPath.Text;
                }
                else
                {
                    openFileDialog.InitialDirectory = Common.Config.LastEvidenceFolder;
                }

                // With a plugin filter "Images (*.img)|*.img" the result is "Images
                // (*.img)|*.img|Any files (*.*)|*.*"; without one it is only the "Any files" pair.
                StringBuilder filter = new StringBuilder();
                if(pluginId != null)
                {
                    LanneTra.NativeWrappers.PluginFileFilter pff = null;
                    if (connection.FileFilters.TryGetValue(pluginId, out pff))
                    {
                        filter.Append(pff.Filter);
                    }
                }
                if (filter.Length > 0){
                    filter.Append("|");
                }
                filter.Append("Any files (*.*)|*.*");

                openFileDialog.Filter = filter.ToString();
                if (openFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.textBoxPath.Text = openFileDialog.FileName;
                    // The folder is the part before the last backslash, so "C:\cases\disk.img"
                    // stores "C:\cases"; a name with no backslash leaves the setting unchanged.
                    int slashPos = openFileDialog.FileName.LastIndexOf('\\');
                    if (slashPos != -1)
                        Common.Config.LastEvidenceFolder = openFileDialog.FileName.Substring(0, slashPos);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonBrowseFolder_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog browseFolderDialog = new System.Windows.Forms.FolderBrowserDialog();                
                browseFolderDialog.ShowNewFolderButton = false;
                // An existing folder in the text box is preselected; otherwise the dialog starts
                // at the last evidence folder.
                if (Directory.Exists(this.textBoxPath.Text))
                {
                    browseFolderDialog.SelectedPath = this.textBoxPath.Text;
                }
                else
                {
                    browseFolderDialog.SelectedPath = Common.Config.LastEvidenceFolder;
                }

                browseFolderDialog.Description = Common.ResourceManager.GetMessage("SelectFolderForMount");
                if (browseFolderDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
					this.textBoxPath.Text = browseFolderDialog.SelectedPath;
                    // The folder chosen here becomes the start location for later file and folder
                    // browsing.
                    Common.Config.LastEvidenceFolder = browseFolderDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// AcceptButton and CancelButton make Enter act as OK and Esc as Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonBrowseFolder = new System.Windows.Forms.Button();
            this.buttonBrowseFile = new System.Windows.Forms.Button();
            this.toolTipBrowseFile = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipBrowseFolder = new System.Windows.Forms.ToolTip(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonCancel.Location = new System.Drawing.Point(593, 61);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonOK.Location = new System.Drawing.Point(509, 61);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 25);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxPath.Location = new System.Drawing.Point(8, 13);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(599, 20);
            this.textBoxPath.TabIndex = 6;
            // 
            // buttonBrowseFolder
            // 
            this.buttonBrowseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseFolder.Location = new System.Drawing.Point(643, 11);
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.Size = new System.Drawing.Size(25, 23);
            this.buttonBrowseFolder.TabIndex = 8;
            this.buttonBrowseFolder.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonBrowseFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
            // 
            // buttonBrowseFile
            // 
            this.buttonBrowseFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseFile.Location = new System.Drawing.Point(613, 11);
            this.buttonBrowseFile.Name = "buttonBrowseFile";
            this.buttonBrowseFile.Size = new System.Drawing.Size(25, 23);
            this.buttonBrowseFile.TabIndex = 7;
            this.buttonBrowseFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.buttonBrowseFile.UseVisualStyleBackColor = true;
            this.buttonBrowseFile.Click += new System.EventHandler(this.buttonBrowseFile_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Window;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(677, 50);
            this.panel3.TabIndex = 12;
            // 
            // EditSourceForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(677, 95);
            this.Controls.Add(this.buttonBrowseFolder);
            this.Controls.Add(this.buttonBrowseFile);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panel3);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditSourceForm";
            this.ShowInTaskbar = false;
            this.Text = "EditSourceForm";
            this.Load += new System.EventHandler(this.EditSourceForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
