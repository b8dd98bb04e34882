using System.Collections.Generic;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages
{
    /// <summary>
    /// Chooses the code pages offered for reading and searching text: every encoding the program
    /// knows is listed, the chosen ones ticked.
    /// </summary>
    public class CodePagesPage : BaseSettingsPage
    {
        private CheckedListBox listCodePages = new CheckedListBox();

        public CodePagesPage()
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader("CodePagesPage.Label");
            label.Dock = DockStyle.Top;
            listCodePages.Dock = DockStyle.Fill;
            listCodePages.CheckOnClick = true;
            // A chosen code page the list does not know is shown too, so that it can be dropped.
            List<string> codePages = new List<string>(Common.ResourceManager.GetEncodings());
            foreach (string codePage in Common.Config.SelectedCodePages)
            {
                if (!codePages.Contains(codePage))
                    codePages.Add(codePage);
            }
            foreach (string codePage in codePages)
                listCodePages.Items.Add(codePage, Common.Config.SelectedCodePages.Contains(codePage));
            Controls.Add(listCodePages);
            Controls.Add(label);
        }

        public override string Title
        {
            get { return Common.ResourceManager.GetHeader("CodePagesPage.Title"); }
        }

        public override string IconName
        {
            get { return "text"; }
        }

        /// <summary>
        /// Ticked code pages are added after the ones chosen before, which keep their order;
        /// the windows that list the encodings are told of any change.
        /// </summary>
        public override void ApplyChanges()
        {
            List<string> selected = Common.Config.SelectedCodePages;
            bool removed = false;
            for (int i = 0; i < listCodePages.Items.Count; i++)
            {
                string codePage = (string)listCodePages.Items[i];
                if (listCodePages.GetItemChecked(i))
                    Common.Config.AddCodePageToSelected(codePage);
                else if (selected.Remove(codePage))
                    removed = true;
            }
            if (removed)
                Common.ExplorerManager.OnEncodingListChanged();
        }
    }
}
