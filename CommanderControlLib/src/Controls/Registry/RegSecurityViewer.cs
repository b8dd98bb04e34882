using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Registry;

namespace CommanderControlLib.Controls.Registry
{
    /// <summary>
    /// Dockable pane listing the access entries of a registry key's DACL and SACL.
    /// </summary>
    public class RegSecurityViewer : DockContent
    {
        private ListView listView;

        public RegSecurityViewer()
        {
            listView = new ListView();
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Dock = DockStyle.Fill;
            listView.Columns.Add("ACL", 60);
            listView.Columns.Add("Type", 100);
            listView.Columns.Add("SID", 200);
            listView.Columns.Add("Permissions", 150);
            listView.Columns.Add("Flags", 100);
            Controls.Add(listView);

            TabText = Common.ResourceManager.GetHeaderExt("RegSecurityViewer.Title");
            Icon = Common.ImageKeeper.GetIcon("registry");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Shows the pane in the dock panel for the node; the entries are filled by BuildGUI.
        /// </summary>
        public void Show(DockPanel dockPanel, INode node)
        {
            if (IsHidden || DockPanel == null)
            {
                Show(dockPanel);
            }
        }

        /// <summary>
        /// Fills the list from the key's DACL and SACL; other nodes leave it empty.
        /// </summary>
        public void BuildGUI(INode node)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                RegistryKeyNode keyNode = node as RegistryKeyNode;
                if (keyNode != null)
                {
                    AddACEs("DACL", keyNode.DACLNode as RegistrySecurityNode);
                    AddACEs("SACL", keyNode.SACLNode as RegistrySecurityNode);
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        private void AddACEs(string acl, RegistrySecurityNode securityNode)
        {
            if (securityNode == null || securityNode.ACEs == null)
            {
                return;
            }

            foreach (INode aceNode in securityNode.ACEs)
            {
                RegistryACESecurityNode ace = aceNode as RegistryACESecurityNode;
                if (ace != null)
                {
                    listView.Items.Add(new ListViewItem(new string[] { acl, ace.Type, ace.SID, ace.Permissions, ace.Flags }));
                }
            }
        }
    }
}
