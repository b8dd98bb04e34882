using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages.NEMXControls
{
    /// <summary>
    /// Settings page of Outlook PST files.
    /// </summary>
    public class PSTPageControl : UserControl
    {
        public CheckBox checkBoxPSTScanDeletedMessages = new CheckBox();

        public PSTPageControl()
        {
            checkBoxPSTScanDeletedMessages.Name = "checkBoxPSTScanDeletedMessages";
            Common.GetHeaderFromResources("NEMXPage.", new Control[] { checkBoxPSTScanDeletedMessages });
            checkBoxPSTScanDeletedMessages.SetBounds(10, 10, 340, 24);
            Controls.Add(checkBoxPSTScanDeletedMessages);
        }
    }
}
