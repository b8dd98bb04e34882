/*
 * Shows a node's property bag as a two-column list of names and values that fills the view. The
 * constructor only builds the empty list; rows appear when LoadContent runs, and ItemCount reports
 * the rows now shown.
 */
using System.Windows.Forms;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace CommanderControlLib.Views
{
    /// <summary>
    /// Lists the properties of a node with their values.
    /// </summary>
    public class PropertySetView : BaseView
    {
        private INode activeNode;
        private ListView listView = new ListView();

        public PropertySetView(INode node)
        {
            activeNode = node;
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.Columns.Add(Common.ResourceManager.GetHeader("PropertySetView.columnName"), 200);
            listView.Columns.Add(Common.ResourceManager.GetHeader("PropertySetView.columnValue"), 400);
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
                // Clearing first lets LoadContent run again, each call rebuilding the rows from
                // the bag.
                listView.Items.Clear();
                PropertyBag bag = activeNode.PropertyBag;
                // A node without a bag gives an empty list, not an error.
                if (bag != null)
                {
                    foreach (PropertySpec property in bag.Properties)
                    {
                        object value = bag.GetValueDirect(property);
                        // A null value shows as an empty cell; any other value shows its ToString.
                        listView.Items.Add(new ListViewItem(new string[] { property.Name, value == null ? "" : value.ToString() }));
                    }
                }
            }
            finally
            {
                // EndUpdate sits in finally so a failing property read does not leave the list
                // frozen; OnFinished is then skipped because the exception propagates.
                listView.EndUpdate();
            }
            OnFinished();
        }
    }
}
