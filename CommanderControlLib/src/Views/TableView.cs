/*
 * Loads the entries of a hash table node into a two-column list of hash and description, each row
 * tagged with its Md5Item. Rows appear only when LoadContent runs and are rebuilt on every call.
 * ItemCount counts the rows now shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Hashes;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Views
{
    /// <summary>
    /// Lists the hashes of a table of a hash database with their descriptions, up to
    /// MaxItems of them in hash order.
    /// </summary>
    public class TableView : BaseView
    {
        /// <summary>
        /// Caps the entries LoadContent asks GetItems for, so a large table shows at most 10000
        /// rows.
        /// </summary>
        public const int MaxItems = 10000;

        private TableNode activeNode;
        private ListView listView = new ListView();

        public TableView(TableNode node)
        {
            activeNode = node;
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.Columns.Add(Common.ResourceManager.GetHeader("TableView.columnMD5"), 260);
            listView.Columns.Add(Common.ResourceManager.GetHeader("TableView.columnDescription"), 400);
            Controls.Add(listView);
            Common.SetCommonFontSizeAndColorOptions(this);
        }

        public override INode ActiveNode
        {
            get { return activeNode; }
        }

        public override bool IsShowTotal
        {
            get { return true; }
        }

        public override int ItemCount
        {
            get { return listView.Items.Count; }
        }

        public override void LoadContent()
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                List<Md5Item> items = activeNode.GetItems("", "", "", false, MaxItems);
                foreach (Md5Item item in items)
                {
                    ListViewItem listItem = new ListViewItem(new string[] { item.Value, item.Description });
                    // The Tag keeps the Md5Item itself with its row.
                    listItem.Tag = item;
                    listView.Items.Add(listItem);
                }
            }
            finally
            {
                // EndUpdate runs even if GetItems throws, and OnFinished is then skipped.
                listView.EndUpdate();
            }
            OnFinished();
        }
    }
}
