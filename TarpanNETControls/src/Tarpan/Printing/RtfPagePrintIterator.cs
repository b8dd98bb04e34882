using System.Drawing;
using System.Windows.Forms;

namespace Tarpan.Printing
{
	/// <summary>
	/// Prints an RTF body as its plain text, read out by a RichTextBox, in the RichTextBox's font.
	/// </summary>
	public class RtfPagePrintIterator : TextPagePrintIterator
	{
		public RtfPagePrintIterator(string rtf)
			: base(ToText(rtf), SystemFonts.DefaultFont)
		{
		}

		private static string ToText(string rtf)
		{
			using (RichTextBox box = new RichTextBox())
			{
				box.Rtf = rtf;
				return box.Text;
			}
		}
	}
}
