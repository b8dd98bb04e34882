using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CommanderControlLib.Controls.SettingsPages;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// The program's options: the pages asked for are listed at the left, the chosen one shown
    /// at the right. OK applies every page to Common.Config; Cancel leaves it as it was. The
    /// settings are kept for the next start when the program saves its config on closing.
    /// </summary>
    public class OptionsForm : Form
    {
        private ListView listViewPages = new ListView();
        private Panel panelPage = new Panel();
        private List<BaseSettingsPage> pages = new List<BaseSettingsPage>();

        /// <summary>
        /// Every page, as the Tools menu opens it.
        /// </summary>
        public OptionsForm()
            : this((Options[])Enum.GetValues(typeof(Options)))
        {
        }

        public OptionsForm(Options[] options)
        {
            Text = Common.ResourceManager.GetHeader("OptionsForm.Title");
            Icon = Common.ImageKeeper.GetIcon("options");
            listViewPages.SetBounds(12, 12, 110, 362);
            listViewPages.View = View.LargeIcon;
            listViewPages.LargeImageList = Common.ImageKeeper.LargeIconsList;
            listViewPages.MultiSelect = false;
            listViewPages.HideSelection = false;
            panelPage.SetBounds(128, 12, 520, 362);
            foreach (Options option in options)
            {
                BaseSettingsPage page = CreatePage(option);
                page.Dock = DockStyle.Fill;
                pages.Add(page);
                ListViewItem item = new ListViewItem(page.Title, Common.ImageKeeper.GetIconIndexLarge(page.IconName));
                item.Tag = page;
                listViewPages.Items.Add(item);
            }
            listViewPages.SelectedIndexChanged += new EventHandler(listViewPages_SelectedIndexChanged);
            Controls.Add(listViewPages);
            Controls.Add(panelPage);
            Button buttonOK = DialogLayout.Build(this, 660, 374, true);
            buttonOK.Click += new EventHandler(buttonOK_Click);
            if (pages.Count > 0)
                ShowPage(pages[0]);
            Common.SetCommonFormOptions(this);
        }

        private static BaseSettingsPage CreatePage(Options option)
        {
            switch (option)
            {
                case Options.ColorFont:
                    return new ColorFontSettingsPage();
                case Options.NEMX:
                    return new NEMXPage();
                case Options.CodePage:
                    return new CodePagesPage();
                default:
                    return new LocalesPage();
            }
        }

        private void ShowPage(BaseSettingsPage page)
        {
            panelPage.Controls.Clear();
            panelPage.Controls.Add(page);
        }

        private void listViewPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Clicking beside the items leaves none selected; the page shown stays.
                if (listViewPages.SelectedItems.Count > 0)
                    ShowPage((BaseSettingsPage)listViewPages.SelectedItems[0].Tag);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (BaseSettingsPage page in pages)
                    page.ApplyChanges();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
