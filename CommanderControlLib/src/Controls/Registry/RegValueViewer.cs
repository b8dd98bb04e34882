using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Registry;

namespace CommanderControlLib.Controls.Registry
{
    /// <summary>
    /// Dockable pane listing registry values: the selected value, or the values of the selected key.
    /// </summary>
    public class RegValueViewer : DockContent
    {
        private ListView listView;
        private Label rangeLabel;

        public RegValueViewer()
        {
            listView = new ListView();
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Dock = DockStyle.Fill;
            listView.Columns.Add("Name", 150);
            listView.Columns.Add("Type", 120);
            listView.Columns.Add("Data", 300);
            Controls.Add(listView);
            rangeLabel = new Label();
            rangeLabel.Dock = DockStyle.Bottom;
            rangeLabel.Visible = false;
            Controls.Add(rangeLabel);

            TabText = Common.ResourceManager.GetHeaderExt("RegValueViewer.Title");
            Icon = Common.ImageKeeper.GetIcon("registry");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Shows the pane in the dock panel and fills it from the node.
        /// </summary>
        public void Show(DockPanel dockPanel, INode node)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                if (node is RegistryValueNode)
                {
                    AddValue((RegistryValueNode)node);
                }
                else if (node is RegistryKeyNode)
                {
                    foreach (INode child in node.Nodes)
                    {
                        if (child is RegistryValueNode)
                        {
                            AddValue((RegistryValueNode)child);
                        }
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
            }

            if (IsHidden || DockPanel == null)
            {
                Show(dockPanel);
            }
        }

        /// <summary>
        /// Shows the pane for the node, selects its value and shows the byte range
        /// (offset, length, value type, byte order) that the caller points at.
        /// </summary>
        public void SpecialShow(DockPanel dockPanel, INode node, UInt32 start, UInt32 len, string type, bool swapEndian)
        {
            Show(dockPanel, node);
            if (listView.Items.Count > 0)
            {
                listView.Items[0].Selected = true;
                listView.Items[0].EnsureVisible();
            }
            rangeLabel.Text = String.Format("Offset {0}, length {1}, {2}{3}", start, len, type, swapEndian ? ", swapped byte order" : "");
            rangeLabel.Visible = true;
        }

        private void AddValue(RegistryValueNode valueNode)
        {
            listView.Items.Add(new ListViewItem(new string[] { valueNode.VariableName, valueNode.Type.ToString(), valueNode.TextInfo }));
        }
    }
}
