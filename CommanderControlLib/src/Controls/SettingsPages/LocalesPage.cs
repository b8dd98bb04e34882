using System.Collections.Generic;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages
{
    /// <summary>
    /// Chooses the locales offered for searching: every locale the program knows is listed, the
    /// chosen ones ticked.
    /// </summary>
    public class LocalesPage : BaseSettingsPage
    {
        private CheckedListBox listLocales = new CheckedListBox();

        public LocalesPage()
        {
            Label label = new Label();
            label.Text = Common.ResourceManager.GetHeader("LocalesPage.Label");
            label.Dock = DockStyle.Top;
            listLocales.Dock = DockStyle.Fill;
            listLocales.CheckOnClick = true;
            // A chosen locale the list does not know is shown too, so that it can be dropped.
            List<string> locales = new List<string>(Common.ResourceManager.GetLocales());
            foreach (string locale in Common.Config.SelectedLocales)
            {
                if (!locales.Contains(locale))
                    locales.Add(locale);
            }
            foreach (string locale in locales)
                listLocales.Items.Add(locale, Common.Config.SelectedLocales.Contains(locale));
            Controls.Add(listLocales);
            Controls.Add(label);
        }

        public override string Title
        {
            get { return Common.ResourceManager.GetHeader("LocalesPage.Title"); }
        }

        public override string IconName
        {
            get { return "text_info"; }
        }

        /// <summary>
        /// Ticked locales are added after the ones chosen before, which keep their order.
        /// </summary>
        public override void ApplyChanges()
        {
            for (int i = 0; i < listLocales.Items.Count; i++)
            {
                string locale = (string)listLocales.Items[i];
                if (listLocales.GetItemChecked(i))
                    Common.Config.AddLocaleToSelected(locale, true);
                else
                    Common.Config.SelectedLocales.Remove(locale);
            }
        }
    }
}
