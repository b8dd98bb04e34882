using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;

namespace Tarpan.Printing
{
	/// <summary>
	/// Prints an HTML body. The HTML renderer is not rebuilt, so the body prints as text: scripts,
	/// styles and tags are stripped and entities decoded. The page rectangle it was made for is
	/// not needed for that.
	/// </summary>
	public class HtmlPagePrintIterator : TextPagePrintIterator
	{
		public HtmlPagePrintIterator(string html, Rectangle pageRect)
			: base(ToText(html), SystemFonts.DefaultFont)
		{
		}

		private static string ToText(string html)
		{
			string text = Regex.Replace(html ?? string.Empty, @"<(script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<br\s*/?>|</p\s*>|</div\s*>|</tr\s*>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", "");
			return WebUtility.HtmlDecode(text);
		}
	}
}
