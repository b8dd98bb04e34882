using System;
using System.Drawing;
using System.Windows.Forms;
using TarpanViewManager;

namespace TarpanNET.Controls
{
    /// <summary>
    /// Shows a stream as text, decoded by an indexator that also matches the characters with the
    /// bytes they come from, so a selection can be given and read in bytes. The context menu
    /// copies the selected text.
    /// </summary>
    public class StreamTextView : UserControl
    {
        private TextBox textBox = new TextBox();
        private EncodingItem[] encodings;
        private UnicodeIndexator indexator;
        private long pendingFirst = -1;
        private long pendingLast = -1;

        protected long firstSelectedByte = -1;
        protected long lastSelectedByte = -1;
        protected ContextMenu contextMenu;

        public event EventHandler SelectionChanged;

        public StreamTextView()
        {
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.WordWrap = false;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.MaxLength = 0;
            textBox.HideSelection = false;
            textBox.Dock = DockStyle.Fill;
            textBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            textBox.MouseUp += new MouseEventHandler(textBox_MouseUp);
            textBox.KeyUp += new KeyEventHandler(textBox_KeyUp);
            Controls.Add(textBox);
            InitContextMenu();
        }

        #region Properties
        /// <summary>
        /// The encodings the view offers.
        /// </summary>
        public EncodingItem[] Encodings
        {
            get { return encodings; }
            set { encodings = value; }
        }

        public long FirstSelectedByte
        {
            get { return firstSelectedByte; }
        }

        public long LastSelectedByte
        {
            get { return lastSelectedByte; }
        }

        public Color CharColor
        {
            get { return textBox.ForeColor; }
            set { textBox.ForeColor = value; }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (textBox != null)
                    textBox.BackColor = value;
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                if (textBox != null)
                    textBox.Font = value;
            }
        }
        #endregion

        #region Content
        /// <summary>
        /// Shows the text of the indexator as far as it is decoded, and the rest when it is done.
        /// </summary>
        public void Open(UnicodeIndexator indexator)
        {
            Close();
            this.indexator = indexator;
            indexator.IndexationFinished += new EventHandler(indexator_IndexationFinished);
            textBox.Text = indexator.Text;
        }

        public void Close()
        {
            if (indexator != null)
                indexator.IndexationFinished -= new EventHandler(indexator_IndexationFinished);
            indexator = null;
            firstSelectedByte = lastSelectedByte = -1;
            pendingFirst = pendingLast = -1;
            textBox.Text = "";
        }

        private void indexator_IndexationFinished(object sender, EventArgs e)
        {
            if (IsHandleCreated)
                BeginInvoke(new EventHandler(Inv_IndexationFinished), sender, e);
        }

        private void Inv_IndexationFinished(object sender, EventArgs e)
        {
            try
            {
                if (sender != indexator)
                    return;
                textBox.Text = indexator.Text;
                if (pendingFirst >= 0)
                    SelectText(pendingFirst, pendingLast);
            }
            catch (Exception ex)
            {
                OnExceptionRaise(ex);
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Selects the characters made of the bytes from first to last, both included.
        /// </summary>
        public void SelectText(long firstSelectedByte, long lastSelectedByte)
        {
            this.firstSelectedByte = firstSelectedByte;
            this.lastSelectedByte = lastSelectedByte;
            if (indexator == null)
                return;
            int first = indexator.GetCharIndex(Math.Max(0, firstSelectedByte));
            int last = indexator.GetCharIndex(Math.Max(firstSelectedByte, lastSelectedByte));
            first = Math.Min(first, textBox.TextLength);
            textBox.Select(first, Math.Max(0, Math.Min(last + 1, textBox.TextLength) - first));
            textBox.ScrollToCaret();
        }

        /// <summary>
        /// Selects the bytes now, or once the text is decoded.
        /// </summary>
        public void SelectTextProc(long firstSelectedByte, long lastSelectedByte)
        {
            pendingFirst = firstSelectedByte;
            pendingLast = lastSelectedByte;
            SelectText(firstSelectedByte, lastSelectedByte);
            OnSelectionChanged();
        }

        public string GetSelectedText()
        {
            return textBox.SelectedText;
        }

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the selection the user made in the text back into bytes.
        /// </summary>
        private void ReadSelection()
        {
            if (indexator == null || textBox.SelectionLength == 0)
            {
                firstSelectedByte = lastSelectedByte = -1;
                return;
            }
            firstSelectedByte = indexator.GetByteOffset(textBox.SelectionStart);
            lastSelectedByte = indexator.GetByteOffset(textBox.SelectionStart + textBox.SelectionLength) - 1;
            OnSelectionChanged();
        }

        private void textBox_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                ReadSelection();
                if (e.Button == MouseButtons.Right)
                    ShowContextMenu(e);
            }
            catch (Exception ex)
            {
                OnExceptionRaise(ex);
            }
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Shift)
                ReadSelection();
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Item 0 copies the selected text.
        /// </summary>
        protected virtual void InitContextMenu()
        {
            contextMenu = new ContextMenu(new MenuItem[] { new MenuItem("Copy", new EventHandler(Copy)) });
        }

        protected void AddContexMenuItems(MenuItem[] items)
        {
            contextMenu.MenuItems.AddRange(items);
        }

        protected virtual void ShowContextMenu(MouseEventArgs e)
        {
            contextMenu.Show(textBox, e.Location);
        }

        private void Copy(object sender, EventArgs e)
        {
            try
            {
                if (textBox.SelectionLength > 0)
                    Clipboard.SetText(textBox.SelectedText);
            }
            catch (Exception ex)
            {
                OnExceptionRaise(ex);
            }
        }

        /// <summary>
        /// Errors of the view end here; the view itself does not show them.
        /// </summary>
        protected virtual void OnExceptionRaise(Exception ex)
        {
        }
        #endregion
    }
}
