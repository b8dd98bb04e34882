using System.IO;
using System.Windows.Forms;
using LanneTra.NativeWrappers;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lets the user choose the drive an evidence is read from again, the current one chosen at
    /// the start.
    /// </summary>
    public class ChooseDriveForm : Form
    {
        private ListBox listDrives = new ListBox();

        /// <summary>
        /// physical tells that the evidence is a whole physical drive rather than a volume; this
        /// machine offers its volumes for both.
        /// </summary>
        public ChooseDriveForm(Connection connection, bool physical, string source)
        {
            Text = Common.ResourceManager.GetHeader("ChooseDriveForm.Title");
            Icon = Common.ImageKeeper.GetIcon("drive");
            listDrives.SetBounds(12, 12, 276, 200);
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                listDrives.Items.Add(drive.Name);
                if (drive.Name == source)
                    listDrives.SelectedIndex = listDrives.Items.Count - 1;
            }
            Controls.Add(listDrives);
            DialogLayout.Build(this, 300, 212, true);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The drive chosen; null without a choice.
        /// </summary>
        public string SelectedMountPath
        {
            get { return listDrives.SelectedItem as string; }
        }
    }
}
