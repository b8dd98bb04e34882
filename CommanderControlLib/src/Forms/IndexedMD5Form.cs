/*
 * Collects MD5 hashes from index result nodes and the details needed to add them to a hash
 * database. The constructor lists the active case's connected table databases in comboBox1.
 * Selecting one raises SelectedValueChanged, which fills comboGroups with that database's groups.
 * The read-only hash box is built from the nodes passed in, and the single-node constructor also
 * writes a description. On OK, button1_Click copies the hashes, trimmed group, description and
 * chosen database into public fields and sets DialogResult to OK, so callers read those fields
 * after an OK result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanneTra.Model;
using LanneTra.Nodes.Hashes;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Forms
{
    public class IndexedMD5Form : Form
    {
        private IContainer components;
        private ComboBox comboBox1;
        private Label label1;
        private GroupBox groupBox1;
        private Label labelGroup;
        private TextBox textDesc;
        private Label labelDesc;
        private TableLayoutPanel tableLayoutPanel1;
        private Button button1;
        private Button button2;
        private TextBox textMD5;
        private Label labelMD5;
        private ComboBox comboGroups;

        /// <summary>
        /// These output fields are written only by button1_Click; after Cancel or closing the
        /// window they keep whatever values they had before.
        /// </summary>
        public string MD5;
        public string Group;
        public string Description;
        public TablesRootNode tablenode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label and button texts set here are placeholders; the constructor replaces them with
        /// resource headers. The two-pixel-high inset table panel draws a line above the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox1 = new ComboBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.textMD5 = new TextBox();
            this.labelMD5 = new Label();
            this.textDesc = new TextBox();
            this.labelDesc = new Label();
            this.labelGroup = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.button1 = new Button();
            this.button2 = new Button();
            this.comboGroups = new ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(6, 32);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(268, 21);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.SelectedValueChanged += new EventHandler(this.comboBox1_SelectedValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(120, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Change hash database:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboGroups);
            this.groupBox1.Controls.Add(this.textMD5);
            this.groupBox1.Controls.Add(this.labelMD5);
            this.groupBox1.Controls.Add(this.textDesc);
            this.groupBox1.Controls.Add(this.labelDesc);
            this.groupBox1.Controls.Add(this.labelGroup);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Location = new Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(281, 289);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // textMD5
            // 
            this.textMD5.Location = new Point(6, 129);
            this.textMD5.Multiline = true;
            this.textMD5.Name = "textMD5";
            this.textMD5.ReadOnly = true;
            this.textMD5.ScrollBars = ScrollBars.Vertical;
            this.textMD5.Size = new Size(268, 45);
            this.textMD5.TabIndex = 5;
            // 
            // labelMD5
            // 
            this.labelMD5.AutoSize = true;
            this.labelMD5.Location = new Point(6, 113);
            this.labelMD5.Name = "labelMD5";
            this.labelMD5.Size = new Size(52, 13);
            this.labelMD5.TabIndex = 4;
            this.labelMD5.Text = "labelMD5";
            // 
            // textDesc
            // 
            this.textDesc.Location = new Point(7, 193);
            this.textDesc.Multiline = true;
            this.textDesc.Name = "textDesc";
            this.textDesc.Size = new Size(268, 90);
            this.textDesc.TabIndex = 7;
            // 
            // labelDesc
            // 
            this.labelDesc.AutoSize = true;
            this.labelDesc.Location = new Point(6, 177);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new Size(54, 13);
            this.labelDesc.TabIndex = 6;
            this.labelDesc.Text = "labelDesc";
            // 
            // labelGroup
            // 
            this.labelGroup.AutoSize = true;
            this.labelGroup.Location = new Point(6, 67);
            this.labelGroup.Name = "labelGroup";
            this.labelGroup.Size = new Size(58, 13);
            this.labelGroup.TabIndex = 2;
            this.labelGroup.Text = "labelGroup";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Location = new Point(6, 301);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new Size(281, 2);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new Point(124, 309);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(205, 309);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 9;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // comboGroups
            // 
            this.comboGroups.FormattingEnabled = true;
            this.comboGroups.Location = new Point(6, 83);
            this.comboGroups.Name = "comboGroups";
            this.comboGroups.Size = new Size(268, 21);
            this.comboGroups.TabIndex = 3;
            // 
            // IndexedMD5Form
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 344);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "IndexedMD5Form";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "IndexedMD5Form";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The hashes come from the nodes argument, but the database list comes from the active
        /// case, not from the nodes.
        /// </summary>
        public IndexedMD5Form(INodeCollection nodes)
            : base()
        {
            InitializeComponent();
            this.Icon = Common.ImageKeeper.GetIcon("addmd5");
            this.Text = Common.ResourceManager.GetHeader("AddMd5Form.Title");
            button1.Text = Common.ResourceManager.GetHeader("OK");
            button2.Text = Common.ResourceManager.GetHeader("Cancel");
            labelGroup.Text = Common.ResourceManager.GetHeader("AddMd5Form.labelGroup");
            labelMD5.Text = Common.ResourceManager.GetHeader("AddMd5Form.labelMd5");
            labelDesc.Text = Common.ResourceManager.GetHeader("AddMd5Form.labelDescription");
            // Every child of HashesRootNode must be a DatabaseRootNode, or the loop cast throws.
            foreach (DatabaseRootNode node in Model.MainModel.ActiveCase.HashesRootNode.Nodes)
            {
                // This filter is why comboBox1_SelectedValueChanged and button1_Click can cast
                // SelectedItem straight to TablesRootNode.
                if (node is TablesRootNode && node.IsConnected)
                {
                    this.comboBox1.Items.Add(node);
                }
            }
            // Setting the index raises SelectedValueChanged, which fills the group list. With no
            // connected database the list stays empty.
            if (this.comboBox1.Items.Count > 0)
                this.comboBox1.SelectedIndex = 0;
            StringBuilder sb = new StringBuilder();
            // A caller with a node collection gets an empty description that cannot be edited.
            textDesc.Enabled = false;
            IndexResultNode ind;
            // Nodes that are not IndexResultNode add nothing. Each hash ends with CRLF, so the
            // text ends with a line break.
            foreach (INode node in nodes)
            {
                ind = node as IndexResultNode;
                if (ind != null)
                {
                    sb.Append(ind.IndexResult.MD5);
                    sb.Append("\r\n");
                }
            }
            textMD5.Text = sb.ToString();
            // In the single-node path this runs here and again at the end of that constructor.
            Common.SetCommonFormOptions(this);
        }
        /// <summary>
        /// The chained constructor runs first and disables the description. Only the single-node
        /// form re-enables it and fills it in.
        /// </summary>
        public IndexedMD5Form(IndexResultNode node) : this(new INodeCollection(node))
        {
            textDesc.Enabled = true;
            StringBuilder sb = new StringBuilder();
            sb.Append(node.IndexResult.Name);
            sb.Append(" from folder ");
            // Takes the second-to-last '/' segment, the parent folder when the URL ends in a file
            // name, and cuts it at its last '_'. Example: "x/cases/evidence_12/a.doc" gives
            // "evidence". The URL needs at least two segments.
            string[] ss = node.URLfromDB.Split(new char[]{'/'});
            string s = ss[ss.GetLength(0)-2];
            int st =s.LastIndexOf('_');
            if (st > -1)
            {
                 // Remove keeps only the text before the last '_'. For example, "case_a_7" becomes
                 // "case_a", and a segment with no '_' is kept whole.
                 s = s.Remove(s.LastIndexOf('_'));
            }
            sb.Append(s);
            string reportName = Model.MainModel.ActiveCase.Info.InvestigatorName;
            // With an empty investigator name the "was added by" part is left out.
            if (reportName.Length != 0)
            {
                sb.Append(" was added by "); 
                sb.Append(reportName);
            }
            // Example: Name "a.doc" with folder segment "evidence_12" and an empty investigator
            // name gives "a.doc from folder evidence".
            textDesc.Text = sb.ToString();
            Common.SetCommonFormOptions(this);
        }
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                MD5 = textMD5.Text;
                // Read from Text, so a typed group name not in the list is accepted.
                Group = comboGroups.Text.Trim();
                Description = textDesc.Text;
                // With no connected database SelectedItem is null, and the cast passes null on, so
                // tablenode can be null after OK.
                tablenode = (TablesRootNode)comboBox1.SelectedItem;
                // Set before Close so the caller sees OK.
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }
        /// <summary>
        /// Cancel closes without touching DialogResult or the output fields.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // This handler runs only after an item has been selected, because the constructor
                // sets SelectedIndex only when the list is not empty.
                TablesRootNode node = (TablesRootNode)(comboBox1.SelectedItem);
                // Clearing first keeps groups from a previously selected database out of the list.
                comboGroups.Items.Clear();
                // With no data provider, or no groups, a default group name is offered as editable
                // text.
                if (node.DataProvider != null)
                {
                    foreach (string group in node.DataProvider.GetGroups())
                    {
                        comboGroups.Items.Add(group);
                    }
                    if (comboGroups.Items.Count > 0)
                    {
                        // Selecting the first group also puts its name into comboGroups.Text,
                        // which button1_Click reads.
                        comboGroups.SelectedIndex = 0;
                    }
                    else
                    {
                        comboGroups.Text = Common.ResourceManager.GetHeader("IndexedMd5Form.groupDefault");
                    }
                }
                else {
                    comboGroups.Text = Common.ResourceManager.GetHeader("IndexedMd5Form.groupDefault");
                }
            }
            catch (Exception exc)
            {
                // Any exception here leaves the group list partly filled or empty. The dialog
                // stays open.
                Common.ExplorerManager.OnProcessException(exc);
            }
        }
    }
}
