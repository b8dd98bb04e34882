/*
 * Lists every document open in the given dock panel so the user can switch to one. The constructor
 * builds the list once: each document becomes a row with its tab text, a URL when it is a
 * DocumentContainer that has a view, and an icon when it names an image. The document that is
 * active at that moment starts selected. Selecting exactly one row enables the go-to button, and a
 * double-click or that button shows the document in the panel, sets OK and closes the form.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using DORLAFENControlLib.Controls;
using ListViewSorted = DORLAFENControlLib.Controls.ListViewSorted;

namespace CommanderControlLib.Forms
{
    public partial class WindowsForm : Form
    {
        private ListViewSortedEx listView;
        private ListViewSorted.ColumnHeaderSorter columnHeaderTitle;
        private ListViewSorted.ColumnHeaderSorter columnHeaderURL;

        /// <summary>
        /// The dock panel is read only here, so the list does not follow documents opened or closed
        /// while the form is up.
        /// </summary>
        public WindowsForm(DockPanel dockPanel)
        {
            this.dockPanel = dockPanel;
            this.InitializeComponent();
            this.Text = (Common.ResourceManager.GetHeader("WindowsForm.Title"));
            this.buttonGoTo.Text = Common.ResourceManager.GetHeader("WindowsForm.buttonGoTo");
            this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            this.columnHeaderTitle = new ListViewSorted.ColumnHeaderSorter(Common.ResourceManager.GetHeader(
                "WindowsForm.columnHeaderTitle"), 200, ListViewSorted.SortingType.Alphabetical);
            this.columnHeaderURL = new ListViewSorted.ColumnHeaderSorter(Common.ResourceManager.GetHeader(
                "WindowsForm.columnHeaderURL"), 400, ListViewSorted.SortingType.Alphabetical);
            // Columns and items are added here, after InitializeComponent, because that call is
            // what creates listView.
            this.listView.SmallImageList = Common.ImageKeeper.SmallIconsList;
            this.listView.Columns.Add(this.columnHeaderTitle);
            this.listView.Columns.Add(this.columnHeaderURL);
            // BeginUpdate and EndUpdate hold back redrawing while every row is added.
            this.listView.BeginUpdate();
            foreach (IDockContent document in this.dockPanel.Documents)
            {
                WindowListViewItem wlvi = new WindowListViewItem(document);
                this.listView.Items.Add(wlvi);
                // If no document matches the active one, the form opens with no row selected.
                if (document == this.dockPanel.ActiveDocument)
                {
                    wlvi.Selected = true;
                }
            }
            this.listView.EndUpdate();
            Common.SetCommonFormOptions(this);
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts only on a single selection. It reuses the button handler, which
            // never reads its EventArgs, so null is passed.
            if (this.listView.SelectedIndices.Count == 1)
            {
                this.buttonGoTo_Click(this, null);
            }
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Zero rows or more than one row disable the button, since going to a document needs
            // exactly one target.
            this.buttonGoTo.Enabled = this.listView.SelectedIndices.Count == 1;
        }

        private void buttonGoTo_Click(object sender, EventArgs e)
        {
            try
            {
                // With no single selection the click does nothing and the form stays open.
                if (this.listView.SelectedIndices.Count == 1)
                {
                    // The cast holds because the constructor adds only WindowListViewItem rows.
                    WindowListViewItem wlvi = (WindowListViewItem)this.listView.SelectedItems[0];
                    // DialogResult and Close come after Show, so if Show throws, the error goes to
                    // OnProcessException and the form stays open.
                    wlvi.Document.DockHandler.Show(this.dockPanel);
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// A list row that keeps the dock content it was built from, so the go-to handler can show
        /// that content directly.
        /// </summary>
        private class WindowListViewItem : ListViewItem
        {
            private IDockContent document;

            public WindowListViewItem(IDockContent document)
            {
                this.document = document;
                this.Text = document.DockHandler.TabText;

                // The URL cell is always created, so the second column has a cell on every row; it
                // stays empty unless the content is a DocumentContainer with a non-null View.
                this.SubItems.Add("");
                Views.DocumentContainer dc = document as Views.DocumentContainer;
                if (dc != null)
                {
                    if (dc.View != null)
                    {
                        this.SubItems[1].Text = dc.View.URL;
                    }
                }

                Controls.IDockView dockView = document as Controls.IDockView;
                // With no image name, ImageIndex keeps its default and the row shows no icon.
                if (dockView != null && dockView.ImageName != null)
                {
                    this.ImageIndex = Common.ImageKeeper.GetIconIndex(dockView.ImageName);
                }
            }

            public IDockContent Document
            {
                get { return this.document; }
            }
        }

        private void WindowsForm_Load(object sender, EventArgs e)
        {
            // Focus goes to the list so arrow keys and Enter work at once; Enter reaches
            // buttonGoTo as the form's AcceptButton.
            this.listView.Focus();
        }
    }
}
