using System;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Lets the user tick items of a list, under a message; the help button opens HelpFileName in
    /// the program's help.
    /// </summary>
    public class ChooseForm : Form
    {
        private Label labelMessage = new Label();
        private CheckedListBox checkedListBox = new CheckedListBox();
        private string helpFileName = "";

        /// <summary>
        /// With allowEmpty false, OK is enabled only while an item is ticked.
        /// </summary>
        public ChooseForm(bool allowEmpty)
        {
            labelMessage.SetBounds(12, 12, 376, 30);
            checkedListBox.SetBounds(12, 46, 376, 180);
            checkedListBox.CheckOnClick = true;
            Controls.Add(labelMessage);
            Controls.Add(checkedListBox);
            Button buttonOK = DialogLayout.Build(this, 400, 226, true);
            HelpButton = true;
            if (!allowEmpty)
            {
                checkedListBox.ItemCheck += delegate(object sender, ItemCheckEventArgs e)
                {
                    buttonOK.Enabled = checkedListBox.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1) > 0;
                };
                Shown += delegate { buttonOK.Enabled = checkedListBox.CheckedItems.Count > 0; };
            }
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(ChooseForm_HelpButtonClicked);
            Common.SetCommonFormOptions(this);
        }

        public Label LabelMessage
        {
            get { return labelMessage; }
        }

        public CheckedListBox CheckedListBox
        {
            get { return checkedListBox; }
        }

        public string HelpFileName
        {
            get { return helpFileName; }
            set { helpFileName = value; }
        }

        private void ChooseForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Help.ShowHelp(this, dorlafen.Framework.File.NameChecker.PathCombine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
