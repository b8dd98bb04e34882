using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for a group of a hash database and, optionally, a hash to add to it with a
    /// description.
    /// </summary>
    public class AddMd5Form : Form
    {
        private TextBox textBoxGroup = new TextBox();
        private TextBox textBoxMd5 = new TextBox();
        private TextBox textBoxDescription = new TextBox();

        public AddMd5Form()
        {
            Text = Common.ResourceManager.GetHeader("AddMd5Form.Title");
            Icon = Common.ImageKeeper.GetIcon("addmd5");
            int top = 12;
            foreach (TextBox box in new TextBox[] { textBoxGroup, textBoxMd5, textBoxDescription })
            {
                Label label = new Label();
                label.Text = Common.ResourceManager.GetHeader(box == textBoxGroup ? "AddMd5Form.labelGroup" :
                    box == textBoxMd5 ? "AddMd5Form.labelMd5" : "AddMd5Form.labelDescription");
                label.SetBounds(12, top + 3, 100, 20);
                box.SetBounds(116, top, 280, 20);
                Controls.Add(label);
                Controls.Add(box);
                top += 28;
            }
            textBoxMd5.MaxLength = 32;
            DialogLayout.Build(this, 408, top, true);
            Common.SetCommonFormOptions(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A hash must be 32 hex digits, or empty to add only the group.
            if (DialogResult == DialogResult.OK && (Group.Trim().Length == 0 || (Md5.Length > 0 && !Common.ReMD5.IsMatch(Md5)) || (Md5.Length > 0 && Md5.Trim().Length != 32)))
            {
                // Mono makes the active form, this one, the box's owner all the same; it is let go
                // once the box closes, as a box owned by this undisposed form fails when the two
                // are finalized.
                MessageBox.Show(Common.ResourceManager.GetMessage("AddMd5Form.WrongInput"), Common.ResourceManager.GetHeader("Warning"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                foreach (Form box in OwnedForms)
                    box.Owner = null;
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        public string Group
        {
            get { return textBoxGroup.Text; }
            set { textBoxGroup.Text = value; }
        }

        public string Md5
        {
            get { return textBoxMd5.Text.Trim(); }
        }

        public string Description
        {
            get { return textBoxDescription.Text; }
        }
    }
}
