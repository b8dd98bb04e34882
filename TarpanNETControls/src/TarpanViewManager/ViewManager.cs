using SessionsWrapper;
using TarpanNET.Controls;

namespace TarpanViewManager
{
    /// <summary>
    /// Opens the node streams in the hex view and in the text view, and keeps the encoding the
    /// text is read in.
    /// </summary>
    public class ViewManager
    {
        private StreamHexView hexView;
        private StreamTextView textView;
        private string encoding = "ASCII";
        private bool isHexViewOpened;
        private bool isTextViewOpened;

        public event EncodingChangedDelegate EncodingChanged;

        public ViewManager(StreamHexView hexView, StreamTextView textView)
        {
            this.hexView = hexView;
            this.textView = textView;
        }

        /// <summary>
        /// Setting another encoding raises EncodingChanged, so the text is read again.
        /// </summary>
        public string Encoding
        {
            get { return encoding; }
            set
            {
                if (encoding != value)
                {
                    encoding = value;
                    if (EncodingChanged != null)
                        EncodingChanged(this, value);
                }
            }
        }

        public bool IsHexViewOpened
        {
            get { return isHexViewOpened; }
            set { isHexViewOpened = value; }
        }

        public bool IsTextViewOpened
        {
            get { return isTextViewOpened; }
            set { isTextViewOpened = value; }
        }

        public void OpenHexView(IStream stream)
        {
            if (hexView != null)
                hexView.Reader = stream.CsStream;
        }

        public void CloseHexView()
        {
            if (hexView != null)
                hexView.Reader = null;
            isHexViewOpened = false;
        }

        /// <summary>
        /// The indexator reads the stream; the text view shows what it decodes.
        /// </summary>
        public void OpenTextView(IStream stream, UnicodeIndexator indexator)
        {
            if (textView != null)
                textView.Open(indexator);
            indexator.Start();
        }

        public void CloseTextView()
        {
            if (textView != null)
                textView.Close();
            isTextViewOpened = false;
        }
    }
}
