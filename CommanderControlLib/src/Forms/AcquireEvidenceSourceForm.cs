using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Copies the whole content of the chosen evidences of the active case into a folder, one
    /// data acquisition task for each evidence.
    /// </summary>
    public class AcquireEvidenceSourceForm : Form
    {
        private CheckedListBox listEvidences = new CheckedListBox();
        private TextBox textBoxPath = new TextBox();
        private Button buttonBrowse = new Button();

        public AcquireEvidenceSourceForm()
        {
            Text = Common.ResourceManager.GetHeader("AcquireEvidenceSourceForm.Title");
            listEvidences.SetBounds(12, 12, 416, 160);
            listEvidences.CheckOnClick = true;
            listEvidences.DisplayMember = "Name";
            foreach (MountPointNode mountPoint in FilterNodes(Common.Model.ActiveCase.CaseNode.Nodes))
            {
                listEvidences.Items.Add(mountPoint, true);
            }
            textBoxPath.SetBounds(12, 182, 380, 20);
            textBoxPath.Text = Common.Config.AcquiringFolder;
            buttonBrowse.SetBounds(398, 180, 30, 23);
            buttonBrowse.Text = "...";
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            Controls.AddRange(new Control[] { listEvidences, textBoxPath, buttonBrowse });
            Button buttonOK = DialogLayout.Build(this, 440, 206, true);
            // Under Mono a dialog result set by the button closes the form before its Click can
            // keep it open, so OK sets the result itself.
            buttonOK.DialogResult = DialogResult.None;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The evidences whose content can be acquired: the mounted ones.
        /// </summary>
        public static List<MountPointNode> FilterNodes(IEnumerable nodes)
        {
            List<MountPointNode> result = new List<MountPointNode>();
            foreach (object node in nodes)
            {
                MountPointNode mountPoint = node as MountPointNode;
                if (mountPoint != null && mountPoint.Mounted)
                {
                    result.Add(mountPoint);
                }
            }
            return result;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = textBoxPath.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxPath.Text = dialog.SelectedPath;
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (textBoxPath.Text.Length == 0 || listEvidences.CheckedItems.Count == 0)
            {
                return;
            }
            List<ITask> tasks = new List<ITask>();
            foreach (MountPointNode mountPoint in listEvidences.CheckedItems)
            {
                // The evidence's storage is taken whole.
                tasks.Add(new DataAcquisitionTask(null, new INodeCollection(mountPoint.GetStorageChild()), textBoxPath.Text, true));
            }
            Common.Config.AcquiringFolder = textBoxPath.Text;
            Common.Model.TaskPool.Add(tasks.ToArray());
            DialogResult = DialogResult.OK;
        }
    }
}
