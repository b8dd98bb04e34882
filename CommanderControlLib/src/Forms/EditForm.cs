using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Asks for a text of several lines, under a message.
    /// </summary>
    public class EditForm : Form
    {
        private Label labelMessage = new Label();
        private TextBox textBoxEdit = new TextBox();
        private Button buttonOK;

        public EditForm()
        {
            labelMessage.SetBounds(12, 12, 376, 30);
            textBoxEdit.Multiline = true;
            textBoxEdit.ScrollBars = ScrollBars.Vertical;
            textBoxEdit.SetBounds(12, 46, 376, 120);
            Controls.Add(labelMessage);
            Controls.Add(textBoxEdit);
            buttonOK = DialogLayout.Build(this, 400, 166, true);
            // Resized by its callers: the buttons keep to the bottom right, the text box fills the rest.
            buttonOK.Anchor = ((Button)CancelButton).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            textBoxEdit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            AcceptButton = null;
            Common.SetCommonFormOptions(this);
        }

        public string LabelMessage
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public string EditText
        {
            get { return textBoxEdit.Text; }
            set { textBoxEdit.Text = value; }
        }

        public int EditTextMaxLength
        {
            get { return textBoxEdit.MaxLength; }
            set { textBoxEdit.MaxLength = value; }
        }

        /// <summary>
        /// Lets the text take several lines, or one; Enter confirms a text of one line.
        /// </summary>
        public void SetMultiLine(bool multiLine)
        {
            textBoxEdit.Multiline = multiLine;
            AcceptButton = multiLine ? null : buttonOK;
        }
    }
}
