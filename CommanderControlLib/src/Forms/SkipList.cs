/*
 * Builds a details list with one row for every skipped item of every evidence in the dictionary,
 * each row tagged with its SkipItemInfo. SkipInfo rebuilds a dictionary from the rows each time it
 * is read. The five column headers come from resources, each 110 pixels wide.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.NativeWrappers;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lists skipped items by evidence. When not read-only every item has a tick box, and
    /// SkipInfo holds only the ticked items.
    /// </summary>
    public class SkipList : Form
    {
        private ListView listViewItems = new ListView();

        public SkipList(Dictionary<string, List<SkipItemInfo>> skipInfo, string name, bool readOnly)
        {
            Text = Common.ResourceManager.GetHeader("SkipList.Title") + " - " + name;
            Icon = Common.ImageKeeper.GetIcon("skiplist");
            listViewItems.View = View.Details;
            listViewItems.FullRowSelect = true;
            listViewItems.CheckBoxes = !readOnly;
            listViewItems.SetBounds(12, 12, 576, 300);
            foreach (string column in new string[] { "Evidence", "Name", "Type", "StorageType", "Date" })
                listViewItems.Columns.Add(Common.ResourceManager.GetHeader("SkipList." + column), 110);
            foreach (KeyValuePair<string, List<SkipItemInfo>> pair in skipInfo)
            {
                foreach (SkipItemInfo info in pair.Value)
                {
                    ListViewItem item = new ListViewItem(new string[] { info.EvidenceName, info.StorageName,
                        info.Type, info.StorageType, info.DateTimeString });
                    // The Tag carries the SkipItemInfo itself back out through SkipInfo, so the
                    // displayed strings are never parsed.
                    item.Tag = info;
                    // Every row starts ticked, so confirming without changes keeps every item.
                    item.Checked = true;
                    listViewItems.Items.Add(item);
                }
            }
            Controls.Add(listViewItems);
            DialogLayout.Build(this, 600, 312, false);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The ticked items, by evidence name.
        /// </summary>
        public Dictionary<string, List<SkipItemInfo>> SkipInfo
        {
            get
            {
                Dictionary<string, List<SkipItemInfo>> result = new Dictionary<string, List<SkipItemInfo>>();
                foreach (ListViewItem item in listViewItems.Items)
                {
                    if (!item.Checked)
                        continue;
                    // Groups by item.Text, the first column, which holds EvidenceName, not by the
                    // keys of the dictionary passed in; within a group rows keep their list order.
                    // Example: two ticked rows with EvidenceName "A" give one key "A" listing
                    // both.
                    if (!result.ContainsKey(item.Text))
                        result.Add(item.Text, new List<SkipItemInfo>());
                    result[item.Text].Add((SkipItemInfo)item.Tag);
                }
                return result;
            }
        }
    }
}
