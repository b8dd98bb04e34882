using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Tarpan.Printing
{
	/// <summary>
	/// Prints a text in one font, word-wrapped to the margin bounds, going on from page to page
	/// where the text does not fit.
	/// </summary>
	public class TextPagePrintIterator : IPagePrintIterator
	{
		private string text;
		private Font font;
		private int position;
		private int offset;

		public TextPagePrintIterator(string text, Font font)
		{
			this.text = text ?? string.Empty;
			this.font = font;
		}

		public void Init(int pageOffset)
		{
			this.position = 0;
			this.offset = pageOffset;
		}

		public bool PrintPage(PrintPageEventArgs ev, out int pageOffset)
		{
			Rectangle bounds = ev.MarginBounds;
			RectangleF area = new RectangleF(bounds.Left, bounds.Top + offset, bounds.Width, Math.Max(0, bounds.Height - offset));
			string rest = text.Substring(position);
			int chars, lines;
			using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit))
			{
				SizeF size = ev.Graphics.MeasureString(rest, font, area.Size, format, out chars, out lines);
				ev.Graphics.DrawString(rest.Substring(0, chars), font, Brushes.Black, area, format);
				position += chars;
				if (position >= text.Length)
				{
					pageOffset = offset + (int)Math.Ceiling(size.Height);
					return true;
				}
			}
			// the rest goes to the top of the next page
			offset = 0;
			pageOffset = 0;
			return false;
		}

		public virtual void Dispose()
		{
		}
	}
}
