// Stand-in for the VXPLibrary tooltip's HTML content object: the markup is reduced to plain text.
using System.Net;
using System.Text.RegularExpressions;

namespace VXPLibrary
{
    /// <summary>
    /// HTML shown by a tooltip. RecalculateLayout turns the source into the text that is shown: line breaks,
    /// paragraphs and rows become new lines, other tags are dropped and entities are decoded.
    /// </summary>
    public class VXPHtml
    {
        private string source = "";
        private string text = "";

        public void SetSourceText(string source)
        {
            this.source = source ?? "";
        }

        public void RecalculateLayout()
        {
            string lines = Regex.Replace(source, @"<br\s*/?>|</p>|</div>|</tr>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(lines, "<[^>]*>", "")).Trim();
        }

        internal string Text
        {
            get { return text; }
        }
    }
}
