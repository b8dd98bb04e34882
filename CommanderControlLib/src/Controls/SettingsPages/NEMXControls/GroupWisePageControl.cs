using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages.NEMXControls
{
    /// <summary>
    /// Settings page of GroupWise databases.
    /// </summary>
    public class GroupWisePageControl : UserControl
    {
        public CheckBox checkBoxGroupWiseMap = new CheckBox();

        public GroupWisePageControl()
        {
            checkBoxGroupWiseMap.Name = "checkBoxGroupWiseMap";
            Common.GetHeaderFromResources("NEMXPage.", new Control[] { checkBoxGroupWiseMap });
            checkBoxGroupWiseMap.SetBounds(10, 10, 340, 24);
            Controls.Add(checkBoxGroupWiseMap);
        }
    }
}
