namespace TarpanNET.Controls
{
    /// <summary>
    /// An encoding the text view offers: the text shown for it and the name of the encoding.
    /// </summary>
    public class EncodingItem
    {
        private string caption;
        private string encodingName;

        public EncodingItem(string caption, string encodingName)
        {
            this.caption = caption;
            this.encodingName = encodingName;
        }

        public string Caption
        {
            get { return caption; }
        }

        public string EncodingName
        {
            get { return encodingName; }
        }

        public override string ToString()
        {
            return caption;
        }
    }
}
